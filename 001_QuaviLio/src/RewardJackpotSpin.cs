public class RewardJackpotSpin : RewardBase
{	
	protected override void give_reward_internal(int reward_level = 0)
	{
		// Only on jackpot platforms; elsewhere this reward does nothing.
		if (Platforms.IsJackpot)
		{
			int spin_count = get_reward_amount(reward_level);
			MonoBehaviourSingleton<JackpotSlotMachine>.Instance.add_spins(spin_count);
			// The camera moves at once, but spinning does not start immediately.
			MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.play_main_screen_to_slot_machine(false); //don't show spin immediately, but change camera right away
		}
	}
}
