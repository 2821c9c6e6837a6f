using UnityEngine;

/// <summary>Using time instead of a timer so that it'll match server based times better.</summary>
public class MysteryBoxCountdownUpdater : MonoBehaviour
{
	[SerializeField] private float update_interval_seconds = 1f;

	/// <summary>
	/// The timer is static, so every instance re-inits and subscribes to the same timer and each
	/// Update advances it again.
	/// </summary>
	private static Timer s_update_heartbeat_timer = new Timer();

	private void Awake()
	{
		// Calling the listener at once fills the countdown without waiting for the first interval.
		s_update_heartbeat_timer.init_repeating_timer(update_interval_seconds);
		s_update_heartbeat_timer.subscribe_expiration_listener(heartbeat_listener);
	
		// Run update right away.
		heartbeat_listener();
	}

	private void heartbeat_listener()
	{ MonoBehaviourSingleton<DailyMysteryBoxManager>.Instance.update_time_remaining(); }

	private void Update()
	{ s_update_heartbeat_timer.update(); }
}
