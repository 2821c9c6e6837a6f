/*
 * Shows an idle-timeout interstitial once the player has gone a configured time without touching
 * the screen or pressing a hardware button. Update adds frame time to a counter while the
 * placement is enabled and no pause requests are outstanding. Touch, hardware-button and
 * application-resume events reset the counter to zero. When the counter reaches the threshold and
 * the base checks pass, the counter is zeroed and the ad system is asked to show this placement.
 * Pause requests are one static count shared by all instances, so nested pausers stack.
 */
using System.Collections.Generic;
using System;

public class IdleInterstitial : Interstitial
{	
	/// <summary>
	/// Count of outstanding pause requests; each pause_counter needs a matching unpause_counter
	/// before the counter runs again.
	/// </summary>
	static int s_counter_pause_requests = 0;

	public static bool IsCounterPaused => s_counter_pause_requests > 0;

	float  m_idle_interstitial_counter = 0f;
	TimeSpan m_idle_time = new TimeSpan();

	public int Counter => (int)this.m_idle_interstitial_counter;
	public int ShowTimeThreshold => (int)this.m_idle_time.TotalSeconds;

	public static Action<bool> on_can_show_idle_interstitial_passed = null;

	public static void pause_counter()
	{
		s_counter_pause_requests++;
	}

	public static void unpause_counter()
	{
		s_counter_pause_requests--;
	}

	override public void init()
	{
		base.init();

		// The setting is in minutes, so a value of 2 gives a 120-second threshold; zero or
		// negative falls through to the default below.
		this.m_idle_time = TimeSpan.FromMinutes(get_interstitial_value(VariableID, "IdleDisplayTime"));

		if (this.m_idle_time.TotalSeconds <= 0)
		{
			this.m_idle_time = TimeSpan.FromSeconds(91); // Default to 1:31.
		}

		// Listen to on touch events for resetting the idle time for interstitials.
		InputManager.OnTouchResultEvent += this.on_touched_event_listener;
		HardwareButtonInputManager.on_hardware_button_pressed_event += this.on_hardware_button_pressed_listener;
		SessionManager.OnApplicationResumeEvent += on_application_resume_interstitials;
	}

	void Update()
	{
		if (this.Enabled == false || IsCounterPaused == true)
		{
			return;
		}

		this.m_idle_interstitial_counter += UnityEngine.Time.deltaTime;

		if (this.can_show_interstitial())
		{
			// Zeroed before the show call, so the next idle interval is timed from this frame
			// whatever the ad system then does.
			this.m_idle_interstitial_counter = 0f;
			MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.show_interstitial(this, true, false);
		}
	}

	void on_touched_event_listener(List<TouchResult> touch_results)
	{
		this.m_idle_interstitial_counter = 0f;
	}

	void on_hardware_button_pressed_listener()
	{
		this.m_idle_interstitial_counter = 0f;
	}

	void on_application_resume_interstitials(bool should_start_new_session)
	{
		this.m_idle_interstitial_counter = 0f;
	}

	public override bool can_show_interstitial()
	{
		if (this.m_idle_interstitial_counter < this.m_idle_time.TotalSeconds)
		{
			return false;
		}

		if (base.can_show_interstitial() == false)
		{
			return false;
		}

		if (on_can_show_idle_interstitial_passed != null)
		{
			on_can_show_idle_interstitial_passed(MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs > 0);
		}
		return true;
	}
}
