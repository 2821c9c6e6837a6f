/// <summary>
/// Adds a positive amount to the seasonal coin regen limit. It writes the amount to the named value
/// LevelRegenPopUp.Quantity, then requests the PlusOneRegenLimit popup.
/// </summary>
public class RewardSeasonalContentRegenLimit : RewardBase
{
	protected override void give_reward_internal(int reward_level = 0)
	{
		int reward_amount = get_reward_amount(reward_level);
		if ( reward_amount > 0 )
		{
			SeasonalContentManager.CoinRegenLimit += reward_amount;
			
			NamedValueRegistry.Root.set_int("LevelRegenPopUp.Quantity", reward_amount);
			PopupManager popup_manager = MonoBehaviourSingleton<PopupManager>.Instance;
			popup_manager.request_popup(false, PopupManager.PopupLocations.Center, "PlusOneRegenLimit", "Generic");
		}
	}
}
