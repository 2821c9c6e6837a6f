/*
 * Drives a slot-machine lever's visibility and its legacy Animation clips. show_lever and
 * hide_lever switch the tween controller objects and record whether the lever is showing.
 * lever_tween_complete then plays the idle clip if the lever is shown and reports that state to
 * listeners. During touch dragging, set_lever_rotation holds the pull clip at a fraction of its
 * length. reset_lever_animation then either plays the return and hides the lever, or rewinds the
 * pull clip and schedules the idle clip.
 */
using UnityEngine;
using System;

public class Lever : MonoBehaviour 
{
	private const string LEVER_PULL_ANIMATION = "Slots_LeverPull";
	private const string LEVER_RETURN_ANIMATION = "LeverReturn";
	private const string LEVER_IDLE_ANIMATION = "LeverIdle";

	[SerializeField] public GameObject m_lever_button;
	[SerializeField] public Animation m_lever_animation;
	[SerializeField] private GameObject[] m_tween_controllers;

	public event System.Action<bool> on_lever_visible_event;

	private bool m_showing_lever = false;
	public bool IsVisible
	{
		get
		{
			return m_showing_lever;
		}
	}

	public void enable_lever()
	{
		m_lever_animation.Play(LEVER_IDLE_ANIMATION);
	}

	public void show_lever()
	{
		m_showing_lever = true;
		for(int i=0;i<m_tween_controllers.Length;i++)
		{
			m_tween_controllers[i].SetActive(true);
		}
	}

	public void hide_lever()
	{
		m_showing_lever = false;
		for(int i=0;i<m_tween_controllers.Length;i++)
		{
			m_tween_controllers[i].SetActive(false);
		}
	}

	private void lever_tween_complete()
	{
		if(m_showing_lever)
		{
			enable_lever();
		}
		if(on_lever_visible_event!=null)
		{
			on_lever_visible_event(m_showing_lever);
		}
	}

	//this is called when we want to control the animation with touch input. anim_percent is in range [0.0f...1.0f]
	public void set_lever_rotation(float anim_percent)
	{
		// Zero or negative input leaves the animation untouched, while 0.5 holds the pull clip at
		// its halfway point because speed 0 stops it from advancing.
		if (anim_percent > 0.0f) 
		{
			foreach (AnimationState state in m_lever_animation) 
			{
				if (state.name.Contains (LEVER_PULL_ANIMATION)) 
				{
					state.normalizedTime = anim_percent;
					state.speed = 0.0f;
				}
			}

			m_lever_animation.Play (LEVER_PULL_ANIMATION);
		}
	}

	public void reset_lever_animation(bool initiated_spin)
	{		
		if (initiated_spin) 
		{
			m_lever_animation.Play (LEVER_RETURN_ANIMATION);
			hide_lever ();
		} 
		else // we're not moving onto the next spin, so just return to pulled back position
		{
			float timer = 0.0f;
			
			foreach (AnimationState state in m_lever_animation) 
			{
				if(state.name.Contains(LEVER_PULL_ANIMATION))
				{
					// Negative speed plays the pull clip backward from its current time, so
					// rewinding from 0.4 seconds takes 0.4 seconds; that time is reused as the
					// delay before enable_lever runs.
					state.speed = -1.0f;
					timer = state.time;
				}
			}

			m_lever_animation.Play(LEVER_PULL_ANIMATION);
			
			Invoke("enable_lever", timer);
		}
	}
}
