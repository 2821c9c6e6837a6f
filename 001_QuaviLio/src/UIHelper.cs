using UnityEngine;

public static class UIHelper
{
	/// <summary>
	/// Returns the time in seconds until the tween ends (delay plus duration), or 0 for a null
	/// tween. The tween is rewound only when playing forward with reset set.
	/// </summary>
	public static float play_tween(UITweener tween, bool forward, bool reset)
	{
		if (tween == null) return 0.0f;
		
		if (reset && forward)
			tween.ResetToBeginning();
		if (forward)
			tween.PlayForward();
		else
			tween.PlayReverse();
		return tween.delay + tween.duration;
	} // play_tween()

	/// <summary>
	/// Plays every tween and returns the one that ends last, so callers can wait on it. If the
	/// first entry is null, the first non-null entry replaces it.
	/// </summary>
	public static UITweener play_tweens(UITweener[] tweens, bool forward, bool reset)
	{
		if (tweens == null || tweens.Length == 0) return null;
		UITweener return_value = tweens[0];
		for (int i = 0, max_i = tweens.Length; i < max_i; ++i)
		{
			float end_time = play_tween(tweens[i], forward, reset);
			// find the tween that finishes last so that we can return it as the representative for when the tweens are done playing
			if (return_value == null || end_time > return_value.delay + return_value.duration)
				return_value = tweens[i];
		}
		return return_value;
	} // play_tweens()

	/// <summary>
	/// Returns the longest delay plus duration among the tweens, skipping null entries; an empty or
	/// null array gives 0.
	/// </summary>
	public static float get_tween_duration(UITweener[] tweens)
	{
		if (tweens == null || tweens.Length == 0) return 0.0f;
		UITweener return_value = tweens[0];
		for (int i = 0, max_i = tweens.Length; i < max_i; ++i)
		{
			UITweener tween = tweens[i];
			if (tween == null) continue;
			if (return_value == null || tween.delay + tween.duration > return_value.delay + return_value.duration)
				return_value = tween;
		}
		if (return_value == null) return 0.0f;
		return return_value.delay + return_value.duration;
	} // get_tween_duration()
	
	/// <summary>
	/// Offset from the pivot to the sprite centre, for example a 100-wide sprite with pivot x of 0
	/// gives x = 50.
	/// </summary>
	public static Vector2 local_center(this UISprite sprite)
	{
		Vector2 pivot = sprite.pivotOffset;
		return new Vector2((0.5f-pivot.x)*sprite.width, (0.5f-pivot.y)*sprite.height);
	} // local_center

	// start a rotation tween on game_object.
	// if duration is 0 or less the rotation is set directly to "to" and the
	// tween is disabled
	public static TweenRotation begin_rotation(GameObject obj, float duration, Vector3 from, Vector3 to)
	{
		TweenRotation return_value = UITweener.Begin<TweenRotation>(obj, duration);
		return_value.from = from;
		return_value.to = to;
		return_value.ResetToBeginning();
		
		if (duration <= 0.0f)
		{
			return_value.Sample(1.0f, true);
			return_value.enabled = false;
		}
		
		return return_value;
	} // begin_rotation()

	public static TweenRotation begin_rotation(Component comp, float duration, Vector3 from, Vector3 to)
	{
		return begin_rotation(comp.gameObject, duration, from, to);
	} // begin_rotation()
	
	/// <summary>
	/// Replaces every existing child of the parent with the new widget and puts it on the parent's
	/// layer. An invalid id or a null parent returns null and leaves the children in place.
	/// </summary>
	public static GameObject attach_widget(ResourceID resource_id, Transform parent)
	{
		if (resource_id == null || !resource_id.IsValid || parent == null)
			return null;

		GameHelper.destroy_children(parent);
		GameObject return_value = MonoBehaviourSingleton<ResourceManager>.Instance.create(resource_id, parent, true);
		if (return_value != null)
			NGUITools.SetLayer(return_value, parent.gameObject.layer);

		return return_value;
	} // attach_widget()

	// filter characters that can't be entered in an email address
	public static char validate_input_email(string text, int char_index, char added_char)
	{
		// don't allow any whitespace
		if (char.IsWhiteSpace(added_char)) return '\0';
		
		// prevent high/low surrogates
		if (added_char >= 55296 && added_char <= 57343) return '\0';
		
		return added_char;
	} // validate_input_email()
	
	public static char validate_input_full_name(string text, int char_index, char added_char)
	{
		// don't allow leading whitespace
		if (char_index == 0 && char.IsWhiteSpace(added_char)) return '\0';
		
		// prevent high/low surrogates
		if (added_char >= 55296 && added_char <= 57343) return '\0';
		
		return added_char;
	} // validate_input_full_name()
} // UIHelper
