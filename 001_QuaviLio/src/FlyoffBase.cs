using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A pooled flyoff: a short-lived UI object (text, icon) that appears, optionally travels along
/// its Bezier path, then dismisses itself and goes back to the ResourceManager pool.
/// </summary>
public class FlyoffBase : MonoBehaviour, IPoolResource
{
	[SerializeField] private UILabel m_label = null;
	[SerializeField] private UISprite m_sprite = null;
	[SerializeField] private BezierPath m_path = null;
	[SerializeField] private float m_display_duration = 1.0f;	// Seconds shown when there is no path.
	[SerializeField] private FlyoffDepth m_depth = FlyoffDepth.Screens;

	private float m_show_delay;

	/// <summary>
	/// Raised for every flyoff that dismisses, with the flyoff.
	/// </summary>
	public static event Action<FlyoffBase> s_on_dismiss_event;

	/// <summary>
	/// Raised once when this flyoff dismisses; cleared afterwards, so a pooled flyoff starts
	/// without listeners.
	/// </summary>
	public event Action on_dismiss_event;

	/// <summary>
	/// Pool id given by the ResourceManager.
	/// </summary>
	public int ResourceID { get; set; }

	/// <summary>
	/// The UI layer the flyoff belongs to.
	/// </summary>
	public FlyoffDepth Depth { get { return m_depth; } }

	/// <summary>
	/// Seconds from show to dismiss: the show delay plus the path's travel time, or the display
	/// duration when there is no path.
	/// </summary>
	public float Duration
	{
		get { return m_show_delay + TravelDuration; }
	}

	/// <summary>
	/// Seconds the flyoff is visible, without the show delay.
	/// </summary>
	public float TravelDuration
	{
		get
		{
			if (m_path == null)
			{
				return m_display_duration;
			}
			// The path runs from t 0 to 1.75 at one unit of t per path duration.
			float path_duration = m_path.Duration > 0.0f ? m_path.Duration : 1.0f;
			return path_duration * 1.75f;
		}
	}

	/// <summary>
	/// Places the flyoff, fills its label and sprite, then plays it after the show delay.
	/// </summary>
	public void show(Choreography.Options options)
	{
		m_show_delay = Mathf.Max(0.0f, options.ShowDelay);

		if (options.ChoreographyOrigin != null)
		{
			transform.position = options.ChoreographyOrigin.position + options.ChoreographyOriginOffset;
		}
		if (m_label != null && !string.IsNullOrEmpty(options.Text))
		{
			m_label.text = options.Text;
		}
		if (m_sprite != null)
		{
			if (options.Atlas != null)
			{
				m_sprite.atlas = options.Atlas;
			}
			if (!string.IsNullOrEmpty(options.SpriteName))
			{
				m_sprite.spriteName = options.SpriteName;
			}
		}

		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(play_coroutine(options.BezierOptions));
	}

	/// <summary>
	/// Ends the flyoff now: raises the dismiss events, hides it and returns it to the pool.
	/// </summary>
	public void dismiss()
	{
		StopAllCoroutines();

		Action listeners = on_dismiss_event;
		on_dismiss_event = null;
		if (listeners != null)
		{
			listeners();
		}
		if (s_on_dismiss_event != null)
		{
			s_on_dismiss_event(this);
		}

		gameObject.SetActive(false);
		if (MonoBehaviourSingleton<ResourceManager>.Instance != null)
		{
			MonoBehaviourSingleton<ResourceManager>.Instance.return_to_pool(this);
		}
	}

	private IEnumerator play_coroutine(BezierPath.Options bezier_options)
	{
		if (m_show_delay > 0.0f)
		{
			// Hidden parts stay hidden until the delay is over.
			set_visible(false);
			yield return new WaitForSeconds(m_show_delay);
			set_visible(true);
		}

		if (m_path != null)
		{
			// The path raises its own finished event, so the flyoff waits for it to stop
			// rather than for a fixed time.
			m_path.play(bezier_options);
			do
			{
				yield return null;
			}
			while (m_path.Playing);
		}
		else
		{
			yield return new WaitForSeconds(m_display_duration);
		}
		dismiss();
	}

	private void set_visible(bool visible)
	{
		if (m_label != null)
		{
			m_label.enabled = visible;
		}
		if (m_sprite != null)
		{
			m_sprite.enabled = visible;
		}
	}
}
