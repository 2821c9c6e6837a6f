using UnityEngine;


/// <summary>
/// Sets collider to enabled after a given delay
/// </summary>
[RequireComponent( typeof( Collider ) )]
public class ActivatorTimedEnableCollider : ActivatorTimedAction
{
	[SerializeField] private bool m_enable_collider = true;

	private Collider m_collider;

	/// <summary>
	/// Sets the callback before base.Awake so it is in place before any activation can start the
	/// timer.
	/// </summary>
	protected void Awake()
	{
		m_collider = GetComponent<Collider>();
		m_action_to_execute = execute_on_timer_finish;

		base.Awake();
	}

	private	void execute_on_timer_finish()
	{
		m_collider.enabled = m_enable_collider;
		// Dropping the timer stops Update from ticking it after it has fired.
		m_timer = null;
	}
}
