/*
 * A premium item that raises the current machine's coin walls. Its cost comes from an AB variable,
 * and it can also be earned by watching a toast video whose complete and failed events feed the
 * base listeners.
 */
using UnityEngine;

public class CoinWallsPremiumItem : PremiumItem
{
    public override int PremiumCurrencyBaseCost
    {
        get { return ABVariables.PREMIUM_CURRENCY_COST_COIN_WALL.Value; }
    }

    public override bool IsVideoAvailable
    {
        get
        {
            return MonoBehaviourSingleton<IncentiveManager>.Instance.IsCachedVideoAvailable &&
                MonoBehaviourSingleton<IncentivizedInfo>.Instance.placement_available(IncentVideoPlacement.Toast);
        }
    }

    public override void apply_effects()
    {
        //raise the coin walls.
        if (MachineProxy.HasCurrentMachine)
        {
            MachineProxy.CurrentMachine.raise_walls();
            ActivationsLifetime++;
        }

        MonoBehaviourSingleton<PopupManager>.Instance.request_popup(true, PopupManager.PopupLocations.BottomLeft, "CoinWalls", "OriginalMachine");
    }

	public override void init()
	{
		base.init();
		// These are added here and removed in OnDestroy after the base cleanup; calling init twice
		// would add each handler twice.
		IncentiveRewardCoinWall.on_video_complete_event += on_video_complete_listener;
		IncentiveRewardCoinWall.on_video_failed_event += on_video_failed_listener;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		IncentiveRewardCoinWall.on_video_complete_event -= on_video_complete_listener;
		IncentiveRewardCoinWall.on_video_failed_event -= on_video_failed_listener;
	}
}
