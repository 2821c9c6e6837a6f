using System;
using System.Collections.Generic;

public static class GameSaveKeys
{
	/// <summary>
	/// The numbers identify saved settings, so an existing value must never be renumbered or reused
	/// for a different setting.
	/// </summary>
	public enum Ids
	{
		/// <summary>
		/// Zero maps to an empty key, which get_save_key turns into null.
		/// </summary>
		Invalid = 0,
		/// <summary>
		/// Other names for Invalid, so that an id field left empty means no key.
		/// </summary>
		NULL_KEY = Invalid,
		None = Invalid,

		// Reserved for things that usually don't need to be saved like a transient cherts2 or hoard2 value
		PlayerCoins = 1,
		PlayerDozerDollars = 2,
		DozerDollarsUnlocked = 3,
		PlayerXp = 4,
		PlayerLevel = 5,
		PlayerPrevLevelXp = 6,
		PlayerNextLevelXp = 7,

		/// <summary>
		/// Outside the reserved range comments; the next map entry says this low id space is reused
		/// for new fixed keys.
		/// </summary>
		LeanplumConvert = 9,

		// Puzzle Features [100-199]
		CoinDozerPuzzleBoardFeatureLock = 100,
		CarnivalAPuzzleBoardFeatureLock = 101,
		CarnivalBPuzzleBoardFeatureLock = 102,
		FrogTossPuzzleBoardFeatureLock = 103,
		HorseFrenzyPuzzleBoardFeatureLock = 104,
		PrizeClawPuzzleBoardFeatureLock = 105,
		PaplinkoPuzzleBoardFeatureLock = 106,
		CarnivalCPuzzleBoardFeatureLock = 107,
		SongzPuzzleBoardFeatureLock = 108,
		MoviezPuzzleBoardFeatureLock = 109,
		BlackjackPuzzleBoardFeatureLock = 110,
		SlotsPuzzleBoardFeatureLock = 111,
		CrapsPuzzleBoardFeatureLock = 112,
		RoulettePuzzleBoardFeatureLock = 113,
		PokerPuzzleBoardFeatureLock = 114,
		PrizeClawTwoPuzzleBoardFeatureLock = 115,

		// Puzzle Exclusive Features? [200-299]
		HorseFrenzyPuzzleBoardTimer = 200,
		PrizeClawPuzzleBoardTimer = 201,
		PaplinkoPuzzleBoardTimer = 202,
		SongzPuzzleBoardTimer = 203,
		MoviezPuzzleBoardTimer = 204,
		PrizeClawTwoPuzzleBoardTimer = 205,
		/// <summary>
		/// Sits in its own range of 300 with no separate range comment.
		/// </summary>
		ItemBombInstanceData = 300,

		// In-apps using LP expirations [400-499]
		PrimaryCoinSale = 400,
		SecondaryCoinSale = 401,

		// Slot Machine Mini Games: 500-599; these must keep their values even as we add to this list
		MiniGameSlotsConsumable = 500,
		MiniGameSlotsRewardQueueItem = 501,
		MiniGameSlotsRewardQueueCount = 502,
		MiniGameSlotsForcedRewardQueueItem = 503,
		MiniGameSlotsForcedRewardQueueCount = 504,
		MiniGameChanceChipForcedRewardQueueItem = 505,
		MiniGameChanceChipForcedRewardQueueCount = 506,
		MiniGameChanceChipPendingReward = 507,

		// Greed Eats: 510-599
		CoinWallState = 510,
		CoinWallRemainingTime = 511,
		CoinWallNormalizedTime = 512,
		/// <summary>
		/// Maps to a key used as a prefix when building longer names, not as a full key on its own.
		/// </summary>
		CoinWallPrefix = 513, // to use when concatenating other names

		// Kampu Gacha: 600-699
		KampuGachaPoints = 600,
		KampuGachaCommonCount = 601,
		KampuGachaUncommonCount = 602,
		KampuGachaRareCount = 603,
		KampuGachaCommonRewardCount = 604,
		KampuGachaUncommonRewardCount = 605,
		KampuGachaRareRewardCount = 606,
		KampuGachaHasGivenFirstReward = 607,

		// This will be saved to Facebook then needs to be consistent with other instances of the game
		// so far in the history of Coin Dozer, we've had this enum out of order due to some upstream additions.

		// Legacy Puzzle Features [1000-1099]
		LegacyHorseFrenzyPuzzleBoardFeatureLock = 1000,
		LegacyPrizeClawPuzzleBoardFeatureLock = 1001,
		LegacyPaplinkoPuzzleBoardFeatureLock = 1002,
		LegacyHorseFrenzyPuzzleBoardTimer = 1003,
		LegacyPrizeClawPuzzleBoardTimer = 1004,
		LegacyPaplinkoPuzzleBoardTimer = 1005,

		// Legacy Notifications [1100-1199]
		LegacyNotificationsEnabled = 1100,

		/// <summary>
		/// Gaps between these numbers are ids that are no longer listed; keep them unused.
		/// </summary>
		CloserSpawnPointEnabled = 2000,
		HUDButtonPlacement = 2001,
		FTUETutorial = 2002,
		CasinoEnabled = 2004,
		VideoAdsEnabled = 2006,
		RemoveAdsPromo = 2008,
		SpeedCoinEnabled = 2011,
		FTUETutorialSection02 = 2012,
		FTUETutorialSection03 = 2013,
		FTUETutorialSection04 = 2014,
		ImpulseSavePremiumItem = 2015,

		// Runes created after New User Experience (3000) launch but that don't fit into another rune category.
		TutorialCurrentSectionActivated = 3002,
		OptionalInterstitialDisplayedTime = 3003,
		DozerDollarCoinCooldown = 3004,
		VideoAdLastDisplayTime = 3005,
		VideoAdsWatchedToday = 3006,
		VibrationEnabled = 3007,
		RemoveAdsInterstitialCount = 3008,
		PC2Installed = 3009,
		PC2ToasterEndDate = 3010,
		PC2ToasterLastShownDate = 3011,
		GlobalLastDisplayTime = 3012,
		FrequencyCapDisplayTime = 3013,
		FrequencyCapTimesShown = 3014,
		QuitInterstitialDisplayed = 3015,
		StarterPackDisabledFromPurchase = 3016,
		StarterPackSaleTimesShown = 3017,
		StarterPackSaleLastShown = 3018,
	}

	// 'static' dictionary
	private static readonly Dictionary<Ids, string> SAVE_KEYS_DICTIONARY = new Dictionary<Ids, string>()
	{
		{Ids.Invalid, string.Empty},

		//User account details
		{Ids.PlayerCoins, "total_coins"},
		{Ids.PlayerDozerDollars, "total_dozer_dollars"},
		{Ids.DozerDollarsUnlocked, "dozer_dollars_unlocked"},
		{Ids.PlayerXp, "current_xp"},
		{Ids.PlayerLevel, "Player.Level"},
		{Ids.PlayerPrevLevelXp, "Player.PrevLevelXp"},
		{Ids.PlayerNextLevelXp, "Player.NextLevelXp"},

		// re-use this ID space to store new static keys.
		{Ids.LeanplumConvert, "LeanplumConvert"},

		// Puzzle Features 100-199
		{Ids.CoinDozerPuzzleBoardFeatureLock, "Puzzle.CD.Lock"},
		{Ids.CarnivalAPuzzleBoardFeatureLock, "Puzzle.CA.Lock"},
		{Ids.CarnivalBPuzzleBoardFeatureLock, "Puzzle.CB.Lock"},
		{Ids.FrogTossPuzzleBoardFeatureLock, "Puzzle.FT.Lock"},
		{Ids.HorseFrenzyPuzzleBoardFeatureLock, "Puzzle.HF.Lock"},
		{Ids.PrizeClawPuzzleBoardFeatureLock, "Puzzle.PC.Lock"},
		{Ids.PaplinkoPuzzleBoardFeatureLock, "Puzzle.PP.Lock"},
		{Ids.CarnivalCPuzzleBoardFeatureLock, "Puzzle.CC.Lock"},
		{Ids.SongzPuzzleBoardFeatureLock, "Puzzle.SZ.Lock"},
		{Ids.MoviezPuzzleBoardFeatureLock, "Puzzle.MZ.Lock"},
		{Ids.BlackjackPuzzleBoardFeatureLock, "Puzzle.CBJ.Lock"},
		{Ids.SlotsPuzzleBoardFeatureLock, "Puzzle.CSL.Lock"},
		{Ids.CrapsPuzzleBoardFeatureLock, "Puzzle.CCR.Lock"},
		{Ids.RoulettePuzzleBoardFeatureLock, "Puzzle.CRL.Lock"},
		{Ids.PokerPuzzleBoardFeatureLock, "Puzzle.CPK.Lock"},
		{Ids.PrizeClawTwoPuzzleBoardFeatureLock, "Puzzle.PC2.Lock"},

		// Puzzle Unlock Timer Features 200-299
		{Ids.HorseFrenzyPuzzleBoardTimer, "Puzzle.HF.Timer"},
		{Ids.PrizeClawPuzzleBoardTimer, "Puzzle.PC.Timer"},
		{Ids.PaplinkoPuzzleBoardTimer, "Puzzle.PP.Timer"},
		{Ids.SongzPuzzleBoardTimer, "Puzzle.SZ.Timer"},
		{Ids.MoviezPuzzleBoardTimer, "Puzzle.MZ.Timer"},
		{Ids.PrizeClawTwoPuzzleBoardTimer, "Puzzle.PC2.Timer"},

		// Items given to game via promotions
		{Ids.ItemBombInstanceData, "Item.Bomb"},

		// In-Aps using LP expirations 400-499
		{Ids.PrimaryCoinSale, "IAP::PrimaryCoinSale"},
		{Ids.SecondaryCoinSale, "IAP::SecondaryCoinSale"},

		// Slot Machine Mini Games: 500-599; these must keep their values even as we add to this list
		{ Ids.MiniGameSlotsConsumable, "MiniGame.SlotMachine.Consumable"},
		{ Ids.MiniGameSlotsRewardQueueItem, "MiniGame.SlotMachine.RewardQueueItem"},
		{ Ids.MiniGameSlotsRewardQueueCount, "MiniGame.SlotMachine.RewardQueueCount"},
		{ Ids.MiniGameSlotsForcedRewardQueueItem, "MiniGame.SlotMachine.ForcedRewardQueueItem"},
		{ Ids.MiniGameSlotsForcedRewardQueueCount, "MiniGame.SlotMachine.ForcedRewardQueueCount"},
		{ Ids.MiniGameChanceChipForcedRewardQueueItem, "MiniGame.ChanceChip.ForcedRewardQueueItem"},
		{ Ids.MiniGameChanceChipForcedRewardQueueCount, "MiniGame.ChanceChip.ForcedRewardQueueCount"},
		{ Ids.MiniGameChanceChipPendingReward, "MiniGame.ChanceChip.PendingReward"},

		// Greed Eats: 510-599
		{ Ids.CoinWallState, "CoinWallState"},
		{ Ids.CoinWallRemainingTime, "CoinWallRemainingTime"},
		{ Ids.CoinWallNormalizedTime, "CoinWallNormalizedTime"},
		{ Ids.CoinWallPrefix, "CoinWall" },

		// Kampu Gacha: 600-699
		{ Ids.KampuGachaPoints, "KampuGacha.Points" },
		{ Ids.KampuGachaCommonCount, "KampuGacha.CommonCount" },
		{ Ids.KampuGachaUncommonCount, "KampuGacha.UnCommonCount" },
		{ Ids.KampuGachaRareCount, "KampuGacha.RareCount" },
		{ Ids.KampuGachaCommonRewardCount, "KampuGachu.CommonRewardCount" },
		{ Ids.KampuGachaUncommonRewardCount, "KampuGachu.UncommonRewardCount" },
		{ Ids.KampuGachaRareRewardCount, "KampuGachu.RareRewardCount" },
		{ Ids.KampuGachaHasGivenFirstReward, "KampuGachu.HasGivenFirstReward" },

		// Legacy Puzzle features & timer from old app.
		{Ids.LegacyHorseFrenzyPuzzleBoardFeatureLock, "HF_Puzzle::DD_Prereq"},
		{Ids.LegacyPrizeClawPuzzleBoardFeatureLock, "PC_Puzzle::DD_Prereq"},
		{Ids.LegacyPaplinkoPuzzleBoardFeatureLock, "Paplinko_Puzzle::DD_Prereq"},
		{Ids.LegacyHorseFrenzyPuzzleBoardTimer, "PuzzleTimer[3]"},
		{Ids.LegacyPrizeClawPuzzleBoardTimer, "PuzzleTimer[4]"},
		{Ids.LegacyPaplinkoPuzzleBoardTimer, "PuzzleTimer[5]"},

		// Legacy local notification enabled settings from old app.
		{Ids.LegacyNotificationsEnabled, "notifications_enabled"},

		// A/B Test runes - note this block will remain empty until we return to the practice of using A/B runes,
		// and when they are returned, they should utilize the existing preference ids that have already shipped.
		// See NUE task set for example usage of this block.
		{ Ids.CloserSpawnPointEnabled, "AB::Puzzle::CloserSpawnPointEnabled"},
		{ Ids.HUDButtonPlacement, "AB::UI::HUDButtonPlacement"},
		{ Ids.FTUETutorial, "AB::FTUETutorial"},
		{ Ids.CasinoEnabled, "AB.CasinoEnabled"},
		{ Ids.VideoAdsEnabled, "AB::VideoAdsEnabled"},
		{ Ids.RemoveAdsPromo, "AB::RemoveAdsPromo"},
		{ Ids.SpeedCoinEnabled, "AB::SpeedCoinEnabled"},
		{ Ids.FTUETutorialSection02, "AB::FTUETutorialSection02"},
		{ Ids.FTUETutorialSection03, "AB::FTUETutorialSection03"},
		{ Ids.FTUETutorialSection04, "AB::FTUETutorialSection04"},
		{ Ids.ImpulseSavePremiumItem, "AB::ImpulseSavePremiumItem"},

		// NUE Set
		{ Ids.TutorialCurrentSectionActivated, "Tutorial.CurrentSectionActivated"},
		{ Ids.OptionalInterstitialDisplayedTime, "OptionalInterstitialDisplayed"},
		{ Ids.DozerDollarCoinCooldown, "DozerDollarCoinCooldown"},

		// Video Ads
		{ Ids.VideoAdLastDisplayTime, "VideoAdLastDisplayTime"},
		{ Ids.VideoAdsWatchedToday, "VideoAdsWatchedToday"},
		{ Ids.VibrationEnabled, "VibrationEnabled"},
	
		// Interstitial Ads
		{ Ids.RemoveAdsInterstitialCount, "Ads.RemoveAdsInterstitialCount"},
		{ Ids.PC2Installed, "Ads.PC2Installed"},
		{ Ids.PC2ToasterEndDate, "Ads.PC2ToasterEndDate"},
		{ Ids.PC2ToasterLastShownDate, "Ads.PC2ToasterLastShownDate"},
		{ Ids.GlobalLastDisplayTime, "Ads.GlobalLastDisplayTime"},
		{ Ids.FrequencyCapDisplayTime, "Ads.FrequencyCapDisplayTime"},
		{ Ids.FrequencyCapTimesShown, "Ads.FrequencyCapTimesShown"},
		{ Ids.QuitInterstitialDisplayed, "Ads.QuitInterstitialDisplayed"},

		// Starter Pack Sale
		{ Ids.StarterPackDisabledFromPurchase, "StarterPack.DisabledFromPurchase"},
		{ Ids.StarterPackSaleTimesShown, "StarterPack.SaleTimesShown"},
		{ Ids.StarterPackSaleLastShown, "StarterPack.SaleLastShown"},
	};

	/// <summary>
	/// Gets the save key string for the given id, or null if there is none.
	/// </summary>
	public static string get_save_key(Ids save_key_id)
	{
		// Invalid is turned away before the lookup, so it yields null even though it has a map
		// entry.
		if (save_key_id == Ids.Invalid)
		{
			return null;
		}

		string save_key = string.Empty;
		// Ids with no map entry yield null, so a new enum value needs a matching dictionary entry
		// to be saved.
		if (!SAVE_KEYS_DICTIONARY.TryGetValue(save_key_id, out save_key))
		{
			return null;
		}

		// An entry that holds an empty string is also treated as no key.
		if (String.IsNullOrEmpty(save_key))
		{
			return null;
		}

		return save_key;
	}
}
