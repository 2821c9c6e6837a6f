/*
 * Met only when this object carries a Coin whose group's crafting event grand prize is unlocked;
 * with no Coin it fails.
 */
using UnityEngine;

public class FeaturePrerequisiteCraftingEventCoinUnlocked : FeaturePrerequisite
{
	//----------------------------Public Interface----------------------------
	public override bool IsMet
	{
		get
		{
			Coin coin = GetComponent<Coin>();
			if (coin == null)
			{
				return false;
			}

			return CraftingEventManager.Instance.is_crafting_event_grand_prize_unlocked(coin.GroupId);
		}
	}
}
