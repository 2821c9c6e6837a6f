/*
 * Unit tests for the bonus system. class_setup builds one test BonusSystem instance, initializes
 * the Progression singleton and one generated test collection, and keeps them in statics, so every
 * test method sees bonus levels left by earlier ones. setup and shutdown add and remove a listener
 * that records the identifier and level from the latest level-changed event. The tests check three
 * things: lookup by id, how levels flow from prize counts and set_bonus_level into dependent
 * bonuses, and table sweeps of each bonus's values. modify_prize_counts asserts that levels start
 * at zero, while test_bonus_level_values leaves levels raised, so results depend on the order in
 * which the runner calls them.
 */
using UnitTest;
using UnityEngine;
using System.Collections.Generic;

public class BonusSystemUnitTests : TestCase
{
  /// <summary>
  /// One BonusSystem shared by every test method in the class. It is created and initialized in
  /// class_setup and destroyed and nulled in class_shutdown.
  /// </summary>
  private static BonusSystem s_bonus_system = null;
  /// <summary>
  /// Test collections keyed by bonus id. The key is the bonus whose level the collection's prize
  /// counts drive, as modify_prize_counts shows for CoinRegenRateOne.
  /// </summary>
  private static Dictionary<string, Collection> s_collections;
  private bool m_original_ab_var_value = false;
  /// <summary>
  /// Identifier from the most recent level-changed event. It stays null until an event arrives
  /// while the listener is subscribed.
  /// </summary>
  private string m_bonus_identifier = null;
  /// <summary>
  /// Level from the most recent level-changed event. It is -1 until the first event, so a test that
  /// expects an event fails visibly if none fires.
  /// </summary>
  private int m_bonus_level = -1;
  
  public BonusSystemUnitTests() {}

  public override void class_setup()
  {
    // The instance must be initialized before any get_bonus, get_bonus_type or set_bonus_level
    // call in the tests.
    s_bonus_system = MonoBehaviourSingleton<BonusSystem>.create_unit_test_instance( null, null );
    s_bonus_system.init();

    // The Progression singleton is initialized here and destroyed in class_shutdown, so its
    // lifetime matches the shared bonus system.
    MonoBehaviourSingleton<Progression>.Instance.init();

    s_collections = new Dictionary<string, Collection>();
    // The collection is generated under the same name as the bonus it feeds. init runs before any
    // test calls modify_prize_count on it.
    s_collections["CoinRegenRateOne"] = CollectionUnitTests.generate_test_collection("CoinRegenRateOne", null);
    s_collections["CoinRegenRateOne"].init();
  }

  public override void class_shutdown()
  {
    // Destroying the GameObject removes the singleton instance. Nulling the static keeps a later
    // class run from reaching the destroyed object.
    Object.Destroy( s_bonus_system.gameObject );
    s_bonus_system = null;

    // Each collection's GameObject is destroyed before the dictionary is dropped. Clearing only
    // the dictionary would leave those objects in the scene.
    foreach( KeyValuePair<string, Collection> item in s_collections )
    {
      Object.Destroy( item.Value.gameObject );
    }
    s_collections = null;

    // Tears down the Progression singleton that class_setup initialized.
    Object.Destroy( MonoBehaviourSingleton<Progression>.Instance.gameObject );

    ABVariableBool var  = ABVariableBase.find( "Prizes.Prizelines.Refactor.Enabled" ) as ABVariableBool;
  }

  public override void setup()
  {
    // Subscribes before each test so level changes are recorded into m_bonus_identifier and
    // m_bonus_level.
    BonusSystem.on_bonus_level_changed_event += on_bonus_level_changed_listener;
  }

  public override void shutdown()
  {
    // Each += in setup adds another subscription, so this matching -= keeps exactly one
    // subscription per running test.
    BonusSystem.on_bonus_level_changed_event -= on_bonus_level_changed_listener;
  }

  [UnitTestMethod]
  public void initialize()
  {
    // An unknown id must return null rather than throw.
    Assert.isNull( s_bonus_system.get_bonus( "InvalidBonusID" ) );
    
    // Each check ties an id string to its property, its Name and its declared value type. Several
    // ids are parents whose levels feed child bonuses checked later.
    check_bonus( "CoinRegenRateOne", s_bonus_system.CoinRegenRateOne, typeof( int ) );
    check_bonus( "CoinRegenRateTwo", s_bonus_system.CoinRegenRateTwo, typeof( int ) );
    check_bonus( "CoinRegenLimitOne", s_bonus_system.CoinRegenLimitOne, typeof( int ) );
    check_bonus( "CoinRegenLimitTwo", s_bonus_system.CoinRegenLimitTwo, typeof( int ) );
    check_bonus( "SpecialDropFrequencyModifier", s_bonus_system.SpecialDropFrequencyModifier, typeof( int ) );
    check_bonus( "BarrierDuration", s_bonus_system.BarrierDuration, typeof( float ) );
    check_bonus( "SilverBurst", s_bonus_system.SilverBurst, typeof( int ) );
    check_bonus( "CoinShower", s_bonus_system.CoinShower, typeof( int ) );
    check_bonus( "SpecialCoinReward", s_bonus_system.SpecialCoinReward, typeof( int ) );
    check_bonus( "SpecialCoinRewardRed", s_bonus_system.SpecialCoinRewardRed, typeof( int ) );
    check_bonus( "SpecialCoinRewardBlue", s_bonus_system.SpecialCoinRewardBlue, typeof( int ) );
    check_bonus( "SpecialCoinRewardLightBlue", s_bonus_system.SpecialCoinRewardLightBlue, typeof( int ) );
    check_bonus( "SpecialCoinRewardSilver", s_bonus_system.SpecialCoinRewardSilver, typeof( int ) );
    check_bonus( "SpecialCoinRewardSilverBurst", s_bonus_system.SpecialCoinRewardSilverBurst, typeof( int ) );
    check_bonus( "SpecialCoinRewardGiant", s_bonus_system.SpecialCoinRewardGiant, typeof( int ) );
    check_bonus( "SpecialCoinRewardXp", s_bonus_system.SpecialCoinRewardXp, typeof( int ) );
    check_bonus( "SpecialCoinRewardGameCenter", s_bonus_system.SpecialCoinRewardGameCenter, typeof( int ) );
    check_bonus( "SaveFromGutter", s_bonus_system.SaveFromGutter, typeof( float ) );
    check_bonus( "SaveCoinFromGutter", s_bonus_system.SaveCoinFromGutter, typeof( float ) );
    check_bonus( "SavePrizeFromGutter", s_bonus_system.SavePrizeFromGutter, typeof( float ) );
    check_bonus( "XpBonusOne", s_bonus_system.XpBonusOne, typeof( int ) );
    check_bonus( "XpBonusTwo", s_bonus_system.XpBonusTwo, typeof( int ) );
    check_bonus( "GiantCoinReward", s_bonus_system.GiantCoinReward, typeof( int ) );
    check_bonus( "GiantCoinRewardPrizeSpawnDistanceMultiplier", s_bonus_system.GiantCoinRewardPrizeSpawnDistanceMultiplier, typeof( float ) );
    check_bonus( "GiantCoinRewardChanceToSpawnPrize", s_bonus_system.GiantCoinRewardChanceToSpawnPrize, typeof( float ) );
    check_bonus( "GiantCoinRewardBonusSpecialCoins", s_bonus_system.GiantCoinRewardBonusSpecialCoins, typeof( int ) );
    check_bonus( "ChanceToChangeBasicToSilverOnLanding", s_bonus_system.ChanceToChangeBasicToSilverOnLanding, typeof( float ) );
    check_bonus( "ExtraCoinsAfterGiantBonus", s_bonus_system.ExtraCoinsAfterGiantBonus, typeof( int ) );
    check_bonus( "SlotsWinRate", s_bonus_system.SlotsWinRate, typeof( float ) );
    // The id "SlotsRewards" differs from the property name SlotsRewardAmounts. The check pins the
    // Name string as it stands.
    check_bonus( "SlotsRewards", s_bonus_system.SlotsRewardAmounts, typeof( int ) );
    check_bonus( "ChanceChipReward", s_bonus_system.ChanceChipReward, typeof( int ) );
    check_bonus( "ChanceToChangeBasicToChipStackOnLanding", s_bonus_system.ChanceToChangeBasicToChipStackOnLanding, typeof( float ) );
    check_bonus( "ChipStackSize", s_bonus_system.ChipStackSize, typeof( int ) );
    check_bonus( "JackpotSlotsWinChance", s_bonus_system.JackpotSlotsWinChance, typeof( float ) );
    // The id "JackpotLetterSpawnRate" is singular while the property is JackpotLetterSpawnRates.
    // check_bonus requires Name to match the id exactly.
    check_bonus( "JackpotLetterSpawnRate", s_bonus_system.JackpotLetterSpawnRates, typeof( int ) );
    check_bonus( "RareKeySpawnChance", s_bonus_system.RareKeySpawnChance, typeof( int ) );
    check_bonus( "SuperRareKeySpawnChance", s_bonus_system.SuperRareKeySpawnChance, typeof( int ) );
    check_bonus( "RareKeyChestChance", s_bonus_system.RareKeyChestChance, typeof( int ) );
    check_bonus( "SuperRareKeyChestChance", s_bonus_system.SuperRareKeyChestChance, typeof( int ) );
    check_bonus( "RarePrizeChestChance", s_bonus_system.RarePrizeChestChance, typeof( int ) );
    check_bonus( "SuperRarePrizeChestChance", s_bonus_system.SuperRarePrizeChestChance, typeof( int ) );
    check_bonus( "RareBoostChestChance", s_bonus_system.RareBoostChestChance, typeof( int ) );
    check_bonus( "SuperRareBoostChestChance", s_bonus_system.SuperRareBoostChestChance, typeof( int ) );
    check_bonus( "ScratchOffRareChance", s_bonus_system.ScratchOffRareChance, typeof( float ) );
    check_bonus( "FullMoonRareChance", s_bonus_system.FullMoonRareChance, typeof( float ) );
    check_bonus( "PuzzleSpawnRateModifier", s_bonus_system.PuzzleSpawnRateModifier, typeof( int ) );
    check_bonus( "PremiumCoinSpawnModifier", s_bonus_system.PremiumCoinSpawnModifier, typeof( int ) );
    // These four bonuses are also reachable by id. The Level and Value asserts in the other tests
    // show they combine a "One" and a "Two" bonus.
    check_bonus( "CoinRegenRateOnlineSeconds", s_bonus_system.CoinRegenRateOnlineSeconds, typeof( int ) );
    check_bonus( "CoinRegenRateOfflineSeconds", s_bonus_system.CoinRegenRateOfflineSeconds, typeof( int ) );
    check_bonus( "CoinRegenLimit", s_bonus_system.CoinRegenLimit, typeof( int ) );
    check_bonus( "XpBonus", s_bonus_system.XpBonus, typeof( int ) );

    // The online and offline regen bonuses are checked only for presence and Name, not through
    // get_bonus or get_bonus_type.
    Assert.isNotNull( s_bonus_system.OnlineCoinRegenRateOne );
    Assert.isEqual( "OnlineCoinRegenRateOne", s_bonus_system.OnlineCoinRegenRateOne.Name );
    Assert.isNotNull( s_bonus_system.OnlineCoinRegenRateTwo );
    Assert.isEqual( "OnlineCoinRegenRateTwo", s_bonus_system.OnlineCoinRegenRateTwo.Name );
    Assert.isNotNull( s_bonus_system.OfflineCoinRegenRateOne );
    Assert.isEqual( "OfflineCoinRegenRateOne", s_bonus_system.OfflineCoinRegenRateOne.Name );
    Assert.isNotNull( s_bonus_system.OfflineCoinRegenRateTwo );
    Assert.isEqual( "OfflineCoinRegenRateTwo", s_bonus_system.OfflineCoinRegenRateTwo.Name );
  }

  /// <summary>
  /// Checks four things: the property is set, get_bonus returns an equal object for the id, the
  /// bonus reports that id as its Name, and get_bonus_type returns the expected element type.
  /// </summary>
  private void check_bonus( string bonus_id, NamedValueBase bonus, System.Type type )
  {
    Assert.isNotNull( bonus );
    Assert.isEqual( bonus, s_bonus_system.get_bonus( bonus_id ) );
    Assert.isEqual( bonus_id, bonus.Name );
    Assert.isEqual( type, s_bonus_system.get_bonus_type( bonus_id ) );
  }

  [UnitTestMethod]
  public void modify_prize_counts()
  {
    // Precondition for the rest of this test: nothing leveled yet. Another test that raised levels
    // earlier on the shared instance would break these asserts.
    Assert.isEqual( 0, s_bonus_system.CoinRegenRateOne.Level );
    Assert.isEqual( 0, s_bonus_system.OnlineCoinRegenRateOne.Level );
    Assert.isEqual( 0, s_bonus_system.OnlineCoinRegenRateOne.Value );
    Assert.isEqual( 0, s_bonus_system.NumBonusesUnlocked );

    // Raises four prize items of the CoinRegenRateOne collection to a count of 3 each. The asserts
    // below show that this moves the CoinRegenRateOne bonus to level 3.
    s_collections["CoinRegenRateOne"].modify_prize_count( "test_blue_prize_item_id", 3 );
    s_collections["CoinRegenRateOne"].modify_prize_count( "test_pink_prize_item_id", 3 );
    s_collections["CoinRegenRateOne"].modify_prize_count( "test_red_prize_item_id", 3 );
    s_collections["CoinRegenRateOne"].modify_prize_count( "test_yellow_prize_item_id", 3 );

    // The listener recorded the collection-driven change, so prize-count updates raise the same
    // level-changed event as set_bonus_level.
    Assert.isEqual( "CoinRegenRateOne", m_bonus_identifier );
    Assert.isEqual( 3, m_bonus_level );

    Assert.isEqual( 3, s_bonus_system.CoinRegenRateOne.Level );
    // The level of CoinRegenRateOne carries to its online and offline children. Their values, 2
    // and 30, are the entries at index 3 of the tables that test_bonus_level_values sweeps for
    // these children.
    Assert.isEqual( 3, s_bonus_system.OnlineCoinRegenRateOne.Level );
    Assert.isEqual( 2, s_bonus_system.OnlineCoinRegenRateOne.Value );
    Assert.isEqual( 3, s_bonus_system.OfflineCoinRegenRateOne.Level );
    Assert.isEqual( 30, s_bonus_system.OfflineCoinRegenRateOne.Value );
    // The combined level is 3 + 0, since CoinRegenRateTwo is still 0. Its value is ONE[3] + TWO[0]
    // = 2, and ONE[3] = 2 from the assert above, so TWO[0] is 0.
    Assert.isEqual( 3, s_bonus_system.get_bonus_level( "CoinRegenRateOnlineSeconds" ) );
    Assert.isEqual( (object)2, s_bonus_system.get_bonus_value( "CoinRegenRateOnlineSeconds" ) );
    // The count rose by one even though the parent, both children and the combined bonus all
    // report level 3. Derived bonuses are not counted on their own.
    Assert.isEqual( 1, s_bonus_system.NumBonusesUnlocked );

    // Sets a level directly by id. The listener and the unlocked count below show that this
    // follows the same path as a prize-driven change.
    s_bonus_system.set_bonus_level( "SpecialDropFrequencyModifier", 2 );

    Assert.isEqual( "SpecialDropFrequencyModifier", m_bonus_identifier );
    Assert.isEqual( 2, m_bonus_level );
    Assert.isEqual( 2, s_bonus_system.SpecialDropFrequencyModifier.Level );
    // Level 2 maps to value 3 through the BONUS_SPECIAL_DROP_FREQUENCY_MODIFIER table.
    Assert.isEqual( 3, s_bonus_system.SpecialDropFrequencyModifier.Value );
    Assert.isEqual( 2, s_bonus_system.NumBonusesUnlocked );

    // One parent level fans out to eight child bonuses. Each child reads its own table at index 1,
    // so some give 1 and others 0.
    s_bonus_system.set_bonus_level( "SpecialCoinReward", 1 );

    Assert.isEqual( 1, s_bonus_system.SpecialCoinReward.Level );
    Assert.isEqual( 1, s_bonus_system.SpecialCoinRewardRed.Level );
    Assert.isEqual( 1, s_bonus_system.SpecialCoinRewardRed.Value );
    Assert.isEqual( 1, s_bonus_system.SpecialCoinRewardBlue.Level );
    Assert.isEqual( 1, s_bonus_system.SpecialCoinRewardBlue.Value );
    Assert.isEqual( 1, s_bonus_system.SpecialCoinRewardLightBlue.Level );
    Assert.isEqual( 0, s_bonus_system.SpecialCoinRewardLightBlue.Value );
    Assert.isEqual( 1, s_bonus_system.SpecialCoinRewardSilver.Level );
    Assert.isEqual( 0, s_bonus_system.SpecialCoinRewardSilver.Value );
    Assert.isEqual( 1, s_bonus_system.SpecialCoinRewardSilverBurst.Level );
    Assert.isEqual( 0, s_bonus_system.SpecialCoinRewardSilverBurst.Value );
    Assert.isEqual( 1, s_bonus_system.SpecialCoinRewardGiant.Level );
    Assert.isEqual( 1, s_bonus_system.SpecialCoinRewardGiant.Value );
    Assert.isEqual( 1, s_bonus_system.SpecialCoinRewardXp.Level );
    Assert.isEqual( 0, s_bonus_system.SpecialCoinRewardXp.Value );
    Assert.isEqual( 1, s_bonus_system.SpecialCoinRewardGameCenter.Level );
    Assert.isEqual( 0, s_bonus_system.SpecialCoinRewardGameCenter.Value );
    Assert.isEqual( 3, s_bonus_system.NumBonusesUnlocked );

    // GiantCoinReward feeds three children of mixed types. No listener or unlocked-count asserts
    // follow, so only the child levels and values are pinned.
    s_bonus_system.set_bonus_level( "GiantCoinReward", 1 );

    Assert.isEqual( 1, s_bonus_system.GiantCoinReward.Level );
    Assert.isEqual( 1, s_bonus_system.GiantCoinRewardPrizeSpawnDistanceMultiplier.Level );
    Assert.isEqual( 0f, s_bonus_system.GiantCoinRewardPrizeSpawnDistanceMultiplier.Value );
    Assert.isEqual( 1, s_bonus_system.GiantCoinRewardChanceToSpawnPrize.Level );
    Assert.isEqual( 0.12f, s_bonus_system.GiantCoinRewardChanceToSpawnPrize.Value );
    Assert.isEqual( 1, s_bonus_system.GiantCoinRewardBonusSpecialCoins.Level );
    // This child is declared int in initialize, so its Value is cast to float to compare with 0f.
    Assert.isEqual( 0f, (float)s_bonus_system.GiantCoinRewardBonusSpecialCoins.Value );

    // SaveFromGutter at level 1 gives the coin child 0 and the prize child 0.15.
    s_bonus_system.set_bonus_level( "SaveFromGutter", 1 );

    Assert.isEqual( 1, s_bonus_system.SaveFromGutter.Level );
    Assert.isEqual( 1, s_bonus_system.SaveCoinFromGutter.Level );
    Assert.isEqual( 0f, s_bonus_system.SaveCoinFromGutter.Value );
    Assert.isEqual( 1, s_bonus_system.SavePrizeFromGutter.Level );
    Assert.isEqual( 0.15f, s_bonus_system.SavePrizeFromGutter.Value );

    // Raising the rare key chance also raises its super-rare child, whose level-1 value is 3.
    s_bonus_system.set_bonus_level( "RareKeySpawnChance", 1 );

    Assert.isEqual( 1, s_bonus_system.RareKeySpawnChance.Level );
    Assert.isEqual( 1, s_bonus_system.SuperRareKeySpawnChance.Level );
    Assert.isEqual( 3, s_bonus_system.SuperRareKeySpawnChance.Value );

    // Same parent-and-child pattern for the key chest chances. The super-rare child gives 3 at
    // level 1.
    s_bonus_system.set_bonus_level( "RareKeyChestChance", 1 );

    Assert.isEqual( 1, s_bonus_system.RareKeyChestChance.Level );
    Assert.isEqual( 1, s_bonus_system.SuperRareKeyChestChance.Level );
    Assert.isEqual( 3, s_bonus_system.SuperRareKeyChestChance.Value );

    // Same pattern for prize chest chances. Here the super-rare child gives 2 at level 1.
    s_bonus_system.set_bonus_level( "RarePrizeChestChance", 1 );
    
    Assert.isEqual( 1, s_bonus_system.RarePrizeChestChance.Level );
    Assert.isEqual( 1, s_bonus_system.SuperRarePrizeChestChance.Level );
    Assert.isEqual( 2, s_bonus_system.SuperRarePrizeChestChance.Value );

    // Same pattern for boost chest chances. Here the super-rare child gives 1 at level 1.
    s_bonus_system.set_bonus_level( "RareBoostChestChance", 1 );

    Assert.isEqual( 1, s_bonus_system.RareBoostChestChance.Level );
    Assert.isEqual( 1, s_bonus_system.SuperRareBoostChestChance.Level );
    Assert.isEqual( 1, s_bonus_system.SuperRareBoostChestChance.Value );
  }

  /// <summary>
  /// Overwrites both fields on every event. When one step raises several events, only the last is
  /// visible to the asserts.
  /// </summary>
  private void on_bonus_level_changed_listener( string bonus_identifier, int level)
  {
    m_bonus_identifier = bonus_identifier;
    m_bonus_level = level;
  }

  [UnitTestMethod]
  public void test_bonus_level_values()
  {
    // The first argument is the bonus whose Value is read, the second is the bonus whose level is
    // set, and the third is the expected value per level. A child paired with its parent checks
    // that the parent's level indexes the child's table.
    check_bonus_values( s_bonus_system.OnlineCoinRegenRateOne, s_bonus_system.CoinRegenRateOne, BonusSystem.BONUS_ONLINE_REGEN_RATE_SECONDS_ONE );
    check_bonus_values( s_bonus_system.OfflineCoinRegenRateOne, s_bonus_system.CoinRegenRateOne, BonusSystem.BONUS_OFFLINE_REGEN_RATE_SECONDS_ONE );
    // The regen limit tables come from ABVariables values rather than BonusSystem constants, so
    // the expected numbers follow whatever those variables hold.
    check_bonus_values( s_bonus_system.CoinRegenLimitOne, s_bonus_system.CoinRegenLimitOne, ABVariables.BONUS_COIN_REGEN_LIMIT_ONE.Value );
    check_bonus_values( s_bonus_system.XpBonusOne, s_bonus_system.XpBonusOne, BonusSystem.XP_BONUS_FOR_PRIZES_AND_SP_COINS_ONE );
    check_bonus_values( s_bonus_system.BarrierDuration, s_bonus_system.BarrierDuration, BonusSystem.BONUS_BARRIER_DURATION );
    // All eight special-coin children share the SpecialCoinReward level but read separate tables.
    check_bonus_values( s_bonus_system.SpecialCoinRewardRed, s_bonus_system.SpecialCoinReward, BonusSystem.BONUS_GIANT_REWARDER_COIN_VALUE_INCREASE );
    check_bonus_values( s_bonus_system.SpecialCoinRewardBlue, s_bonus_system.SpecialCoinReward, BonusSystem.BONUS_COIN_SHOWER_COIN_VALUE_INCREASE );
    check_bonus_values( s_bonus_system.SpecialCoinRewardLightBlue, s_bonus_system.SpecialCoinReward, BonusSystem.BONUS_COIN_WALL_COIN_VALUE_INCREASE );
    check_bonus_values( s_bonus_system.SpecialCoinRewardSilver, s_bonus_system.SpecialCoinReward, BonusSystem.BONUS_SILVER_COIN_VALUE_INCREASE );
    check_bonus_values( s_bonus_system.SpecialCoinRewardGiant, s_bonus_system.SpecialCoinReward, BonusSystem.BONUS_GIANT_COIN_VALUE_INCREASE );
    check_bonus_values( s_bonus_system.SpecialCoinRewardXp, s_bonus_system.SpecialCoinReward, BonusSystem.BONUS_XP_COIN_VALUE_INCREASE );
    check_bonus_values( s_bonus_system.SpecialCoinRewardGameCenter, s_bonus_system.SpecialCoinReward, BonusSystem.BONUS_GIFT_COIN_VALUE_INCREASE );
    check_bonus_values( s_bonus_system.SpecialCoinRewardSilverBurst, s_bonus_system.SpecialCoinReward, BonusSystem.BONUS_SILVER_BURST_COIN_VALUE_INCREASE );
    check_bonus_values( s_bonus_system.SpecialDropFrequencyModifier, s_bonus_system.SpecialDropFrequencyModifier, BonusSystem.BONUS_SPECIAL_DROP_FREQUENCY_MODIFIER );
    check_bonus_values( s_bonus_system.SaveCoinFromGutter, s_bonus_system.SaveFromGutter, BonusSystem.BONUS_SAVE_COINS_FROM_GUTTER_PERCENT_CHANCE );
    check_bonus_values( s_bonus_system.SavePrizeFromGutter, s_bonus_system.SaveFromGutter, BonusSystem.BONUS_SAVE_PRIZES_FROM_GUTTER_PERCENT_CHANCE );
    check_bonus_values( s_bonus_system.CoinShower, s_bonus_system.CoinShower, BonusSystem.BONUS_COIN_SHOWER_AMOUNT );
    check_bonus_values( s_bonus_system.GiantCoinRewardPrizeSpawnDistanceMultiplier, s_bonus_system.GiantCoinReward, BonusSystem.GIANT_COIN_PRIZE_SPAWN_DISTANCE_MULTIPLIER );
    check_bonus_values( s_bonus_system.GiantCoinRewardChanceToSpawnPrize, s_bonus_system.GiantCoinReward, BonusSystem.CHANCE_TO_SPAWN_PRIZE_WHEN_COLLECTING_GIANT_COIN );
    check_bonus_values( s_bonus_system.GiantCoinRewardBonusSpecialCoins, s_bonus_system.GiantCoinReward, BonusSystem.GIANT_COIN_BONUS_SPECIAL_COINS );
    check_bonus_values( s_bonus_system.ChanceToChangeBasicToSilverOnLanding, s_bonus_system.ChanceToChangeBasicToSilverOnLanding, BonusSystem.CHANCE_TO_CHANGE_BASIC_TO_SILVER_ON_LANDING );
    check_bonus_values( s_bonus_system.ExtraCoinsAfterGiantBonus, s_bonus_system.ExtraCoinsAfterGiantBonus, BonusSystem.EXTRA_COINS_AFTER_GIANT );
    check_bonus_values( s_bonus_system.PuzzleSpawnRateModifier, s_bonus_system.PuzzleSpawnRateModifier, BonusSystem.PUZZLE_SPAWN_RATE_MODIFIER );
    check_bonus_values( s_bonus_system.PremiumCoinSpawnModifier, s_bonus_system.PremiumCoinSpawnModifier, BonusSystem.PREMIUM_COIN_SPAWN_MODIFIER );
    check_bonus_values( s_bonus_system.OnlineCoinRegenRateTwo, s_bonus_system.CoinRegenRateTwo, BonusSystem.BONUS_ONLINE_REGEN_RATE_SECONDS_TWO );
    check_bonus_values( s_bonus_system.OfflineCoinRegenRateTwo, s_bonus_system.CoinRegenRateTwo, BonusSystem.BONUS_OFFLINE_REGEN_RATE_SECONDS_TWO );
    check_bonus_values( s_bonus_system.CoinRegenLimitTwo, s_bonus_system.CoinRegenLimitTwo, ABVariables.BONUS_COIN_REGEN_LIMIT_TWO.Value );
    check_bonus_values( s_bonus_system.XpBonusTwo, s_bonus_system.XpBonusTwo, BonusSystem.XP_BONUS_FOR_PRIZES_AND_SP_COINS_TWO );
    check_bonus_values( s_bonus_system.SlotsWinRate, s_bonus_system.SlotsWinRate, BonusSystem.SLOT_MACHINE_WIN_CHANCE_INCREASE );
    check_bonus_values( s_bonus_system.SlotsRewardAmounts, s_bonus_system.SlotsRewardAmounts, BonusSystem.SLOT_MACHINE_AVAILABLE_REWARDS );
    check_bonus_values( s_bonus_system.ChanceToChangeBasicToChipStackOnLanding, s_bonus_system.ChanceToChangeBasicToChipStackOnLanding, BonusSystem.CHANCE_TO_CHANGE_BASIC_TO_CHIP_STACK_ON_LANDING );
    check_bonus_values( s_bonus_system.ChipStackSize, s_bonus_system.ChipStackSize, BonusSystem.CHIP_STACK_SIZE );
    check_bonus_values( s_bonus_system.RareKeySpawnChance, s_bonus_system.RareKeySpawnChance, BonusSystem.INCREASE_RARE_KEY_SPAWN_WEIGHT_MODIFIER );
    check_bonus_values( s_bonus_system.SuperRareKeySpawnChance, s_bonus_system.RareKeySpawnChance, BonusSystem.INCREASE_SUPER_RARE_KEY_SPAWN_WEIGHT_MODIFIER );
    check_bonus_values( s_bonus_system.RareKeyChestChance, s_bonus_system.RareKeyChestChance, BonusSystem.INCREASE_RARE_KEY_WEIGHT_FROM_KEY_CHEST_MODIFIER );
    check_bonus_values( s_bonus_system.SuperRareKeyChestChance, s_bonus_system.RareKeyChestChance, BonusSystem.INCREASE_SUPER_RARE_KEY_WEIGHT_FROM_KEY_CHEST_MODIFIER );
    check_bonus_values( s_bonus_system.RarePrizeChestChance, s_bonus_system.RarePrizeChestChance, BonusSystem.INCREASE_RARE_PRIZE_WEIGHT_FROM_PRIZE_CHEST_MODIFIER );
    check_bonus_values( s_bonus_system.SuperRarePrizeChestChance, s_bonus_system.RarePrizeChestChance, BonusSystem.INCREASE_SUPER_RARE_PRIZE_WEIGHT_FROM_PRIZE_CHEST_MODIFIER );
    check_bonus_values( s_bonus_system.RareBoostChestChance, s_bonus_system.RareBoostChestChance, BonusSystem.INCREASE_RARE_BOOST_WEIGHT_FROM_BOOST_CHEST_MODIFIER );
    check_bonus_values( s_bonus_system.SuperRareBoostChestChance, s_bonus_system.RareBoostChestChance, BonusSystem.INCREASE_SUPER_RARE_BOOST_WEIGHT_FROM_BOOST_CHEST_MODIFIER );
    check_bonus_values( s_bonus_system.ScratchOffRareChance, s_bonus_system.ScratchOffRareChance, BonusSystem.SCRATCH_OFF_BONUS_RARE_CHANCE_WEIGHT_MULTIPLIERS );
    check_bonus_values( s_bonus_system.JackpotSlotsWinChance, s_bonus_system.JackpotSlotsWinChance, BonusSystem.SLOT_MACHINE_DESIRED_WIN_PERCENTAGES );
    check_bonus_values( s_bonus_system.JackpotLetterSpawnRates, s_bonus_system.JackpotLetterSpawnRates, BonusSystem.JACKPOT_LETTER_SPAWN_RATES );
    check_bonus_values( s_bonus_system.FullMoonRareChance, s_bonus_system.FullMoonRareChance, BonusSystem.FULL_MOON_BONUS_RARE_CHANCE_MULTIPLIER );
    // The expected SilverBurst table depends on Platforms.IsJackpot, so the same bonus is checked
    // against a different table per platform.
    check_bonus_values( s_bonus_system.SilverBurst, s_bonus_system.SilverBurst, Platforms.IsJackpot ? BonusSystem.JACKPOT_CHIP_BURST_COINS_TO_SPAWN : BonusSystem.SILVER_BURST_COINS_TO_SPAWN );
    // These four calls use the overload for combined bonuses. They pass the two component bonuses
    // and their tables.
    check_bonus_values( s_bonus_system.CoinRegenRateOnlineSeconds, s_bonus_system.OnlineCoinRegenRateOne, s_bonus_system.OnlineCoinRegenRateTwo, BonusSystem.BONUS_ONLINE_REGEN_RATE_SECONDS_ONE, BonusSystem.BONUS_ONLINE_REGEN_RATE_SECONDS_TWO );
    check_bonus_values( s_bonus_system.CoinRegenRateOfflineSeconds, s_bonus_system.OfflineCoinRegenRateOne, s_bonus_system.OfflineCoinRegenRateTwo, BonusSystem.BONUS_OFFLINE_REGEN_RATE_SECONDS_ONE, BonusSystem.BONUS_OFFLINE_REGEN_RATE_SECONDS_TWO );
    check_bonus_values( s_bonus_system.CoinRegenLimit, s_bonus_system.CoinRegenLimitOne, s_bonus_system.CoinRegenLimitTwo, ABVariables.BONUS_COIN_REGEN_LIMIT_ONE.Value, ABVariables.BONUS_COIN_REGEN_LIMIT_TWO.Value );
    check_bonus_values( s_bonus_system.XpBonus, s_bonus_system.XpBonusOne, s_bonus_system.XpBonusTwo, BonusSystem.XP_BONUS_FOR_PRIZES_AND_SP_COINS_ONE, BonusSystem.XP_BONUS_FOR_PRIZES_AND_SP_COINS_TWO );
  }

  /// <summary>
  /// For each index from 0 up to table.Length - 1, sets bonus_b's level by its Name and expects
  /// bonus_a.Value to equal table[index]. For example, index 3 on the CoinRegenRateOne sweep
  /// expects OnlineCoinRegenRateOne.Value to equal BONUS_ONLINE_REGEN_RATE_SECONDS_ONE[3]. bonus_b
  /// is left at the last index, and an empty table checks nothing.
  /// </summary>
  private void check_bonus_values<T1, T2>( NamedValue<T1> bonus_a, NamedValue<T2> bonus_b, T1[] table )
    where T1 : System.IComparable
    where T2 : System.IComparable
  {
    for ( int index = 0; index < table.Length; index++ )
    {
      s_bonus_system.set_bonus_level( bonus_b.Name, index );
      Assert.isEqual( table[index], bonus_a.Value );
    }
  }

  /// <summary>
  /// Walks a 19 by 19 grid of component levels. For outer = 2 and inner = 5, the combined level
  /// must be 7 and its value table_1[2] + table_2[5]. Both tables need at least 19 entries, or
  /// indexing throws.
  /// </summary>
  private void check_bonus_values( CombinedBonusInt combined_bonus, Bonus<int> bonus_1, Bonus<int> bonus_2, int[] table_1, int[] table_2 )
  {
    for ( int outer = 0; outer < 19; outer++ )
    {
      // Assigns Level directly on the component rather than going through set_bonus_level by id.
      bonus_1.Level = outer;
      // Confirms the setter stores each level from 0 to 18 unchanged.
      Assert.isEqual( outer, bonus_1.Level );

      for ( int inner = 0; inner < 19; inner++ )
      {
        // The inner loop resets bonus_2 for every outer level, so each pair of levels is visited
        // once.
        bonus_2.Level = inner;
        // The combined level is the plain sum of the two component levels.
        Assert.isEqual( outer + inner, combined_bonus.Level );
        Assert.isEqual( table_1[outer] + table_2[inner], combined_bonus.Value );
      }
    }
  }
}
