/*
 * Fills the Stats store with a snapshot of game state whenever Stats asks for an update, then
 * raises on_stats_updated_event. init subscribes to that request and initializes the prediction
 * models on this object and its children, so it must run once before any snapshot is wanted. Each
 * value is written under its RTPDataKey cast to int.
 */
using System.Collections.Generic;
using UnityEngine;

public class RealTimePredictionDataCollector : MonoBehaviourSingleton<RealTimePredictionDataCollector>
{
    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Static, and raised only after every value of a snapshot has been written, so listeners see a
    /// complete set.
    /// </summary>
    public static System.Action on_stats_updated_event = null;

    public void init()
    {
        Stats.on_update_requested_event += on_stats_update_requested_listener;

        // GetComponentsInChildren without an argument skips inactive objects, so models on
        // disabled objects are not initialized.
        RealTimePredictionModel[] models = GetComponentsInChildren<RealTimePredictionModel>();
        foreach (RealTimePredictionModel model in models)
        {
            model.init();
        }
    }

    void set_stat_data(RTPDataKey key, object obj)
    {
        Stats.set_value((int)key, obj);
    }

    void on_stats_update_requested_listener()
    {
        StopwatchHelper.Start("StatsManager on_update_requested Real Time Prediciton");

        set_stat_data(RTPDataKey.CurrentLevel, Progression.Instance.CurrentLevel);
        set_stat_data(RTPDataKey.CurrentLevelProgress, Progression.Instance.LevelProgressPercentage);
        set_stat_data(RTPDataKey.DropCoinsRemaining, CoinDropLimiter.Instance.NumAvailableIndicators);

        set_stat_data(RTPDataKey.Resources, PlayerResourceManager.Instance.get_positive_resources());

        // The order is shake level, then lifetime small, medium and large shake presses.
        set_stat_data(RTPDataKey.Shake, new int[] {
        (int)ShakeSystem.Instance.CurrentShakeLevel,
        Statistics.ShakePressesSmallLifetime,
        Statistics.ShakePressesMediumLifetime,
        Statistics.ShakePressesLargeLifetime});

        set_stat_data(RTPDataKey.BannerIsDisplayed, AdSystem.BannerVisible);
        set_stat_data(RTPDataKey.TapHereIsDispalyed, HUDManager.Instance.TapHereHidden);

        set_stat_data(RTPDataKey.BoardState, ItemStorage.Instance.get_all_item_counts());

        List<string> toast_list = MachineProxy.CurrentMachine.ActiveToasts;
        set_stat_data(RTPDataKey.Toasts, toast_list);

        set_stat_data(RTPDataKey.FortuneWheelUnlocked, SpinWheelManager.Instance.IsUnlocked);
        // With an unlock level of 10, a player at level 10 counts as unlocked.
        set_stat_data(RTPDataKey.ChipDozerUnlocked, Progression.Instance.CurrentLevel >= ABVariables.CHIP_DOZER_UNLOCK_LEVEL.Value);
        set_stat_data(RTPDataKey.CraftingUnlocked, CraftingManager.Instance.IsUnlocked);

        // The order is the current screen as an int, then the visible dialog.
        List<object> screenStateData = new List<object>();
        screenStateData.Add((int)Menus.CurrentScreen);
        screenStateData.Add(DialogManager.Instance.VisibleDialog);
        set_stat_data(RTPDataKey.ScreenState, screenStateData);

        set_stat_data(RTPDataKey.DailyQuests, DailyQuestManager.Instance.get_aggregate_quest_data());
        set_stat_data(RTPDataKey.Shop, ShopManager.Instance.get_shop_data());
        set_stat_data(RTPDataKey.RegenTimeRemaining, RegenManager.Instance.SecondsUntilNextRegen);

        set_stat_data(RTPDataKey.CraftingEvent, CraftingEventManager.Instance.get_event_data());
        set_stat_data(RTPDataKey.SeasonalEvent, SeasonalContentManager.Instance.get_event_data());

        set_stat_data(RTPDataKey.CoinsEarned, Statistics.CoinsEarnedLifetime);
        set_stat_data(RTPDataKey.CoinsDropped, Statistics.CoinsDroppedLifetime);
        set_stat_data(RTPDataKey.Items, Statistics.ItemsLifetimeData);

        // The order is premium and coin offerwalls completed, then premium and coins earned from
        // offerwalls.
        set_stat_data(RTPDataKey.OfferWalls, new int[] {
        Statistics.PremiumOfferwallsCompletedLifetime,
        Statistics.CoinOfferwallsCompletedLifetime,
        Statistics.PremiumEarnedOfferwallLifetime,
        Statistics.CoinsEarnedOfferwallLifetime});

        set_stat_data(RTPDataKey.VideosWatched, Statistics.VideoAdsCompletedLifetime);

        // The first entry adds starts and replays, so 3 starts and 2 replays give 5.
        set_stat_data(RTPDataKey.ScratchOff, new int[] {
        Statistics.ScratchOffStarts + Statistics.ScratchOffReplays,
        Statistics.ScratchOffTotalPoints,
        Statistics.ScratchOffPremiumSpentPlayOnLifetime,
        Statistics.ScratchOffPremiumSpentDoublePointsLifetime});

        set_stat_data(RTPDataKey.Prizelines, CollectionsManager.Instance.get_prizeline_data());

        set_stat_data(RTPDataKey.PrimaryCurrencyNonCollection, Statistics.NonCoinCollectionPrimaryCurrencyEarnedLifetime);
        set_stat_data(RTPDataKey.InterstitalsDisplayed, Statistics.InterstitialsDisplayedLifttime);

        // The order is the lifetime IAP count, then lifetime USD spent.
        List<object> iapData = new List<object>();
        iapData.Add(IAPManager.Instance.LifetimeIAPsCompleted);
        iapData.Add(IAPManager.Instance.LifetimeIAPUSDSpent);
        set_stat_data(RTPDataKey.IAPs, iapData);

        set_stat_data(RTPDataKey.RewardedChests, Statistics.RewardedChestsLifetimeData);

        // The stopwatch covers all the gathering but not the listeners called after it.
        StopwatchHelper.Stop("StatsManager on_update_requested Real Time Prediciton");

        if (on_stats_updated_event != null)
            on_stats_updated_event();
    }
}
