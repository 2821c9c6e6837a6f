using UnityEngine;

/// <summary>
/// Very simple class that will spawn a callback after a given amount of time
/// </summary>
public class ActivatorTimedAction : Activator
{
	/// <summary>
	/// Countdown length; validity_checks logs an error when this is zero or negative.
	/// </summary>
	[SerializeField] private float m_seconds_before_action = 1f;

	/// <summary>
	/// Subclasses assign this before activation. It is passed to the timer as is, so a null action
	/// gives a timer with nothing to call.
	/// </summary>
	protected System.Action m_action_to_execute;
	protected Timer m_timer;

	/// <summary>
	/// Validity checking
	/// </summary>
	protected override void validity_checks()
	{
		if ( m_seconds_before_action <= 0f )
		{
			Debug.LogError( "seconds before action should be > 0!" );
		}
	}

	/// <summary>
	/// Starts a timer via activation
	/// </summary>
	protected override void activate()
	{
		// A fresh timer replaces any running one, so activating again restarts the countdown and
		// drops the pending call.
		m_timer = new Timer( null, null );
		m_timer.init_one_shot_timer( m_seconds_before_action, m_action_to_execute );
	}

	/// <summary>
	/// The timer only advances here, so a disabled component pauses the countdown.
	/// </summary>
	private void Update()
	{
		if ( m_timer != null )
		{
			m_timer.update();
		}
	}
}
