/*
 * Sets up a video coin wall toast from A/B variables in Awake and gates it behind five conditions
 * in order: network connectivity, a cached video, an expired cooldown, an available toast
 * placement and a special item near the gutters. Each check returns false to block or null to
 * pass, so conditions_are_met stops at the first failing check and returns true only when all five
 * pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class BonusTestCoinWallVideo : BonusTest
{
	[SerializeField]
	protected ItemCollisionTracker[] m_item_colliders;

	protected override void Awake()
	{
		Duration = ABVariables.TOAST_COIN_WALL_VIDEO_DURATION.Value;
		DisplayCooldown = ABVariables.TOAST_COIN_WALL_VIDEO_DISPLAY_COOLDOWN.Value;
		Priority = ABVariables.TOAST_COIN_WALL_VIDEO_PRIORITY.Value;
		// This reads DisplayCooldown, so it must come after that assignment: a cooldown of 5 gives
		// -5, and with ToastCounter at 0 the gap of 5 means the cooldown has already expired.
		LastDisplayCountValue = -DisplayCooldown;
		m_show_conditionals = this.generate_show_conditionals();
	}

	public override List<ShowConditionalInfo> generate_show_conditionals()
	{
		// Evaluation stops at the first false, so the gutter scan runs only when every earlier
		// check returned null.
		return new List<ShowConditionalInfo>()
		{
			new ShowConditionalInfo
			(
				"Has Internet",
				"NetworkStateManager.isConnected",
				() =>
				{
					return !NetworkStateManager.isConnected ? (bool?)false : null;
				}
			),
			new ShowConditionalInfo
			(
				"Video Cached",
				"IncentiveManager.Instance.IsCachedVideoAvailable",
				() =>
				{
					return !IncentiveManager.Instance.IsCachedVideoAvailable ? (bool?)false : null;
				}
			),
			new ShowConditionalInfo
			(
				"Cooldown Expired",
				"IsCooldownExpired",
				() =>
				{
					return !IsCooldownExpired ? (bool?)false : null;
				}
			),
			new ShowConditionalInfo
			(
				"Toast Placement Available",
				"IncentivizedInfo.Instance.placement_available(IncentVideoPlacement.Toast)",
				() =>
				{
					return !IncentivizedInfo.Instance.placement_available(IncentVideoPlacement.Toast) ? (bool?)false : null;
				}
			),
			new ShowConditionalInfo
			(
				"Special Item Near Gutter",
				"Any Prize/Puzzle/NonBasicCoin within colliders near the side gutters",
				() =>
				{
					bool special_item_in_colliders = false;

					int count = m_item_colliders.Length;
					for (int i = 0; i < count; ++i)
					{
						int items_count = m_item_colliders[i].Items.Count;
						for( int j = 0; j < items_count; ++j )
						{
							var item = m_item_colliders[i].Items[j];
							if (item.SystemId == "Puzzle"
								|| item.SystemId == "Prize"
								|| ((item.SystemId == "Coin") && (item.GroupId != "Basic")))
							{
								special_item_in_colliders = true;
								break;
							}

							if( special_item_in_colliders )
							{
								break;
							}
						}
					}

					// With no trackers, or no Puzzle, Prize or non-Basic Coin among them, this
					// returns false and the toast is blocked.
					return !special_item_in_colliders ? (bool?)false : null;
				}
			)
		};
	}
}
