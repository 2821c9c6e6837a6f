using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Defaults that the first-commit callers leave out and that behaviour rests on.
/// </summary>
public class MendTests : EngineTestBase
{
	/// <summary>add_xp without a cap flag adds the XP uncapped (the early-level cap would turn 20 into 1) and levels up at 40.</summary>
	[Fact]
	public void add_xp_without_cap_flag_adds_uncapped_and_levels_up()
	{
		Progression progression = new GameObject("Progression").AddComponent<Progression>();
		progression.init();
		Assert.Equal(1, progression.CurrentLevel);

		progression.add_xp(20);
		Assert.Equal(20, progression.CurrentXP);
		Assert.Equal(50, progression.LevelProgressPercentage);

		progression.add_xp(20);
		Assert.Equal(2, progression.CurrentLevel);
	}

	/// <summary>A click opens the tweens forward from their start; the next click plays them back.</summary>
	[Fact]
	public void click_plays_tweens_forward_from_start_then_reverse()
	{
		GameObject button = new GameObject("Button");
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
