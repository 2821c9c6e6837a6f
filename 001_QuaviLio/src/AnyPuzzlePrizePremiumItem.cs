using UnityEngine;

/// <summary>
/// Premium Currency item that spawns a random puzzle prize for each machine
/// </summary>
public class AnyPuzzlePrizePremiumItem : PremiumItem
{
	public override int PremiumCurrencyBaseCost
	{
		get
		{
			// The cost comes from an A/B variable rather than a constant.
			return ABVariables.PREMIUM_CURRENCY_COST_ANY_PRIZE_BASE.Value;
		}
	}
	
	public override bool IsVideoAvailable 
	{
		get
		{
			// Video needs a cached ad and an open bonus-dialog placement.
			return MonoBehaviourSingleton<IncentiveManager>.Instance.IsCachedVideoAvailable && MonoBehaviourSingleton<IncentivizedInfo>.Instance.placement_available( IncentVideoPlacement.BonusDialog );
		}
	}

	/// <summary>
	/// Applies the effect of giving a random puzzle ablum card.
	/// </summary>
	public override void apply_effects()
	{
		// A spin on the puzzle machine can also spawn a random prize
		if ( !MonoBehaviourSingleton<PuzzleManager>.Instance.try_to_spawn_item_via_counter() )
		{
			// Uses the current machine, prize or treasure lines, and no fixed rarity.
			MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_random_prize( MachineProxy.CurrentMachine.Identifier, CollectionsManager.PrizeSpawnType.RewardPrizeSpawn, PrizeLineType.Prize | PrizeLineType.Treasure, Rarity.None );
			ActivationsLifetime++;
		}
	}

	/// <summary>
	/// Registers listeners for video complete and fail
	/// </summary>
	public override void init()
	{
		// Base init runs first, then the video listeners are added. OnDestroy removes them.
		base.init();
		IncentiveRewardAnyPuzzlePrize.on_video_complete_event += on_video_complete_listener;
		IncentiveRewardAnyPuzzlePrize.on_video_failed_event += on_video_failed_listener;
	}

	/// <summary>
	/// Removes listeners for video signals
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		IncentiveRewardAnyPuzzlePrize.on_video_complete_event -= on_video_complete_listener;
		IncentiveRewardAnyPuzzlePrize.on_video_failed_event -= on_video_failed_listener;
	}
}
