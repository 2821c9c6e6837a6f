/*
 * Exercises a prize line collection with the refactor and FTUE AB variables forced on, covering
 * its fixed properties, unlocking by player level, and tier growth as prize counts rise.
 * class_setup builds the boost fixture, a four-prize test collection, and a CollectionsManager
 * given nine generated tier requirement entries. It then clears saved keys and initialises
 * Progression, the collections UI, and the bonus item and incentive fixtures. setup clears the
 * listener flags and saved collection keys before each test. Each event listener sets its flag and
 * unsubscribes itself, so it records only the first firing.
 */
using System.Collections.Generic;
using UnitTest;
using UnityEngine;

public class CollectionRefactorUnitTests : UnitTest.TestCase
{
    private static Collection s_collection = null;
    /// <summary>
    /// Passed to generate_test_collection. initialize expects the collection's ItemPrefabs to equal
    /// this array, with the blue, pink, yellow and red prizes at indexes 0 to 3.
    /// </summary>
    private static ItemTypePrize[] s_item_prefabs = new ItemTypePrize[4];

    /// <summary>
    /// Each flag is set by its listener below. setup sets all three to false before every test, so
    /// this field's starting value never reaches a test.
    /// </summary>
    private bool m_prize_count_changed_listener_fired = true;
    private bool m_prize_bonus_level_changed_listener_fired = false;
    private bool m_tier_limit_unlock_fired = false;

    public CollectionRefactorUnitTests() 
    { 
        
    }

    public override void class_setup()
    {
        // Both variables are forced on here and read back through PrizeLineRefactorEnabled and
        // PrizeLineFTUEEnabled in initialize. class_shutdown removes the overrides.
        PresetABVarsForUnitTests.set_ab_var_override("Prizes.Prizelines.Refactor.Enabled", true);
        PresetABVarsForUnitTests.set_ab_var_override("Prizes.Prizelines.FTUE.Enabled", true);

        BoostManagerUnitTests.generate_test_object_for_unit_tests();

        s_collection = CollectionUnitTests.generate_test_collection("test_bonus_id", s_item_prefabs);

        Dictionary<string, object> manager_data = new Dictionary<string, object>();
        manager_data.Add("PREFAB_FX_NEW_PRIZE_SPARKLE", new GameObject());

        //create a tier requirement data array that has 9 entries to allow for 10 prize line tiers
        CollectionsManager.TierData[] tier_data = new CollectionsManager.TierData[9];
        
        // Each entry adds i+1 to the previous common requirement, sets the rare requirement to
        // i+1, and adds i to the previous cost, starting from zero requirements and a cost of 2.
        // Traced: tier 0 is {1,1,1,1} at cost 2, tier 1 {3,3,2,2} at 3, tier 2 {6,6,3,3} at 5,
        // tier 3 {10,10,4,4} at 8, and tier 4 {15,15,5,5} at 12.
        for(int i = 0; i < 9; i++)
        {
            // For i = 0 this zero base acts as the previous entry. For later i it is replaced by
            // the entry just built.
            CollectionsManager.TierData previous_data = new CollectionsManager.TierData(new int[4], 2);

            if(i > 0)
            {
                previous_data = tier_data[i-1];
            }

            int common_requirement = previous_data.get_required_prize_count(Rarity.Common) + (i + 1);
            int rare_requirement = (i + 1);
            // The first two slots take the common requirement and the last two take the rare one.
            int[] prize_requirements = new int[]{common_requirement, common_requirement, rare_requirement, rare_requirement};

            int platinum_cost = previous_data.PremiumUpgradeTierCost + i;

            tier_data[i] = new CollectionsManager.TierData(prize_requirements, platinum_cost);
        }

        // Passed under the name m_tier_requirements_data. alter_prize_counts reads the entries
        // back through TierRequirementsData, indexed by the collection's current tier.
        manager_data.Add("m_tier_requirements_data", tier_data);

        CollectionsManager collection_manager = (CollectionsManager)(MonoBehaviourSingleton<CollectionsManager>.create_unit_test_instance(null, manager_data));
        s_collection.gameObject.transform.parent = MonoBehaviourSingleton<CollectionsManager>.Instance.gameObject.transform;
        collection_manager.gameObject.SetActive(true);

        // Saved counts and tier keys are cleared before BoostManager, Progression and the UI are
        // initialised.
        SaveSystemHelper.delete_key(Collection.build_prize_count_save_key(s_collection.PrizeLineIdentifier, 0));
        SaveSystemHelper.delete_key(Collection.build_prize_count_save_key(s_collection.PrizeLineIdentifier, 1));
        SaveSystemHelper.delete_key(Collection.build_prize_count_save_key(s_collection.PrizeLineIdentifier, 2));
        SaveSystemHelper.delete_key(Collection.build_prize_count_save_key(s_collection.PrizeLineIdentifier, 3));
        SaveSystemHelper.delete_key(s_collection.build_current_unlocked_tier_save_key());
        SaveSystemHelper.delete_key(s_collection.build_tier_unlock_available_save_key());
        SaveSystemHelper.delete_key(s_collection.build_highest_tier_ever_completed_save_key());

        MonoBehaviourSingleton<BoostManager>.Instance.init();
        MonoBehaviourSingleton<Progression>.Instance.init();

        // The UI singleton is activated before its init is called.
        MonoBehaviourSingleton<CollectionsManagerUI>.Instance.gameObject.SetActive(true);
        MonoBehaviourSingleton<CollectionsManagerUI>.Instance.init();

        // These fixtures and the IncentivizedInfo init come last, after the collection manager,
        // Progression and UI are in place.
        BonusItemsManagerUnitTests.generate_test_object_for_unit_tests();
        IncentiveManagerUnitTests.generate_test_object_for_unit_tests();
        MonoBehaviourSingleton<IncentivizedInfo>.Instance.init();
    }

    public override void class_shutdown()
    {
        UnityEngine.Object.Destroy(s_collection.gameObject);
        s_item_prefabs = null;

        UnityEngine.Object.Destroy(MonoBehaviourSingleton<Progression>.Instance.gameObject);
        UnityEngine.Object.Destroy(MonoBehaviourSingleton<CollectionsManager>.Instance.gameObject);
        UnityEngine.Object.Destroy(MonoBehaviourSingleton<CollectionsManagerUI>.Instance.gameObject);
        UnityEngine.Object.Destroy(MonoBehaviourSingleton<BonusItemsManager>.Instance.gameObject);
        UnityEngine.Object.Destroy(MonoBehaviourSingleton<IncentiveManager>.Instance.gameObject);
        // Clearing the overrides keeps the forced AB variables from outlasting this class.
        PresetABVarsForUnitTests.clear_ab_var_overrides();
    }

    public override void setup()
    {
        m_prize_count_changed_listener_fired = false;
        m_prize_bonus_level_changed_listener_fired = false;
        m_tier_limit_unlock_fired = false;

        // Clearing these before each test removes counts, tiers and the platinum count saved by an
        // earlier test. The platinum key is built by hand from the prize line identifier.
        SaveSystemHelper.delete_key(Collection.build_prize_count_save_key(s_collection.PrizeLineIdentifier, 0));
        SaveSystemHelper.delete_key(Collection.build_prize_count_save_key(s_collection.PrizeLineIdentifier, 1));
        SaveSystemHelper.delete_key(Collection.build_prize_count_save_key(s_collection.PrizeLineIdentifier, 2));
        SaveSystemHelper.delete_key(Collection.build_prize_count_save_key(s_collection.PrizeLineIdentifier, 3));
        SaveSystemHelper.delete_key(s_collection.build_current_unlocked_tier_save_key());
        SaveSystemHelper.delete_key(s_collection.build_tier_unlock_available_save_key());
        SaveSystemHelper.delete_key(s_collection.build_highest_tier_ever_completed_save_key());
        SaveSystemHelper.delete_key(string.Format("Prizeline.{0}.PlatinumTierCount", s_collection.PrizeLineIdentifier));
        SaveSystemHelper.delete_key(s_collection.build_current_unlocked_tier_save_key());
        SaveSystemHelper.delete_key(s_collection.build_tier_unlock_available_save_key());
    }

    public override void shutdown()
    {
    }

    [UnitTestMethod]
    public void initialize()
    {
        // init runs here rather than in class_setup, so the asserts read state right after
        // initialisation.
        MonoBehaviourSingleton<CollectionsManager>.Instance.init();

        Assert.isTrue(MonoBehaviourSingleton<CollectionsManager>.Instance.PrizeLineRefactorEnabled);
        Assert.isTrue(MonoBehaviourSingleton<CollectionsManager>.Instance.PrizeLineFTUEEnabled);

        Assert.isEqual(s_item_prefabs, s_collection.ItemPrefabs);
        Assert.isEqual(4, s_collection.ItemPrefabs.Length);

        Assert.isEqual("test_blue_prize_system_id", s_collection.ItemPrefabs[0].SystemId);
        Assert.isEqual("test_pink_prize_system_id", s_collection.ItemPrefabs[1].SystemId);
        Assert.isEqual("test_yellow_prize_system_id", s_collection.ItemPrefabs[2].SystemId);
        Assert.isEqual("test_red_prize_system_id", s_collection.ItemPrefabs[3].SystemId);

        Assert.isFalse(s_collection.PlatinumTierLimitMaxed);

        Assert.isEqual("Shared", s_collection.MachineName);
        Assert.isEqual("Ducky", s_collection.PrizeLineIdentifier);
        Assert.isEqual("test_bonus_id", s_collection.BonusIdentifier);

        Assert.isTrue(s_collection.PrizeLineType == PrizeLineType.Prize);

        Assert.isEqual((long)s_collection.NumCollectedPrizes, 0);
        Assert.isTrue(s_collection.IsLocked);
        Assert.isFalse(s_collection.FeaturedNewPrizeLineDialogEnabled);
        Assert.isNull(s_collection.FeaturedNewPrize);
        Assert.isEqual("collection_name", s_collection.DisplayName);
        Assert.isEqual("Ducky", s_collection.UniqueID);
        Assert.isEqual(-1000, s_collection.SortWeight);
        Assert.isEqual(0, s_collection.get_prize_count(0));

        Assert.isFalse(s_collection.is_tier_limit_increase_available());
        // Level 5 is the level that prize_unlock raises the player to before expecting the line to
        // unlock.
        Assert.isEqual((long)s_collection.UnlockLevel, 5);
        Assert.isEqual((long)s_collection.PrizelineSpawnPremiumCost, 25);
        Assert.isEqual((long)s_collection.PrizelineSpawnDecoyCost, 50);
        Assert.isFalse(s_collection.IsPrizeSpawnOfferActive);

        Assert.isTrue(s_collection.contains_rarity(Rarity.Common));
        Assert.isTrue(s_collection.contains_rarity(Rarity.Rare));
        Assert.isFalse(s_collection.contains_rarity(Rarity.SuperRare));
        Assert.isFalse(s_collection.contains_rarity(Rarity.Uncommon));

        Assert.isEqual("test_blue_prize_item_id", s_collection.get_item_id_from_index(0));
        // Index 2 is the yellow prize, third in the blue, pink, yellow, red order asserted above.
        Assert.isEqual(2, s_collection.get_index_from_item_id("test_yellow_prize_item_id"));

        Assert.isNotNull(s_collection.get_prefab_by_item_id("test_red_prize_item_id"));
    }

    [UnitTestMethod]
    public void prize_unlock()
    {
        // This test expects Progression to start at level 1 with the collection locked.
        Assert.isEqual((long)MonoBehaviourSingleton<Progression>.Instance.CurrentLevel, 1);
        Assert.isTrue(s_collection.IsLocked);

        // 40 XP takes the player from level 1 to 2, still below the unlock level of 5.
        MonoBehaviourSingleton<Progression>.Instance.add_xp(40, false);
        Assert.isEqual((long)MonoBehaviourSingleton<Progression>.Instance.CurrentLevel, 2);
        Assert.isTrue(s_collection.IsLocked);
        Assert.isFalse(s_collection.IsPrizeSpawnOfferActive);

        // Each call adds exactly the XP still missing for the next level, so the three calls raise
        // the level one step at a time from 2 to 5. Reaching level 5 unlocks the collection and
        // opens the prize spawn offer.
        MonoBehaviourSingleton<Progression>.Instance.add_xp(MonoBehaviourSingleton<Progression>.Instance.NextLevelXPRequirement - MonoBehaviourSingleton<Progression>.Instance.CurrentXP, false);
        MonoBehaviourSingleton<Progression>.Instance.add_xp(MonoBehaviourSingleton<Progression>.Instance.NextLevelXPRequirement - MonoBehaviourSingleton<Progression>.Instance.CurrentXP, false);
        MonoBehaviourSingleton<Progression>.Instance.add_xp(MonoBehaviourSingleton<Progression>.Instance.NextLevelXPRequirement - MonoBehaviourSingleton<Progression>.Instance.CurrentXP, false);
        Assert.isEqual((long)MonoBehaviourSingleton<Progression>.Instance.CurrentLevel, 5);
        Assert.isFalse(s_collection.IsLocked);
        Assert.isTrue(s_collection.IsPrizeSpawnOfferActive);
        Assert.isTrue(s_collection.IsPrizeSpawnVideoOfferAvailable);
    }

    [UnitTestMethod]
    public void alter_prize_counts()
    {
        Assert.isEqual(0, s_collection.NumCollectedPrizes);
        Assert.isEqual(0, s_collection.get_prize_count(0));
        Assert.isFalse(s_collection.is_tier_limit_increase_available());

        Assert.isEqual(25, s_collection.PrizelineSpawnPremiumCost);
        Assert.isEqual(50, s_collection.PrizelineSpawnDecoyCost);
        Assert.isEqual(0, s_collection.Tier);

        // The listener is attached only after this assert, so the flag cleared in setup must still
        // be false here.
        Assert.isFalse(m_prize_count_changed_listener_fired);

        // The listener removes itself on its first call, so later modify_prize_count calls leave
        // the flag as it is.
        s_collection.on_prize_count_changed_event += new System.Action(on_prize_count_changed_listener);
        s_collection.modify_prize_count("test_blue_prize_item_id", 1);
        Assert.isTrue(m_prize_count_changed_listener_fired);

        s_collection.modify_prize_count("test_pink_prize_item_id", 1);
        s_collection.modify_prize_count("test_red_prize_item_id", 1);
        Assert.isEqual(3, s_collection.NumCollectedPrizes);
        Assert.isFalse(m_prize_bonus_level_changed_listener_fired);
        Assert.isFalse(m_tier_limit_unlock_fired);
        Assert.isFalse(s_collection.is_tier_limit_increase_available());
        
        // Tier 0 needs one of each prize, so this fourth distinct prize brings the counts to
        // 1,1,1,1 and makes a tier limit increase available.
        s_collection.modify_prize_count("test_yellow_prize_item_id", 1);
        Assert.isEqual(4, s_collection.NumCollectedPrizes);
        Assert.isTrue(s_collection.is_tier_limit_increase_available());

        // TierRequirementsData[0] was built with cost 2 in class_setup.
        int platinum_cost = MonoBehaviourSingleton<CollectionsManager>.Instance.TierRequirementsData[s_collection.Tier].PremiumUpgradeTierCost;
        Assert.isEqual(2, platinum_cost);
        Assert.isEqual(0, s_collection.TierLimit);
        Assert.isEqual(0, s_collection.Tier);
        Assert.isFalse(m_tier_limit_unlock_fired);

        // Both listeners are attached just before unlock_available_tiers so the test can see that
        // this call fires them. The bonus level event is static on Collection, and its listener
        // removes itself on first call.
        Collection.on_prize_bonus_level_changed_event += new System.Action<string,int,int>(on_prize_bonus_level_changed_listener);
        s_collection.on_tier_limit_unlock_event += new System.Action<int> (on_tier_limit_unlock_listener);
        // With 4 prizes only tier 0's requirement is met, so a single unlock raises TierLimit and
        // Tier from 0 to 1.
        s_collection.unlock_available_tiers();
        Assert.isFalse(s_collection.is_tier_limit_increase_available());
        Assert.isTrue(m_tier_limit_unlock_fired);
        Assert.isTrue(m_prize_bonus_level_changed_listener_fired);
        Assert.isEqual(1, s_collection.TierLimit);
        Assert.isEqual(1, s_collection.Tier);

        // The counts become 2,2,2,2, which falls short of tier 1's {3,3,2,2}, so no increase is
        // available.
        s_collection.modify_prize_count("test_blue_prize_item_id", 1);
        s_collection.modify_prize_count("test_pink_prize_item_id", 1);
        s_collection.modify_prize_count("test_yellow_prize_item_id", 1);
        s_collection.modify_prize_count("test_red_prize_item_id", 1);
        Assert.isEqual(8, s_collection.NumCollectedPrizes);
        Assert.isEqual(1, s_collection.TierLimit);
        Assert.isFalse(s_collection.is_tier_limit_increase_available());

        // The counts become 3,3,3,2 and now meet tier 1's requirement, so an increase is available
        // at cost 3.
        s_collection.modify_prize_count("test_blue_prize_item_id", 1);
        s_collection.modify_prize_count("test_pink_prize_item_id", 1);
        s_collection.modify_prize_count("test_yellow_prize_item_id", 1);
        Assert.isEqual(11, s_collection.NumCollectedPrizes);
        Assert.isTrue(s_collection.is_tier_limit_increase_available());

        platinum_cost = MonoBehaviourSingleton<CollectionsManager>.Instance.TierRequirementsData[s_collection.Tier].PremiumUpgradeTierCost;
        Assert.isEqual(3, platinum_cost);

        // A single unlock moves the collection from tier 1 to tier 2.
        s_collection.unlock_available_tiers();
        Assert.isFalse(s_collection.is_tier_limit_increase_available());
        Assert.isEqual(2, s_collection.TierLimit);
        Assert.isEqual(2, s_collection.Tier);

        // Prizes are added and the tiers unlocked for the asserts below. As
        // in the step before, blue, pink and yellow get the same number and red its own: 7 each and 4 is the only such
        // split that makes 36 prizes (10,10,10,6) meeting tier 2's and tier 3's requirements and not tier 4's, so one
        // unlock goes from tier 2 to tier 4.
        s_collection.modify_prize_count("test_blue_prize_item_id", 7);
        s_collection.modify_prize_count("test_pink_prize_item_id", 7);
        s_collection.modify_prize_count("test_yellow_prize_item_id", 7);
        s_collection.modify_prize_count("test_red_prize_item_id", 4);
        s_collection.unlock_available_tiers();
        Assert.isEqual(36, s_collection.NumCollectedPrizes);
        Assert.isFalse(s_collection.is_tier_limit_increase_available());
        Assert.isEqual(4, s_collection.TierLimit);
        Assert.isEqual(4, s_collection.Tier);

        Assert.isFalse(s_collection.PlatinumTierLimitMaxed);
        Assert.isEqual(0, s_collection.PlatinumTierCount);

        // Each increment raises PlatinumTierCount by one. The asserts below expect a cap of 9, at
        // which point PlatinumTierLimitMaxed turns true.
        s_collection.increment_platinum_tier();
        Assert.isFalse(s_collection.PlatinumTierLimitMaxed);
        Assert.isEqual(1, s_collection.PlatinumTierCount);

        int first_tier_limit = s_collection.TierLimit;
        
        // Eight more increments, for i from 1 to 8, bring the count from 1 to 9.
        for(int i = 1; i < 9; i++)
        {
            s_collection.increment_platinum_tier();
        }

        Assert.isEqual(9, s_collection.PlatinumTierCount);
        Assert.isTrue(s_collection.PlatinumTierLimitMaxed);

        // A tenth call leaves the count at 9.
        s_collection.increment_platinum_tier();

        Assert.isEqual(9, s_collection.PlatinumTierCount);
    }

    private void on_tier_limit_unlock_listener(int tier_limit)
    {
        m_tier_limit_unlock_fired = true;
        // Removing with a new delegate works because delegates for the same instance method on the
        // same target compare equal. This unsubscribes the handler attached in alter_prize_counts.
        s_collection.on_tier_limit_unlock_event -= new System.Action <int>(on_tier_limit_unlock_listener);
    }

    private void on_prize_count_changed_listener()
    {
        m_prize_count_changed_listener_fired = true;
        s_collection.on_prize_count_changed_event -= new System.Action(on_prize_count_changed_listener);
    }

    /// <summary>
    /// The parameters are not read; the listener only records that the event fired.
    /// </summary>
    private void on_prize_bonus_level_changed_listener(string PrizeLineIdentifier, int bonus_level_before, int bonus_level_now)
    {
        m_prize_bonus_level_changed_listener_fired = true;
        Collection.on_prize_bonus_level_changed_event -= new System.Action<string,int,int>(on_prize_bonus_level_changed_listener);
    }
}
