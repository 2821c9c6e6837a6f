/*
 * Keeps a static set of gameplay counters, most of them in up to three scopes: since the last
 * level change, this session, and lifetime. init loads the persisted values through
 * SaveSystemHelper and then subscribes listeners to many game events, and those listeners bump the
 * matching counters in memory. save writes the counters back when Main raises its before-save
 * event and right after a level change zeroes the per-level counters. The ThisSession counters
 * have no save key, so they start at zero on every run. Dropped coins are held in a list until a
 * plow reaches full extension, and at that point the coins that fell in that push are tallied.
 */
using System;
using System.Collections.Generic;

public static class Statistics
{
    /// <summary>
    /// Save keys for the persisted counters. load and save both use each key, so a key must be
    /// changed in both places together. Renaming one makes the stored value unreachable, and the
    /// counter then starts from the default given in load.
    /// </summary>
    private const string TIME_LAST_LEVEL_CHANGE_SAVE_KEY = "Statistics::TimeLastLevelChange";
    private const string COINS_EARNED_THIS_LEVEL_SAVE_KEY = "Statistics::CoinsEarnedThisLevel";
    private const string COINS_EARNED_LIFETIME_SAVE_KEY = "Statistics::CoinsEarnedLifetime";
    private const string TOTAL_OFFERWALLS_COMPLETED_THIS_LEVEL_SAVE_KEY = "Statistics::OfferwallsCompletedThisLevel";
    private const string TOTAL_OFFERWALLS_COMPLETED_LIFETIME_SAVE_KEY = "Statistics::OfferwallsCompletedLifetime";
    private const string COIN_OFFERWALLS_COMPLETED_THIS_LEVEL_SAVE_KEY = "Statistics::CoinOfferwallsCompletedThisLevel";
    private const string COIN_OFFERWALLS_COMPLETED_LIFETIME_SAVE_KEY = "Statistics::CoinOfferwallsCompletedLifetime";
    private const string PREMIUM_OFFERWALLS_COMPLETED_THIS_LEVEL_SAVE_KEY = "Statistics::PremiumOfferwallsCompletedThisLevel";
    private const string PREMIUM_OFFERWALLS_COMPLETED_LIFETIME_SAVE_KEY = "Statistics::PremiumOfferwallsCompletedLifetime";
    private const string COINS_EARNED_OFFERWALL_THIS_LEVEL_SAVE_KEY = "Statistics::CoinsEarnedOfferwallThisLevel";
    private const string COINS_EARNED_OFFERWALL_LIFETIME_SAVE_KEY = "Statistics::CoinsEarnedOfferwallLifetime";
    private const string PREMIUM_EARNED_OFFERWALL_THIS_LEVEL_SAVE_KEY = "Statistics::PremiumEarnedOfferwallThisLevel";
    private const string PREMIUM_EARNED_OFFERWALL_LIFETIME_SAVE_KEY = "Statistics::PremiumEarnedOfferwallLifetime";
    private const string COINS_DROPPED_THIS_LEVEL_SAVE_KEY = "Statistics::CoinsDroppedThisLevel";
    private const string COINS_DROPPED_LIFETIME_SAVE_KEY = "Statistics::CoinsDroppedLifetime";
    /// <summary>
    /// init zeroes this counter when sGame.IsNewVersion is set, so it holds only the coins dropped
    /// since that reset.
    /// </summary>
    private const string COINS_DROPPED_THIS_VERSION_SAVE_KEY = "Statistics::CoinsDroppedThisVersion";
    private const string XP_EARNED_THIS_LEVEL_SAVE_KEY = "Statistics::XpEarnedThisLevel";
    private const string XP_EARNED_LIFETIME_SAVE_KEY = "Statistics::XpEarnedLifetime";
    private const string DOZER_DOLLARS_EARNED_THIS_LEVEL_SAVE_KEY = "Statistics::DozerDollarsEarnedThisLevel";
    private const string DOZER_DOLLARS_EARNED_LIFETIME_SAVE_KEY = "Statistics::DozerDollarsEarnedLifetime";
    private const string DOZER_DOLLARS_SPENT_THIS_LEVEL_SAVE_KEY = "Statistics::DozerDollarsSpentThisLevel";
    private const string DOZER_DOLLARS_SPENT_LIFETIME_SAVE_KEY = "Statistics::DozerDollarsSpentLifetime";
    private const string PRIZES_COLLECTED_THIS_LEVEL_SAVE_KEY = "Statistics::PrizesCollectedThisLevel";
    private const string PRIZES_COLLECTED_LIFETIME_SAVE_KEY = "Statistics::PrizesCollectedLifetime";
    private const string PRIZE_LINES_COMPLETED_THIS_LEVEL_SAVE_KEY = "Statistics::PrizeLinesCompletedThisLevel";
    private const string PRIZE_LINES_COMPLETED_LIFETIME_SAVE_KEY = "Statistics::PrizeLinesCompletedLifetime";
    private const string PURCHASES_COMPLETED_THIS_LEVEL_SAVE_KEY = "Statistics::PurchasesCompletedThisLevel";
    private const string PURCHASES_COMPLETED_LIFETIME_SAVE_KEY = "Statistics::PurchasesCompletedLifetime";
    private const string VIDEO_ADS_COMPLETED_THIS_LEVEL_SAVE_KEY = "Statistics::VideoAdsCompletedThisLevel";
    private const string VIDEO_ADS_COMPLETED_LIFETIME_SAVE_KEY = "Statistics::VideoAdsCompletedLifetime";
    private const string PUZZLE_BOARDS_COMPLETED_LIFETIME_SAVE_KEY = "Statistics::PuzzleBoardsCompletedLifetime";
    private const string COMMON_PRIZES_COLLECTED_LIFETIME_SAVE_KEY = "Statistics::CommonPrizesCollectedLifetime";
    private const string UNCOMMON_PRIZES_COLLECTED_LIFETIME_SAVE_KEY = "Statistics::UncommonPrizesCollectedLifetime";
    private const string RARE_PRIZES_COLLECTED_LIFETIME_SAVE_KEY = "Statistics::RarePrizesCollectedLifetime";
    private const string SUPER_RARE_PRIZES_COLLECTED_LIFETIME_SAVE_KEY = "Statistics::SuperRarePrizesCollectedLifetime";
    /// <summary>
    /// The counter behind this key grows by the coins spent with change type CoinDrop and is set
    /// back to zero when an ItemTypePrize is collected.
    /// </summary>
    private const string COINS_DROPPED_SINCE_LAST_RARE_PRIZE_SAVE_KEY = "Statistics::CoinsDroppedSinceLastRarePrize";
    /// <summary>
    /// Written as DateTime.ToString() text and read back through SaveSystemHelper.get_date, so the
    /// text must stay in a form get_date can read.
    /// </summary>
    private const string DATE_LAST_IAP_WAS_MADE_SAVE_KEY = "Statistics::DateLastIAPWasMade";
    private const string FULL_MOON_TIMES_BOUGHT_SAVE_KEY = "Statistics::FullMoonTimesBought";
    private const string SCRATCH_OFF_STARTS_SAVE_KEY = "Statistics::ScratchOffStarts";
    private const string SCRATCH_OFF_REPLAYS_SAVE_KEY = "Statistics::ScratchOffReplays";
    private const string SCRATCH_OFF_CHESTS_OPENED_SAVE_KEY = "Statistics::ScratchOffChestsOpened";
    private const string KOMPU_GACHA_COMMON_TREASURE_LIFETIME_SAVE_KEY = "Statistics::CommonTreasureLifetime";
    private const string KOMPU_GACHA_UNCOMMON_TREASURE_LIFETIME_SAVE_KEY = "Statistics::UncommonTreasureLifetime";
    private const string KOMPU_GACHA_RARE_TREASURE_LIFETIME_SAVE_KEY = "Statistics::RareTreasureLifetime";
    /// <summary>
    /// Prefix only. increase_puzzle_piece_guttered_total and get_puzzle_piece_guttered_total append
    /// the board id and then the piece id, which gives one save key per piece. These keys are read
    /// and written directly in storage and never go through load or save.
    /// </summary>
    private const string SPECIFIC_PUZZLE_PIECE_GUTTERED_SAVE_KEY = "Statistics::PuzzlePieceGutteredLifetime";
    private const string COIN_WALL_ACTIVATIONS_LIFETIME_SAVE_KEY = "Statistics::CoinWallActivationsLifetime";
    private const string SLOT_MINIGAME_CONSUMABLES_LIFETIME_SAVE_KEY = "Statistics::MiniGameConsumablesLifetime";
    private const string JACKPOT_SLOT_MACHINE_SPINS_EARNED_LIFETIME_SAVE_KEY = "Statistics::JackpotSlotMachineSpinsEarnedLifetime";
    private const string SPIN_WHEEL_SPINS_EARNED_LIFETIME_SAVE_KEY = "Statistics::SpinWheelSpinsEarnedLifetime";
    private const string SCRATCH_OFF_COINS_COLLECTED_LIFETIME_SAVE_KEY = "Statistics::ScratchOffCoinsCollectedLifetime";
    private const string SCRATCH_OFF_PREMIUM_SPENT_PLAY_ON_LIFETIME_SAVE_KEY = "Statistics::ScratchOffPremiumSpentPlayOnLifetime";
    private const string SCRATCH_OFF_PREMIUM_SPENT_DOUBLE_PTS_LIFETIME_SAVE_KEY = "Statistics::ScratchOffPremiumSpentDoublePointsLifetime";
    private const string SCRATCH_OFF_TOTAL_POINTS_LIFETIME_SAVE_KEY = "Statistics::ScratchOffTotalPointsLifetime";
    /// <summary>
    /// Per-plow-push buckets for one, two, three, four, and five or more coins that fell through in
    /// a single push. Each bucket is split into Normal and Low by
    /// COIN_DROPS_PER_PLOW_PUSH_LOW_THRESHOLD and kept both per level and for the lifetime.
    /// </summary>
    private const string ONE_COIN_DROPS_PER_PLOW_PUSH_NORMAL_THIS_LEVEL_SAVE_KEY = "Statistics::OneCoinDropsPerPlowPushNormalThisLevel";
    private const string TWO_COIN_DROPS_PER_PLOW_PUSH_NORMAL_THIS_LEVEL_SAVE_KEY = "Statistics::TwoCoinDropsPerPlowPushNormalThisLevel";
    private const string THREE_COIN_DROPS_PER_PLOW_PUSH_NORMAL_THIS_LEVEL_SAVE_KEY = "Statistics::ThreeCoinDropsPerPlowPushNormalThisLevel";
    private const string FOUR_COIN_DROPS_PER_PLOW_PUSH_NORMAL_THIS_LEVEL_SAVE_KEY = "Statistics::FourCoinDropsPerPlowPushNormalThisLevel";
    private const string FIVE_PLUS_COIN_DROPS_PER_PLOW_NORMAL_PUSH_THIS_LEVEL_SAVE_KEY = "Statistics::FivePlusCoinDropsPerPlowPushNormalThisLevel";
    private const string ONE_COIN_DROPS_PER_PLOW_PUSH_NORMAL_LIFETIME_SAVE_KEY = "Statistics::OneCoinDropsPerPlowPushNormalLifetime";
    private const string TWO_COIN_DROPS_PER_PLOW_PUSH_NORMAL_LIFETIME_SAVE_KEY = "Statistics::TwoCoinDropsPerPlowPushNormalLifetime";
    private const string THREE_COIN_DROPS_PER_PLOW_PUSH_NORMAL_LIFETIME_SAVE_KEY = "Statistics::ThreeCoinDropsPerPlowPushNormalLifetime";
    private const string FOUR_COIN_DROPS_PER_PLOW_PUSH_NORMAL_LIFETIME_SAVE_KEY = "Statistics::FourCoinDropsPerPlowPushNormalLifetime";
    private const string FIVE_PLUS_COIN_DROPS_PER_PLOW_NORMAL_PUSH_LIFETIME_SAVE_KEY = "Statistics::FivePlusCoinDropsPerPlowPushNormalLifetime";
    private const string ONE_COIN_DROPS_PER_PLOW_PUSH_LOW_THIS_LEVEL_SAVE_KEY = "Statistics::OneCoinDropsPerPlowPushLowThisLevel";
    private const string TWO_COIN_DROPS_PER_PLOW_PUSH_LOW_THIS_LEVEL_SAVE_KEY = "Statistics::TwoCoinDropsPerPlowPushLowThisLevel";
    private const string THREE_COIN_DROPS_PER_PLOW_PUSH_LOW_THIS_LEVEL_SAVE_KEY = "Statistics::ThreeCoinDropsPerPlowPushLowThisLevel";
    private const string FOUR_COIN_DROPS_PER_PLOW_PUSH_LOW_THIS_LEVEL_SAVE_KEY = "Statistics::FourCoinDropsPerPlowPushLowThisLevel";
    private const string FIVE_PLUS_COIN_DROPS_PER_PLOW_LOW_PUSH_THIS_LEVEL_SAVE_KEY = "Statistics::FivePlusCoinDropsPerPlowPushLowThisLevel";
    private const string ONE_COIN_DROPS_PER_PLOW_PUSH_LOW_LIFETIME_SAVE_KEY = "Statistics::OneCoinDropsPerPlowPushLowLifetime";
    private const string TWO_COIN_DROPS_PER_PLOW_PUSH_LOW_LIFETIME_SAVE_KEY = "Statistics::TwoCoinDropsPerPlowPushLowLifetime";
    private const string THREE_COIN_DROPS_PER_PLOW_PUSH_LOW_LIFETIME_SAVE_KEY = "Statistics::ThreeCoinDropsPerPlowPushLowLifetime";
    private const string FOUR_COIN_DROPS_PER_PLOW_PUSH_LOW_LIFETIME_SAVE_KEY = "Statistics::FourCoinDropsPerPlowPushLowLifetime";
    private const string FIVE_PLUS_COIN_DROPS_PER_PLOW_LOW_PUSH_LIFETIME_SAVE_KEY = "Statistics::FivePlusCoinDropsPerPlowPushLowLifetime";
    private const string SHAKE_PRESSES_SMALL_LIFETIME_SAVE_KEY = "Statistics::ShakePressesSmallLifetime";
    private const string SHAKE_PRESSES_MEDIUM_LIFETIME_SAVE_KEY = "Statistics::ShakePressesMediumLifetime";
    private const string SHAKE_PRESSES_LARGE_LIFETIME_SAVE_KEY = "Statistics::ShakePressesLargeLifetime";
    private const string INTERSTITIALS_DISPLAYED_LIFETIME_SAVE_KEY = "Statistics::InterstitialsDisplayedLifttime";
    /// <summary>
    /// The premium history is stored as one string, with the entries joined by '|'. Empty pieces
    /// are skipped when it is loaded.
    /// </summary>
    private const string PREMIUM_CURRENCY_HISTORY_SAVE_KEY = "Statistics::PremiumCurrencyHistory";
    private const string NON_COIN_COLLECTION_PRIMARY_CURRENCY_EARNED_LIFETIME_SAVE_KEY = "Statistics::NonCoinCollectionPrimaryCurrencyEarnedLifetime";
    /// <summary>
    /// Primary-currency balance at or below which a plow push counts as Low. With a balance of 5
    /// the push goes into the Low buckets, and with 6 it goes into the Normal buckets.
    /// </summary>
    private const int COIN_DROPS_PER_PLOW_PUSH_LOW_THRESHOLD = 5;

    /// <summary>
    /// Item data is stored under Item1.Actions.Lifetime, Item2.Actions.Lifetime and so on, numbered
    /// from 1. Each value has the form "id,collected,guttered". load_item_action_data stops at the
    /// first missing number.
    /// </summary>
    private const string ITEM_ACTIONS_LIFETIME_FORMAT_KEY = "Item{0}.Actions.Lifetime";
    /// <summary>
    /// Position of each count inside an item's List&lt;int&gt;. The collected count comes first and
    /// the guttered count second, which matches the stored order after the id.
    /// </summary>
    private const int ITEM_COLLECTED_INDEX = 0;
    private const int ITEM_GUTTERED_INDEX = 1;
    /// <summary>
    /// Chest counts are stored under RewardedChests1.Opened.Lifetime and onward. Each value has the
    /// form "source.chest_type,count" and is read back with the same walk-until-missing scheme used
    /// for items.
    /// </summary>
    private const string REWARDED_CHESTS_OPENED_LFETIME_FORMAT_KEY = "RewardedChests{0}.Opened.Lifetime";

    /// <summary>
    /// Fixed length of PremiumCurrencyHistory. Once the array is full, each new entry pushes the
    /// oldest one out.
    /// </summary>
    private const int MAX_NUM_HISTORY = 100;

    /// <summary>
    /// The arguments are the delta, the change type name, the premium balance at the time of
    /// logging, and DateTime.Now. The earned template adds the "+" sign itself. The spent template
    /// needs no sign because a negative delta already formats with its minus, for example "-20 on X
    /// [...]".
    /// </summary>
    private const string PREMIUM_CURRENCY_TEMPLATE_EARNED = "+{0} from {1} [{2}] Time: {3}";
    private const string PREMIUM_CURRENCY_TEMPLATE_SPENT = "{0} on {1} [{2}] Time: {3}";

    /// <summary>
    /// Raised before the per-level counters are zeroed. Handlers therefore still see the totals of
    /// the level that just ended.
    /// </summary>
    public static event System.Action on_level_changed_event = null;

    /// <summary>
    /// Taken from SessionManager.TotalSecondsInGame when the level changes, and persisted as a
    /// float.
    /// </summary>
    public static float TimeLastLevelChanged { get; private set; }

    public static int CoinsEarnedThisLevel { get; private set; }

    /// <summary>
    /// Session counters like this one are never loaded or saved, so they count only from the start
    /// of the current run.
    /// </summary>
    public static int CoinsEarnedThisSession { get; private set; }

    public static int CoinsEarnedLifetime { get; private set; }

    public static int TotalOfferwallsCompletedThisLevel { get; private set; }

    public static int TotalOfferwallsCompletedThisSession { get; private set; }

    public static int TotalOfferwallsCompletedLifetime { get; private set; }

    public static int CoinOfferwallsCompletedThisLevel { get; private set; }

    public static int CoinOfferwallsCompletedThisSession { get; private set; }

    public static int CoinOfferwallsCompletedLifetime { get; private set; }

    public static int PremiumOfferwallsCompletedThisLevel { get; private set; }

    public static int PremiumOfferwallsCompletedThisSession { get; private set; }

    public static int PremiumOfferwallsCompletedLifetime { get; private set; }

    public static int CoinsEarnedOfferwallThisLevel { get; private set; }

    public static int CoinsEarnedOfferwallThisSession { get; private set; }

    public static int CoinsEarnedOfferwallLifetime { get; private set; }

    public static int CoinsDroppedThisLevel { get; private set; }

    public static int CoinsDroppedThisSession { get; private set; }

    public static int CoinsDroppedLifetime { get; private set; }

    /// <summary>
    /// Persisted like the lifetime counters, but init zeroes it when the game reports a new
    /// version.
    /// </summary>
    public static int CoinsDroppedThisVersion { get; private set; }

    public static int XpEarnedThisLevel { get; private set; }

    public static int XpEarnedThisSession { get; private set; }

    public static int XpEarnedLifetime { get; private set; }

    public static int DozerDollarsEarnedThisLevel { get; private set; }

    public static int DozerDollarsEarnedThisSession { get; private set; }

    public static int DozerDollarsEarnedLifetime { get; private set; }

    public static int DozerDollarsSpentThisLevel { get; private set; }

    public static int DozerDollarsSpentThisSession { get; private set; }

    public static int DozerDollarsSpentLifetime { get; private set; }

    public static int PremiumEarnedOfferwallThisLevel { get; private set; }

    public static int PremiumEarnedOfferwallThisSession { get; private set; }

    public static int PremiumEarnedOfferwallLifetime { get; private set; }

    public static int PrizesCollectedThisLevel { get; private set; }

    public static int PrizesCollectedThisSession { get; private set; }

    public static int PrizesCollectedLifetime { get; private set; }

    public static int PrizeLinesCompletedThisLevel { get; private set; }

    public static int PrizeLinesCompletedThisSession { get; private set; }

    public static int PrizeLinesCompletedLifetime { get; private set; }

    public static int PurchasesCompletedThisLevel { get; private set; }

    public static int PurchasesCompletedThisSession { get; private set; }

    public static int PurchasesCompletedLifetime { get; private set; }

    public static int VideoAdsCompletedThisLevel { get; private set; }

    public static int VideoAdsCompletedThisSession { get; private set; }

    public static int VideoAdsCompletedLifetime { get; private set; }

    public static int PuzzleBoardsCompletedLifetime { get; private set; }

    public static int CommonPrizesEverCollected { get; private set; }

    public static int UncommonPrizesEverCollected { get; private set; }

    public static int RarePrizesEverCollected { get; private set; }

    public static int SuperRarePrizesEverCollected { get; private set; }

    /// <summary>
    /// Increased by the number of coins spent with change type CoinDrop.
    /// on_prize_collected_listener sets it back to zero whenever the prize is an ItemTypePrize.
    /// </summary>
    public static int CoinsDroppedSinceLastRarePrize { get; private set; }

    /// <summary>
    /// When no saved date exists, load seeds this with GCDateTime.Now.
    /// on_purchase_successful_listener sets it on every successful purchase.
    /// </summary>
    public static DateTime TimeLastIAPWasMade { get; private set; }

    /// <summary>
    /// Loaded, saved, and hooked to FullMoonMode only when Platforms.IsHaunted is true. On other
    /// platforms it stays at zero.
    /// </summary>
    public static int FullMoonTimesBought { get; private set; }

    public static int ScratchOffStarts { get; private set; }

    public static int ScratchOffReplays { get; private set; }

    public static int ScratchOffChestsOpened { get; private set; }

    public static int ScratchOffTotalPoints { get; private set; }

    public static int CommonTreasureCollectedLifetime { get; private set; }

    public static int UncommonTreasureCollectedLifetime { get; private set; }

    public static int RareTreasureCollectedLifetime { get; private set; }

    public static int CoinWallActivationsLifetime { get; private set; }

    public static int SlotMiniGameConsumablesLifetime { get; private set; }

    public static int JackpotSlotMachineSpinsEarnedLifetime { get; private set; }

    public static int SpinWheelSpinsEarnedLifetime { get; private set; }

    public static int ScratchOffCoinsCollectedLifetime { get; private set; }

    public static int ScratchOffPremiumSpentPlayOnLifetime { get; private set; }

    public static int ScratchOffPremiumSpentDoublePointsLifetime { get; private set; }

    public static int OneCoinDropsPerPlowPushNormalThisLevel { get; private set; }

    public static int TwoCoinDropsPerPlowPushNormalThisLevel { get; private set; }

    public static int ThreeCoinDropsPerPlowPushNormalThisLevel { get; private set; }

    public static int FourCoinDropsPerPlowPushNormalThisLevel { get; private set; }

    public static int FivePlusCoinDropsPerPlowPushNormalThisLevel { get; private set; }

    public static int OneCoinDropsPerPlowPushNormalLifetime { get; private set; }

    public static int TwoCoinDropsPerPlowPushNormalLifetime { get; private set; }

    public static int ThreeCoinDropsPerPlowPushNormalLifetime { get; private set; }

    public static int FourCoinDropsPerPlowPushNormalLifetime { get; private set; }

    public static int FivePlusCoinDropsPerPlowPushNormalLifetime { get; private set; }

    public static int OneCoinDropsPerPlowPushLowThisLevel { get; private set; }

    public static int TwoCoinDropsPerPlowPushLowThisLevel { get; private set; }

    public static int ThreeCoinDropsPerPlowPushLowThisLevel { get; private set; }

    public static int FourCoinDropsPerPlowPushLowThisLevel { get; private set; }

    public static int FivePlusCoinDropsPerPlowPushLowThisLevel { get; private set; }

    public static int OneCoinDropsPerPlowPushLowLifetime { get; private set; }

    public static int TwoCoinDropsPerPlowPushLowLifetime { get; private set; }

    public static int ThreeCoinDropsPerPlowPushLowLifetime { get; private set; }

    public static int FourCoinDropsPerPlowPushLowLifetime { get; private set; }

    public static int FivePlusCoinDropsPerPlowPushLowLifetime { get; private set; }

    public static int ShakePressesSmallLifetime { get; private set; }

    public static int ShakePressesMediumLifetime { get; private set; }

    public static int ShakePressesLargeLifetime { get; private set; }

    /// <summary>
    /// Incremented each time AdSystem raises its interstitial-dismissed event.
    /// </summary>
    public static int InterstitialsDisplayedLifttime { get; private set; }

    /// <summary>
    /// Sums positive primary-currency deltas from every change type except ItemCoin and NONE.
    /// </summary>
    public static int NonCoinCollectionPrimaryCurrencyEarnedLifetime { get; private set; }

    /// <summary>
    /// Always MAX_NUM_HISTORY slots long, with the oldest entry at index 0. Slots that have not
    /// been filled yet are null.
    /// </summary>
    public static string[] PremiumCurrencyHistory { get; private set; }

    /// <summary>
    /// Returns the live dictionary, not a copy. Any change a caller makes here is written out by
    /// the next save.
    /// </summary>
    public static Dictionary<string, List<int>> ItemsLifetimeData
    {
        get { return s_items_lifetime_data; }
    }

    /// <summary>
    /// Next slot to write in PremiumCurrencyHistory. load advances it past the restored entries.
    /// Once it reaches MAX_NUM_HISTORY - 1 it stays there, and new entries shift the array instead.
    /// </summary>
    private static int s_currency_premium_history_index = 0;

    /// <summary>
    /// Set by init so that a second call does not load again or subscribe every listener a second
    /// time. Subscribing twice would count each event twice.
    /// </summary>
    private static bool s_init_called = false;

    /// <summary>
    /// Coins reported by CoinDropSystem that have not yet been matched to a plow push.
    /// on_plow_fully_extended_listener removes the coins that fell and any null entries.
    /// on_before_coin_converted_listener swaps a tracked coin for its replacement.
    /// </summary>
    private static List<Coin> s_dropped_coins = new List<Coin>();

    /// <summary>
    /// Maps an item's ItemCollectableID text to its [collected, guttered] counts.
    /// </summary>
    private static Dictionary<string, List<int>> s_items_lifetime_data = new Dictionary<string, List<int>>();
    /// <summary>
    /// Maps "source.chest_type" to the number of times that chest was opened.
    /// </summary>
    private static Dictionary<string, int> s_rewarded_chests_lifetime_data = new Dictionary<string, int>();

    /// <summary>
    /// Returns the live dictionary. The counts in it are saved by save_rewarded_chests_data.
    /// </summary>
    public static Dictionary<string, int> RewardedChestsLifetimeData
    {
        get { return s_rewarded_chests_lifetime_data; }
    }

    /// <summary>
    /// Loads the saved counters first and subscribes afterwards, so events raised after this point
    /// add onto the loaded totals rather than being overwritten by them. The ItemCollector
    /// singleton and PlayerResourceManager must both exist by the time this runs, because init and
    /// load use them.
    /// </summary>
    public static void init()
    {
        // Repeated calls return here and skip the second load and the duplicate subscriptions.
        if (s_init_called)
        {
            return;
        }
        StopwatchHelper.Start("");
        s_init_called = true;
        // Must run before the subscriptions below. An event handled before the load would be lost
        // when load assigns the saved values.
        load();
        Main.on_before_save_event += on_before_save_listener;
        Progression.on_level_change_event += on_level_change_listener;
        PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;
        CoinDropSystem.coin_drop_event += on_coin_dropped_listener;
        Progression.on_xp_changed_event += on_xp_changed_listener;
        CollectionsManager.on_prize_collected_event += on_prize_collected_listener;
        Collection.on_prize_bonus_level_changed_event += on_prize_bonus_level_changed_listener;
        IAPManager.on_purchase_successful_event += on_purchase_successful_listener;
        IncentiveManager.on_video_complete_event += on_video_complete_listener;
        PuzzleManager.on_puzzle_board_completed_event += on_puzzle_board_completed_listener;
        KompuGacha.on_treasure_collected_event += on_kompu_gacha_treasure_collected_listener;
        CoinWall.coin_wall_activated_event += on_coin_wall_activated_listener;
        PuzzleManager.on_puzzle_piece_guttered_event += on_puzzle_piece_guttered_listener;
        MiniGame.on_consumables_gained_event += on_slot_minigame_consumables_gained_listener;
        JackpotSlotMachine.on_jackpot_slot_machine_spins_changed_event += on_jackpot_slot_machine_spins_earned_listener;
        Plow.on_plow_fully_extended_event += on_plow_fully_extended_listener;
        CoinConverter.on_before_coin_converted_event += on_before_coin_converted_listener;
        ShakeSystem.on_shake_applied_event += on_shake_applied_listener;
        AdSystem.OnInterstitialDismissedEvent += on_interstitial_finished;
        // Reaches ItemCollector through its Singleton instance, so that instance has to be
        // available when init is called.
        Singleton<ItemCollector>.Instance.on_item_collected_event += on_item_collected_listener;
        Singleton<ItemCollector>.Instance.on_item_guttered_event += on_item_guttered_listener;
        RewardedChestManager.on_open_chest_clicked_event += on_rewarded_chest_opened_listener;
        ScratchOffManager.on_scratch_off_played_event += on_scratch_off_played_listener;
        ScratchOffManager.on_scratch_off_chest_collected_event += on_scratch_off_chest_collected_listener;

        // The full-moon counter is only tracked where Platforms.IsHaunted is set, which matches
        // the same check in load and save.
        if (Platforms.IsHaunted)
        {
            FullMoonMode.on_full_moon_time_purchased_event += on_full_moon_time_purchased_listener;
        }

        // Zeroes only the in-memory value. The stored value changes on the next save.
        if (sGame.IsNewVersion)
        {
            Statistics.CoinsDroppedThisVersion = 0;
        }
        StopwatchHelper.Stop("");
    }

    /// <summary>
    /// Raises on_level_changed_event first, then records the level-change time and zeroes every
    /// ThisLevel counter, including all the per-plow-push ThisLevel buckets. Lifetime and session
    /// counters are left as they are.
    /// </summary>
    private static void on_level_change_listener(int current_level, int previous_level)
    {
        // Subscribers run before the reset below, so they still read the finished level's
        // counters.
        if (on_level_changed_event != null)
        {
            on_level_changed_event();
        }
        // The game-time clock of SessionManager, not wall-clock time.
        TimeLastLevelChanged = SessionManager.TotalSecondsInGame;
        CoinsEarnedThisLevel = 0;
        TotalOfferwallsCompletedThisLevel = 0;
        CoinOfferwallsCompletedThisLevel = 0;
        PremiumOfferwallsCompletedThisLevel = 0;
        CoinsEarnedOfferwallThisLevel = 0;
        PremiumEarnedOfferwallThisLevel = 0;
        CoinsDroppedThisLevel = 0;
        XpEarnedThisLevel = 0;
        DozerDollarsEarnedThisLevel = 0;
        DozerDollarsSpentThisLevel = 0;
        PrizesCollectedThisLevel = 0;
        PrizeLinesCompletedThisLevel = 0;
        PurchasesCompletedThisLevel = 0;
        VideoAdsCompletedThisLevel = 0;
        OneCoinDropsPerPlowPushNormalThisLevel = 0;
        TwoCoinDropsPerPlowPushNormalThisLevel = 0;
        ThreeCoinDropsPerPlowPushNormalThisLevel = 0;
        FourCoinDropsPerPlowPushNormalThisLevel = 0;
        FivePlusCoinDropsPerPlowPushNormalThisLevel = 0;
        OneCoinDropsPerPlowPushLowThisLevel = 0;
        TwoCoinDropsPerPlowPushLowThisLevel = 0;
        ThreeCoinDropsPerPlowPushLowThisLevel = 0;
        FourCoinDropsPerPlowPushLowThisLevel = 0;
        FivePlusCoinDropsPerPlowPushLowThisLevel = 0;
        // Saves at once so the zeroed per-level values are stored without waiting for Main's next
        // before-save event.
        save();
    }

    /// <summary>
    /// Reads each persisted counter with a default of zero where none is stored. The exceptions are
    /// TimeLastIAPWasMade, which defaults to now, and the spin-wheel counter, which defaults to the
    /// current spin balance. load then rebuilds the premium history array and the item and chest
    /// dictionaries.
    /// </summary>
    private static void load()
    {
        TimeLastLevelChanged = SaveSystemHelper.get_float(TIME_LAST_LEVEL_CHANGE_SAVE_KEY, 0.0f);
        CoinsEarnedThisLevel = SaveSystemHelper.get_int(COINS_EARNED_THIS_LEVEL_SAVE_KEY, 0);
        CoinsEarnedLifetime = SaveSystemHelper.get_int(COINS_EARNED_LIFETIME_SAVE_KEY, 0);
        TotalOfferwallsCompletedThisLevel = SaveSystemHelper.get_int(TOTAL_OFFERWALLS_COMPLETED_THIS_LEVEL_SAVE_KEY, 0);
        TotalOfferwallsCompletedLifetime = SaveSystemHelper.get_int(TOTAL_OFFERWALLS_COMPLETED_LIFETIME_SAVE_KEY, 0);
        CoinOfferwallsCompletedThisLevel = SaveSystemHelper.get_int(COIN_OFFERWALLS_COMPLETED_THIS_LEVEL_SAVE_KEY, 0);
        CoinOfferwallsCompletedLifetime = SaveSystemHelper.get_int(COIN_OFFERWALLS_COMPLETED_LIFETIME_SAVE_KEY, 0);
        PremiumOfferwallsCompletedThisLevel = SaveSystemHelper.get_int(PREMIUM_OFFERWALLS_COMPLETED_THIS_LEVEL_SAVE_KEY, 0);
        PremiumOfferwallsCompletedLifetime = SaveSystemHelper.get_int(PREMIUM_OFFERWALLS_COMPLETED_LIFETIME_SAVE_KEY, 0);
        CoinsEarnedOfferwallThisLevel = SaveSystemHelper.get_int(COINS_EARNED_OFFERWALL_THIS_LEVEL_SAVE_KEY, 0);
        CoinsEarnedOfferwallLifetime = SaveSystemHelper.get_int(COINS_EARNED_OFFERWALL_LIFETIME_SAVE_KEY, 0);
        PremiumEarnedOfferwallThisLevel = SaveSystemHelper.get_int(PREMIUM_EARNED_OFFERWALL_THIS_LEVEL_SAVE_KEY, 0);
        PremiumEarnedOfferwallLifetime = SaveSystemHelper.get_int(PREMIUM_EARNED_OFFERWALL_LIFETIME_SAVE_KEY, 0);
        CoinsDroppedThisLevel = SaveSystemHelper.get_int(COINS_DROPPED_THIS_LEVEL_SAVE_KEY, 0);
        CoinsDroppedLifetime = SaveSystemHelper.get_int(COINS_DROPPED_LIFETIME_SAVE_KEY, 0);
        CoinsDroppedThisVersion = SaveSystemHelper.get_int(COINS_DROPPED_THIS_VERSION_SAVE_KEY, 0);
        XpEarnedThisLevel = SaveSystemHelper.get_int(XP_EARNED_THIS_LEVEL_SAVE_KEY, 0);
        XpEarnedLifetime = SaveSystemHelper.get_int(XP_EARNED_LIFETIME_SAVE_KEY, 0);
        DozerDollarsEarnedThisLevel = SaveSystemHelper.get_int(DOZER_DOLLARS_EARNED_THIS_LEVEL_SAVE_KEY, 0);
        DozerDollarsEarnedLifetime = SaveSystemHelper.get_int(DOZER_DOLLARS_EARNED_LIFETIME_SAVE_KEY, 0);
        DozerDollarsSpentThisLevel = SaveSystemHelper.get_int(DOZER_DOLLARS_SPENT_THIS_LEVEL_SAVE_KEY, 0);
        DozerDollarsSpentLifetime = SaveSystemHelper.get_int(DOZER_DOLLARS_SPENT_LIFETIME_SAVE_KEY, 0);
        PrizesCollectedThisLevel = SaveSystemHelper.get_int(PRIZES_COLLECTED_THIS_LEVEL_SAVE_KEY, 0);
        PrizesCollectedLifetime = SaveSystemHelper.get_int(PRIZES_COLLECTED_LIFETIME_SAVE_KEY, 0);
        PrizeLinesCompletedThisLevel = SaveSystemHelper.get_int(PRIZE_LINES_COMPLETED_THIS_LEVEL_SAVE_KEY, 0);
        PrizeLinesCompletedLifetime = SaveSystemHelper.get_int(PRIZE_LINES_COMPLETED_LIFETIME_SAVE_KEY, 0);
        PurchasesCompletedThisLevel = SaveSystemHelper.get_int(PURCHASES_COMPLETED_THIS_LEVEL_SAVE_KEY, 0);
        PurchasesCompletedLifetime = SaveSystemHelper.get_int(PURCHASES_COMPLETED_LIFETIME_SAVE_KEY, 0);
        VideoAdsCompletedThisLevel = SaveSystemHelper.get_int(VIDEO_ADS_COMPLETED_THIS_LEVEL_SAVE_KEY, 0);
        VideoAdsCompletedLifetime = SaveSystemHelper.get_int(VIDEO_ADS_COMPLETED_LIFETIME_SAVE_KEY, 0);
        PuzzleBoardsCompletedLifetime = SaveSystemHelper.get_int(PUZZLE_BOARDS_COMPLETED_LIFETIME_SAVE_KEY, 0);
        CommonPrizesEverCollected = SaveSystemHelper.get_int(COMMON_PRIZES_COLLECTED_LIFETIME_SAVE_KEY, 0);
        UncommonPrizesEverCollected = SaveSystemHelper.get_int(UNCOMMON_PRIZES_COLLECTED_LIFETIME_SAVE_KEY, 0);
        RarePrizesEverCollected = SaveSystemHelper.get_int(RARE_PRIZES_COLLECTED_LIFETIME_SAVE_KEY, 0);
        SuperRarePrizesEverCollected = SaveSystemHelper.get_int(SUPER_RARE_PRIZES_COLLECTED_LIFETIME_SAVE_KEY, 0);
        CoinsDroppedSinceLastRarePrize = SaveSystemHelper.get_int(COINS_DROPPED_SINCE_LAST_RARE_PRIZE_SAVE_KEY, 0);
        // With no saved date, the last purchase time defaults to the moment the game loads.
        TimeLastIAPWasMade = SaveSystemHelper.get_date(DATE_LAST_IAP_WAS_MADE_SAVE_KEY, GCDateTime.Now);
        CommonTreasureCollectedLifetime = SaveSystemHelper.get_int(KOMPU_GACHA_COMMON_TREASURE_LIFETIME_SAVE_KEY, 0);
        UncommonTreasureCollectedLifetime = SaveSystemHelper.get_int(KOMPU_GACHA_UNCOMMON_TREASURE_LIFETIME_SAVE_KEY, 0);
        RareTreasureCollectedLifetime = SaveSystemHelper.get_int(KOMPU_GACHA_RARE_TREASURE_LIFETIME_SAVE_KEY, 0);
        CoinWallActivationsLifetime = SaveSystemHelper.get_int(COIN_WALL_ACTIVATIONS_LIFETIME_SAVE_KEY, 0);
        SlotMiniGameConsumablesLifetime = SaveSystemHelper.get_int(SLOT_MINIGAME_CONSUMABLES_LIFETIME_SAVE_KEY, 0);
        JackpotSlotMachineSpinsEarnedLifetime = SaveSystemHelper.get_int(JACKPOT_SLOT_MACHINE_SPINS_EARNED_LIFETIME_SAVE_KEY, 0);
        // Falls back to the player's current SpinWheelSpins amount, so a player with no stored
        // value starts with the spins they hold. This makes load depend on PlayerResourceManager
        // being ready.
        SpinWheelSpinsEarnedLifetime = SaveSystemHelper.get_int(SPIN_WHEEL_SPINS_EARNED_LIFETIME_SAVE_KEY, MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.SpinWheelSpins));
        ScratchOffCoinsCollectedLifetime = SaveSystemHelper.get_int(SCRATCH_OFF_COINS_COLLECTED_LIFETIME_SAVE_KEY, 0);
        ScratchOffPremiumSpentPlayOnLifetime = SaveSystem.get_int(SCRATCH_OFF_PREMIUM_SPENT_PLAY_ON_LIFETIME_SAVE_KEY, 0);
        ScratchOffPremiumSpentDoublePointsLifetime = SaveSystem.get_int(SCRATCH_OFF_PREMIUM_SPENT_DOUBLE_PTS_LIFETIME_SAVE_KEY, 0);
        ShakePressesSmallLifetime = SaveSystemHelper.get_int(SHAKE_PRESSES_SMALL_LIFETIME_SAVE_KEY, 0);
        ShakePressesMediumLifetime = SaveSystemHelper.get_int(SHAKE_PRESSES_MEDIUM_LIFETIME_SAVE_KEY, 0);
        ShakePressesLargeLifetime = SaveSystemHelper.get_int(SHAKE_PRESSES_LARGE_LIFETIME_SAVE_KEY, 0);
        InterstitialsDisplayedLifttime = SaveSystemHelper.get_int(INTERSTITIALS_DISPLAYED_LIFETIME_SAVE_KEY, 0);
        NonCoinCollectionPrimaryCurrencyEarnedLifetime = SaveSystemHelper.get_int(NON_COIN_COLLECTION_PRIMARY_CURRENCY_EARNED_LIFETIME_SAVE_KEY, 0);

        // A fresh array of MAX_NUM_HISTORY slots. Restored entries are packed from index 0.
        PremiumCurrencyHistory = new string[MAX_NUM_HISTORY];
        // save joins all slots with '|', null slots included, and those become empty pieces. For
        // example "a|b||" restores "a" and "b" into slots 0 and 1 and leaves the index at 2.
        string full_history = SaveSystem.get_string(PREMIUM_CURRENCY_HISTORY_SAVE_KEY, "");
        foreach (string history in full_history.Split('|'))
        {
            if (!string.IsNullOrEmpty(history))
            {
                PremiumCurrencyHistory[s_currency_premium_history_index++] = history;
            }
        }
        // Only loaded on the platform where the FullMoonMode listener is subscribed.
        if (Platforms.IsHaunted)
        {
            FullMoonTimesBought = SaveSystemHelper.get_int(FULL_MOON_TIMES_BOUGHT_SAVE_KEY, 0);
        }
        ScratchOffStarts = SaveSystemHelper.get_int(SCRATCH_OFF_STARTS_SAVE_KEY, 0);
        ScratchOffReplays = SaveSystemHelper.get_int(SCRATCH_OFF_REPLAYS_SAVE_KEY, 0);
        ScratchOffChestsOpened = SaveSystemHelper.get_int(SCRATCH_OFF_CHESTS_OPENED_SAVE_KEY, 0);
        ScratchOffTotalPoints = SaveSystemHelper.get_int(SCRATCH_OFF_TOTAL_POINTS_LIFETIME_SAVE_KEY, 0);
        // The item and chest data live under their own numbered keys, which are loaded by these
        // two walks.
        load_item_action_data();
        load_rewarded_chests_opened_data();
    }

    /// <summary>
    /// Walks Item1.Actions.Lifetime, Item2.Actions.Lifetime and so on until the first number with
    /// no stored key. Each value is split on ',', with field 0 as the item id and the remaining
    /// fields parsed as counts. For example "42,3,1" becomes key "42" with the list [3, 1].
    /// </summary>
    private static void load_item_action_data()
    {
        for (int index = 1; SaveSystemHelper.has_key(string.Format(ITEM_ACTIONS_LIFETIME_FORMAT_KEY, index)); index++)
        {
            string[] data = SaveSystemHelper.get_string(string.Format(ITEM_ACTIONS_LIFETIME_FORMAT_KEY, index), "").Split(',');
            List<int> action_data = new List<int>();
            // Starts at 1 to skip the id. A count that does not parse is stored as 0, which keeps
            // every count at the same position in the list.
            for (int i = 1; i < data.Length; i++)
            {
                int parsed_int;
                if (int.TryParse(data[i], out parsed_int))
                {
                    action_data.Add(parsed_int);
                }
                else
                {
                    action_data.Add(0);
                }
            }
            // The indexer assigns rather than adds, so a repeated id in a later key replaces the
            // earlier entry instead of throwing.
            s_items_lifetime_data[data[0]] = action_data;
        }
    }

    /// <summary>
    /// Same numbered-key walk as the items, starting at RewardedChests1.Opened.Lifetime. Each value
    /// is "key,count", and the key itself contains a '.' but never a ','.
    /// </summary>
    private static void load_rewarded_chests_opened_data()
    {
        for (int index = 1; SaveSystemHelper.has_key(string.Format(REWARDED_CHESTS_OPENED_LFETIME_FORMAT_KEY, index)); index++)
        {
            string[] data = SaveSystemHelper.get_string(string.Format(REWARDED_CHESTS_OPENED_LFETIME_FORMAT_KEY, index), "").Split(',');
            int amount = 0;
            // TryParse sets amount to 0 when field 1 is not a number, so such an entry loads as 0
            // opens.
            int.TryParse(data[1], out amount);
            s_rewarded_chests_lifetime_data[data[0]] = amount;
        }
    }

    /// <summary>
    /// Writes every persisted counter, the joined premium history, the full-moon count on the
    /// platform that tracks it, and the numbered item and chest entries. Session counters are not
    /// written.
    /// </summary>
    private static void save()
    {
        SaveSystemHelper.set_float(TIME_LAST_LEVEL_CHANGE_SAVE_KEY, TimeLastLevelChanged);
        SaveSystemHelper.set_int(COINS_EARNED_THIS_LEVEL_SAVE_KEY, CoinsEarnedThisLevel);
        SaveSystemHelper.set_int(COINS_EARNED_LIFETIME_SAVE_KEY, CoinsEarnedLifetime);
        SaveSystemHelper.set_int(TOTAL_OFFERWALLS_COMPLETED_THIS_LEVEL_SAVE_KEY, TotalOfferwallsCompletedThisLevel);
        SaveSystemHelper.set_int(TOTAL_OFFERWALLS_COMPLETED_LIFETIME_SAVE_KEY, TotalOfferwallsCompletedLifetime);
        SaveSystemHelper.set_int(COIN_OFFERWALLS_COMPLETED_THIS_LEVEL_SAVE_KEY, CoinOfferwallsCompletedThisLevel);
        SaveSystemHelper.set_int(COIN_OFFERWALLS_COMPLETED_LIFETIME_SAVE_KEY, CoinOfferwallsCompletedLifetime);
        SaveSystemHelper.set_int(PREMIUM_OFFERWALLS_COMPLETED_THIS_LEVEL_SAVE_KEY, PremiumOfferwallsCompletedThisLevel);
        SaveSystemHelper.set_int(PREMIUM_OFFERWALLS_COMPLETED_LIFETIME_SAVE_KEY, PremiumOfferwallsCompletedLifetime);
        SaveSystemHelper.set_int(COINS_EARNED_OFFERWALL_THIS_LEVEL_SAVE_KEY, CoinsEarnedOfferwallThisLevel);
        SaveSystemHelper.set_int(COINS_EARNED_OFFERWALL_LIFETIME_SAVE_KEY, CoinsEarnedOfferwallLifetime);
        SaveSystemHelper.set_int(COINS_DROPPED_THIS_LEVEL_SAVE_KEY, CoinsDroppedThisLevel);
        SaveSystemHelper.set_int(COINS_DROPPED_LIFETIME_SAVE_KEY, CoinsDroppedLifetime);
        SaveSystemHelper.set_int(COINS_DROPPED_THIS_VERSION_SAVE_KEY, CoinsDroppedThisVersion);
        SaveSystemHelper.set_int(XP_EARNED_THIS_LEVEL_SAVE_KEY, XpEarnedThisLevel);
        SaveSystemHelper.set_int(XP_EARNED_LIFETIME_SAVE_KEY, XpEarnedLifetime);
        SaveSystemHelper.set_int(DOZER_DOLLARS_EARNED_THIS_LEVEL_SAVE_KEY, DozerDollarsEarnedThisLevel);
        SaveSystemHelper.set_int(DOZER_DOLLARS_EARNED_LIFETIME_SAVE_KEY, DozerDollarsEarnedLifetime);
        SaveSystemHelper.set_int(DOZER_DOLLARS_SPENT_THIS_LEVEL_SAVE_KEY, DozerDollarsSpentThisLevel);
        SaveSystemHelper.set_int(DOZER_DOLLARS_SPENT_LIFETIME_SAVE_KEY, DozerDollarsSpentLifetime);
        SaveSystemHelper.set_int(PRIZES_COLLECTED_THIS_LEVEL_SAVE_KEY, PrizesCollectedThisLevel);
        SaveSystemHelper.set_int(PRIZES_COLLECTED_LIFETIME_SAVE_KEY, PrizesCollectedLifetime);
        SaveSystemHelper.set_int(PRIZE_LINES_COMPLETED_THIS_LEVEL_SAVE_KEY, PrizeLinesCompletedThisLevel);
        SaveSystemHelper.set_int(PRIZE_LINES_COMPLETED_LIFETIME_SAVE_KEY, PrizeLinesCompletedLifetime);
        SaveSystemHelper.set_int(PURCHASES_COMPLETED_THIS_LEVEL_SAVE_KEY, PurchasesCompletedThisLevel);
        SaveSystemHelper.set_int(PURCHASES_COMPLETED_LIFETIME_SAVE_KEY, PurchasesCompletedLifetime);
        SaveSystemHelper.set_int(VIDEO_ADS_COMPLETED_THIS_LEVEL_SAVE_KEY, VideoAdsCompletedThisLevel);
        SaveSystemHelper.set_int(VIDEO_ADS_COMPLETED_LIFETIME_SAVE_KEY, VideoAdsCompletedLifetime);
        SaveSystemHelper.set_int(PUZZLE_BOARDS_COMPLETED_LIFETIME_SAVE_KEY, PuzzleBoardsCompletedLifetime);
        SaveSystemHelper.set_int(COMMON_PRIZES_COLLECTED_LIFETIME_SAVE_KEY, CommonPrizesEverCollected);
        SaveSystemHelper.set_int(UNCOMMON_PRIZES_COLLECTED_LIFETIME_SAVE_KEY, UncommonPrizesEverCollected);
        SaveSystemHelper.set_int(RARE_PRIZES_COLLECTED_LIFETIME_SAVE_KEY, RarePrizesEverCollected);
        SaveSystemHelper.set_int(SUPER_RARE_PRIZES_COLLECTED_LIFETIME_SAVE_KEY, SuperRarePrizesEverCollected);
        SaveSystemHelper.set_int(COINS_DROPPED_SINCE_LAST_RARE_PRIZE_SAVE_KEY, CoinsDroppedSinceLastRarePrize);
        // Stored as text through DateTime.ToString(). load reads it back with get_date.
        SaveSystemHelper.set_string(DATE_LAST_IAP_WAS_MADE_SAVE_KEY, TimeLastIAPWasMade.ToString());
        SaveSystemHelper.set_int(KOMPU_GACHA_COMMON_TREASURE_LIFETIME_SAVE_KEY, CommonTreasureCollectedLifetime);
        SaveSystemHelper.set_int(KOMPU_GACHA_UNCOMMON_TREASURE_LIFETIME_SAVE_KEY, UncommonTreasureCollectedLifetime);
        SaveSystemHelper.set_int(KOMPU_GACHA_RARE_TREASURE_LIFETIME_SAVE_KEY, RareTreasureCollectedLifetime);
        SaveSystemHelper.set_int(COIN_WALL_ACTIVATIONS_LIFETIME_SAVE_KEY, CoinWallActivationsLifetime);
        SaveSystemHelper.set_int(SLOT_MINIGAME_CONSUMABLES_LIFETIME_SAVE_KEY, SlotMiniGameConsumablesLifetime);
        SaveSystemHelper.set_int(JACKPOT_SLOT_MACHINE_SPINS_EARNED_LIFETIME_SAVE_KEY, JackpotSlotMachineSpinsEarnedLifetime);
        SaveSystemHelper.set_int(SPIN_WHEEL_SPINS_EARNED_LIFETIME_SAVE_KEY, SpinWheelSpinsEarnedLifetime);
        SaveSystemHelper.set_int(SCRATCH_OFF_COINS_COLLECTED_LIFETIME_SAVE_KEY, ScratchOffCoinsCollectedLifetime);
        SaveSystemHelper.set_int(SCRATCH_OFF_PREMIUM_SPENT_PLAY_ON_LIFETIME_SAVE_KEY, ScratchOffPremiumSpentPlayOnLifetime);
        SaveSystemHelper.set_int(SCRATCH_OFF_PREMIUM_SPENT_DOUBLE_PTS_LIFETIME_SAVE_KEY, ScratchOffPremiumSpentDoublePointsLifetime);
        // string.Join turns null slots into empty strings. load skips those when it splits on '|'.
        SaveSystemHelper.set_string(PREMIUM_CURRENCY_HISTORY_SAVE_KEY, string.Join("|", PremiumCurrencyHistory));
        SaveSystemHelper.set_int(SHAKE_PRESSES_SMALL_LIFETIME_SAVE_KEY, ShakePressesSmallLifetime);
        SaveSystemHelper.set_int(SHAKE_PRESSES_MEDIUM_LIFETIME_SAVE_KEY, ShakePressesMediumLifetime);
        SaveSystemHelper.set_int(SHAKE_PRESSES_LARGE_LIFETIME_SAVE_KEY, ShakePressesLargeLifetime);
        SaveSystemHelper.set_int(INTERSTITIALS_DISPLAYED_LIFETIME_SAVE_KEY, InterstitialsDisplayedLifttime);
        SaveSystemHelper.set_int(NON_COIN_COLLECTION_PRIMARY_CURRENCY_EARNED_LIFETIME_SAVE_KEY, NonCoinCollectionPrimaryCurrencyEarnedLifetime);

        // Matches load, which only reads this key under the same platform check.
        if (Platforms.IsHaunted)
        {
            SaveSystemHelper.set_int(FULL_MOON_TIMES_BOUGHT_SAVE_KEY, FullMoonTimesBought);
        }

        SaveSystemHelper.set_int(SCRATCH_OFF_STARTS_SAVE_KEY, ScratchOffStarts);
        SaveSystemHelper.set_int(SCRATCH_OFF_REPLAYS_SAVE_KEY, ScratchOffReplays);
        SaveSystemHelper.set_int(SCRATCH_OFF_CHESTS_OPENED_SAVE_KEY, ScratchOffChestsOpened);
        SaveSystemHelper.set_int(SCRATCH_OFF_TOTAL_POINTS_LIFETIME_SAVE_KEY, ScratchOffTotalPoints);
        save_item_action_data();
        save_rewarded_chests_data();
    }

    /// <summary>
    /// Writes one numbered key per dictionary entry, starting at 1 and following enumeration order.
    /// For example {"42": [3, 1]} is saved as Item1.Actions.Lifetime = "42,3,1". The numbers run
    /// without gaps, which the load walk needs because it stops at the first missing number.
    /// </summary>
    private static void save_item_action_data()
    {
        int item_index = 1;
        foreach (KeyValuePair<string, List<int>> item_lifetime_data_entry in s_items_lifetime_data)
        {
            string op = item_lifetime_data_entry.Key;
            // Turns the counts into text and joins them with ','. The id is put in front on the
            // next line, so field 0 is always the id.
            string nums = string.Join(",", item_lifetime_data_entry.Value.ConvertAll(num => num.ToString()).ToArray());
            SaveSystemHelper.set_string(string.Format(ITEM_ACTIONS_LIFETIME_FORMAT_KEY, item_index), op + "," + nums);
            item_index++;
        }
    }

    /// <summary>
    /// Same numbered scheme as the items. Each chest entry is written as "source.chest_type,count"
    /// under RewardedChests{n}.Opened.Lifetime, with n starting at 1.
    /// </summary>
    private static void save_rewarded_chests_data()
    {
        int chest_index = 1;
        foreach (KeyValuePair<string, int> chests_opened_data_entry in s_rewarded_chests_lifetime_data)
        {
            string chest_source = chests_opened_data_entry.Key;
            int chest_collected = chests_opened_data_entry.Value;
            SaveSystemHelper.set_string(string.Format(REWARDED_CHESTS_OPENED_LFETIME_FORMAT_KEY, chest_index), chest_source + "," + chest_collected.ToString());
            chest_index++;
        }
    }

    /// <summary>
    /// Hooked to Main.on_before_save_event, so the counters are written whenever Main saves.
    /// </summary>
    private static void on_before_save_listener()
    {
        save();
    }

    /// <summary>
    /// Positive SpinWheelSpins deltas are counted before the NONE check, so those gains count
    /// whatever their change type. After that, changes of type NONE are ignored, and primary or
    /// premium currency changes go to their own updaters.
    /// </summary>
    private static void on_player_resource_changed_listener(PlayerResourceType resource_type, int amount, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
    {
        if (resource_type == PlayerResourceType.SpinWheelSpins && delta > 0)
        {
            try
            {
                // The checked addition throws on overflow. The catch pins the total at
                // int.MaxValue so it stops there instead of wrapping negative.
                SpinWheelSpinsEarnedLifetime = checked(SpinWheelSpinsEarnedLifetime + delta);
            }
            catch (Exception e)
            {
                SpinWheelSpinsEarnedLifetime = int.MaxValue;
            }
        }

        // A NONE change type skips the currency statistics below. The spin-wheel count above has
        // already been handled.
        if (change_type == PlayerResourceChangeType.NONE)
        {
            return;
        }

        if (resource_type == PlayerResourceType.PrimaryCurrency)
        {
            update_primary_currency_changed(delta, change_type);
        }
        else if (resource_type == PlayerResourceType.PremiumCurrency)
        {
            update_premium_currency_changed(delta, change_type);
        }
    }

    /// <summary>
    /// Positive deltas add to coins earned in all three scopes. An OfferWall change also counts one
    /// coin offerwall and adds its coins. Gains from any change type other than ItemCoin add to
    /// NonCoinCollectionPrimaryCurrencyEarnedLifetime. Negative deltas count only when the change
    /// type is CoinDrop.
    /// </summary>
    private static void update_primary_currency_changed(int delta, PlayerResourceChangeType change_type)
    {
        if (delta > 0)
        {
            CoinsEarnedThisLevel += delta;
            CoinsEarnedThisSession += delta;
            CoinsEarnedLifetime += delta;
            if (change_type == PlayerResourceChangeType.OfferWall)
            {
                TotalOfferwallsCompletedThisLevel++;
                TotalOfferwallsCompletedThisSession++;
                TotalOfferwallsCompletedLifetime++;
                CoinOfferwallsCompletedThisLevel++;
                CoinOfferwallsCompletedThisSession++;
                CoinOfferwallsCompletedLifetime++;
                CoinsEarnedOfferwallThisLevel += delta;
                CoinsEarnedOfferwallThisSession += delta;
                CoinsEarnedOfferwallLifetime += delta;
            }
            if (change_type != PlayerResourceChangeType.ItemCoin)
            {
                NonCoinCollectionPrimaryCurrencyEarnedLifetime += delta;
            }
        }
        else if( 0 > delta && change_type == PlayerResourceChangeType.CoinDrop)
        {
            try
            {
                // Adds the size of the deduction, so a delta of -3 adds 3. The checked expression
                // covers the negation as well, and overflow pins the value at int.MaxValue.
                CoinsDroppedSinceLastRarePrize = checked(CoinsDroppedSinceLastRarePrize + (delta * -1));
            }
            catch (Exception e)
            {
                CoinsDroppedSinceLastRarePrize = int.MaxValue;
            }
        }
    }

    /// <summary>
    /// Negative deltas go to the DozerDollarsSpent counters and positive deltas to the
    /// DozerDollarsEarned counters. A positive OfferWall change also counts a premium offerwall
    /// completion and its amount. A positive delta with a ScratchOff change type adds to the
    /// matching ScratchOff total. Every call, including one with a zero delta, ends by appending a
    /// history entry.
    /// </summary>
    private static void update_premium_currency_changed(int delta, PlayerResourceChangeType change_type)
    {
        if (delta < 0)
        {
            DozerDollarsSpentThisLevel += delta;
            DozerDollarsSpentThisSession += delta;
            DozerDollarsSpentLifetime += delta;
        }
        else if (delta > 0)
        {
            DozerDollarsEarnedThisLevel += delta;
            DozerDollarsEarnedThisSession += delta;
            DozerDollarsEarnedLifetime += delta;
            if (change_type == PlayerResourceChangeType.OfferWall)
            {
                TotalOfferwallsCompletedThisLevel++;
                TotalOfferwallsCompletedThisSession++;
                TotalOfferwallsCompletedLifetime++;
                PremiumOfferwallsCompletedThisLevel++;
                PremiumOfferwallsCompletedThisSession++;
                PremiumOfferwallsCompletedLifetime++;
                PremiumEarnedOfferwallThisLevel += delta;
                PremiumEarnedOfferwallThisSession += delta;
                PremiumEarnedOfferwallLifetime += delta;
            }
            if (change_type == PlayerResourceChangeType.ScratchOffContinuePlay)
            {
                ScratchOffPremiumSpentPlayOnLifetime += delta;
            }
            else if (change_type == PlayerResourceChangeType.ScratchOffDoublePoints)
            {
                ScratchOffPremiumSpentDoublePointsLifetime += delta;
            }
        }
        // Runs for every call, whatever the delta. The change type's enum name becomes the source
        // text in the entry.
        update_premium_currency_history(delta, change_type.ToString());
    }

    /// <summary>
    /// Only basic-category coins raise the drop counters. Every coin is queued in s_dropped_coins
    /// so the next full plow extension can tally it.
    /// </summary>
    private static void on_coin_dropped_listener(Coin coin)
    {
        if (coin.IsCategoryBasicCoin)
        {
            CoinsDroppedThisLevel++;
            CoinsDroppedThisSession++;
            CoinsDroppedLifetime++;
            CoinsDroppedThisVersion++;
        }
        s_dropped_coins.Add(coin);
    }

    /// <summary>
    /// Adds the reported delta to the XP totals for the level, the session, and the lifetime.
    /// </summary>
    private static void on_xp_changed_listener(int amount, int delta)
    {
        XpEarnedThisLevel += delta;
        XpEarnedThisSession += delta;
        XpEarnedLifetime += delta;
    }

    /// <summary>
    /// Appends one formatted entry to PremiumCurrencyHistory. Below the last slot the entry is
    /// written at the index, which then advances. Once the index reaches MAX_NUM_HISTORY - 1, each
    /// new entry copies slots 1 to 99 into a new array at 0 to 98, which discards slot 0, and the
    /// entry is written into slot 99. The index then stays at 99.
    /// </summary>
    private static void update_premium_currency_history(int delta, string type)
    {
        // Keeps the index inside the array before it is used, whatever value load left in it.
        s_currency_premium_history_index = UnityEngine.Mathf.Clamp(s_currency_premium_history_index, 0, MAX_NUM_HISTORY - 1);
        // A delta of zero or less uses the spent template, and a positive delta uses the earned
        // template. The bracketed value is the premium balance PlayerResourceManager reports at
        // the moment this runs.
        string history_entry = string.Format((delta <= 0) ? PREMIUM_CURRENCY_TEMPLATE_SPENT : PREMIUM_CURRENCY_TEMPLATE_EARNED, new object[] { delta, type, MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PremiumCurrency), DateTime.Now });
        // When the array is full, the whole history is replaced by a shifted copy.
        // PremiumCurrencyHistory then refers to a new array object.
        if (s_currency_premium_history_index == MAX_NUM_HISTORY - 1)
        {
            string[] historyArray = new string[MAX_NUM_HISTORY];
            Array.Copy(PremiumCurrencyHistory, 1, historyArray, 0, MAX_NUM_HISTORY - 1);
            PremiumCurrencyHistory = historyArray;
            PremiumCurrencyHistory[s_currency_premium_history_index] = history_entry;
        }
        else
        {
            PremiumCurrencyHistory[s_currency_premium_history_index++] = history_entry;
        }
    }

    /// <summary>
    /// Every collected prize counts toward the three PrizesCollected scopes. Only an ItemTypePrize
    /// is also sorted by rarity and resets CoinsDroppedSinceLastRarePrize.
    /// </summary>
    private static void on_prize_collected_listener(ItemCollectable prize, int xp_earned, bool rescued_from_gutter)
    {
        PrizesCollectedThisLevel++;
        PrizesCollectedThisSession++;
        PrizesCollectedLifetime++;
        ItemTypePrize item_prize = prize as ItemTypePrize;
        if (null != item_prize)
        {
            try
            {
                // Rarity is tested as flags in the order Common, Uncommon, Rare, SuperRare. The
                // first matching flag wins, so a value carrying several flags is counted only
                // once.
                if ((item_prize.Rarity & Rarity.Common) != 0)
                {
                    CommonPrizesEverCollected = checked(CommonPrizesEverCollected + 1);
                }
                else if ((item_prize.Rarity & Rarity.Uncommon) != 0)
                {
                    UncommonPrizesEverCollected = checked(UncommonPrizesEverCollected + 1);
                }
                else if ((item_prize.Rarity & Rarity.Rare) != 0)
                {
                    RarePrizesEverCollected = checked(RarePrizesEverCollected + 1);
                }
                else if ((item_prize.Rarity & Rarity.SuperRare) != 0)
                {
                    SuperRarePrizesEverCollected = checked(SuperRarePrizesEverCollected + 1);
                }
            }
            catch (Exception e)
            {
                // just don't handle the exception and let it not overflow
            }
            // Runs for every ItemTypePrize, even if the rarity counter above hit an overflow.
            CoinsDroppedSinceLastRarePrize = 0;
        }
    }

    /// <summary>
    /// The number of lines completed is the rise in bonus level. For example, moving from level 2
    /// to level 5 adds 3. A drop or no change adds nothing.
    /// </summary>
    private static void on_prize_bonus_level_changed_listener(string type, int previous_level, int current_level)
    {
        int num_lines_completed = current_level - previous_level;
        if (num_lines_completed > 0)
        {
            PrizeLinesCompletedThisLevel += num_lines_completed;
            PrizeLinesCompletedThisSession += num_lines_completed;
            PrizeLinesCompletedLifetime += num_lines_completed;
        }
    }

    /// <summary>
    /// Counts the purchase in all three scopes and stamps the time with GCDateTime.Now, which save
    /// then persists.
    /// </summary>
    private static void on_purchase_successful_listener(IAPOffer offer)
    {
        PurchasesCompletedThisLevel++;
        PurchasesCompletedThisSession++;
        PurchasesCompletedLifetime++;
        TimeLastIAPWasMade = GCDateTime.Now;
    }

    /// <summary>
    /// One per completed video in each scope. The placement and reward type do not affect the
    /// count.
    /// </summary>
    private static void on_video_complete_listener(IncentVideoPlacement placement, IncentiveRewardType reward_type)
    {
        VideoAdsCompletedThisLevel++;
        VideoAdsCompletedThisSession++;
        VideoAdsCompletedLifetime++;
    }

    /// <summary>
    /// Counts completed boards for the lifetime only. None of the reward values are recorded.
    /// </summary>
    private static void on_puzzle_board_completed_listener(string puzzle_board_id, int reward_coins, int reward_xp, int reward_dozer_dollars, string metrics_id, int mastery_tier)
    {
        PuzzleBoardsCompletedLifetime++;
    }

    /// <summary>
    /// Only subscribed when Platforms.IsHaunted is true. It counts purchases and ignores the amount
    /// of time bought.
    /// </summary>
    private static void on_full_moon_time_purchased_listener(float time)
    {
        FullMoonTimesBought++;
    }

    /// <summary>
    /// new_game decides whether the play counts as a start or a replay. Either way, the points are
    /// read from ScratchOffManager's CurrentPointsEarned at the moment the event fires and added to
    /// the lifetime total.
    /// </summary>
    private static void on_scratch_off_played_listener(bool new_game)
    {
        if (new_game)
        {
            ScratchOffStarts++;
        }
        else
        {
            ScratchOffReplays++;
        }
        ScratchOffTotalPoints += MonoBehaviourSingleton<ScratchOffManager>.Instance.CurrentPointsEarned;
    }

    /// <summary>
    /// Counts each chest collected, whatever its reward tier.
    /// </summary>
    private static void on_scratch_off_chest_collected_listener(int reward_tier)
    {
        ScratchOffChestsOpened++;
    }

    /// <summary>
    /// Only the Rare, Uncommon and Common treasures are counted. Any other Treasure value leaves
    /// every counter unchanged.
    /// </summary>
    private static void on_kompu_gacha_treasure_collected_listener(KompuGacha.Treasure treasure_received)
    {
        switch (treasure_received)
        {
            case KompuGacha.Treasure.Rare:
                RareTreasureCollectedLifetime++;
                break;
            case KompuGacha.Treasure.Uncommon:
                UncommonTreasureCollectedLifetime++;
                break;
            case KompuGacha.Treasure.Common:
                CommonTreasureCollectedLifetime++;
                break;
        }
    }

    /// <summary>
    /// A saturating increment. On overflow the count stays at int.MaxValue instead of wrapping.
    /// </summary>
    private static void on_coin_wall_activated_listener()
    {
        try
        {
            CoinWallActivationsLifetime = checked(CoinWallActivationsLifetime + 1);
        }
        catch (Exception e)
        {
            CoinWallActivationsLifetime = int.MaxValue;
        }
    }

    private static void on_puzzle_piece_guttered_listener(string board_id, string piece_id, string metrics_id)
    {
        increase_puzzle_piece_guttered_total(board_id, piece_id);
    }

    /// <summary>
    /// Reads the stored count for this board and piece, adds one with saturation at int.MaxValue,
    /// and writes it back straight to storage. Because the value never sits in memory, save does
    /// not touch it.
    /// </summary>
    private static void increase_puzzle_piece_guttered_total(string board_id, string piece_id)
    {
        // The board id and piece id are appended directly after the prefix with no separator
        // between them.
        string saveKey = SPECIFIC_PUZZLE_PIECE_GUTTERED_SAVE_KEY + board_id + piece_id;
        int gutteredAmount = SaveSystemHelper.get_int(saveKey, 0);
        try
        {
            gutteredAmount = checked(gutteredAmount + 1);
        }
        catch (Exception e)
        {
            gutteredAmount = int.MaxValue;
        }
        SaveSystemHelper.set_int(saveKey, gutteredAmount);
    }

    /// <summary>
    /// Reads the same composed key that increase_puzzle_piece_guttered_total writes. It returns 0
    /// for a piece that has never been guttered.
    /// </summary>
    public static int get_puzzle_piece_guttered_total(string board_id, string piece_id)
    {
        return SaveSystemHelper.get_int(SPECIFIC_PUZZLE_PIECE_GUTTERED_SAVE_KEY + board_id + piece_id, 0);
    }

    /// <summary>
    /// Adds one per event, saturating at int.MaxValue.
    /// </summary>
    private static void on_slot_minigame_consumables_gained_listener(int consumables_gained)
    {
        try
        {
            SlotMiniGameConsumablesLifetime = checked(SlotMiniGameConsumablesLifetime + 1);
        }
        catch (Exception e)
        {
            SlotMiniGameConsumablesLifetime = int.MaxValue;
        }
    }

    /// <summary>
    /// Only increases count as spins earned. A zero or negative change, such as spending a spin,
    /// returns before the total is touched.
    /// </summary>
    private static void on_jackpot_slot_machine_spins_earned_listener(int spins_delta)
    {
        if (spins_delta <= 0)
        {
            return;
        }
        try
        {
            JackpotSlotMachineSpinsEarnedLifetime = checked(JackpotSlotMachineSpinsEarnedLifetime + spins_delta);
        }
        catch (Exception e)
        {
            JackpotSlotMachineSpinsEarnedLifetime = int.MaxValue;
        }
    }

    /// <summary>
    /// Adds the coins collected, pinning the total at int.MaxValue if the checked addition
    /// overflows.
    /// </summary>
    private static void on_scratch_off_coins_collected_listener(int coins_collected)
    {
        try
        {
            ScratchOffCoinsCollectedLifetime = checked(ScratchOffCoinsCollectedLifetime + coins_collected);
        }
        catch (Exception e)
        {
            ScratchOffCoinsCollectedLifetime = int.MaxValue;
        }
    }

    /// <summary>
    /// At full plow extension, any queued coin whose z position is at or below the plow's
    /// center-bottom z counts as having fallen through in this push and leaves the queue. Coins
    /// still ahead stay queued for later pushes. The count is bucketed as one, two, three, four, or
    /// five or more, and the current coin balance picks the Low or Normal set.
    /// </summary>
    public static void on_plow_fully_extended_listener(Plow plow)
    {
        float plow_push_z = plow.PlowCenterBottomWorldPosition.z;
        int coins_fallen_through_count = 0;
        // Walks backwards so RemoveAt does not shift items that have not been checked yet.
        for (int i = s_dropped_coins.Count - 1; i >= 0; i--)
        {
            // Coins that have become null are dropped from the queue without being counted.
            if (null == s_dropped_coins[i])
            {
                s_dropped_coins.RemoveAt(i);
                continue;
            }
            if (s_dropped_coins[i].transform.position.z <= plow_push_z)
            {
                s_dropped_coins.RemoveAt(i);
                coins_fallen_through_count++;
            }
        }
        // A push that dropped no queued coin records nothing at all.
        if (coins_fallen_through_count != 0)
        {
            // The balance read here, not the number of coins that dropped, decides Low or Normal.
            // For example, 3 coins through with a balance of 4 counts as
            // ThreeCoinDropsPerPlowPushLow, while the same push with a balance of 6 counts as
            // Normal.
            int coins_on_board = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency);
            if (1 == coins_fallen_through_count)
            {
                if (coins_on_board <= COIN_DROPS_PER_PLOW_PUSH_LOW_THRESHOLD)
                {
                    OneCoinDropsPerPlowPushLowThisLevel++;
                    OneCoinDropsPerPlowPushLowLifetime++;
                }
                else
                {
                    OneCoinDropsPerPlowPushNormalThisLevel++;
                    OneCoinDropsPerPlowPushNormalLifetime++;
                }
            }
            else if (2 == coins_fallen_through_count)
            {
                if (coins_on_board <= COIN_DROPS_PER_PLOW_PUSH_LOW_THRESHOLD)
                {
                    TwoCoinDropsPerPlowPushLowThisLevel++;
                    TwoCoinDropsPerPlowPushLowLifetime++;
                }
                else
                {
                    TwoCoinDropsPerPlowPushNormalThisLevel++;
                    TwoCoinDropsPerPlowPushNormalLifetime++;
                }
            }
            else if (3 == coins_fallen_through_count)
            {
                if (coins_on_board <= COIN_DROPS_PER_PLOW_PUSH_LOW_THRESHOLD)
                {
                    ThreeCoinDropsPerPlowPushLowThisLevel++;
                    ThreeCoinDropsPerPlowPushLowLifetime++;
                }
                else
                {
                    ThreeCoinDropsPerPlowPushNormalThisLevel++;
                    ThreeCoinDropsPerPlowPushNormalLifetime++;
                }
            }
            else if (4 == coins_fallen_through_count)
            {
                if (coins_on_board <= COIN_DROPS_PER_PLOW_PUSH_LOW_THRESHOLD)
                {
                    FourCoinDropsPerPlowPushLowThisLevel++;
                    FourCoinDropsPerPlowPushLowLifetime++;
                }
                else
                {
                    FourCoinDropsPerPlowPushNormalThisLevel++;
                    FourCoinDropsPerPlowPushNormalLifetime++;
                }
            }
            else if (coins_on_board <= COIN_DROPS_PER_PLOW_PUSH_LOW_THRESHOLD)
            {
                FivePlusCoinDropsPerPlowPushLowThisLevel++;
                FivePlusCoinDropsPerPlowPushLowLifetime++;
            }
            else
            {
                FivePlusCoinDropsPerPlowPushNormalThisLevel++;
                FivePlusCoinDropsPerPlowPushNormalLifetime++;
            }
        }
    }

    /// <summary>
    /// Keeps the drop queue pointing at the coin that replaces a converted one. The new coin is
    /// added only if the old one was still queued, so a converted coin keeps its place in the plow
    /// tally.
    /// </summary>
    public static void on_before_coin_converted_listener(Coin coin_to_convert, Coin new_coin)
    {
        if (s_dropped_coins.Remove(coin_to_convert))
        {
            s_dropped_coins.Add(new_coin);
        }
    }

    /// <summary>
    /// Counts shake presses by level. A ShakeLevel other than Small, Medium or Large is not
    /// counted.
    /// </summary>
    private static void on_shake_applied_listener(ShakeSystem.ShakeLevel shake_level)
    {
        if (shake_level == ShakeSystem.ShakeLevel.Small)
        {
            ShakePressesSmallLifetime++;
        }
        else if (shake_level == ShakeSystem.ShakeLevel.Medium)
        {
            ShakePressesMediumLifetime++;
        }
        else if (shake_level == ShakeSystem.ShakeLevel.Large)
        {
            ShakePressesLargeLifetime++;
        }
    }

    /// <summary>
    /// Counted when an interstitial is dismissed. The provider and placement do not affect the
    /// count.
    /// </summary>
    private static void on_interstitial_finished(string provider, string placement)
    {
        InterstitialsDisplayedLifttime++;
    }

    /// <summary>
    /// Uses the item's ItemCollectableID text as the key. An existing entry has its collected count
    /// raised by one, and a new entry starts at [1, 0] so both count positions exist.
    /// </summary>
    private static void on_item_collected_listener(ItemCollectable item)
    {
        string item_id = item.ItemCollectableID.ToString();
        if (s_items_lifetime_data.ContainsKey(item_id))
        {
            List<int> action_data = s_items_lifetime_data[item_id];
            action_data[ITEM_COLLECTED_INDEX] = action_data[ITEM_COLLECTED_INDEX] + 1;
        }
        else
        {
            s_items_lifetime_data.Add(item_id, new List<int>() { 1, 0 });
        }
    }

    /// <summary>
    /// Mirrors the collected listener. It raises the guttered count, and a new entry starts at [0,
    /// 1].
    /// </summary>
    private static void on_item_guttered_listener(ItemCollectable item)
    {
        string item_id = item.ItemCollectableID.ToString();
        if (s_items_lifetime_data.ContainsKey(item_id))
        {
            List<int> action_data = s_items_lifetime_data[item_id];
            action_data[ITEM_GUTTERED_INDEX] = action_data[ITEM_GUTTERED_INDEX] + 1;
        }
        else
        {
            s_items_lifetime_data.Add(item_id, new List<int>() { 0, 1 });
        }
    }

    /// <summary>
    /// The key is the source enum name, a '.', and then the chest type. For example source A with
    /// chest type B is counted under "A.B". The first open creates the entry with a count of 1.
    /// </summary>
    private static void on_rewarded_chest_opened_listener(RewardedChestSource source, string chest_type)
    {
        string key = source.ToString() + "." + chest_type;
        if (s_rewarded_chests_lifetime_data.ContainsKey(key))
        {
            s_rewarded_chests_lifetime_data[key]++;
        }
        else
        {
            s_rewarded_chests_lifetime_data.Add(key, 1);
        }
    }
}
