/*
 * Makes this object and every descendant blink by switching the enabled flag of each UIWidget and
 * Renderer on and off, starting again each time the component is enabled. Update measures time
 * since m_start_time and flips visibility whenever that time crosses an interval boundary. Once
 * m_duration has passed it stops pulsing and leaves the object visible. hide() overrides pulsing
 * until it is called again with false, disable() stops pulsing with the object hidden, and
 * restart() resets the clock.
 */
using System.Diagnostics;
using UnityEngine;

/**
Blinks the object by enabling and disabling its rendering.
*/
public class BlinkPulseOnEnable : MonoBehaviour
{
	[SerializeField] private float m_interval = 1.0f; // The duration in seconds that the icon be visible/invisible.
	[SerializeField] private float m_duration = float.MaxValue;  // The duration in seconds or eternity.
	private float                  m_start_time;

	private bool m_is_hidden;
	private bool m_is_pulsing = true;
	private bool m_current_visible_state = true;
	/// <summary>
	/// Which half of the two-interval cycle Update saw last; a change of half triggers one
	/// visibility flip.
	/// </summary>
	private bool m_last_interval;

	private void Awake()
	{
	}

	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_interval < 0f)
		{
			UnityEngine.Debug.LogError("m_interval is negative!", this);
		}

		if (m_duration < 0f)
		{
			UnityEngine.Debug.LogError("m_duration is negative!", this);
		}
	}

	private void OnEnable()
	{
		m_start_time = Time.time;
		m_is_pulsing = true;
		m_last_interval = false;
		if (!m_is_hidden)
		{
			set_visible(true);
		}
	}

	public void disable()
	{
		m_is_pulsing = false;
		set_visible(false);
	}

	public void restart()
	{
		m_is_pulsing = true;
		m_last_interval = false;
		m_start_time = Time.time;
		set_visible(true);
	}

	public void hide(bool should_hide)
	{
		m_is_hidden = should_hide;
		set_visible(!should_hide);
	}

	private void set_visible(bool is_visible)
	{
		// Cached state means the hierarchy walk only runs on a real change. This cache starts
		// true, so a first request to show does nothing.
		if (is_visible == m_current_visible_state)
		{
			return;
		}

		m_current_visible_state = is_visible;
		set_visible(gameObject, is_visible);
	}

	private void set_visible(GameObject game_object, bool is_visible)
	{
		set_renderer_visible(game_object, is_visible);
		// Recurses through all descendants, so nested widgets and renderers blink together.
		for (int i = 0; i < game_object.transform.childCount; i++)
		{
			set_visible(game_object.transform.GetChild(i).gameObject, is_visible);
		}
	}

	private static void set_renderer_visible(GameObject game_object,
		bool is_visible)
	{
		foreach (var widget in game_object.GetComponents<UIWidget>())
		{
			widget.enabled = is_visible;
		}

		foreach (var renderer in game_object.GetComponents<Renderer>())
		{
			renderer.enabled = is_visible;
		}
	}

	private void Update()
	{
		if (m_is_hidden)
		{
			return;
		}

		if (m_is_pulsing)
		{
			var total_duration = Time.time - m_start_time;
			// A zero or negative interval ends pulsing at once, which also keeps the modulo below
			// from using a zero divisor.
			if (total_duration >= m_duration || m_interval <= 0f)
			{
				m_is_pulsing = false;
				set_visible(true);
				return;
			}

			// True in the second half of each two-interval cycle. With interval 1 and 1.5 s
			// elapsed, 1.5 % 2 = 1.5 > 1 is true and the object flips to hidden; at 2.5 s, 0.5 > 1
			// is false and it flips back.
			var current_interval = total_duration % (m_interval * 2) > m_interval;
			if (m_last_interval != current_interval)
			{
				set_visible(!m_current_visible_state);
				m_last_interval = current_interval;
			}
		}
	}
}
