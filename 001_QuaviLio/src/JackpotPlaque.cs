/*
 * Shows end-of-bonus plaque clips one at a time. show only enqueues a clip index, and a coroutine
 * started in Awake polls every m_coroutine_check_delay seconds. It dequeues one index when no
 * plaque is playing and the screen is unlocked. show_animation locks the screen and disables
 * popups. The registered done-callback unlocks the screen and enables popups again, which lets the
 * next queued index play.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


// This script is for playing that little animation that appears at the end of the bonus or
// jackpot that tells you how much you won.
public class JackpotPlaque : MonoBehaviourSingleton<JackpotPlaque>
{
	public static event Action on_play_event;

	[SerializeField]
	private AnimationClip[] m_clips;

	private Animation m_animation;

	private bool m_is_playing;
	public bool IsPlaying { get { return m_is_playing; } }

	[SerializeField] float m_coroutine_check_delay = 1f;

	Queue<int> m_pending_play_queue;

	void Awake()
	{
		MonoBehaviourSingleton<JackpotPlaque>.Instance = this;
		m_animation = GetComponentInChildren<Animation>();

		DefaultCallbackRegistry.Instance.register_callback("on_jackpot_plaque_animation_done", on_jackpot_plaque_animation_done);

		m_pending_play_queue = new Queue<int>();

		StartCoroutine(show_plaque_coroutine());
	}

	public IEnumerator show_plaque_coroutine()
	{
		// The delay is read once, so changing m_coroutine_check_delay later does not affect the
		// running loop.
		YieldInstruction wait_for_seconds = new WaitForSeconds(m_coroutine_check_delay);
		while(true)
		{
			if(m_pending_play_queue.Count > 0 && !m_is_playing && !Menus.IsScreenLocked)
				{
				int index = m_pending_play_queue.Dequeue();
				show_animation(index);
			}

		    yield return wait_for_seconds;			
		}
	}

	public void show_animation(int index)
	{
		// Indices rejected by MathHelper.within are dropped without playing or locking anything.
		if (!MathHelper.within(index, 0, m_clips.Length))
		{
			return;
		}

		m_is_playing = true;
		m_animation.clip = m_clips[index];
		m_animation.Play();
		// This lock blocks the coroutine from starting another plaque until the done callback
		// clears it.
		Menus.IsScreenLocked = true;

		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.JackpotLetter);
		MonoBehaviourSingleton<PopupManager>.Instance.disable_popups();

		if (on_play_event != null)
		{
			on_play_event();
		}
	}

	public void show(int index)
	{
		m_pending_play_queue.Enqueue(index);
	}

	/// <summary>
	/// Clears the state that show_animation set, which allows the next queued plaque to start on a
	/// later poll.
	/// </summary>
	public void on_jackpot_plaque_animation_done(int index, GameObject button)
	{
		MonoBehaviourSingleton<PopupManager>.Instance.enable_popups(false);
		Menus.IsScreenLocked = false;
		m_is_playing = false;
	}
}
