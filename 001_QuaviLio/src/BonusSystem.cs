using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prize-line bonuses. Each bonus has a level (raised by completing its prize line, which sets
/// it through set_bonus_level) and reads its value from its table at that level. A parent bonus
/// (e.g. SpecialCoinReward) carries its sub-bonuses to the same level, each reading its own table;
/// a combined bonus adds up two bonuses' levels and values. Bonuses are found by name.
/// </summary>
public class BonusSystem : MonoBehaviourSingleton<BonusSystem>
{
	// Value tables, indexed by bonus level.
	public static readonly int[] BONUS_ONLINE_REGEN_RATE_SECONDS_ONE = { 0, 0, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9 };
	public static readonly int[] BONUS_ONLINE_REGEN_RATE_SECONDS_TWO = { 0, 0, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9 };
	public static readonly int[] BONUS_OFFLINE_REGEN_RATE_SECONDS_ONE = { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160, 170, 180 };
	public static readonly int[] BONUS_OFFLINE_REGEN_RATE_SECONDS_TWO = { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160, 170, 180 };
	public static readonly int[] XP_BONUS_FOR_PRIZES_AND_SP_COINS_ONE = { 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9 };
	public static readonly int[] XP_BONUS_FOR_PRIZES_AND_SP_COINS_TWO = { 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9 };
	public static readonly int[] BONUS_SPECIAL_DROP_FREQUENCY_MODIFIER = { 0, 1, 3, 5, 7, 9, 11, 13, 15, 17 };
	public static readonly float[] BONUS_BARRIER_DURATION = { 10f, 12f, 14f, 16f, 18f, 20f, 22f, 24f, 26f, 28f };
	public static readonly int[] SILVER_BURST_COINS_TO_SPAWN = { 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
	public static readonly int[] JACKPOT_CHIP_BURST_COINS_TO_SPAWN = { 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 };
	public static readonly int[] BONUS_COIN_SHOWER_AMOUNT = { 8, 10, 12, 14, 16, 18, 20, 22, 24, 26 };
	public static readonly int[] BONUS_GIANT_REWARDER_COIN_VALUE_INCREASE = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
	public static readonly int[] BONUS_COIN_SHOWER_COIN_VALUE_INCREASE = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
	public static readonly int[] BONUS_COIN_WALL_COIN_VALUE_INCREASE = { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4 };
	public static readonly int[] BONUS_SILVER_COIN_VALUE_INCREASE = { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4 };
	public static readonly int[] BONUS_SILVER_BURST_COIN_VALUE_INCREASE = { 0, 0, 0, 1, 1, 1, 2, 2, 2, 3 };
	public static readonly int[] BONUS_GIANT_COIN_VALUE_INCREASE = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
	public static readonly int[] BONUS_XP_COIN_VALUE_INCREASE = { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4 };
	public static readonly int[] BONUS_GIFT_COIN_VALUE_INCREASE = { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4 };
	public static readonly float[] BONUS_SAVE_COINS_FROM_GUTTER_PERCENT_CHANCE = { 0f, 0f, 0.02f, 0.04f, 0.06f, 0.08f, 0.1f, 0.12f, 0.14f, 0.16f };
	public static readonly float[] BONUS_SAVE_PRIZES_FROM_GUTTER_PERCENT_CHANCE = { 0f, 0.15f, 0.2f, 0.25f, 0.3f, 0.35f, 0.4f, 0.45f, 0.5f, 0.55f };
	public static readonly float[] GIANT_COIN_PRIZE_SPAWN_DISTANCE_MULTIPLIER = { 0f, 0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f };
	public static readonly float[] CHANCE_TO_SPAWN_PRIZE_WHEN_COLLECTING_GIANT_COIN = { 0f, 0.12f, 0.14f, 0.16f, 0.18f, 0.2f, 0.22f, 0.24f, 0.26f, 0.28f };
	public static readonly int[] GIANT_COIN_BONUS_SPECIAL_COINS = { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4 };
	public static readonly float[] CHANCE_TO_CHANGE_BASIC_TO_SILVER_ON_LANDING = { 0f, 0.01f, 0.02f, 0.03f, 0.04f, 0.05f, 0.06f, 0.07f, 0.08f, 0.09f };
	public static readonly int[] EXTRA_COINS_AFTER_GIANT = { 0, 2, 4, 6, 8, 10, 12, 14, 16, 18 };
	public static readonly float[] SLOT_MACHINE_WIN_CHANCE_INCREASE = { 0.2f, 0.22f, 0.24f, 0.26f, 0.28f, 0.3f, 0.32f, 0.34f, 0.36f, 0.38f };
	public static readonly int[] SLOT_MACHINE_AVAILABLE_REWARDS = { 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
	public static readonly float[] CHANCE_TO_CHANGE_BASIC_TO_CHIP_STACK_ON_LANDING = { 0f, 0.01f, 0.02f, 0.03f, 0.04f, 0.05f, 0.06f, 0.07f, 0.08f, 0.09f };
	public static readonly int[] CHIP_STACK_SIZE = { 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
	public static readonly float[] SLOT_MACHINE_DESIRED_WIN_PERCENTAGES = { 0.3f, 0.32f, 0.34f, 0.36f, 0.38f, 0.4f, 0.42f, 0.44f, 0.46f, 0.48f };
	public static readonly int[] JACKPOT_LETTER_SPAWN_RATES = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
	public static readonly int[] INCREASE_RARE_KEY_SPAWN_WEIGHT_MODIFIER = { 0, 5, 10, 15, 20, 25, 30, 35, 40, 45 };
	public static readonly int[] INCREASE_SUPER_RARE_KEY_SPAWN_WEIGHT_MODIFIER = { 0, 3, 6, 9, 12, 15, 18, 21, 24, 27 };
	public static readonly int[] INCREASE_RARE_KEY_WEIGHT_FROM_KEY_CHEST_MODIFIER = { 0, 5, 10, 15, 20, 25, 30, 35, 40, 45 };
	public static readonly int[] INCREASE_SUPER_RARE_KEY_WEIGHT_FROM_KEY_CHEST_MODIFIER = { 0, 3, 6, 9, 12, 15, 18, 21, 24, 27 };
	public static readonly int[] INCREASE_RARE_PRIZE_WEIGHT_FROM_PRIZE_CHEST_MODIFIER = { 0, 4, 8, 12, 16, 20, 24, 28, 32, 36 };
	public static readonly int[] INCREASE_SUPER_RARE_PRIZE_WEIGHT_FROM_PRIZE_CHEST_MODIFIER = { 0, 2, 4, 6, 8, 10, 12, 14, 16, 18 };
	public static readonly int[] INCREASE_RARE_BOOST_WEIGHT_FROM_BOOST_CHEST_MODIFIER = { 0, 3, 6, 9, 12, 15, 18, 21, 24, 27 };
	public static readonly int[] INCREASE_SUPER_RARE_BOOST_WEIGHT_FROM_BOOST_CHEST_MODIFIER = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
	public static readonly float[] SCRATCH_OFF_BONUS_RARE_CHANCE_WEIGHT_MULTIPLIERS = { 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 1.9f };
	public static readonly float[] FULL_MOON_BONUS_RARE_CHANCE_MULTIPLIER = { 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 1.9f };
	/// <summary>Seconds between puzzle piece spawns.</summary>
	public static readonly int[] PUZZLE_SPAWN_RATE_MODIFIER = { 600, 570, 540, 510, 480, 450, 420, 390, 360, 330 };
	/// <summary>Coin drops taken off the premium coin cooldown.</summary>
	public static readonly int[] PREMIUM_COIN_SPAWN_MODIFIER = { 0, 1, 1, 2, 2, 3, 3, 4, 4, 4 };

	/// <summary>
	/// Raised when a bonus's level is set, with its name and level (sub-bonuses first, then the bonus set).
	/// </summary>
	public static event Action<string, int> on_bonus_level_changed_event;

	private readonly Dictionary<string, NamedValueBase> m_bonuses = new Dictionary<string, NamedValueBase>();
	private readonly Dictionary<string, Type> m_bonus_types = new Dictionary<string, Type>();
	private readonly Dictionary<string, List<string>> m_sub_bonus_names = new Dictionary<string, List<string>>();
	private readonly List<NamedValueBase> m_prize_line_bonuses = new List<NamedValueBase>();

	/// <summary>
	/// Version of the bonus rules. The debug menu keeps it equal to Progression's version, which
	/// is 2 once Progression loads; it is not saved.
	/// </summary>
	public int Version { get; set; } = 2;

	/// <summary>Bonus: coin regen rate one.</summary>
	public Bonus<int> CoinRegenRateOne { get; private set; }
	/// <summary>Bonus: online coin regen rate one.</summary>
	public Bonus<int> OnlineCoinRegenRateOne { get; private set; }
	/// <summary>Bonus: offline coin regen rate one.</summary>
	public Bonus<int> OfflineCoinRegenRateOne { get; private set; }
	/// <summary>Bonus: coin regen rate two.</summary>
	public Bonus<int> CoinRegenRateTwo { get; private set; }
	/// <summary>Bonus: online coin regen rate two.</summary>
	public Bonus<int> OnlineCoinRegenRateTwo { get; private set; }
	/// <summary>Bonus: offline coin regen rate two.</summary>
	public Bonus<int> OfflineCoinRegenRateTwo { get; private set; }
	/// <summary>Bonus: coin regen limit one.</summary>
	public Bonus<int> CoinRegenLimitOne { get; private set; }
	/// <summary>Bonus: coin regen limit two.</summary>
	public Bonus<int> CoinRegenLimitTwo { get; private set; }
	/// <summary>Bonus: special drop frequency modifier.</summary>
	public Bonus<int> SpecialDropFrequencyModifier { get; private set; }
	/// <summary>Bonus: barrier duration.</summary>
	public Bonus<float> BarrierDuration { get; private set; }
	/// <summary>Bonus: silver burst.</summary>
	public Bonus<int> SilverBurst { get; private set; }
	/// <summary>Bonus: coin shower.</summary>
	public Bonus<int> CoinShower { get; private set; }
	/// <summary>Bonus: special coin reward.</summary>
	public Bonus<int> SpecialCoinReward { get; private set; }
	/// <summary>Bonus: special coin reward red.</summary>
	public Bonus<int> SpecialCoinRewardRed { get; private set; }
	/// <summary>Bonus: special coin reward blue.</summary>
	public Bonus<int> SpecialCoinRewardBlue { get; private set; }
	/// <summary>Bonus: special coin reward light blue.</summary>
	public Bonus<int> SpecialCoinRewardLightBlue { get; private set; }
	/// <summary>Bonus: special coin reward silver.</summary>
	public Bonus<int> SpecialCoinRewardSilver { get; private set; }
	/// <summary>Bonus: special coin reward silver burst.</summary>
	public Bonus<int> SpecialCoinRewardSilverBurst { get; private set; }
	/// <summary>Bonus: special coin reward giant.</summary>
	public Bonus<int> SpecialCoinRewardGiant { get; private set; }
	/// <summary>Bonus: special coin reward xp.</summary>
	public Bonus<int> SpecialCoinRewardXp { get; private set; }
	/// <summary>Bonus: special coin reward game center.</summary>
	public Bonus<int> SpecialCoinRewardGameCenter { get; private set; }
	/// <summary>Bonus: save from gutter.</summary>
	public Bonus<float> SaveFromGutter { get; private set; }
	/// <summary>Bonus: save coin from gutter.</summary>
	public Bonus<float> SaveCoinFromGutter { get; private set; }
	/// <summary>Bonus: save prize from gutter.</summary>
	public Bonus<float> SavePrizeFromGutter { get; private set; }
	/// <summary>Bonus: xp bonus one.</summary>
	public Bonus<int> XpBonusOne { get; private set; }
	/// <summary>Bonus: xp bonus two.</summary>
	public Bonus<int> XpBonusTwo { get; private set; }
	/// <summary>Bonus: giant coin reward.</summary>
	public Bonus<int> GiantCoinReward { get; private set; }
	/// <summary>Bonus: giant coin reward prize spawn distance multiplier.</summary>
	public Bonus<float> GiantCoinRewardPrizeSpawnDistanceMultiplier { get; private set; }
	/// <summary>Bonus: giant coin reward chance to spawn prize.</summary>
	public RubberbandedBonus GiantCoinRewardChanceToSpawnPrize { get; private set; }
	/// <summary>Bonus: giant coin reward bonus special coins.</summary>
	public Bonus<int> GiantCoinRewardBonusSpecialCoins { get; private set; }
	/// <summary>Bonus: chance to change basic to silver on landing.</summary>
	public RubberbandedBonus ChanceToChangeBasicToSilverOnLanding { get; private set; }
	/// <summary>Bonus: extra coins after giant bonus.</summary>
	public Bonus<int> ExtraCoinsAfterGiantBonus { get; private set; }
	/// <summary>Bonus: slots win rate.</summary>
	public RubberbandedBonus SlotsWinRate { get; private set; }
	/// <summary>Bonus: slots reward amounts.</summary>
	public Bonus<int> SlotsRewardAmounts { get; private set; }
	/// <summary>Bonus: chance chip reward.</summary>
	public Bonus<int> ChanceChipReward { get; private set; }
	/// <summary>Bonus: chance to change basic to chip stack on landing.</summary>
	public RubberbandedBonus ChanceToChangeBasicToChipStackOnLanding { get; private set; }
	/// <summary>Bonus: chip stack size.</summary>
	public Bonus<int> ChipStackSize { get; private set; }
	/// <summary>Bonus: jackpot slots win chance.</summary>
	public Bonus<float> JackpotSlotsWinChance { get; private set; }
	/// <summary>Bonus: jackpot letter spawn rates.</summary>
	public Bonus<int> JackpotLetterSpawnRates { get; private set; }
	/// <summary>Bonus: rare key spawn chance.</summary>
	public Bonus<int> RareKeySpawnChance { get; private set; }
	/// <summary>Bonus: super rare key spawn chance.</summary>
	public Bonus<int> SuperRareKeySpawnChance { get; private set; }
	/// <summary>Bonus: rare key chest chance.</summary>
	public Bonus<int> RareKeyChestChance { get; private set; }
	/// <summary>Bonus: super rare key chest chance.</summary>
	public Bonus<int> SuperRareKeyChestChance { get; private set; }
	/// <summary>Bonus: rare prize chest chance.</summary>
	public Bonus<int> RarePrizeChestChance { get; private set; }
	/// <summary>Bonus: super rare prize chest chance.</summary>
	public Bonus<int> SuperRarePrizeChestChance { get; private set; }
	/// <summary>Bonus: rare boost chest chance.</summary>
	public Bonus<int> RareBoostChestChance { get; private set; }
	/// <summary>Bonus: super rare boost chest chance.</summary>
	public Bonus<int> SuperRareBoostChestChance { get; private set; }
	/// <summary>Bonus: scratch off rare chance.</summary>
	public Bonus<float> ScratchOffRareChance { get; private set; }
	/// <summary>Bonus: full moon rare chance.</summary>
	public Bonus<float> FullMoonRareChance { get; private set; }
	/// <summary>Bonus: puzzle spawn rate modifier.</summary>
	public Bonus<int> PuzzleSpawnRateModifier { get; private set; }
	/// <summary>Bonus: premium coin spawn modifier.</summary>
	public Bonus<int> PremiumCoinSpawnModifier { get; private set; }
	/// <summary>Seconds taken off the online regen rate (both regen-rate bonuses).</summary>
	public CombinedBonusInt CoinRegenRateOnlineSeconds { get; private set; }
	/// <summary>Seconds taken off the offline regen rate (both regen-rate bonuses).</summary>
	public CombinedBonusInt CoinRegenRateOfflineSeconds { get; private set; }
	/// <summary>Coins added to the regen limit (both regen-limit bonuses).</summary>
	public CombinedBonusInt CoinRegenLimit { get; private set; }
	/// <summary>Extra XP for prizes and special coins (both XP bonuses).</summary>
	public CombinedBonusInt XpBonus { get; private set; }

	/// <summary>
	/// How many prize-line bonuses are above level 0.
	/// </summary>
	public int NumBonusesUnlocked
	{
		get
		{
			int count = 0;
			for (int i = 0; i < m_prize_line_bonuses.Count; i++)
			{
				if (get_level(m_prize_line_bonuses[i]) > 0)
				{
					count++;
				}
			}
			return count;
		}
	}

	private void Awake()
	{
		MonoBehaviourSingleton<BonusSystem>.Instance = this;
	}

	/// <summary>
	/// Builds every bonus at level 0. A second call rebuilds them.
	/// </summary>
	public void init()
	{
		StopwatchHelper.Start();
		m_bonuses.Clear();
		m_bonus_types.Clear();
		m_sub_bonus_names.Clear();
		m_prize_line_bonuses.Clear();

		CoinRegenRateOne = add_bonus<int>("CoinRegenRateOne", null);
		OnlineCoinRegenRateOne = add_sub_bonus(CoinRegenRateOne, new Bonus<int>("OnlineCoinRegenRateOne"), BONUS_ONLINE_REGEN_RATE_SECONDS_ONE);
		OfflineCoinRegenRateOne = add_sub_bonus(CoinRegenRateOne, new Bonus<int>("OfflineCoinRegenRateOne"), BONUS_OFFLINE_REGEN_RATE_SECONDS_ONE);
		CoinRegenRateTwo = add_bonus<int>("CoinRegenRateTwo", null);
		OnlineCoinRegenRateTwo = add_sub_bonus(CoinRegenRateTwo, new Bonus<int>("OnlineCoinRegenRateTwo"), BONUS_ONLINE_REGEN_RATE_SECONDS_TWO);
		OfflineCoinRegenRateTwo = add_sub_bonus(CoinRegenRateTwo, new Bonus<int>("OfflineCoinRegenRateTwo"), BONUS_OFFLINE_REGEN_RATE_SECONDS_TWO);
		CoinRegenLimitOne = add_bonus("CoinRegenLimitOne", ABVariables.BONUS_COIN_REGEN_LIMIT_ONE.Value);
		CoinRegenLimitTwo = add_bonus("CoinRegenLimitTwo", ABVariables.BONUS_COIN_REGEN_LIMIT_TWO.Value);
		SpecialDropFrequencyModifier = add_bonus("SpecialDropFrequencyModifier", BONUS_SPECIAL_DROP_FREQUENCY_MODIFIER);
		BarrierDuration = add_bonus("BarrierDuration", BONUS_BARRIER_DURATION);
		SilverBurst = add_bonus("SilverBurst", Platforms.IsJackpot ? JACKPOT_CHIP_BURST_COINS_TO_SPAWN : SILVER_BURST_COINS_TO_SPAWN);
		CoinShower = add_bonus("CoinShower", BONUS_COIN_SHOWER_AMOUNT);

		SpecialCoinReward = add_bonus<int>("SpecialCoinReward", null);
		SpecialCoinRewardRed = add_sub_bonus(SpecialCoinReward, new Bonus<int>("SpecialCoinRewardRed"), BONUS_GIANT_REWARDER_COIN_VALUE_INCREASE);
		SpecialCoinRewardBlue = add_sub_bonus(SpecialCoinReward, new Bonus<int>("SpecialCoinRewardBlue"), BONUS_COIN_SHOWER_COIN_VALUE_INCREASE);
		SpecialCoinRewardLightBlue = add_sub_bonus(SpecialCoinReward, new Bonus<int>("SpecialCoinRewardLightBlue"), BONUS_COIN_WALL_COIN_VALUE_INCREASE);
		SpecialCoinRewardSilver = add_sub_bonus(SpecialCoinReward, new Bonus<int>("SpecialCoinRewardSilver"), BONUS_SILVER_COIN_VALUE_INCREASE);
		SpecialCoinRewardSilverBurst = add_sub_bonus(SpecialCoinReward, new Bonus<int>("SpecialCoinRewardSilverBurst"), BONUS_SILVER_BURST_COIN_VALUE_INCREASE);
		SpecialCoinRewardGiant = add_sub_bonus(SpecialCoinReward, new Bonus<int>("SpecialCoinRewardGiant"), BONUS_GIANT_COIN_VALUE_INCREASE);
		SpecialCoinRewardXp = add_sub_bonus(SpecialCoinReward, new Bonus<int>("SpecialCoinRewardXp"), BONUS_XP_COIN_VALUE_INCREASE);
		SpecialCoinRewardGameCenter = add_sub_bonus(SpecialCoinReward, new Bonus<int>("SpecialCoinRewardGameCenter"), BONUS_GIFT_COIN_VALUE_INCREASE);

		SaveFromGutter = add_bonus<float>("SaveFromGutter", null);
		SaveCoinFromGutter = add_sub_bonus(SaveFromGutter, new Bonus<float>("SaveCoinFromGutter"), BONUS_SAVE_COINS_FROM_GUTTER_PERCENT_CHANCE);
		SavePrizeFromGutter = add_sub_bonus(SaveFromGutter, new Bonus<float>("SavePrizeFromGutter"), BONUS_SAVE_PRIZES_FROM_GUTTER_PERCENT_CHANCE);

		XpBonusOne = add_bonus("XpBonusOne", XP_BONUS_FOR_PRIZES_AND_SP_COINS_ONE);
		XpBonusTwo = add_bonus("XpBonusTwo", XP_BONUS_FOR_PRIZES_AND_SP_COINS_TWO);

		GiantCoinReward = add_bonus<int>("GiantCoinReward", null);
		GiantCoinRewardPrizeSpawnDistanceMultiplier = add_sub_bonus(GiantCoinReward, new Bonus<float>("GiantCoinRewardPrizeSpawnDistanceMultiplier"), GIANT_COIN_PRIZE_SPAWN_DISTANCE_MULTIPLIER);
		GiantCoinRewardChanceToSpawnPrize = add_sub_bonus(GiantCoinReward, new RubberbandedBonus("GiantCoinRewardChanceToSpawnPrize"), CHANCE_TO_SPAWN_PRIZE_WHEN_COLLECTING_GIANT_COIN);
		GiantCoinRewardBonusSpecialCoins = add_sub_bonus(GiantCoinReward, new Bonus<int>("GiantCoinRewardBonusSpecialCoins"), GIANT_COIN_BONUS_SPECIAL_COINS);

		ChanceToChangeBasicToSilverOnLanding = add_bonus(new RubberbandedBonus("ChanceToChangeBasicToSilverOnLanding"), CHANCE_TO_CHANGE_BASIC_TO_SILVER_ON_LANDING);
		ExtraCoinsAfterGiantBonus = add_bonus("ExtraCoinsAfterGiantBonus", EXTRA_COINS_AFTER_GIANT);
		SlotsWinRate = add_bonus(new RubberbandedBonus("SlotsWinRate"), SLOT_MACHINE_WIN_CHANCE_INCREASE);
		SlotsRewardAmounts = add_bonus("SlotsRewards", SLOT_MACHINE_AVAILABLE_REWARDS);
		ChanceChipReward = add_bonus<int>("ChanceChipReward", null);
		ChanceToChangeBasicToChipStackOnLanding = add_bonus(new RubberbandedBonus("ChanceToChangeBasicToChipStackOnLanding"), CHANCE_TO_CHANGE_BASIC_TO_CHIP_STACK_ON_LANDING);
		ChipStackSize = add_bonus("ChipStackSize", CHIP_STACK_SIZE);
		JackpotSlotsWinChance = add_bonus("JackpotSlotsWinChance", SLOT_MACHINE_DESIRED_WIN_PERCENTAGES);
		JackpotLetterSpawnRates = add_bonus("JackpotLetterSpawnRate", JACKPOT_LETTER_SPAWN_RATES);

		RareKeySpawnChance = add_bonus("RareKeySpawnChance", INCREASE_RARE_KEY_SPAWN_WEIGHT_MODIFIER);
		SuperRareKeySpawnChance = add_sub_bonus(RareKeySpawnChance, new Bonus<int>("SuperRareKeySpawnChance"), INCREASE_SUPER_RARE_KEY_SPAWN_WEIGHT_MODIFIER);
		RareKeyChestChance = add_bonus("RareKeyChestChance", INCREASE_RARE_KEY_WEIGHT_FROM_KEY_CHEST_MODIFIER);
		SuperRareKeyChestChance = add_sub_bonus(RareKeyChestChance, new Bonus<int>("SuperRareKeyChestChance"), INCREASE_SUPER_RARE_KEY_WEIGHT_FROM_KEY_CHEST_MODIFIER);
		RarePrizeChestChance = add_bonus("RarePrizeChestChance", INCREASE_RARE_PRIZE_WEIGHT_FROM_PRIZE_CHEST_MODIFIER);
		SuperRarePrizeChestChance = add_sub_bonus(RarePrizeChestChance, new Bonus<int>("SuperRarePrizeChestChance"), INCREASE_SUPER_RARE_PRIZE_WEIGHT_FROM_PRIZE_CHEST_MODIFIER);
		RareBoostChestChance = add_bonus("RareBoostChestChance", INCREASE_RARE_BOOST_WEIGHT_FROM_BOOST_CHEST_MODIFIER);
		SuperRareBoostChestChance = add_sub_bonus(RareBoostChestChance, new Bonus<int>("SuperRareBoostChestChance"), INCREASE_SUPER_RARE_BOOST_WEIGHT_FROM_BOOST_CHEST_MODIFIER);

		ScratchOffRareChance = add_bonus("ScratchOffRareChance", SCRATCH_OFF_BONUS_RARE_CHANCE_WEIGHT_MULTIPLIERS);
		FullMoonRareChance = add_bonus("FullMoonRareChance", FULL_MOON_BONUS_RARE_CHANCE_MULTIPLIER);
		PuzzleSpawnRateModifier = add_bonus("PuzzleSpawnRateModifier", PUZZLE_SPAWN_RATE_MODIFIER);
		PremiumCoinSpawnModifier = add_bonus("PremiumCoinSpawnModifier", PREMIUM_COIN_SPAWN_MODIFIER);

		CoinRegenRateOnlineSeconds = add_combined_bonus("CoinRegenRateOnlineSeconds", OnlineCoinRegenRateOne, OnlineCoinRegenRateTwo);
		CoinRegenRateOfflineSeconds = add_combined_bonus("CoinRegenRateOfflineSeconds", OfflineCoinRegenRateOne, OfflineCoinRegenRateTwo);
		CoinRegenLimit = add_combined_bonus("CoinRegenLimit", CoinRegenLimitOne, CoinRegenLimitTwo);
		XpBonus = add_combined_bonus("XpBonus", XpBonusOne, XpBonusTwo);
		StopwatchHelper.Stop();
	}

	/// <summary>
	/// The bonus of that name (a Bonus, a sub-bonus or a combined bonus), or null.
	/// </summary>
	public NamedValueBase get_bonus(string bonus_identifier)
	{
		if (string.IsNullOrEmpty(bonus_identifier))
		{
			return null;
		}

		NamedValueBase bonus;
		m_bonuses.TryGetValue(bonus_identifier, out bonus);
		return bonus;
	}

	/// <summary>
	/// Type of the bonus's values (int or float), or null for an unknown name.
	/// </summary>
	public Type get_bonus_type(string bonus_identifier)
	{
		Type type;
		if (string.IsNullOrEmpty(bonus_identifier) || !m_bonus_types.TryGetValue(bonus_identifier, out type))
		{
			return null;
		}
		return type;
	}

	/// <summary>
	/// Level of the bonus (a combined bonus: the sum of its parts); 0 for an unknown name.
	/// </summary>
	public int get_bonus_level(string bonus_identifier)
	{
		return get_level(get_bonus(bonus_identifier));
	}

	/// <summary>
	/// Current value of the bonus, boxed; null for an unknown name.
	/// </summary>
	public object get_bonus_value(string bonus_identifier)
	{
		NamedValueBase bonus = get_bonus(bonus_identifier);
		if (bonus is CombinedBonusInt) { return ((CombinedBonusInt)bonus).Value; }
		if (bonus is Bonus<int>) { return ((Bonus<int>)bonus).Value; }
		if (bonus is Bonus<float>) { return ((Bonus<float>)bonus).Value; }
		return null;
	}

	/// <summary>
	/// Sets a bonus's level (and its sub-bonuses'), then raises on_bonus_level_changed_event for the
	/// sub-bonuses and the bonus. A combined bonus's level cannot be set (reported); unknown names
	/// are reported and ignored.
	/// </summary>
	public void set_bonus_level(string bonus_identifier, int level)
	{
		NamedValueBase bonus = get_bonus(bonus_identifier);
		if (bonus is Bonus<int>)
		{
			((Bonus<int>)bonus).Level = level;
		}
		else if (bonus is Bonus<float>)
		{
			((Bonus<float>)bonus).Level = level;
		}
		else
		{
			Debug.LogError("BonusSystem: no bonus with a settable level named " + bonus_identifier);
			return;
		}

		List<string> sub_bonus_names;
		if (on_bonus_level_changed_event != null && m_sub_bonus_names.TryGetValue(bonus_identifier, out sub_bonus_names))
		{
			for (int i = 0; i < sub_bonus_names.Count; i++)
			{
				on_bonus_level_changed_event(sub_bonus_names[i], level);
			}
		}

		if (on_bonus_level_changed_event != null)
		{
			on_bonus_level_changed_event(bonus_identifier, level);
		}
	}

	private static int get_level(NamedValueBase bonus)
	{
		if (bonus is CombinedBonusInt) { return ((CombinedBonusInt)bonus).Level; }
		if (bonus is Bonus<int>) { return ((Bonus<int>)bonus).Level; }
		if (bonus is Bonus<float>) { return ((Bonus<float>)bonus).Level; }
		return 0;
	}

	/// <summary>
	/// A prize-line bonus with its table (null: no value of its own), at level 0.
	/// </summary>
	private Bonus<T> add_bonus<T>(string name, T[] table) where T : IComparable
	{
		return add_bonus(new Bonus<T>(name), table);
	}

	private B add_bonus<B, T>(B bonus, T[] table) where B : Bonus<T> where T : IComparable
	{
		register(bonus, table, typeof(T));
		m_prize_line_bonuses.Add(bonus);
		return bonus;
	}

	private RubberbandedBonus add_bonus(RubberbandedBonus bonus, float[] table)
	{
		return add_bonus<RubberbandedBonus, float>(bonus, table);
	}

	private Bonus<T> add_bonus<T>(Bonus<T> bonus, T[] table) where T : IComparable
	{
		return add_bonus<Bonus<T>, T>(bonus, table);
	}

	/// <summary>
	/// A bonus that follows its parent's level with its own table.
	/// </summary>
	private B add_sub_bonus<P, B, T>(Bonus<P> parent, B bonus, T[] table) where P : IComparable where B : Bonus<T> where T : IComparable
	{
		register(bonus, table, typeof(T));
		parent.on_level_changed_event += bonus.on_level_changed_listener;
		List<string> names;
		if (!m_sub_bonus_names.TryGetValue(parent.Name, out names))
		{
			names = new List<string>();
			m_sub_bonus_names.Add(parent.Name, names);
		}
		names.Add(bonus.Name);
		return bonus;
	}

	private Bonus<int> add_sub_bonus<P>(Bonus<P> parent, Bonus<int> bonus, int[] table) where P : IComparable
	{
		return add_sub_bonus<P, Bonus<int>, int>(parent, bonus, table);
	}

	private Bonus<float> add_sub_bonus<P>(Bonus<P> parent, Bonus<float> bonus, float[] table) where P : IComparable
	{
		return add_sub_bonus<P, Bonus<float>, float>(parent, bonus, table);
	}

	private RubberbandedBonus add_sub_bonus<P>(Bonus<P> parent, RubberbandedBonus bonus, float[] table) where P : IComparable
	{
		return add_sub_bonus<P, RubberbandedBonus, float>(parent, bonus, table);
	}

	private CombinedBonusInt add_combined_bonus(string name, Bonus<int> first, Bonus<int> second)
	{
		CombinedBonusInt bonus = new CombinedBonusInt(name, new Bonus<int>[] { first, second });
		m_bonuses[name] = bonus;
		m_bonus_types[name] = typeof(int);
		return bonus;
	}

	/// <summary>
	/// Files the bonus under its name and sets it to level 0 (its table's first value).
	/// </summary>
	private void register<T>(Bonus<T> bonus, T[] table, Type value_type) where T : IComparable
	{
		bonus.LookupTable = table;
		bonus.Level = 0;
		m_bonuses[bonus.Name] = bonus;
		m_bonus_types[bonus.Name] = value_type;
	}
}
