/*
 * Plays or reverses an animation clip whenever the bound boolean changes value: true plays in
 * playDirection, false plays the opposite way. The animation is found lazily among the children
 * when no target is set, and the finish callback and optional event receiver are handed to each
 * started ActiveAnimation.
 */
using UnityEngine;

/// <summary>
/// This binding component toggles the state of a particular animation whenever the specified condition is met.
/// </summary>

[System.Serializable]
[AddComponentMenu("Game/UI/Animation Binding")]
public class AnimationBinding : NguiBooleanBinding
{
	/// <summary>
	/// Starts false, so an initial false value plays nothing and the first true plays forward.
	/// </summary>
	private bool previous_state = default(bool);

	public Animation target;
	public string clipName;

	public AnimationOrTween.Direction playDirection = AnimationOrTween.Direction.Forward;

	public bool resetOnPlay;

	public GameObject eventReceiver;
	public string callWhenFinished;
	public ActiveAnimation.OnFinished onFinished;
	
	public override void Awake ()
	{
		base.Awake();
	}
	
	protected override void ApplyNewValue (bool newValue)
	{
		// Only a change of value triggers playback, so setting the same value twice plays once.
		bool was_changed = previous_state != newValue;
		previous_state = newValue;

		if (was_changed)
		{
			if (newValue)
			{ Play(true); }
			else
			{ Play(false); }
		}
	}
	
	void Play(bool forward)
	{
		// The found Animation is cached in target, so later plays skip the child search.
		if (target == null) { target = GetComponentInChildren<Animation>(); }
		
		if (target != null)
		{
			// In NGUI, Forward is 1 and Reverse is -1, so negating the value flips the direction.
			int reverse_directions = -(int)(playDirection);
			AnimationOrTween.Direction direction = (forward ? playDirection : (AnimationOrTween.Direction)reverse_directions);
			ActiveAnimation anim = ActiveAnimation.Play(target, clipName, direction);
			if (anim == null) return;
			
			if (resetOnPlay) anim.Reset();
			
			anim.onFinished = onFinished;
			// Without both a receiver and a method name, the receiver is cleared and only
			// onFinished is kept.
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				anim.eventReceiver = eventReceiver;
				anim.callWhenFinished = callWhenFinished;
			}
			else anim.eventReceiver = null;
		}
	}
}
