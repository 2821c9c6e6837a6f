/*
 * Premium item that queues a prize line to spawn. Callers set the static identifier and rares flag
 * before use, and these two values drive both the cost lookup and the spawn request. init
 * subscribes the video reward listeners and OnDestroy removes the same pair.
 */
using UnityEngine;
using System;

public class PrizelineSpawnPremiumItem : PremiumItem
{
	public const string IDENTIFIER = "PrizelineSpawn";

	public static string CurrentPrizelineIdentifier
	{
		get;
		set;
	}

	public static bool ExcludeRares
	{
		get;
		set;
	}

	public override int PremiumCurrencyBaseCost
	{
		get
		{
			Collection coll = MonoBehaviourSingleton<CollectionsManager>.Instance.find_collection_by_identifier(CurrentPrizelineIdentifier);
			// Returns -1 when the lookup finds no collection for the current identifier.
			return coll != null ? coll.PrizelineSpawnPremiumCost : -1;	// Invalid
		}
	}

	public override bool IsVideoAvailable
	{
		// The video offer needs both a cached video and an open placement for this item.
		get { return MonoBehaviourSingleton<IncentiveManager>.Instance.IsCachedVideoAvailable && MonoBehaviourSingleton<IncentivizedInfo>.Instance.placement_available(IncentVideoPlacement.PrizelineSpawn); }
	}

	public override void apply_effects()
	{
		// With no identifier set, nothing is queued and the lifetime activation count stays
		// unchanged.
		if(!String.IsNullOrEmpty(CurrentPrizelineIdentifier))
		{
			MonoBehaviourSingleton<PrizelineSpawnEffect>.Instance.add_prizeline_to_spawn_list(PrizelineSpawnPremiumItem.CurrentPrizelineIdentifier, PrizelineSpawnPremiumItem.ExcludeRares);
			ActivationsLifetime++;
		}
	}

	public override void init()
	{
		base.init();
		IncentiveRewardPrizelineSpawn.on_video_complete_event += on_video_complete_listener;
		IncentiveRewardPrizelineSpawn.on_video_failed_event += on_video_failed_listener;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		IncentiveRewardPrizelineSpawn.on_video_complete_event -= on_video_complete_listener;
		// These removals mirror the subscriptions in init, so the static events keep no reference
		// to a destroyed item.
		IncentiveRewardPrizelineSpawn.on_video_failed_event -= on_video_failed_listener;
	}
}
