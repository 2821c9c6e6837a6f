using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The game's A/B variables (Leanplum variables) and lookups by name. The table below is the one
/// place of their defaults: each line gives a variable's type, its Leanplum name and its default,
/// the game's tuning when nothing is served or forced. Values come, first found, from a unit test,
/// an override file (ABVariableFileOverrides), the dashboard (ABTestManager), the default.
/// </summary>
public static class ABVariables
{
	/// <summary>
	/// Names of the cross-promoted games that have a toast and a link of their own.
	/// </summary>
	private static readonly string[] CROSS_PROMO_NAMES = { "BoA", "CaesarSlot", "GummyDrop", "PrizeClawTwo", "Slotomania" };

	/// <summary>
	/// Leanplum name formats of a cross promo's toast settings and link, {0} being the promo's name.
	/// </summary>
	private const string CROSS_PROMO_TOAST_ENABLED_FORMAT = "CrossPromo.{0}.Toast.Enabled";
	private const string CROSS_PROMO_TOAST_PRIORITY_FORMAT = "CrossPromo.{0}.Toast.Priority";
	private const string CROSS_PROMO_TOAST_DURATION_FORMAT = "CrossPromo.{0}.Toast.Duration";
	private const string CROSS_PROMO_TOAST_MIN_LEVEL_FORMAT = "CrossPromo.{0}.Toast.MinLevel";
	private const string CROSS_PROMO_TOAST_TOTAL_DAYS_FORMAT = "CrossPromo.{0}.Toast.TotalDays";
	private const string CROSS_PROMO_URL_FORMAT = "CrossPromo.{0}.URL";

	/// <summary>
	/// Leanplum name prefix of a slot spin item's cost, followed by the item's identifier.
	/// </summary>
	private const string SLOT_SPIN_COST_PREFIX = "PremiumCurrency.Cost.SlotSpin.";

	/// <summary>
	/// The text of IMPULSE_SAVE_SYSTEM_TYPE (lower case, without spaces) that turns impulse save on.
	/// </summary>
	private const string IMPULSE_SAVE_TYPE_ADS = "ads";
	private const string IMPULSE_SAVE_TYPE_DOZER_DOLLAR = "dozerdollar";

	// ----------------------------------------------------------------------------------------------
	// The defaults table.
	// ----------------------------------------------------------------------------------------------

	/// <summary>
	/// Each cross promo's toast (off, priority 0 so its own tier and weights decide, 8 s, from
	/// level 1, no end) and link (none, as no store link is known).
	/// </summary>
	private static readonly ABVariableBase[] s_cross_promo_variables = make_cross_promo_variables(false, 0, 8f, 1, 0, "");

	/// <summary>
	/// Points to fill each scratch off reward tier (tiers 0 to ScratchOffManager.MAX_REWARD_TIER).
	/// </summary>
	public static readonly ABVariableInt[] SCRATCH_OFF_CHEST_POINT_REQUIREMENTS =
	{
		new ABVariableInt("ScratchOff.ChestPointRequirements.Tier0", 100),
		new ABVariableInt("ScratchOff.ChestPointRequirements.Tier1", 200),
		new ABVariableInt("ScratchOff.ChestPointRequirements.Tier2", 300),
		new ABVariableInt("ScratchOff.ChestPointRequirements.Tier3", 400),
		new ABVariableInt("ScratchOff.ChestPointRequirements.Tier4", 500),
	};

	/// <summary>
	/// Dozer dollars to keep playing the scratch off, per reward tier below the top one.
	/// </summary>
	public static readonly ABVariableInt[] SCRATCH_OFF_KEEP_PLAYING_COSTS =
	{
		new ABVariableInt("ScratchOff.KeepPlayingCosts.Tier0", 5),
		new ABVariableInt("ScratchOff.KeepPlayingCosts.Tier1", 10),
		new ABVariableInt("ScratchOff.KeepPlayingCosts.Tier2", 15),
		new ABVariableInt("ScratchOff.KeepPlayingCosts.Tier3", 20),
	};

	/// <summary>
	/// Scripted round types (ValueArrayType names: Standard, NearMiss, Lucky) of each play for the
	/// first scratch off completions; empty leaves every round to the weighted pick.
	/// </summary>
	public static readonly ABVariableArray<string>[] SCRATCH_OFF_INITIAL_SCORE_VALUES =
	{
		new ABVariableArray<string>("ScratchOff.InitialScoreValues.0", new string[0]),
		new ABVariableArray<string>("ScratchOff.InitialScoreValues.1", new string[0]),
		new ABVariableArray<string>("ScratchOff.InitialScoreValues.2", new string[0]),
	};

	/// <summary>
	/// The chip dozer's box collider drop chance curve as min, max, midpoint, steepness over the
	/// collection tiers completed; empty means none (the machine's base chance applies).
	/// </summary>
	private static readonly ABVariableArray<float> s_casino_box_collider_sigmoid = new ABVariableArray<float>("Casino.BoxCollider.Sigmoid", new float[0]);

	/// <summary>
	/// The chip dozer's pit collider drop chance curve as min, max, midpoint, steepness over the
	/// collection tiers completed; empty means none (the pit colliders stay off).
	/// </summary>
	private static readonly ABVariableArray<float> s_casino_pit_collider_sigmoid = new ABVariableArray<float>("Casino.PitCollider.Sigmoid", new float[0]);

	/// <summary>
	/// Extra coin regen limit per level of the first regen-limit bonus (19 levels, 0 at level 0).
	/// </summary>
	public static readonly ABVariableArrayInt BONUS_COIN_REGEN_LIMIT_ONE = new ABVariableArrayInt("Bonus.CoinRegenLimit.One", new int[] { 0, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60, 65, 70, 75, 80, 85, 90 });

	/// <summary>
	/// Extra coin regen limit per level of the second regen-limit bonus (19 levels, 0 at level 0).
	/// </summary>
	public static readonly ABVariableArrayInt BONUS_COIN_REGEN_LIMIT_TWO = new ABVariableArrayInt("Bonus.CoinRegenLimit.Two", new int[] { 0, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60, 65, 70, 75, 80, 85, 90 });

	/// <summary>
	/// Whether the boost sale runs; off unless configured.
	/// </summary>
	public static readonly ABVariableBool BOOST_SALE_ENABLED = new ABVariableBool("BoostSale.Enabled", false);

	/// <summary>
	/// End date of the boost sale (DateTime text); empty means none.
	/// </summary>
	public static readonly ABVariableString BOOST_SALE_END_DATE = new ABVariableString("BoostSale.EndDate", "");

	/// <summary>
	/// Boost sale discount as a fraction (0.25 is 25 %); no discount unless configured.
	/// </summary>
	public static readonly ABVariableFloat BOOST_SALE_PERCENTAGE_VALUE = new ABVariableFloat("BoostSale.Percentage", 0f);

	/// <summary>
	/// Start date of the boost sale (DateTime text); empty means none.
	/// </summary>
	public static readonly ABVariableString BOOST_SALE_START_DATE = new ABVariableString("BoostSale.StartDate", "");

	/// <summary>
	/// The chip dozer's box collider sigmoid applies while fewer coins than this are on the board.
	/// </summary>
	public static readonly ABVariableInt CASINO_BOX_COLLIDER_COIN_COUNT_CUTOFF = new ABVariableInt("Casino.BoxCollider.CoinCountCutoff", 100);

	/// <summary>
	/// Whether the chip dozer (casino) machine can be unlocked.
	/// </summary>
	public static readonly ABVariableBool CASINO_MACHINE_ENABLED = new ABVariableBool("Casino.Enabled", true);

	/// <summary>
	/// Whether the chip dozer uses the box collider sigmoid drop chance (needs CASINO_BOX_COLLIDER_SIGMOID).
	/// </summary>
	public static readonly ABVariableBool CHIP_DOZER_BOX_COLLIDER_ENABLED = new ABVariableBool("Casino.BoxCollider.Enabled", false);

	/// <summary>
	/// Whether the chip dozer's pit colliders use the pit collider sigmoid (needs CASINO_PIT_COLLIDER_SIGMOID).
	/// </summary>
	public static readonly ABVariableBool CHIP_DOZER_PIT_COLLIDER_ENABLED = new ABVariableBool("Casino.PitCollider.Enabled", false);

	/// <summary>
	/// Player level that unlocks the chip dozer.
	/// </summary>
	public static readonly ABVariableInt CHIP_DOZER_UNLOCK_LEVEL = new ABVariableInt("Casino.UnlockLevel", 10);

	/// <summary>
	/// Seconds between automatic cloud save posts.
	/// </summary>
	public static readonly ABVariableInt CLOUD_SAVE_AUTO_POST_HEARTBEAT = new ABVariableInt("CloudSave.AutoPostHeartbeat", 300);

	/// <summary>
	/// Every special coin's weight grows by this amount on each pick.
	/// </summary>
	public static readonly ABVariableFloat COIN_WEIGHT_INCREASE_CONSTANT = new ABVariableFloat("CoinWeights.IncreaseConstant", 0f);

	/// <summary>
	/// Every special coin's weight grows by this fraction on each pick.
	/// </summary>
	public static readonly ABVariableFloat COIN_WEIGHT_INCREASE_PERCENT = new ABVariableFloat("CoinWeights.IncreasePercent", 0.1f);

	/// <summary>
	/// A special coin's weight is divided by this when it is picked (the selector's own default).
	/// </summary>
	public static readonly ABVariableFloat COIN_WEIGHT_REDUCTION_FACTOR = new ABVariableFloat("CoinWeights.ReductionFactor", 2f);

	/// <summary>
	/// Keys of each kind (common, uncommon, rare, super rare) a boost chest costs.
	/// </summary>
	public static readonly ABVariableArrayInt CRAFTING_CHEST_COST_BOOST = new ABVariableArrayInt("Crafting.ChestCost.Boost", new int[] { 2, 1, 0, 0 });

	/// <summary>
	/// Keys of each kind (common, uncommon, rare, super rare) a key chest costs.
	/// </summary>
	public static readonly ABVariableArrayInt CRAFTING_CHEST_COST_KEY = new ABVariableArrayInt("Crafting.ChestCost.Key", new int[] { 1, 1, 1, 1 });

	/// <summary>
	/// Keys of each kind (common, uncommon, rare, super rare) a prize chest costs.
	/// </summary>
	public static readonly ABVariableArrayInt CRAFTING_CHEST_COST_PRIZE = new ABVariableArrayInt("Crafting.ChestCost.Prize", new int[] { 2, 1, 0, 0 });

	/// <summary>
	/// Keys of each kind (common, uncommon, rare, super rare) a rare boost chest costs.
	/// </summary>
	public static readonly ABVariableArrayInt CRAFTING_CHEST_COST_RARE_BOOST = new ABVariableArrayInt("Crafting.ChestCost.RareBoost", new int[] { 0, 2, 1, 1 });

	/// <summary>
	/// Keys of each kind (common, uncommon, rare, super rare) a rare prize chest costs.
	/// </summary>
	public static readonly ABVariableArrayInt CRAFTING_CHEST_COST_RARE_PRIZE = new ABVariableArrayInt("Crafting.ChestCost.RarePrize", new int[] { 0, 2, 1, 1 });

	/// <summary>
	/// Theme of the crafting event (an AssetBundleType): the frost coin event, the only crafting event
	/// theme. The crafting event manager reads it by the name its scene gives it, as the game's
	/// CraftingEventUnitTests does; that run fetches no dashboard values (it wipes the device and logs
	/// no one in), so the event's values there are these defaults.
	/// </summary>
	public static readonly ABVariableInt CRAFTING_EVENT_DETAILS_THEME = new ABVariableInt("CraftingEvent.Details.Theme", (int)AssetBundleType.CraftingEventFrostCoin);

	/// <summary>
	/// Whether the crafting event runs (it still needs its dates); read by name as the theme is.
	/// </summary>
	public static readonly ABVariableBool CRAFTING_EVENT_ENABLED = new ABVariableBool("CraftingEvent.Enabled", true);

	/// <summary>
	/// Promo tag shown on the common key purchase; none by default.
	/// </summary>
	public static readonly ABVariableString CRAFTING_KEYPURCHASE_COMMON_PROMOTAG = new ABVariableString("Crafting.KeyPurchase.Common.PromoTag", "");

	/// <summary>
	/// Promo tag shown on the rare key purchase; none by default.
	/// </summary>
	public static readonly ABVariableString CRAFTING_KEYPURCHASE_RARE_PROMOTAG = new ABVariableString("Crafting.KeyPurchase.Rare.PromoTag", "");

	/// <summary>
	/// Promo tag shown on the super rare key purchase; none by default.
	/// </summary>
	public static readonly ABVariableString CRAFTING_KEYPURCHASE_SUPERRARE_PROMOTAG = new ABVariableString("Crafting.KeyPurchase.SuperRare.PromoTag", "");

	/// <summary>
	/// Promo tag shown on the uncommon key purchase; none by default.
	/// </summary>
	public static readonly ABVariableString CRAFTING_KEYPURCHASE_UNCOMMON_PROMOTAG = new ABVariableString("Crafting.KeyPurchase.Uncommon.PromoTag", "");

	/// <summary>
	/// Boost id of the first boost of the day; empty keeps the inspector's default boost.
	/// </summary>
	public static readonly ABVariableString CRAFTING_OPTIMIZATION_FTUE_BOOST = new ABVariableString("CraftingManager.OptimizationFTUEBoost", "");

	/// <summary>
	/// Player level that unlocks crafting.
	/// </summary>
	public static readonly ABVariableInt CRAFTING_SYSTEM_UNLOCK_LEVEL = new ABVariableInt("Crafting.UnlockLevel", 5);

	/// <summary>
	/// Minutes between two showings of a cross promo toast (read through CROSS_PROMO_TOAST_COOLDOWN).
	/// </summary>
	private static readonly ABVariableInt s_cross_promo_toast_cooldown_minutes = new ABVariableInt("CrossPromo.Toast.Cooldown", 1440);

	/// <summary>
	/// Dozer dollars to finish an untouched daily quest at once (scaled down by its progress).
	/// </summary>
	public static readonly ABVariableInt DAILY_QUEST_FINISH_COST = new ABVariableInt("DailyQuests.FinishCost", 10);

	/// <summary>
	/// Dozer dollars to unlock the next daily quest at once.
	/// </summary>
	public static readonly ABVariableInt DAILY_QUEST_UNLOCK_COST = new ABVariableInt("DailyQuests.UnlockCost", 5);

	/// <summary>
	/// Debug switch: skip the automatic download of asset bundles.
	/// </summary>
	public static readonly ABVariableBool DLC_DEBUG_SKIP_AUTO_DOWNLOAD = new ABVariableBool("DLC.Debug.SkipAutoDownload", false);

	/// <summary>
	/// Dozer dollars given for opening the game from a daily notification.
	/// </summary>
	public static readonly ABVariableInt DOZER_DOLLAR_EARN_NOTIFICATIONS = new ABVariableInt("Notifications.DozerDollarReward", 1);

	/// <summary>
	/// Failed feedback sends after which feedback is no longer offered.
	/// </summary>
	public static readonly ABVariableInt FEEDBACK_FAIL_LIMIT = new ABVariableInt("Feedback.FailLimit", 3);

	/// <summary>
	/// Address feedback mails go to ("default_email", the default address that the game's UserFeedback_UnitTest expects).
	/// </summary>
	public static readonly ABVariableString FEEDBACK_RECIPIENT_EMAIL = new ABVariableString("Feedback.RecipientEmail", "default_email");

	/// <summary>
	/// Sender address of feedback mails (the one that the game's UserFeedback_UnitTest expects of a mail).
	/// </summary>
	public static readonly ABVariableString FEEDBACK_SENDER_EMAIL = new ABVariableString("Feedback.SenderEmail", "steve@steve.steve");

	/// <summary>
	/// SMTP host for feedback mails; empty leaves feedback unavailable.
	/// </summary>
	public static readonly ABVariableString FEEDBACK_SENDER_HOST = new ABVariableString("Feedback.SenderHost", "");

	/// <summary>
	/// SMTP password for feedback mails; empty leaves feedback unavailable.
	/// </summary>
	public static readonly ABVariableString FEEDBACK_SENDER_PASSWORD = new ABVariableString("Feedback.SenderPassword", "");

	/// <summary>
	/// SMTP port for feedback mails (the mail submission port).
	/// </summary>
	public static readonly ABVariableInt FEEDBACK_SENDER_PORT = new ABVariableInt("Feedback.SenderPort", 587);

	/// <summary>
	/// SMTP user name for feedback mails; empty leaves feedback unavailable.
	/// </summary>
	public static readonly ABVariableString FEEDBACK_SENDER_USER_NAME = new ABVariableString("Feedback.SenderUserName", "");

	/// <summary>
	/// At or below this many coins the free coins button is highlighted.
	/// </summary>
	public static readonly ABVariableInt FREE_COINS_HIGHLIGHT_THRESHOLD = new ABVariableInt("Offerwall.FreeCoinsHighlightThreshold", 100);

	/// <summary>
	/// At or below this many dozer dollars the free dozer dollars button is highlighted.
	/// </summary>
	public static readonly ABVariableInt FREE_PREMIUM_CURRENCY_HIGHLIGHT_THRESHOLD = new ABVariableInt("Offerwall.FreePremiumCurrencyHighlightThreshold", 10);

	/// <summary>
	/// Scripted first prizes as comma-separated "collection.item" pairs.
	/// </summary>
	public static readonly ABVariableString FTUE_PRIZE_SCRIPT = new ABVariableString("FTUE.PrizeScript", "");

	/// <summary>
	/// Whether the scripted first prizes are used (needs FTUE_PRIZE_SCRIPT).
	/// </summary>
	public static readonly ABVariableBool FTUE_PRIZE_SCRIPT_ENABLED = new ABVariableBool("FTUE.PrizeScript.Enabled", false);

	/// <summary>
	/// Scripted first special coins, comma-separated.
	/// </summary>
	public static readonly ABVariableString FTUE_SPECIAL_COIN_SCRIPT = new ABVariableString("FTUE.SpecialCoinScript", "");

	/// <summary>
	/// Whether the scripted first special coins are used (needs FTUE_SPECIAL_COIN_SCRIPT).
	/// </summary>
	public static readonly ABVariableBool FTUE_SPECIAL_COIN_SCRIPT_ENABLED = new ABVariableBool("FTUE.SpecialCoinScript.Enabled", false);

	/// <summary>
	/// Percent points added to the box collider drop chance.
	/// </summary>
	public static readonly ABVariableFloat GAME_BALANCE_BOX_COLLIDER_CHANCE_MODIFIER = new ABVariableFloat("GameBalance.BoxColliderChanceModifier", 0f);

	/// <summary>
	/// From this many coins on, coin conversion and the coin wall rules use the balanced placement.
	/// </summary>
	public static readonly ABVariableInt GAME_BALANCE_COIN_THRESHOLD = new ABVariableInt("GameBalance.CoinThreshold", 1000);

	/// <summary>
	/// Lowest z of the point whose nearest coin is converted above the coin threshold.
	/// </summary>
	public static readonly ABVariableFloat GAME_BALANCE_COIN_TRANSFORM_Z_LOWER_BOUND = new ABVariableFloat("GameBalance.CoinTransformZLowerBound", -1f);

	/// <summary>
	/// Whether the coin wall rules (coin threshold) apply.
	/// </summary>
	public static readonly ABVariableBool GAME_BALANCE_COIN_WALL_RULES = new ABVariableBool("GameBalance.CoinWallRules", false);

	/// <summary>
	/// Whether loading waits for GDPR consent; on, so consent is asked.
	/// </summary>
	public static readonly ABVariableBool GDPR_PROMPT_ENABLED = new ABVariableBool("GDPR.PromptEnabled", true);

	/// <summary>
	/// Interstitials shown at most this many times per frequency cap time.
	/// </summary>
	public static readonly ABVariableInt GLOBAL_FREQUENCY_CAP_LIMIT = new ABVariableInt("InterstitialValues.Global.FrequencyCap", 3);

	/// <summary>
	/// Minutes of the interstitial frequency cap window.
	/// </summary>
	public static readonly ABVariableInt GLOBAL_FREQUENCY_CAP_TIME = new ABVariableInt("InterstitialValues.Global.FrequencyCapTime", 60);

	/// <summary>
	/// Minutes between two interstitials.
	/// </summary>
	public static readonly ABVariableInt GLOBAL_INTERSTITIAL_COOLDOWN = new ABVariableInt("InterstitialValues.Global.Cooldown", 5);

	/// <summary>
	/// Whether group offer packs are shown.
	/// </summary>
	public static readonly ABVariableBool GROUPPACKS_ENABLED = new ABVariableBool("OfferPacks.GroupPacksEnabled", false);

	/// <summary>
	/// Whether the remove ads icons are hidden.
	/// </summary>
	public static readonly ABVariableBool HIDE_REMOVE_ADS = new ABVariableBool("Shop.HideRemoveAds", false);

	/// <summary>
	/// How impulse save is paid: "Ads", "DozerDollar" or anything else for off.
	/// </summary>
	public static readonly ABVariableString IMPULSE_SAVE_SYSTEM_TYPE = new ABVariableString("ImpulseSave.Type", "DozerDollar");

	/// <summary>
	/// Whether impulse spawn of puzzle prizes is offered (read through IsImpulseSpawnEnabled).
	/// </summary>
	private static readonly ABVariableBool s_impulse_spawn_enabled = new ABVariableBool("ImpulseSpawn.Enabled", true);

	/// <summary>
	/// Seconds between two rewarded videos.
	/// </summary>
	public static readonly ABVariableInt INCENT_VIDEO_GLOBAL_COOLDOWN = new ABVariableInt("IncentivizedValues.Global.Cooldown", 30);

	/// <summary>
	/// Rewarded videos at most this many times per frequency cap reset time.
	/// </summary>
	public static readonly ABVariableInt INCENT_VIDEO_GLOBAL_FREQUENCY_CAP = new ABVariableInt("IncentivizedValues.Global.FrequencyCap", 20);

	/// <summary>
	/// Seconds of the rewarded video frequency cap window (a day).
	/// </summary>
	public static readonly ABVariableInt INCENT_VIDEO_GLOBAL_FREQUENCY_CAP_RESET = new ABVariableInt("IncentivizedValues.Global.FrequencyCapResetTime", 86400);

	/// <summary>
	/// Whether the rewarded video onboarding is shown.
	/// </summary>
	public static readonly ABVariableBool INCENT_VIDEO_ONBOARDING_ENABLED = new ABVariableBool("IncentivizedValues.Onboarding.Enabled", false);

	/// <summary>
	/// Times the not-enough-dozer-dollars dialog offers the onboarding video.
	/// </summary>
	public static readonly ABVariableInt INCENT_VIDEO_ONBOARDING_NOT_ENOUGH_PREMIUM_CURRENCY_OFFER_LIMIT = new ABVariableInt("IncentivizedValues.Onboarding.NotEnoughPremiumCurrencyOfferLimit", 3);

	/// <summary>
	/// Times the not-enough-coins dialog offers the onboarding video.
	/// </summary>
	public static readonly ABVariableInt INCENT_VIDEO_ONBOARDING_NOT_ENOUGH_PRIMARY_CURRENCY_OFFER_LIMIT = new ABVariableInt("IncentivizedValues.Onboarding.NotEnoughPrimaryCurrencyOfferLimit", 3);

	/// <summary>
	/// Dozer dollars a rewarded video gives.
	/// </summary>
	public static readonly ABVariableInt INCENT_VIDEO_PREMIUM_REWARD_AMOUNT = new ABVariableInt("IncentivizedValues.PremiumRewardAmount", 1);

	/// <summary>
	/// Coins a rewarded video gives.
	/// </summary>
	public static readonly ABVariableInt INCENT_VIDEO_PRIMARY_REWARD_AMOUNT = new ABVariableInt("IncentivizedValues.PrimaryRewardAmount", 50);

	/// <summary>
	/// Whether ad network interstitials are shown.
	/// </summary>
	public static readonly ABVariableBool INTERSTITIAL_EXTERNAL_ENABLED = new ABVariableBool("InterstitialValues.External.Enabled", true);

	/// <summary>
	/// Whether the game's own (offer) interstitials are shown.
	/// </summary>
	public static readonly ABVariableBool INTERSTITIAL_INTERNAL_ENABLED = new ABVariableBool("InterstitialValues.Internal.Enabled", true);

	/// <summary>
	/// Views of an internal offer interstitial before its price point shifts, for players who never paid.
	/// </summary>
	public static readonly ABVariableInt INTERSTITIAL_INTERNAL_PRICE_POINT_COOL_DOWN_FREE_USER = new ABVariableInt("InterstitialValues.Internal.PricePointCooldown.FreeUser", 5);

	/// <summary>
	/// Views of an internal offer interstitial before its price point shifts, for paying players.
	/// </summary>
	public static readonly ABVariableInt INTERSTITIAL_INTERNAL_PRICE_POINT_COOL_DOWN_PAID_USER = new ABVariableInt("InterstitialValues.Internal.PricePointCooldown.PaidUser", 5);

	/// <summary>
	/// How long the life cycle event runs (passed on as the preloaded event's active duration).
	/// </summary>
	public static readonly ABVariableInt LIFE_CYCLE_EVENT_ACTIVE_DURATION = new ABVariableInt("LifeCycleEvent.ActiveDuration", 7);

	/// <summary>
	/// How long life cycle event rewards can still be claimed after it ends.
	/// </summary>
	public static readonly ABVariableInt LIFE_CYCLE_EVENT_CLAIM_DURATION = new ABVariableInt("LifeCycleEvent.ClaimDuration", 2);

	/// <summary>
	/// Whether new players get the life cycle event.
	/// </summary>
	public static readonly ABVariableBool LIFE_CYCLE_EVENT_ENABLED = new ABVariableBool("LifeCycleEvent.Enabled", false);

	/// <summary>
	/// Player level that starts the life cycle event.
	/// </summary>
	public static readonly ABVariableInt LIFE_CYCLE_EVENT_UNLOCK = new ABVariableInt("LifeCycleEvent.UnlockLevel", 5);

	/// <summary>
	/// Quest tokens a mystery box quest token reward gives.
	/// </summary>
	public static readonly ABVariableInt MYSTERY_BOX_AMOUNTS_QUEST_TOKENS = new ABVariableInt("MysteryBox.Amounts.QuestTokens", 1);

	/// <summary>
	/// Wheel spins a mystery box wheel spin reward gives.
	/// </summary>
	public static readonly ABVariableInt MYSTERY_BOX_AMOUNTS_WHEEL_SPINS = new ABVariableInt("MysteryBox.Amounts.WheelSpins", 1);

	/// <summary>
	/// Coins to drop before the next mystery box can appear.
	/// </summary>
	public static readonly ABVariableInt MYSTERY_BOX_COIN_DROP_COOLDOWN = new ABVariableInt("MysteryBox.CoinDropCooldown", 100);

	/// <summary>
	/// Mystery box rewards collectable before the reset time.
	/// </summary>
	public static readonly ABVariableInt MYSTERY_BOX_COLLECTION_LIMIT = new ABVariableInt("MysteryBox.CollectionLimit", 5);

	/// <summary>
	/// Hours after which the collection limit resets.
	/// </summary>
	public static readonly ABVariableInt MYSTERY_BOX_RESET_TIMEHOURS = new ABVariableInt("MysteryBox.ResetTimeHours", 24);

	/// <summary>
	/// Player level that unlocks mystery boxes.
	/// </summary>
	public static readonly ABVariableInt MYSTERY_BOX_UNLOCK_LEVEL = new ABVariableInt("MysteryBox.UnlockLevel", 3);

	/// <summary>
	/// Weight of the quest token reward in mystery boxes.
	/// </summary>
	public static readonly ABVariableInt MYSTERY_BOX_WEIGHTS_QUEST_TOKENS = new ABVariableInt("MysteryBox.Weights.QuestTokens", 1);

	/// <summary>
	/// Weight of the wheel spin reward in mystery boxes.
	/// </summary>
	public static readonly ABVariableInt MYSTERY_BOX_WEIGHTS_WHEEL_SPINS = new ABVariableInt("MysteryBox.Weights.WheelSpins", 1);

	/// <summary>
	/// Whether the day 1 return notification is scheduled.
	/// </summary>
	public static readonly ABVariableBool NOTIFICATION_DAY1_ENABLED = new ABVariableBool("Notifications.Day1.Enabled", true);

	/// <summary>
	/// Whether the day 2 return notification is scheduled.
	/// </summary>
	public static readonly ABVariableBool NOTIFICATION_DAY2_ENABLED = new ABVariableBool("Notifications.Day2.Enabled", true);

	/// <summary>
	/// Whether the day 3 return notification is scheduled.
	/// </summary>
	public static readonly ABVariableBool NOTIFICATION_DAY3_ENABLED = new ABVariableBool("Notifications.Day3.Enabled", true);

	/// <summary>
	/// Whether the coin regen full notification is scheduled.
	/// </summary>
	public static readonly ABVariableBool NOTIFICATION_REGEN_ENABLED = new ABVariableBool("Notifications.Regen.Enabled", true);

	/// <summary>
	/// Hours before seasonal content ends that its notification fires.
	/// </summary>
	public static readonly ABVariableInt NOTIFICATION_SEASONAL_CONTENT_BEFORE_EXPIRATION_HOURS = new ABVariableInt("Notifications.SeasonalContent.BeforeExpirationHours", 24);

	/// <summary>
	/// Hours after a themed sale starts that its notification fires.
	/// </summary>
	public static readonly ABVariableInt NOTIFICATION_THEMED_SALES_AFTER_START_HOURS = new ABVariableInt("Notifications.ThemedSales.AfterStartHours", 1);

	/// <summary>
	/// Hours before a themed sale ends that its notification fires.
	/// </summary>
	public static readonly ABVariableInt NOTIFICATION_THEMED_SALES_BEFORE_EXPIRATION_HOURS = new ABVariableInt("Notifications.ThemedSales.BeforeExpirationHours", 24);

	/// <summary>
	/// Priority of the dozer dollar offerwall in the not-enough-currency dialog (lowest wins).
	/// </summary>
	public static readonly ABVariableInt NOT_ENOUGH_CURRENCY_PRIORITY_IS_OFFERWALL = new ABVariableInt("NotEnoughCurrency.Priority.PremiumOfferwall", 3);

	/// <summary>
	/// Priority of the quick purchase in the not-enough-currency dialog (lowest wins).
	/// </summary>
	public static readonly ABVariableInt NOT_ENOUGH_CURRENCY_PRIORITY_QUICK_IAP = new ABVariableInt("NotEnoughCurrency.Priority.QuickIAP", 2);

	/// <summary>
	/// Priority of slot spins in the not-enough-currency dialog (lowest wins).
	/// </summary>
	public static readonly ABVariableInt NOT_ENOUGH_CURRENCY_PRIORITY_SLOT_CURRENCY = new ABVariableInt("NotEnoughCurrency.Priority.SlotCurrency", 5);

	/// <summary>
	/// Priority of the special offer in the not-enough-currency dialog (lowest wins).
	/// </summary>
	public static readonly ABVariableInt NOT_ENOUGH_CURRENCY_PRIORITY_SPECIAL_OFFER = new ABVariableInt("NotEnoughCurrency.Priority.SpecialOffer", 1);

	/// <summary>
	/// Priority of spin wheel spins in the not-enough-currency dialog (lowest wins).
	/// </summary>
	public static readonly ABVariableInt NOT_ENOUGH_CURRENCY_PRIORITY_SPIN_WHEEL_CURRENCY = new ABVariableInt("NotEnoughCurrency.Priority.SpinWheelCurrency", 5);

	/// <summary>
	/// Priority of the spin wheel video in the not-enough-currency dialog (lowest wins).
	/// </summary>
	public static readonly ABVariableInt NOT_ENOUGH_CURRENCY_PRIORITY_SPIN_WHEEL_VIDEO = new ABVariableInt("NotEnoughCurrency.Priority.SpinWheelVideo", 4);

	/// <summary>
	/// Priority of the coin offerwall in the not-enough-currency dialog (lowest wins).
	/// </summary>
	public static readonly ABVariableInt NOT_ENOUGH_CURRENCY_PRIORITY_TJ_OFFERWALL = new ABVariableInt("NotEnoughCurrency.Priority.PrimaryOfferwall", 3);

	/// <summary>
	/// Whether the offerwall tutorial is shown.
	/// </summary>
	public static readonly ABVariableBool OFFERWALL_TUTORIAL_ENABLED = new ABVariableBool("Offerwall.TutorialEnabled", false);

	/// <summary>
	/// Whether the offerwall video tutorial is shown.
	/// </summary>
	public static readonly ABVariableBool OFFERWALL_TUTORIAL_FAKE_ENABLED = new ABVariableBool("Offerwall.FakeTutorialEnabled", false);

	/// <summary>
	/// Hours between the onboarding offer packs.
	/// </summary>
	public static readonly ABVariableInt ONBOARDING_CYCLE_COOLDOWN = new ABVariableInt("Onboarding.CycleCooldown", 24);

	/// <summary>
	/// Other special coins to spawn before a dozer dollar coin can spawn.
	/// </summary>
	public static readonly ABVariableInt PREMIUM_COIN_COOLDOWN = new ABVariableInt("Machine.PremiumCoinCooldown", 5);

	/// <summary>
	/// Dozer dollars for any puzzle prize.
	/// </summary>
	public static readonly ABVariableInt PREMIUM_CURRENCY_COST_ANY_PRIZE_BASE = new ABVariableInt("PremiumCurrency.Cost.AnyPrize", 10);

	/// <summary>
	/// Dozer dollars for a chance chip.
	/// </summary>
	public static readonly ABVariableInt PREMIUM_CURRENCY_COST_CHANCE_CHIP = new ABVariableInt("PremiumCurrency.Cost.ChanceChip", 5);

	/// <summary>
	/// Dozer dollars for a coin shower.
	/// </summary>
	public static readonly ABVariableInt PREMIUM_CURRENCY_COST_COIN_SHOWER = new ABVariableInt("PremiumCurrency.Cost.CoinShower", 5);

	/// <summary>
	/// Dozer dollars for a coin wall.
	/// </summary>
	public static readonly ABVariableInt PREMIUM_CURRENCY_COST_COIN_WALL = new ABVariableInt("PremiumCurrency.Cost.CoinWall", 5);

	/// <summary>
	/// Dozer dollars for a giant coin.
	/// </summary>
	public static readonly ABVariableInt PREMIUM_CURRENCY_COST_GIANT_COIN = new ABVariableInt("PremiumCurrency.Cost.GiantCoin", 5);

	/// <summary>
	/// Dozer dollars for an impulse save.
	/// </summary>
	public static readonly ABVariableInt PREMIUM_CURRENCY_COST_IMPULSE_SAVE = new ABVariableInt("PremiumCurrency.Cost.ImpulseSave", 5);

	/// <summary>
	/// Dozer dollars for an impulse spawn.
	/// </summary>
	public static readonly ABVariableInt PREMIUM_CURRENCY_COST_IMPULSE_SPAWN = new ABVariableInt("PremiumCurrency.Cost.ImpulseSpawn", 5);

	/// <summary>
	/// Dozer dollars to unlock the next prize line tier.
	/// </summary>
	public static readonly ABVariableInt PREMIUM_CURRENCY_COST_PRIZE_LINE_TIER_UNLOCK = new ABVariableInt("PremiumCurrency.Cost.PrizeLineTierUnlock", 10);

	/// <summary>
	/// Dozer dollars for the first puzzle piece bought.
	/// </summary>
	public static readonly ABVariableInt PREMIUM_CURRENCY_COST_PUZZLE_PIECE_BASE = new ABVariableInt("PremiumCurrency.Cost.PuzzlePiece.Base", 5);

	/// <summary>
	/// Most dozer dollars a puzzle piece costs.
	/// </summary>
	public static readonly ABVariableInt PREMIUM_CURRENCY_COST_PUZZLE_PIECE_CAP = new ABVariableInt("PremiumCurrency.Cost.PuzzlePiece.Cap", 10);

	/// <summary>
	/// Dozer dollars added for each further puzzle piece bought.
	/// </summary>
	public static readonly ABVariableInt PREMIUM_CURRENCY_COST_PUZZLE_PIECE_INCREMENT = new ABVariableInt("PremiumCurrency.Cost.PuzzlePiece.Increment", 1);

	/// <summary>
	/// Dozer dollars for a slot spin item that has no cost of its own (get_slot_spin_cost).
	/// </summary>
	private static readonly ABVariableInt s_premium_currency_cost_slot_spin = new ABVariableInt("PremiumCurrency.Cost.SlotSpin", 5);

	/// <summary>
	/// Dozer dollars for a speed coin.
	/// </summary>
	public static readonly ABVariableInt PREMIUM_CURRENCY_COST_SPEED_COIN = new ABVariableInt("PremiumCurrency.Cost.SpeedCoin", 5);

	/// <summary>
	/// Dozer dollars a new player starts with (5, as the game's PlayerResourceManagerUnitTests expect of a new save).
	/// </summary>
	public static readonly ABVariableInt PREMIUM_CURRENCY_STARTING_AMOUNT = new ABVariableInt("PremiumCurrency.StartingAmount", 5);

	/// <summary>
	/// Player level that unlocks the dozer dollar offerwall (above a new player's 1: the game's OfferwallManagerUnitTests
	/// expect it locked then).
	/// </summary>
	public static readonly ABVariableInt PREMIUM_OFFERWALL_UNLOCK_LEVEL = new ABVariableInt("Offerwall.PremiumUnlockLevel", 2);

	/// <summary>
	/// Coins a new player starts with (40, as the game's PlayerResourceManagerUnitTests expect of a new save).
	/// </summary>
	public static readonly ABVariableInt PRIMARY_CURRENCY_STARTING_AMOUNT = new ABVariableInt("PrimaryCurrency.StartingAmount", 40);

	/// <summary>
	/// Player level that unlocks the coin offerwall (above a new player's 1, as for the dozer dollar offerwall).
	/// </summary>
	public static readonly ABVariableInt PRIMARY_OFFERWALL_UNLOCK_LEVEL = new ABVariableInt("Offerwall.PrimaryUnlockLevel", 2);

	/// <summary>
	/// Whether the refactored prize lines are used (found by name by the unit tests).
	/// </summary>
	private static readonly ABVariableBool s_prizelines_refactor_enabled = new ABVariableBool("Prizes.Prizelines.Refactor.Enabled", false);

	/// <summary>
	/// Whether the refactored prize lines show their first-time tutorial (found by name by the unit tests).
	/// </summary>
	private static readonly ABVariableBool s_prizelines_ftue_enabled = new ABVariableBool("Prizes.Prizelines.FTUE.Enabled", false);

	/// <summary>
	/// Whether prize line bonuses are rubber-banded.
	/// </summary>
	public static readonly ABVariableBool PRIZELINE_RUBBERBANDING_ENABLED = new ABVariableBool("Prizes.Prizelines.Rubberbanding.Enabled", false);

	/// <summary>
	/// Whether the prize line spawn purchase uses the second version.
	/// </summary>
	public static readonly ABVariableBool PRIZELINE_SPAWN_V2_ENABLED = new ABVariableBool("Prizes.Prizelines.SpawnV2.Enabled", false);

	/// <summary>
	/// Player level that unlocks puzzles.
	/// </summary>
	public static readonly ABVariableInt PUZZLE_UNLOCK_LEVEL = new ABVariableInt("Puzzles.UnlockLevel", 2);

	/// <summary>
	/// Churn probability from which the churn model triggers.
	/// </summary>
	public static readonly ABVariableFloat REAL_TIME_PREDICTION_CHURN_THRESHOLD_TRIGGER = new ABVariableFloat("RealTimePrediction.ChurnThresholdTrigger", 0.5f);

	/// <summary>
	/// Comma-separated names of the prediction models to run; none by default.
	/// </summary>
	public static readonly ABVariableString REAL_TIME_PREDICTION_MODELS_TO_ACTIVATE = new ABVariableString("RealTimePrediction.ModelsToActivate", "");

	/// <summary>
	/// Dozer dollars for double points in the scratch off.
	/// </summary>
	public static readonly ABVariableInt SCRATCH_OFF_DOUBLE_POINTS_COSTS = new ABVariableInt("ScratchOff.DoublePointsCost", 5);

	/// <summary>
	/// Weights of the standard field values; empty keeps the inspector's weights.
	/// </summary>
	public static readonly ABVariableArray<float> SCRATCH_OFF_FIELD_VALUE_STANDARD_WEIGHTS = new ABVariableArray<float>("ScratchOff.FieldValues.StandardWeights", new float[0]);

	/// <summary>
	/// Whether the keep playing tutorial is shown.
	/// </summary>
	public static readonly ABVariableBool SCRATCH_OFF_KEEP_PLAYING_TUTORIAL_ENABLED = new ABVariableBool("ScratchOff.KeepPlayingTutorial.Enabled", true);

	/// <summary>
	/// Text of the keep playing tutorial.
	/// </summary>
	public static readonly ABVariableString SCRATCH_OFF_KEEP_PLAYING_TUTORIAL_TEXT = new ABVariableString("ScratchOff.KeepPlayingTutorial.Text", "Keep playing to reach the next chest!");

	/// <summary>
	/// Player level that unlocks the scratch off.
	/// </summary>
	public static readonly ABVariableInt SCRATCH_OFF_UNLOCK_LEVEL = new ABVariableInt("ScratchOff.UnlockLevel", 8);

	/// <summary>
	/// End date of the seasonal content (DateTime text); empty means none.
	/// </summary>
	public static readonly ABVariableString SEASONAL_CONTENT_DETAILS_END_DATE = new ABVariableString("SeasonalContent.Details.EndDate", "");

	/// <summary>
	/// Chance that a dropped coin turns into a seasonal coin.
	/// </summary>
	public static readonly ABVariableFloat SEASONAL_CONTENT_DETAILS_GAMEPLAY_DROP_TRANSFORM_CHANCE = new ABVariableFloat("SeasonalContent.Details.Gameplay.DropTransformChance", 0.05f);

	/// <summary>
	/// Seasonal coin transformations before the post-limit chance applies.
	/// </summary>
	public static readonly ABVariableInt SEASONAL_CONTENT_DETAILS_GAMEPLAY_DROP_TRANSFORM_LIMIT = new ABVariableInt("SeasonalContent.Details.Gameplay.DropTransformLimit", 20);

	/// <summary>
	/// Chance that a dropped coin turns seasonal after the limit.
	/// </summary>
	public static readonly ABVariableFloat SEASONAL_CONTENT_DETAILS_GAMEPLAY_DROP_TRANSFORM_POST_LIMIT_CHANCE = new ABVariableFloat("SeasonalContent.Details.Gameplay.DropTransformPostLimitChance", 0.01f);

	/// <summary>
	/// Start date of the seasonal content (DateTime text); empty means none.
	/// </summary>
	public static readonly ABVariableString SEASONAL_CONTENT_DETAILS_START_DATE = new ABVariableString("SeasonalContent.Details.StartDate", "");

	/// <summary>
	/// Index of the seasonal content theme (an AssetBundleType): the life cycle event, the theme whose
	/// content the game has built in, as the game's SeasonalEventUnitTests expects with no dashboard
	/// values (see CRAFTING_EVENT_DETAILS_THEME).
	/// </summary>
	public static readonly ABVariableInt SEASONAL_CONTENT_DETAILS_THEME = new ABVariableInt("SeasonalContent.Details.Theme", (int)AssetBundleType.LifeCycleEvent);

	/// <summary>
	/// Whether seasonal content runs (it still needs its dates), as the game's SeasonalEventUnitTests expects.
	/// </summary>
	public static readonly ABVariableBool SEASONAL_CONTENT_ENABLED = new ABVariableBool("SeasonalContent.Enabled", true);

	/// <summary>
	/// Dozer dollars added for each further seasonal prize bought.
	/// </summary>
	public static readonly ABVariableInt SEASONAL_CONTENT_PURCHASE_INCREMENT = new ABVariableInt("SeasonalContent.Purchase.Increment", 1);

	/// <summary>
	/// Dozer dollars for the first seasonal prize bought.
	/// </summary>
	public static readonly ABVariableInt SEASONAL_CONTENT_PURCHASE_PREMIUM_COST_BASE = new ABVariableInt("SeasonalContent.Purchase.PremiumCostBase", 5);

	/// <summary>
	/// Hours after which the seasonal prize price goes back to the base.
	/// </summary>
	public static readonly ABVariableInt SEASONAL_CONTENT_PURCHASE_RESET_TIME_IN_HOURS = new ABVariableInt("SeasonalContent.Purchase.ResetTimeHours", 24);

	/// <summary>
	/// Whether a seasonal prize can be had for a video.
	/// </summary>
	public static readonly ABVariableBool SEASONAL_CONTENT_PURCHASE_VIDEO_COST = new ABVariableBool("SeasonalContent.Purchase.VideoEnabled", false);

	/// <summary>
	/// Dozer dollars to replay the reward hunt.
	/// </summary>
	public static readonly ABVariableInt SEASONAL_CONTENT_REWARD_HUNT_REPLAY_PREMIUM_CURRENCY_COST = new ABVariableInt("SeasonalContent.RewardHunt.ReplayPremiumCurrencyCost", 5);

	/// <summary>
	/// Whether the reward hunt can be replayed for a video.
	/// </summary>
	public static readonly ABVariableBool SEASONAL_CONTENT_REWARD_HUNT_REPLAY_VIDEO_COST = new ABVariableBool("SeasonalContent.RewardHunt.ReplayVideoEnabled", false);

	/// <summary>
	/// Player level that unlocks seasonal content.
	/// </summary>
	public static readonly ABVariableInt SEASONAL_CONTENT_UNLOCK_LEVEL = new ABVariableInt("SeasonalContent.UnlockLevel", 5);

	/// <summary>
	/// Text of the shop banner during the first discount.
	/// </summary>
	public static readonly ABVariableString SHOP_DISCOUNT_1_OFFER_TEXT = new ABVariableString("Shop.Discount1.OfferText", "SALE!");

	/// <summary>
	/// Text of the shop banner during the second discount.
	/// </summary>
	public static readonly ABVariableString SHOP_DISCOUNT_2_OFFER_TEXT = new ABVariableString("Shop.Discount2.OfferText", "SALE!");

	/// <summary>
	/// Text of the shop sale banner.
	/// </summary>
	public static readonly ABVariableString SHOP_SALE_TEXT = new ABVariableString("Shop.SaleText", "SALE!");

	/// <summary>
	/// Whether special coins are picked by the rubber-banded weights.
	/// </summary>
	public static readonly ABVariableBool SPECIAL_COIN_RUBBERBANDING_ENABLED = new ABVariableBool("Machine.SpecialCoinRubberbanding.Enabled", false);

	/// <summary>
	/// Player level that unlocks the spin wheel.
	/// </summary>
	public static readonly ABVariableInt SPIN_WHEEL_UNLOCK_LEVEL = new ABVariableInt("FortuneWheel.UnlockLevel", 4);

	/// <summary>
	/// Whether the starter pack is offered.
	/// </summary>
	public static readonly ABVariableBool STARTER_PACK_ENABLED = new ABVariableBool("StarterPack.Enabled", true);

	/// <summary>
	/// Which starter pack is offered (the shop's own default).
	/// </summary>
	public static readonly ABVariableString STARTER_PACK_VARIATION = new ABVariableString("StarterPack.Variation", "StarterPackA");

	/// <summary>
	/// Index of the coin layout a new machine starts with.
	/// </summary>
	public static readonly ABVariableInt STARTING_LAYOUT_INDEX = new ABVariableInt("Machine.StartingLayoutIndex", 0);

	/// <summary>
	/// Address of the sweepstakes rules; none by default.
	/// </summary>
	public static readonly ABVariableString SWEEPSTAKES_RULES_URL = new ABVariableString("Sweepstakes.RulesURL", "");

	/// <summary>
	/// Dozer dollars a treasure (kompu gacha) reward gives.
	/// </summary>
	public static readonly ABVariableInt TAPJOY_DOZER_DOLLAR_REWARD_AMOUNT = new ABVariableInt("Offerwall.KompuGacha.DozerDollarReward", 1);

	/// <summary>
	/// Offerwall points to the rare treasure reward.
	/// </summary>
	public static readonly ABVariableInt TAPJOY_RARE_REWARD_THRESHOLD = new ABVariableInt("Offerwall.KompuGacha.RareThreshold", 10);

	/// <summary>
	/// Offerwall points to the uncommon treasure reward.
	/// </summary>
	public static readonly ABVariableInt TAPJOY_UNCOMMON_REWARD_THRESHOLD = new ABVariableInt("Offerwall.KompuGacha.UncommonThreshold", 5);

	/// <summary>
	/// End date of the themed sale (DateTime text); empty means none.
	/// </summary>
	public static readonly ABVariableString THEMED_SALES_END_DATE = new ABVariableString("ThemedSales.EndDate", "");

	/// <summary>
	/// Start date of the themed sale (DateTime text); empty means none.
	/// </summary>
	public static readonly ABVariableString THEMED_SALES_START_DATE = new ABVariableString("ThemedSales.StartDate", "");

	/// <summary>
	/// Shop theme of the themed sale (ShopThemeType value; 0 is the first).
	/// </summary>
	public static readonly ABVariableInt THEMED_SALES_THEME = new ABVariableInt("ThemedSales.Theme", 0);

	/// <summary>
	/// Other toasts to show before the chip dozer unlock toast shows again.
	/// </summary>
	public static readonly ABVariableInt TOAST_CHIP_DOZER_UNLOCK_DISPLAY_COOLDOWN = new ABVariableInt("Toast.ChipDozerUnlock.DisplayCooldown", 0);

	/// <summary>
	/// Seconds the chip dozer unlock toast stays up (the toasts' own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_CHIP_DOZER_UNLOCK_DURATION = new ABVariableFloat("Toast.ChipDozerUnlock.Duration", 8f);

	/// <summary>
	/// Priority of the chip dozer unlock toast; 0 leaves it to the tier and weights set on it.
	/// </summary>
	public static readonly ABVariableInt TOAST_CHIP_DOZER_UNLOCK_PRIORITY = new ABVariableInt("Toast.ChipDozerUnlock.Priority", 0);

	/// <summary>
	/// Other toasts to show before the coin shower video toast shows again.
	/// </summary>
	public static readonly ABVariableInt TOAST_COIN_SHOWER_VIDEO_DISPLAY_COOLDOWN = new ABVariableInt("Toast.CoinShowerVideo.DisplayCooldown", 0);

	/// <summary>
	/// Seconds the coin shower video toast stays up (the toasts' own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_COIN_SHOWER_VIDEO_DURATION = new ABVariableFloat("Toast.CoinShowerVideo.Duration", 8f);

	/// <summary>
	/// Priority of the coin shower video toast; 0 leaves it to the tier and weights set on it.
	/// </summary>
	public static readonly ABVariableInt TOAST_COIN_SHOWER_VIDEO_PRIORITY = new ABVariableInt("Toast.CoinShowerVideo.Priority", 0);

	/// <summary>
	/// Other toasts to show before the coin wall video toast shows again.
	/// </summary>
	public static readonly ABVariableInt TOAST_COIN_WALL_VIDEO_DISPLAY_COOLDOWN = new ABVariableInt("Toast.CoinWallVideo.DisplayCooldown", 0);

	/// <summary>
	/// Seconds the coin wall video toast stays up (the toasts' own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_COIN_WALL_VIDEO_DURATION = new ABVariableFloat("Toast.CoinWallVideo.Duration", 8f);

	/// <summary>
	/// Priority of the coin wall video toast; 0 leaves it to the tier and weights set on it.
	/// </summary>
	public static readonly ABVariableInt TOAST_COIN_WALL_VIDEO_PRIORITY = new ABVariableInt("Toast.CoinWallVideo.Priority", 0);

	/// <summary>
	/// Other toasts to show before the crafting boost ready toast shows again.
	/// </summary>
	public static readonly ABVariableInt TOAST_CRAFTING_BOOST_READY_DISPLAY_COOLDOWN = new ABVariableInt("Toast.CraftingBoostReady.DisplayCooldown", 0);

	/// <summary>
	/// Seconds the crafting boost ready toast stays up (the toasts' own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_CRAFTING_BOOST_READY_DURATION = new ABVariableFloat("Toast.CraftingBoostReady.Duration", 8f);

	/// <summary>
	/// Priority of the crafting boost ready toast; 0 leaves it to the tier and weights set on it.
	/// </summary>
	public static readonly ABVariableInt TOAST_CRAFTING_BOOST_READY_PRIORITY = new ABVariableInt("Toast.CraftingBoostReady.Priority", 0);

	/// <summary>
	/// Other toasts to show before the crafting event preview toast shows again.
	/// </summary>
	public static readonly ABVariableInt TOAST_CRAFTING_EVENT_PREVIEW_DISPLAY_COOLDOWN = new ABVariableInt("Toast.CraftingEventPreview.DisplayCooldown", 0);

	/// <summary>
	/// Seconds the crafting event preview toast stays up (the toasts' own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_CRAFTING_EVENT_PREVIEW_DURATION = new ABVariableFloat("Toast.CraftingEventPreview.Duration", 8f);

	/// <summary>
	/// Priority of the crafting event preview toast; 0 leaves it to the tier and weights set on it.
	/// </summary>
	public static readonly ABVariableInt TOAST_CRAFTING_EVENT_PREVIEW_PRIORITY = new ABVariableInt("Toast.CraftingEventPreview.Priority", 0);

	/// <summary>
	/// Other toasts to show before the crafting treasure ready toast shows again.
	/// </summary>
	public static readonly ABVariableInt TOAST_CRAFTING_TREASURE_READY_DISPLAY_COOLDOWN = new ABVariableInt("Toast.CraftingTreasureReady.DisplayCooldown", 0);

	/// <summary>
	/// Seconds the crafting treasure ready toast stays up (the toasts' own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_CRAFTING_TREASURE_READY_DURATION = new ABVariableFloat("Toast.CraftingTreasureReady.Duration", 8f);

	/// <summary>
	/// Priority of the crafting treasure ready toast; 0 leaves it to the tier and weights set on it.
	/// </summary>
	public static readonly ABVariableInt TOAST_CRAFTING_TREASURE_READY_PRIORITY = new ABVariableInt("Toast.CraftingTreasureReady.Priority", 0);

	/// <summary>
	/// Other toasts to show before the cross promo toast shows again.
	/// </summary>
	public static readonly ABVariableInt TOAST_CROSS_PROMO_DISPLAY_COOLDOWN = new ABVariableInt("Toast.CrossPromo.DisplayCooldown", 0);

	/// <summary>
	/// Seconds the cross promo toast stays up (the toasts' own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_CROSS_PROMO_DURATION = new ABVariableFloat("Toast.CrossPromo.Duration", 8f);

	/// <summary>
	/// Priority of the cross promo toast; 0 leaves it to the tier and weights set on it.
	/// </summary>
	public static readonly ABVariableInt TOAST_CROSS_PROMO_PRIORITY = new ABVariableInt("Toast.CrossPromo.Priority", 0);

	/// <summary>
	/// Other toasts to show before the daily quests toast shows again.
	/// </summary>
	public static readonly ABVariableInt TOAST_DAILY_QUESTS_DISPLAY_COOLDOWN = new ABVariableInt("Toast.DailyQuests.DisplayCooldown", 0);

	/// <summary>
	/// Seconds the daily quests toast stays up (the toasts' own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_DAILY_QUESTS_DURATION = new ABVariableFloat("Toast.DailyQuests.Duration", 8f);

	/// <summary>
	/// Priority of the daily quests toast; 0 leaves it to the tier and weights set on it.
	/// </summary>
	public static readonly ABVariableInt TOAST_DAILY_QUESTS_PRIORITY = new ABVariableInt("Toast.DailyQuests.Priority", 0);

	/// <summary>
	/// Other toasts to show before the free coins toast shows again.
	/// </summary>
	public static readonly ABVariableInt TOAST_FREE_COINS_DISPLAY_COOLDOWN = new ABVariableInt("Toast.FreeCoins.DisplayCooldown", 0);

	/// <summary>
	/// Seconds the free coins toast stays up (the toasts' own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_FREE_COINS_DURATION = new ABVariableFloat("Toast.FreeCoins.Duration", 8f);

	/// <summary>
	/// Priority of the free coins toast; 0 leaves it to the tier and weights set on it.
	/// </summary>
	public static readonly ABVariableInt TOAST_FREE_COINS_PRIORITY = new ABVariableInt("Toast.FreeCoins.Priority", 0);

	/// <summary>
	/// Other toasts to show before the free premium currency toast shows again.
	/// </summary>
	public static readonly ABVariableInt TOAST_FREE_PREMIUM_CURRENCY_DISPLAY_COOLDOWN = new ABVariableInt("Toast.FreePremiumCurrency.DisplayCooldown", 0);

	/// <summary>
	/// Seconds the free premium currency toast stays up (the toasts' own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_FREE_PREMIUM_CURRENCY_DURATION = new ABVariableFloat("Toast.FreePremiumCurrency.Duration", 8f);

	/// <summary>
	/// Priority of the free premium currency toast; 0 leaves it to the tier and weights set on it.
	/// </summary>
	public static readonly ABVariableInt TOAST_FREE_PREMIUM_CURRENCY_PRIORITY = new ABVariableInt("Toast.FreePremiumCurrency.Priority", 0);

	/// <summary>
	/// The giant coin toast needs more items than this on the field.
	/// </summary>
	public static readonly ABVariableInt TOAST_GIANT_COIN_MIN_ITEMS = new ABVariableInt("Toast.GiantCoin.MinItems", 10);

	/// <summary>
	/// Other toasts to show before the giant coin video toast shows again.
	/// </summary>
	public static readonly ABVariableInt TOAST_GIANT_COIN_VIDEO_DISPLAY_COOLDOWN = new ABVariableInt("Toast.GiantCoinVideo.DisplayCooldown", 0);

	/// <summary>
	/// Seconds the giant coin video toast stays up (the toasts' own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_GIANT_COIN_VIDEO_DURATION = new ABVariableFloat("Toast.GiantCoinVideo.Duration", 8f);

	/// <summary>
	/// Priority of the giant coin video toast; 0 leaves it to the tier and weights set on it.
	/// </summary>
	public static readonly ABVariableInt TOAST_GIANT_COIN_VIDEO_PRIORITY = new ABVariableInt("Toast.GiantCoinVideo.Priority", 0);

	/// <summary>
	/// Seconds between two toasts (the toast timer's own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_GLOBAL_COOLDOWN = new ABVariableFloat("Toast.Global.Cooldown", 5f);

	/// <summary>
	/// Seconds after start before the first toast.
	/// </summary>
	public static readonly ABVariableFloat TOAST_GLOBAL_DELAY_AFTER_APP_START = new ABVariableFloat("Toast.Global.DelayAfterAppStart", 30f);

	/// <summary>
	/// Player level from which toasts are shown.
	/// </summary>
	public static readonly ABVariableInt TOAST_GLOBAL_MIN_LEVEL = new ABVariableInt("Toast.Global.MinLevel", 2);

	/// <summary>
	/// Whether buying from a toast asks for confirmation.
	/// </summary>
	public static readonly ABVariableBool TOAST_GLOBAL_SHOW_CONFIRMATION = new ABVariableBool("Toast.Global.ShowConfirmation", true);

	/// <summary>
	/// Other toasts to show before the goblet redeem toast shows again.
	/// </summary>
	public static readonly ABVariableInt TOAST_GOBLET_REDEEM_DISPLAY_COOLDOWN = new ABVariableInt("Toast.GobletRedeem.DisplayCooldown", 0);

	/// <summary>
	/// Seconds the goblet redeem toast stays up (the toasts' own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_GOBLET_REDEEM_DURATION = new ABVariableFloat("Toast.GobletRedeem.Duration", 8f);

	/// <summary>
	/// Priority of the goblet redeem toast; 0 leaves it to the tier and weights set on it.
	/// </summary>
	public static readonly ABVariableInt TOAST_GOBLET_REDEEM_PRIORITY = new ABVariableInt("Toast.GobletRedeem.Priority", 0);

	/// <summary>
	/// Seconds between two free coins badges.
	/// </summary>
	public static readonly ABVariableFloat TOAST_NOTIFICATION_BADGE_FREE_COINS_COOLDOWN = new ABVariableFloat("Toast.NotificationBadge.FreeCoins.Cooldown", 300f);

	/// <summary>
	/// Seconds between two seasonal prize badges.
	/// </summary>
	public static readonly ABVariableFloat TOAST_NOTIFICATION_BADGE_SEASONAL_PRIZE_COOLDOWN = new ABVariableFloat("Toast.NotificationBadge.SeasonalPrize.Cooldown", 300f);

	/// <summary>
	/// Seconds between two shop badges.
	/// </summary>
	public static readonly ABVariableFloat TOAST_NOTIFICATION_BADGE_SHOP_COOLDOWN = new ABVariableFloat("Toast.NotificationBadge.Shop.Cooldown", 300f);

	/// <summary>
	/// Seconds between two spin wheel badges.
	/// </summary>
	public static readonly ABVariableFloat TOAST_NOTIFICATION_BADGE_SPIN_WHEEL_COOLDOWN = new ABVariableFloat("Toast.NotificationBadge.SpinWheel.Cooldown", 300f);

	/// <summary>
	/// The prize box toasts need fewer prizes than this on the field.
	/// </summary>
	public static readonly ABVariableInt TOAST_PRIZE_BOX_MAX_PRIZES = new ABVariableInt("Toast.PrizeBox.MaxItems", 5);

	/// <summary>
	/// Other toasts to show before the prize box video toast shows again.
	/// </summary>
	public static readonly ABVariableInt TOAST_PRIZE_BOX_VIDEO_DISPLAY_COOLDOWN = new ABVariableInt("Toast.PrizeBoxVideo.DisplayCooldown", 0);

	/// <summary>
	/// Seconds the prize box video toast stays up (the toasts' own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_PRIZE_BOX_VIDEO_DURATION = new ABVariableFloat("Toast.PrizeBoxVideo.Duration", 8f);

	/// <summary>
	/// Priority of the prize box video toast; 0 leaves it to the tier and weights set on it.
	/// </summary>
	public static readonly ABVariableInt TOAST_PRIZE_BOX_VIDEO_PRIORITY = new ABVariableInt("Toast.PrizeBoxVideo.Priority", 0);

	/// <summary>
	/// Other toasts to show before the special offer toast shows again.
	/// </summary>
	public static readonly ABVariableInt TOAST_SPECIAL_OFFER_DISPLAY_COOLDOWN = new ABVariableInt("Toast.SpecialOffer.DisplayCooldown", 0);

	/// <summary>
	/// Seconds the special offer toast stays up (the toasts' own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_SPECIAL_OFFER_DURATION = new ABVariableFloat("Toast.SpecialOffer.Duration", 8f);

	/// <summary>
	/// Priority of the special offer toast; 0 leaves it to the tier and weights set on it.
	/// </summary>
	public static readonly ABVariableInt TOAST_SPECIAL_OFFER_PRIORITY = new ABVariableInt("Toast.SpecialOffer.Priority", 0);

	/// <summary>
	/// Other toasts to show before the spin wheel toast shows again.
	/// </summary>
	public static readonly ABVariableInt TOAST_SPIN_WHEEL_DISPLAY_COOLDOWN = new ABVariableInt("Toast.SpinWheel.DisplayCooldown", 0);

	/// <summary>
	/// Seconds the spin wheel toast stays up (the toasts' own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_SPIN_WHEEL_DURATION = new ABVariableFloat("Toast.SpinWheel.Duration", 8f);

	/// <summary>
	/// Priority of the spin wheel toast; 0 leaves it to the tier and weights set on it.
	/// </summary>
	public static readonly ABVariableInt TOAST_SPIN_WHEEL_PRIORITY = new ABVariableInt("Toast.SpinWheel.Priority", 0);

	/// <summary>
	/// Other toasts to show before the sweepstakes claim prize toast shows again.
	/// </summary>
	public static readonly ABVariableInt TOAST_SWEEPSTAKES_CLAIM_PRIZE_DISPLAY_COOLDOWN = new ABVariableInt("Toast.SweepstakesClaimPrize.DisplayCooldown", 0);

	/// <summary>
	/// Seconds the sweepstakes claim prize toast stays up (the toasts' own default).
	/// </summary>
	public static readonly ABVariableFloat TOAST_SWEEPSTAKES_CLAIM_PRIZE_DURATION = new ABVariableFloat("Toast.SweepstakesClaimPrize.Duration", 8f);

	/// <summary>
	/// Priority of the sweepstakes claim prize toast; 0 leaves it to the tier and weights set on it.
	/// </summary>
	public static readonly ABVariableInt TOAST_SWEEPSTAKES_CLAIM_PRIZE_PRIORITY = new ABVariableInt("Toast.SweepstakesClaimPrize.Priority", 0);

	/// <summary>
	/// Coins the welcome back video gives.
	/// </summary>
	public static readonly ABVariableInt WELCOME_BACK_ADD_COINS_VIDEO_REWARD_AMT = new ABVariableInt("WelcomeBack.AddCoinsVideoRewardAmount", 50);

	/// <summary>
	/// Priority of the coins video on the welcome back dialog.
	/// </summary>
	public static readonly ABVariableInt WELCOME_BACK_PRIORITY_ADD_COINS_VIDEO = new ABVariableInt("WelcomeBack.Priority.AddCoinsVideo", 7);

	/// <summary>
	/// Priority of the crafting event on the welcome back dialog.
	/// </summary>
	public static readonly ABVariableInt WELCOME_BACK_PRIORITY_CRAFTING_EVENT = new ABVariableInt("WelcomeBack.Priority.CraftingEvent", 3);

	/// <summary>
	/// Priority of the dozer dollar offerwall on the welcome back dialog.
	/// </summary>
	public static readonly ABVariableInt WELCOME_BACK_PRIORITY_IS_OFFERWALL = new ABVariableInt("WelcomeBack.Priority.PremiumOfferwall", 9);

	/// <summary>
	/// Priority of new prize line content on the welcome back dialog.
	/// </summary>
	public static readonly ABVariableInt WELCOME_BACK_PRIORITY_NEW_PRIZE_CONTENT = new ABVariableInt("WelcomeBack.Priority.NewPrizeContent", 4);

	/// <summary>
	/// Priority of seasonal content on the welcome back dialog.
	/// </summary>
	public static readonly ABVariableInt WELCOME_BACK_PRIORITY_SEASONAL_CONTENT = new ABVariableInt("WelcomeBack.Priority.SeasonalContent", 2);

	/// <summary>
	/// Priority of special packs on the welcome back dialog.
	/// </summary>
	public static readonly ABVariableInt WELCOME_BACK_PRIORITY_SPECIAL_PACKS = new ABVariableInt("WelcomeBack.Priority.SpecialPacks", 1);

	/// <summary>
	/// Priority of the spin wheel video on the welcome back dialog.
	/// </summary>
	public static readonly ABVariableInt WELCOME_BACK_PRIORITY_SPIN_WHEEL_VIDEO = new ABVariableInt("WelcomeBack.Priority.SpinWheelVideo", 6);

	/// <summary>
	/// Priority of the sweepstakes on the welcome back dialog.
	/// </summary>
	public static readonly ABVariableInt WELCOME_BACK_PRIORITY_SWEEPSTAKES = new ABVariableInt("WelcomeBack.Priority.Sweepstakes", 5);

	/// <summary>
	/// Priority of the coin offerwall on the welcome back dialog.
	/// </summary>
	public static readonly ABVariableInt WELCOME_BACK_PRIORITY_TJ_OFFERWALL = new ABVariableInt("WelcomeBack.Priority.PrimaryOfferwall", 8);
	// ----------------------------------------------------------------------------------------------
	// End of the defaults table.
	// ----------------------------------------------------------------------------------------------

	/// <summary>
	/// Names each variable after the member that holds it, once the table is made.
	/// </summary>
	static ABVariables()
	{
		foreach (FieldInfo field in typeof(ABVariables).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		{
			object value = field.GetValue(null);
			if (value is ABVariableBase variable)
			{
				variable.LocalName = field.Name;
			}
			else if (value is ABVariableBase[] variables && field.Name != nameof(s_cross_promo_variables))
			{
				for (int i = 0; i < variables.Length; i++)
				{
					variables[i].LocalName = field.Name + "[" + i + "]";
				}
			}
		}
	}

	/// <summary>
	/// The chip dozer's box collider drop chance curve, null when none is set.
	/// </summary>
	public static Sigmoid CASINO_BOX_COLLIDER_SIGMOID
	{
		get { return to_sigmoid(s_casino_box_collider_sigmoid.Value); }
	}

	/// <summary>
	/// The chip dozer's pit collider drop chance curve, null when none is set.
	/// </summary>
	public static Sigmoid CASINO_PIT_COLLIDER_SIGMOID
	{
		get { return to_sigmoid(s_casino_pit_collider_sigmoid.Value); }
	}

	/// <summary>
	/// Minutes between two showings of a cross promo toast.
	/// </summary>
	public static double CROSS_PROMO_TOAST_COOLDOWN
	{
		get { return s_cross_promo_toast_cooldown_minutes.Value; }
	}

	/// <summary>
	/// True when IMPULSE_SAVE_SYSTEM_TYPE names a way to pay for impulse save ("Ads" or
	/// "Dozer Dollar", case and spaces ignored).
	/// </summary>
	public static bool IsImpulseSaveEnabled
	{
		get
		{
			string type = (IMPULSE_SAVE_SYSTEM_TYPE.Value ?? string.Empty).ToLowerInvariant().Replace(" ", string.Empty);
			return type == IMPULSE_SAVE_TYPE_ADS || type == IMPULSE_SAVE_TYPE_DOZER_DOLLAR;
		}
	}

	/// <summary>
	/// True when impulse spawn of puzzle prizes is offered.
	/// </summary>
	public static bool IsImpulseSpawnEnabled
	{
		get { return s_impulse_spawn_enabled.Value; }
	}

	/// <summary>
	/// Makes sure the table is made (and registered by name) before a lookup by name.
	/// </summary>
	internal static void ensure_registered()
	{
	}

	/// <summary>
	/// The variable of that Leanplum name, or null when there is none.
	/// </summary>
	public static ABVariableBase find(string leanplum_name)
	{
		return ABVariableBase.find(leanplum_name);
	}

	/// <summary>
	/// The whole number of that Leanplum name: the variable's value when there is a variable,
	/// else the value forced, served or given for the name; default_value (0 when null) when there
	/// is none or it is no number.
	/// </summary>
	public static int get_int(string leanplum_name, int? default_value = null)
	{
		int value;
		return ABVariableBase.try_convert_int(get_raw(leanplum_name), out value) ? value : default_value ?? 0;
	}

	/// <summary>
	/// The decimal number of that Leanplum name, as get_int; default_value (0 when null) when there is
	/// none or it is no number.
	/// </summary>
	public static float get_float(string leanplum_name, float? default_value = null)
	{
		double value;
		return ABVariableBase.try_convert_double(get_raw(leanplum_name), out value) ? (float)value : default_value ?? 0f;
	}

	/// <summary>
	/// The true/false value of that Leanplum name, as get_int; default_value (false when null) when
	/// there is none.
	/// </summary>
	public static bool get_bool(string leanplum_name, bool? default_value = null)
	{
		bool value;
		return ABVariableBase.try_convert_bool(get_raw(leanplum_name), out value) ? value : default_value ?? false;
	}

	/// <summary>
	/// The text of that Leanplum name, as get_int; default_value when there is none.
	/// </summary>
	public static string get_string(string leanplum_name, string default_value = "")
	{
		string value;
		return ABVariableBase.try_convert_string(get_raw(leanplum_name), out value) ? value : default_value;
	}

	/// <summary>
	/// The list of texts of that Leanplum name (a list, or text split at commas); empty when there
	/// is none.
	/// </summary>
	public static string[] get_string_array(string leanplum_name)
	{
		string[] value;
		if (ABVariableBase.try_convert_array(get_raw(leanplum_name), out value))
		{
			for (int i = 0; i < value.Length; i++)
			{
				value[i] = value[i].Trim();
			}
			return value;
		}
		return new string[0];
	}

	/// <summary>
	/// Dozer dollars for the slot spin item of that identifier: its own cost when one is set, else
	/// the cost of slot spin items without one.
	/// </summary>
	public static int get_slot_spin_cost(string identifier)
	{
		return get_int(SLOT_SPIN_COST_PREFIX + identifier, s_premium_currency_cost_slot_spin.Value);
	}

	/// <summary>
	/// Whether the toast of that cross promo is shown.
	/// </summary>
	public static bool get_toast_enabled(string cross_promo_name)
	{
		return get_bool(string.Format(CROSS_PROMO_TOAST_ENABLED_FORMAT, cross_promo_name));
	}

	/// <summary>
	/// The priority of that cross promo's toast (0 leaves it to its tier and weights).
	/// </summary>
	public static int get_toast_priority_value(string cross_promo_name)
	{
		return get_int(string.Format(CROSS_PROMO_TOAST_PRIORITY_FORMAT, cross_promo_name));
	}

	/// <summary>
	/// Seconds that cross promo's toast stays up.
	/// </summary>
	public static float get_toast_duration(string cross_promo_name)
	{
		return get_float(string.Format(CROSS_PROMO_TOAST_DURATION_FORMAT, cross_promo_name));
	}

	/// <summary>
	/// Player level from which that cross promo's toast is shown.
	/// </summary>
	public static int get_toast_min_level(string cross_promo_name)
	{
		return get_int(string.Format(CROSS_PROMO_TOAST_MIN_LEVEL_FORMAT, cross_promo_name));
	}

	/// <summary>
	/// Days that cross promo's toast runs from its first showing; 0 means without end.
	/// </summary>
	public static int get_toast_total_days(string cross_promo_name)
	{
		return get_int(string.Format(CROSS_PROMO_TOAST_TOTAL_DAYS_FORMAT, cross_promo_name));
	}

	/// <summary>
	/// The link that cross promo opens.
	/// </summary>
	public static string get_cross_promo_url(string cross_promo_name)
	{
		return get_string(string.Format(CROSS_PROMO_URL_FORMAT, cross_promo_name));
	}

	/// <summary>
	/// The value for a lookup by name: the variable's value in use when there is a variable, else
	/// the value forced, served or given for the name (null when none).
	/// </summary>
	private static object get_raw(string leanplum_name)
	{
		if (string.IsNullOrEmpty(leanplum_name))
		{
			return null;
		}
		ABVariableBase variable = ABVariableBase.find(leanplum_name);
		return variable != null ? variable.ValueObject : Singleton<ABTestManager>.Instance.get_raw_value(leanplum_name);
	}

	/// <summary>
	/// A curve from its four numbers (min, max, midpoint, steepness), null for any other count.
	/// </summary>
	private static Sigmoid to_sigmoid(float[] values)
	{
		if (values == null || values.Length != 4)
		{
			return null;
		}
		return new Sigmoid(values[0], values[1], values[2], values[3]);
	}

	/// <summary>
	/// The toast and link variables of every cross promo, with the same defaults for each.
	/// </summary>
	private static ABVariableBase[] make_cross_promo_variables(bool enabled, int priority, float duration, int min_level, int total_days, string url)
	{
		List<ABVariableBase> variables = new List<ABVariableBase>();
		foreach (string name in CROSS_PROMO_NAMES)
		{
			variables.Add(new ABVariableBool(string.Format(CROSS_PROMO_TOAST_ENABLED_FORMAT, name), enabled));
			variables.Add(new ABVariableInt(string.Format(CROSS_PROMO_TOAST_PRIORITY_FORMAT, name), priority));
			variables.Add(new ABVariableFloat(string.Format(CROSS_PROMO_TOAST_DURATION_FORMAT, name), duration));
			variables.Add(new ABVariableInt(string.Format(CROSS_PROMO_TOAST_MIN_LEVEL_FORMAT, name), min_level));
			variables.Add(new ABVariableInt(string.Format(CROSS_PROMO_TOAST_TOTAL_DAYS_FORMAT, name), total_days));
			variables.Add(new ABVariableString(string.Format(CROSS_PROMO_URL_FORMAT, name), url));
		}
		return variables.ToArray();
	}
}
