/*
 * Tracks scaled, clamped game time in a parent-child tree. advance_time updates a clock, then
 * passes that clock's adjusted delta down to every child. Elapsed time and settings can be saved
 * and loaded under keys made of a base string plus fixed suffixes. init must run before add_child
 * or advance_time because it creates the child list.
 */
using System.Collections.Generic;
using UnityEngine;

public class Clock
{
	private const string TIME_SAVE_KEY_SUFFIX = "_TIME";

	private const string MIN_CLAMP_SAVE_KEY_SUFFIX = "_MIN";

	private const string MAX_CLAMP_SAVE_KEY_SUFFIX = "_MAX";

	private const string TIME_SCALE_SAVE_KEY_SUFFIX = "_SCALE";

	private const string PAUSED_SAVE_KEY_SUFFIX = "_PAUSED";

	private Clock m_parent;

	private List<Clock> m_children;

	private bool m_initialized;

	private string m_save_key_base = string.Empty;

	public uint Ticks { get; private set; }

	public float TimeInSeconds { get; private set; }

	public float DeltaTime { get; private set; }

	public float DeltaTimeMinClamp { get; set; }

	public float DeltaTimeMaxClamp { get; set; }

	public float TimeScale { get; set; }

	/// <summary>
	/// Only the clock itself can read the paused state; outside code can set it but not query it.
	/// </summary>
	public bool IsPaused { private get; set; }

	/// <summary>
	/// Don't foget to call load() after you are ready to start ticking!
	/// </summary>
	/// <param name="save_key_base">Unique string prefix for this clock.</param>
	/// <param name="parent_clock">Clock to sync to</param>
	public void init(string save_key_base, Clock parent_clock = null)
	{
		Ticks = 0u;
		TimeInSeconds = 0f;
		DeltaTime = 0f;
		DeltaTimeMinClamp = 0f;
		// The same 1 second maximum that load() falls back to, so a clock without a save key
		// still advances.
		DeltaTimeMaxClamp = 1f;
		TimeScale = 1f;
		IsPaused = false;
		m_save_key_base = save_key_base;
		m_initialized = true;
		m_children = new List<Clock>(0);
		if (parent_clock != null)
		{
			parent_clock.add_child(this);
		}
	}

	public void shutdown()
	{
		if (m_parent != null)
		{
			// Copied to an array because add_child on the parent calls remove_child on this clock,
			// which changes m_children during the loop.
			Clock[] children = m_children.ToArray();
			for (int i = 0; i < children.Length; i++)
			{
				m_parent.add_child(children[i]);
			}
			m_parent.remove_child(this);
			m_children.Clear();
		}
	}

	public void save()
	{
		// Without a base key nothing is written, and load reads nothing either, so such a clock
		// keeps its init values.
		if (string.IsNullOrEmpty(m_save_key_base))
		{
			return;
		}
		SaveSystemHelper.set_float(m_save_key_base + TIME_SAVE_KEY_SUFFIX, TimeInSeconds);
		SaveSystemHelper.set_float(m_save_key_base + MIN_CLAMP_SAVE_KEY_SUFFIX, DeltaTimeMinClamp);
		SaveSystemHelper.set_float(m_save_key_base + MAX_CLAMP_SAVE_KEY_SUFFIX, DeltaTimeMaxClamp);
		SaveSystemHelper.set_float(m_save_key_base + TIME_SCALE_SAVE_KEY_SUFFIX, TimeScale);
		SaveSystemHelper.set_int(m_save_key_base + PAUSED_SAVE_KEY_SUFFIX, IsPaused ? 1 : 0);
	}

	public void load()
	{
		if (!string.IsNullOrEmpty(m_save_key_base))
		{
			TimeInSeconds = SaveSystemHelper.get_float(m_save_key_base + TIME_SAVE_KEY_SUFFIX, 0f);
			DeltaTimeMinClamp = SaveSystemHelper.get_float(m_save_key_base + MIN_CLAMP_SAVE_KEY_SUFFIX, 0f);
			DeltaTimeMaxClamp = SaveSystemHelper.get_float(m_save_key_base + MAX_CLAMP_SAVE_KEY_SUFFIX, 1f);
			TimeScale = SaveSystemHelper.get_float(m_save_key_base + TIME_SCALE_SAVE_KEY_SUFFIX, 1f);
			IsPaused = SaveSystemHelper.get_int(m_save_key_base + PAUSED_SAVE_KEY_SUFFIX, 0) == 1;
		}
	}

	public void advance_time(float delta_seconds)
	{
		if (!IsPaused)
		{
			Ticks++;
			delta_seconds *= TimeScale;
			// Scale is applied before the clamp: a delta of 0.7 with scale 2 and a maximum clamp
			// of 1 gives 1.0 rather than 1.4.
			delta_seconds = Mathf.Clamp(delta_seconds, DeltaTimeMinClamp, DeltaTimeMaxClamp);
			TimeInSeconds += delta_seconds;
			DeltaTime = delta_seconds;
			for (int i = 0; i < m_children.Count; i++)
			{
				// Children receive the already scaled and clamped delta and apply their own scale
				// and clamp on top; a paused parent stops its whole subtree.
				m_children[i].advance_time(delta_seconds);
			}
		}
	}

	public void add_child(Clock child_clock)
	{
		// Ignores null, the clock itself, and a clock already parented here, so no child is listed
		// twice.
		if (child_clock != null && child_clock != this && child_clock.m_parent != this)
		{
			if (child_clock.m_parent != null)
			{
				child_clock.m_parent.remove_child(child_clock);
			}
			child_clock.m_parent = this;
			m_children.Add(child_clock);
		}
	}

	public void remove_child(Clock child_clock)
	{
		if (child_clock != null)
		{
			m_children.Remove(child_clock);
			child_clock.m_parent = null;
		}
	}
}
