/// <summary>
/// Handles the ending state for full moon mode.
/// </summary>
public class FullMoonStateEnding : FullMoonState
{
	/// <summary>
	/// begin_state calls get_items_to_convert before it starts the coin and prize transform
	/// coroutines. It keeps the active flag set to true while they run, then plays the
	/// transition-out sound and returns the machine to standard lighting.
	/// </summary>
	public override void begin_state()
	{
		MonoBehaviourSingleton<FullMoonMode>.Instance.get_items_to_convert();
		MonoBehaviourSingleton<FullMoonMode>.Instance.m_full_moon_mode_is_active.set_value(true);
		CoroutineManager.Instance.start_coroutine(this, "full_moon_coin_transform", MonoBehaviourSingleton<FullMoonMode>.Instance.full_moon_coin_transform_coroutine());
		CoroutineManager.Instance.start_coroutine(this, "full_moon_prize_transform", MonoBehaviourSingleton<FullMoonMode>.Instance.full_moon_prize_transform_coroutine());
		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.HauntedFullMoonTransitionOut);
		MonoBehaviourSingleton<HauntedMachineAnimation>.Instance.play_effects(HauntedMachineEffectsType.StandardLighting);
	}

	/// <summary>
	/// On each update, after the base update, this checks IsConversionInProgress. Once the
	/// conversion has finished it moves to Inactive, so the Ending state lasts as long as the
	/// conversion does.
	/// </summary>
	public override void update(float delta_time)
	{
		base.update(delta_time);
		if (!MonoBehaviourSingleton<FullMoonMode>.Instance.IsConversionInProgress)
		{
			MonoBehaviourSingleton<FullMoonMode>.Instance.transition_to_state(FullMoonStateIDs.Inactive);
		}
	}

	public override FullMoonStateIDs get_state_name()
	{
		return FullMoonStateIDs.Ending;
	}
}
