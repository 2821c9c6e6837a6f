/*
 * Spends premium currency to raise a collection's prize tier from a dialog button. on_parameters
 * finds the collection by identifier. OnClick then picks the cost: the ABVariables value, or the
 * per-tier cost from TierRequirementsData when the prize-line refactor is on. If the player can
 * pay, it removes the currency with analytics data, unlocks the tiers, turns on the prize spawn
 * offer and, under the refactor, updates the UI tier and plays a fly-off animation. If not, it
 * opens the not-enough-currency dialog.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script will unlock the next prize tier for a collection.
/// </summary>
public class OnClickUpgradePrizeTier : OnClickBase, IDialogCallbacks
{
    private const PlayerResourceType PRIZE_TIER_RESOURCE = PlayerResourceType.PremiumCurrency;
    private Collection m_collection;
    
    /// <summary>
    /// If the player has premium currency, it will unlock the next prize tier for the collection.
    /// </summary>
    public void OnClick()
    {
        if (m_collection == null)
        {
            return;
        }

        // The default cost, used as is when the refactor is off.
        int cost = ABVariables.PREMIUM_CURRENCY_COST_PRIZE_LINE_TIER_UNLOCK.Value;

        if (CollectionsManager.Instance.PrizeLineRefactorEnabled)
        {
            // Tier is used as an index into TierRequirementsData, so a tier at or past its length
            // has no next upgrade. With 3 entries, tiers 0 to 2 have a cost and tier 3 returns
            // here.
            if (m_collection.Tier >= CollectionsManager.Instance.TierRequirementsData.Length)
            {
                return;
            }

            cost = CollectionsManager.Instance.TierRequirementsData[m_collection.Tier].PremiumUpgradeTierCost;
        }

        DialogBase dialog_base = DialogBase.find_dialog_base(gameObject);

        // spend dozer dollar
        if (PlayerResourceManager.Instance.has_amount(PRIZE_TIER_RESOURCE, cost))
        {
            string analytics_tag = "UpgradePrizeLineTier" + m_collection.PrizeLineIdentifier;
            // Outside the refactor the label is "1st" when TierLimit is 3 and "2nd" for any other
            // limit; under the refactor, Tier 1 gives "TierUpgrade2".
            string source = m_collection.TierLimit == 3 ? "1st" : "2nd";

            if (CollectionsManager.Instance.PrizeLineRefactorEnabled)
            {
                source = string.Format("TierUpgrade{0}", m_collection.Tier + 1);
            }

            PlayerResourceManager.Instance.remove_amount(PRIZE_TIER_RESOURCE, cost,
                PlayerResourceChangeType.UnlockPrizeLineTier, source, analytics_tag);

            // sfx
            Sound.Instance.play_sfx(Sound.SoundFX.TierUpgrade);

            // Saved before unlocking, so the fly-off animation starts from the tier the player
            // had.
            int oldTier = m_collection.Tier;
            m_collection.unlock_available_tiers();
            m_collection.IsPrizeSpawnOfferActive = true;

            if (CollectionsManager.Instance.PrizeLineRefactorEnabled)
            {
                CollectionsManagerUI.Instance.PrizeTier = m_collection.Tier;
                // play animation
                var prizeTierUpgradeUI = dialog_base.GetComponent<PrizeTierUpgradeUI>();
                if (prizeTierUpgradeUI != null)
                {
                    prizeTierUpgradeUI.play_fly_off(oldTier);
                }
            }
        }
        else
        {
            NotEnoughCurrencyDialogManager.Instance.open_not_enough_currency_dialog(
                NotEnoughCurrencyDialogManager.CurrencyType.Premium, "PrizeTierUpgrade",
                cost);
        }

        // Under the refactor the dialog stays open after both a purchase and a shortage.
        if (dialog_base != null && !CollectionsManager.Instance.PrizeLineRefactorEnabled)
        {
            DialogManager.Instance.close(dialog_base.gameObject);
        }
    }

    void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list)
    {
        object param;

        if (param_list.TryGetValue(DialogParamType.PrizeCollectionName, out param)
            && param is string)
        {
            string identifier = param as string;

            // An empty identifier leaves m_collection as it was; if it was never set, OnClick
            // returns at once.
            if (string.IsNullOrEmpty(identifier))
            {
                return;
            }

            m_collection = CollectionsManager.Instance.find_collection_by_identifier(identifier);
        }
    }

    void IDialogCallbacks.on_create()
    { }

    void IDialogCallbacks.on_destroy()
    { }

    void IDialogCallbacks.on_enable()
    { }

    void IDialogCallbacks.on_disable()
    { }

    void IDialogCallbacks.on_showing()
    { }

    void IDialogCallbacks.on_shown()
    { }

    void IDialogCallbacks.on_covering()
    { }

    void IDialogCallbacks.on_covered()
    { }

    void IDialogCallbacks.on_uncovering()
    { }

    void IDialogCallbacks.on_uncovered()
    { }

    void IDialogCallbacks.on_hiding()
    { }

    void IDialogCallbacks.on_hidden()
    { }
}
