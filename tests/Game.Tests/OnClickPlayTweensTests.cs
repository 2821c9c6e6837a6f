using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// OnClickPlayTweens: where a click starts its tweens and which way they play.
/// </summary>
public class OnClickPlayTweensTests : EngineTestBase
{
	/// <summary>A click opens the tweens forward from their start; the next click plays them back.</summary>
	[Fact]
	public void click_plays_tweens_forward_from_start_then_reverse()
	{
		GameObject button = new GameObject("Button");
		button.AddComponent<BoxCollider>();
		TweenScale tween = button.AddComponent<TweenScale>();
		tween.tweenFactor = 0.5f;
		OnClickPlayTweens on_click = button.AddComponent<OnClickPlayTweens>();
		typeof(OnClickPlayTweens).GetField("m_tweens", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(on_click, new UITweener[] { tween });
		run_frames(1);

		UICamera.Click(button);
		Assert.Equal(0f, tween.tweenFactor);
		Assert.Equal(AnimationOrTween.Direction.Forward, tween.direction);

		UICamera.Click(button);
		Assert.Equal(AnimationOrTween.Direction.Reverse, tween.direction);
	}
}
