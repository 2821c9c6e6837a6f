/// <summary>
/// Handles the inactive state for full moon mode.
/// </summary>
public class FullMoonStateInactive : FullMoonState
{
	/// <summary>
	/// Resets FullMoonMode: the remaining time drops to zero and the active flag, badge flag and
	/// both near-miss flags are cleared, so the next activation starts from fresh values.
	/// </summary>
	public override void begin_state()
	{
		MonoBehaviourSingleton<FullMoonMode>.Instance.FullMoonModeTimeRemaining = 0f;
		MonoBehaviourSingleton<FullMoonMode>.Instance.m_full_moon_mode_is_active.set_value(false);
		MonoBehaviourSingleton<FullMoonMode>.Instance.NearMissTriggeredThisSession = false;
		MonoBehaviourSingleton<FullMoonMode>.Instance.NearMissSpawnedSomething = false;
		MonoBehaviourSingleton<FullMoonMode>.Instance.m_full_moon_mode_badge_is_active.set_value(false);
	}

	public override FullMoonStateIDs get_state_name()
	{
		return FullMoonStateIDs.Inactive;
	}
}
