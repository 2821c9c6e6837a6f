/*
 * A premium item that triggers a coin shower. Its cost comes from an AB variable, and it can also
 * be earned by watching a toast video. On activation it applies the shower effect, counts the
 * activation and asks for a bottom-left popup.
 */
using UnityEngine;

public class CoinShowerPremiumItem : PremiumItem
{
    public override int PremiumCurrencyBaseCost
    {
        get { return ABVariables.PREMIUM_CURRENCY_COST_COIN_SHOWER.Value; }
    }

    /// <summary>
    /// A video is offered only when one is cached and the Toast placement is available; if either
    /// check fails, none is offered.
    /// </summary>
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
        Singleton<CoinEffectShower>.Instance.apply();
        ActivationsLifetime++;
        MonoBehaviourSingleton<PopupManager>.Instance.request_popup(true, PopupManager.PopupLocations.BottomLeft, "CoinShower", "OriginalMachine");
    }

    public override void init()
    {
        base.init();
        // Video results for this reward go to the base class listeners. OnDestroy removes the same
        // two handlers, so each init should be matched by one destroy.
        IncentiveRewardCoinShower.on_video_complete_event += on_video_complete_listener;
        IncentiveRewardCoinShower.on_video_failed_event += on_video_failed_listener;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        IncentiveRewardCoinShower.on_video_complete_event -= on_video_complete_listener;
        IncentiveRewardCoinShower.on_video_failed_event -= on_video_failed_listener;
    }
}
