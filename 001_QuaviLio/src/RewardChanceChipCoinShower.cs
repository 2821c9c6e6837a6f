/*
 * Chance chip reward that drops a coin shower and shows a popup. The amount comes from the chance
 * chip bonus level through CurrentRewardAmount, not from reward_level. The jackpot variant passes
 * the giant drop as a callback to the shower and opens the jackpot popup. The plain variant opens
 * the shower popup and writes the amount into both of its labels.
 */
using UnityEngine;

public class RewardChanceChipCoinShower : RewardBase
{
	[SerializeField]
	private bool m_is_jackpot = false; //if true will drop the giant and use the jackpot popup instead
	
	public bool IsJackpot
	{
		get { return m_is_jackpot; }
	}

	public int CurrentRewardAmount
	{
		get
		{
			return get_reward_amount(BonusSystem.Instance.ChanceChipReward.Level);
		}
	}

	const string POPUP_SHOWER = "ChanceChipCoinShower";
	const string POPUP_JACKPOT = "ChanceChipJackpot";
	
	protected override void give_reward_internal(int reward_level = 0) 
	{	
		// Amounts of zero or less give nothing and show no popup.
		if ( CurrentRewardAmount <= 0 )
		{
			return;
		}

		if ( m_is_jackpot )
		{
			Singleton<CoinEffectShower>.Instance.apply(CurrentRewardAmount, Singleton<CoinEffectDropGiant>.Instance.apply_immediately, 6);
		}
		else
		{
			Singleton<CoinEffectShower>.Instance.apply(CurrentRewardAmount);
		}
				
		if ( m_is_jackpot )
		{			
			MonoBehaviourSingleton<PopupManager>.Instance.request_popup(true, PopupManager.PopupLocations.Center, POPUP_JACKPOT, "CasinoMachine");
		}
		else
		{
			GameObject popup = MonoBehaviourSingleton<PopupManager>.Instance.request_popup(true, PopupManager.PopupLocations.Center, POPUP_SHOWER, "CasinoMachine");
			if ( popup != null )
			{
				PopupChanceChip popup_chip = popup.GetComponent<PopupChanceChip>();
				if ( popup_chip != null )
				{
					popup_chip.RewardAmountLabel.text = CurrentRewardAmount.ToString();
					popup_chip.RewardAmountLabelShadow.text = CurrentRewardAmount.ToString();
				}
			}
		}
	}
}
