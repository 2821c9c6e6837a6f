/*
 * A premium item that drops a giant coin into play. Its cost comes from an AB variable, and it can
 * also be earned by watching a toast video. The popup name and folder are serialized fields, so a
 * scene can change them from the defaults below.
 */
using UnityEngine;

public class GiantCoinPremiumItem : PremiumItem
{
    [SerializeField] private string m_popup_name = "GiantCoin";
    [SerializeField] private string m_popup_directory_name = "OriginalMachine";

    public override int PremiumCurrencyBaseCost
    {
        get { return ABVariables.PREMIUM_CURRENCY_COST_GIANT_COIN.Value; }
    }

    public override bool IsVideoAvailable
    {
        get 
        {
            // Both a cached video and an available Toast placement are needed before the video
            // option is offered.
            return MonoBehaviourSingleton<IncentiveManager>.Instance.IsCachedVideoAvailable &&
                   MonoBehaviourSingleton<IncentivizedInfo>.Instance.placement_available(IncentVideoPlacement.Toast);
        }
    }

    public override void apply_effects()
    {
        Singleton<CoinEffectDropGiant>.Instance.apply();
        ActivationsLifetime++;
        // Uses the serialized popup fields, so the popup shown follows whatever the scene set.
        MonoBehaviourSingleton<PopupManager>.Instance.request_popup(true, PopupManager.PopupLocations.BottomLeft, m_popup_name, m_popup_directory_name);
    }

	public override void init()
	{
		base.init();
		// Video complete and failed events go to the base handlers and are removed again in
		// OnDestroy.
		IncentiveRewardGiantCoin.on_video_complete_event += on_video_complete_listener;
		IncentiveRewardGiantCoin.on_video_failed_event += on_video_failed_listener;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		IncentiveRewardGiantCoin.on_video_complete_event -= on_video_complete_listener;
		IncentiveRewardGiantCoin.on_video_failed_event -= on_video_failed_listener;
	}
}
