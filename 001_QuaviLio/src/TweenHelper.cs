using UnityEngine;
using System;

public static class TweenHelper 
{
	/// <summary>
	/// Plays x amount of tweens at the same time and returns the tween with the longest timing (using delay + duration) either forward
	/// or in reverse.
	/// </summary>
	/// <param name="tweens">Array of tweens</param>
	/// <param name="forward">Play each forward? (default: yes)</param>
	/// <param name="reset">Reset all of them before playing? (default: yes)</param>
	/// <returns></returns>
	public static UITweener play_tweens
	(
		UITweener[] tweens,
		bool forward = true,
		bool reset = true
	)
	{
		if (tweens == null || tweens.Length == 0)
			return null;

		// The longest tween is seeded from the first entry, so ties keep the earlier tween. Null
		// elements are not skipped.
		UITweener longest_tween = tweens[0];

		foreach (var t in tweens)
		{
			// Reverse playback is never reset; it runs back from wherever each tween currently is.
			if (reset && forward)
				t.ResetToBeginning();

			t.Play(forward);

			// Delay counts towards the total. A tween with delay 0.2 and duration 0.5 (0.7) beats
			// one with delay 0 and duration 0.6.
			if (t.delay + t.duration > longest_tween.delay + longest_tween.duration)
			{
				longest_tween = t;
			}
		}

		return longest_tween;
	}

	/// <summary>
	/// Disabling stops further updates, and resetting returns the tween to its starting state.
	/// </summary>
	public static void Stop(this UITweener tween)
	{
		tween.enabled = false;
		tween.ResetToBeginning();
	}

	public static float get_tween_duration(UITweener[] tweens)
	{
		if (tweens == null || tweens.Length == 0)
			return 0f;

		UITweener longest_tween = tweens[0];

		foreach (var t in tweens)
		{

			if (t.delay + t.duration > longest_tween.delay + longest_tween.duration)
			{
				longest_tween = t;
			}
		}

		// Returns seconds including delay, or 0 for a null or empty array.
		return longest_tween.delay + longest_tween.duration;
	}

	/// <summary>
	/// Reset an array of tweens.
	/// </summary>
	/// <param name="tweens">Array of tweens</param>
	public static void reset_tweens(UITweener[] tweens)
	{
		if (tweens == null)
			return;

		foreach (var t in tweens)
		{
			t.ResetToBeginning();
		}
	}

	/// <summary>
	/// Sets an array of tweens' enabled status at once.
	/// </summary>
	/// <param name="tweens">Array of tweens</param>
	/// <param name="enable">Enable them?</param>
	public static void set_tweens_enabled(UITweener[] tweens, bool enable)
	{
		if (tweens == null)
			return;

		foreach (var t in tweens)
		{
			t.enabled = enable;
		}
	}

	public static TweenRotation begin_rotation(GameObject obj, float duration, Vector3 from, Vector3 to)
	{
		TweenRotation tween = UITweener.Begin<TweenRotation>(obj, duration, 0f);
		tween.from = from;
		tween.to = to;
		// from and to are set after Begin, so the reset makes playback start from the new values.
		tween.ResetToBeginning();

		// A non-positive duration snaps straight to the end pose and disables the tween so it does
		// not animate.
		if (duration <= 0f)
		{
			tween.Sample(1f, true);
			tween.enabled = false;
		}

		return tween;
	}

	public static TweenRotation begin_rotation(Component comp, float duration, Vector3 from, Vector3 to)
	{
		return TweenHelper.begin_rotation(comp.gameObject, duration, from, to);
	}
}
