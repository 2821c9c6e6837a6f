/*
 * Unit tests for the Collection component. A static helper builds a Collection from four
 * ItemTypePrize objects (sell values 7, 185, 7 and 7) and a CollectionDisplayInfo. class_setup
 * builds one shared instance in s_collection, and both tests reuse it. setup deletes the saved
 * prize-count and tier keys and resets the listener flags before each test, but it does not
 * rebuild the collection object. Each listener sets its flag and then unsubscribes itself, so the
 * flag records the first firing and the handler does not stay attached afterwards.
 */
using UnityEngine;
using UnitTest;
using System.Collections.Generic;

public class CollectionUnitTests : TestCase
{
    public CollectionUnitTests()
    {
    }

    static Collection s_collection = null;
    /// <summary>
    /// Filled in place by generate_test_collection in class_setup; initialize compares it against
    /// ItemPrefabs to confirm the collection holds these exact objects.
    /// </summary>
    static ItemTypePrize[] s_item_prefabs = new ItemTypePrize[4];

    private bool m_prize_cannot_sell_fired = false;
    /// <summary>
    /// The starting value is overwritten, because setup sets it to false before each test;
    /// alter_prize_counts asserts false before it subscribes.
    /// </summary>
    private bool m_prize_count_changed_listener_fired = true;
    private bool m_prize_bonus_level_changed_listener_fired = false;
    private bool m_prize_sold_listener_fired = false;

    private bool m_tier_limit_unlock_fired = false;

    private bool m_original_ab_var_value = false;

    /// <summary>
    /// Builds four prize objects and passes them as m_item_prefabs on the collection. The option
    /// keys are member names handed to create_unit_test_object. Array index order (blue, pink,
    /// yellow, red) is the index that get_prize_count, sell_trinket and will_selling_lock_bonus use
    /// in the tests.
    /// </summary>
    public static Collection generate_test_collection(string bonus_identifier, ItemTypePrize[] item_prefabs = null)
    {
        // With no array supplied, a local one is made, and the caller has no handle on the prefabs
        // except through the returned collection.
        if(item_prefabs == null)
        {
            item_prefabs = new ItemTypePrize[4];
        }

        Dictionary<string, object> options = new Dictionary<string, object>();
        options.Add("m_system_id", "test_blue_prize_system_id");
        options.Add("m_group_id", "test_blue_prize_group_id");
        options.Add("m_item_id", "test_blue_prize_item_id");
        options.Add("m_item_rarity", Rarity.Common);
        options.Add("m_sell_value", 7);
        item_prefabs[0] = UnityUnitTestHelper.create_unit_test_object<ItemTypePrize>(null, options);

        options = new Dictionary<string, object>();
        options.Add("m_system_id", "test_pink_prize_system_id");
        options.Add("m_group_id", "test_pink_prize_group_id");
        options.Add("m_item_id", "test_pink_prize_item_id");
        options.Add("m_item_rarity", Rarity.Common);
        // Pink is the only prize with a sell value other than 7, so on_prize_sold_listener can
        // tell that selling index 1 reported this value.
        options.Add("m_sell_value", 185);
        item_prefabs[1] = UnityUnitTestHelper.create_unit_test_object<ItemTypePrize>(null, options);

        options = new Dictionary<string, object>();
        options.Add("m_system_id", "test_yellow_prize_system_id");
        options.Add("m_group_id", "test_yellow_prize_group_id");
        options.Add("m_item_id", "test_yellow_prize_item_id");
        options.Add("m_item_rarity", Rarity.Common);
        options.Add("m_sell_value", 7);
        item_prefabs[2] = UnityUnitTestHelper.create_unit_test_object<ItemTypePrize>(null, options);

        options = new Dictionary<string, object>();
        options.Add("m_system_id", "test_red_prize_system_id");
        options.Add("m_group_id", "test_red_prize_group_id");
        options.Add("m_item_id", "test_red_prize_item_id");
        // Red is the only prize set to Rarity.Rare; the other three are Common.
        options.Add("m_item_rarity", Rarity.Rare);
        options.Add("m_sell_value", 7);
        item_prefabs[3] = UnityUnitTestHelper.create_unit_test_object<ItemTypePrize>(null, options);
        
        options = new Dictionary<string, object>();
        options.Add("m_machine_name", "Shared");
        options.Add("m_prize_line_identifier", "Ducky");
        options.Add("m_bonus_identifier", bonus_identifier);
        options.Add("m_item_prefabs", item_prefabs);
        options.Add("m_default_unlock_level", 5);
        options.Add("m_prizeline_spawn_premium_cost", 25);
        options.Add("m_prizeline_spawn_decoy_cost", 50);
        // The display info is created first so its GameObject can host the Collection at the next
        // creation step; setup later finds it again with GetComponent on s_collection.
        CollectionDisplayInfo displayInfo = UnityUnitTestHelper.create_unit_test_object<CollectionDisplayInfo>(null, null);
        displayInfo.collection_name = "collection_name";
        displayInfo.legacy_prize_name = "legacy_prize_name";
        displayInfo.base_bonus_text = "base_bonus_text";
        displayInfo.higher_tier_bonus_text = "higher_tier_bonus_text";
        displayInfo.display_prefabs = new GameObject[]
        {
            (new GameObject()),
            (new GameObject()),
            (new GameObject()),
            (new GameObject()),
        };
        Collection result = UnityUnitTestHelper.create_unit_test_object<Collection>(displayInfo.gameObject, options);

        result.gameObject.SetActive(true);

        // Parenting the prize objects under the collection means destroying the collection's
        // GameObject in class_shutdown also destroys them, because Unity destroys children with
        // their parent.
        item_prefabs[0].gameObject.transform.parent = result.gameObject.transform;
        item_prefabs[1].gameObject.transform.parent = result.gameObject.transform;
        item_prefabs[2].gameObject.transform.parent = result.gameObject.transform;
        item_prefabs[3].gameObject.transform.parent = result.gameObject.transform;

        return result;
    }

    /// <summary>
    /// Called once before any unit testing starts here.
    /// </summary>
    public override void class_setup()
    {
        //ab var
        ABVariableBool ab_var_PrizeLinesRefactor = ABVariableBase.find("Prizes.Prizelines.Refactor.Enabled") as ABVariableBool;

        // The as cast yields null when the variable is missing or not a bool, so this assert stops
        // setup before .Value is read on null.
        Assert.isNotNull(ab_var_PrizeLinesRefactor);

        //store off the original value.
        m_original_ab_var_value = ab_var_PrizeLinesRefactor.Value;

        //set up the collection object
        s_collection = generate_test_collection("test_bonus_id", s_item_prefabs);

        // Creates the CollectionsManager singleton and initializes Progression; class_shutdown
        // destroys both GameObjects.
        MonoBehaviourSingleton<CollectionsManager>.create_unit_test_instance(null, null);
        MonoBehaviourSingleton<Progression>.Instance.init();
    }

    /// <summary>
    /// Called once after everything finished for cleanup.
    /// </summary>
    public override void class_shutdown()
    {
        // This also removes the four prize objects parented under it in generate_test_collection.
        Object.Destroy(s_collection.gameObject);
        s_item_prefabs = null;
        Object.Destroy(MonoBehaviourSingleton<Progression>.Instance.gameObject);
        Object.Destroy(MonoBehaviourSingleton<CollectionsManager>.Instance.gameObject);

        //ab var
        ABVariableBool ab_var_PrizeLinesRefactor = ABVariableBase.find("Prizes.Prizelines.Refactor.Enabled") as ABVariableBool;
    }
   
    /// <summary>
    /// Called before each test.
    /// </summary>
    public override void setup()
    {
        // Restores the display strings before each test and replaces display_prefabs with a
        // one-element array, unlike the four elements built in generate_test_collection.
        CollectionDisplayInfo displayInfo = s_collection.GetComponent<CollectionDisplayInfo>();
        displayInfo.collection_name = "collection_name";
        displayInfo.legacy_prize_name = "legacy_prize_name";
        displayInfo.base_bonus_text = "base_bonus_text";
        displayInfo.higher_tier_bonus_text = "higher_tier_bonus_text";
        displayInfo.display_prefabs = new GameObject[]
        {
            (new GameObject()),
        };

        // Instance flags go back to false so each test's before-and-after asserts start from a
        // known state.
        m_prize_cannot_sell_fired = false;
        m_prize_count_changed_listener_fired = false;
        m_prize_bonus_level_changed_listener_fired = false;
        m_prize_sold_listener_fired = false;

        m_tier_limit_unlock_fired = false;

        // Deletes the saved count for each of the four prize indices, plus the three tier keys, so
        // stored progress starts empty. If prizes are added, more indices must be cleared here.
        SaveSystemHelper.delete_key(Collection.build_prize_count_save_key(s_collection.PrizeLineIdentifier, 0));
        SaveSystemHelper.delete_key(Collection.build_prize_count_save_key(s_collection.PrizeLineIdentifier, 1));
        SaveSystemHelper.delete_key(Collection.build_prize_count_save_key(s_collection.PrizeLineIdentifier, 2));
        SaveSystemHelper.delete_key(Collection.build_prize_count_save_key(s_collection.PrizeLineIdentifier, 3));
        SaveSystemHelper.delete_key(s_collection.build_current_unlocked_tier_save_key());
        SaveSystemHelper.delete_key(s_collection.build_tier_unlock_available_save_key());
        SaveSystemHelper.delete_key(s_collection.build_highest_tier_ever_completed_save_key());
    }

    /// <summary>
    /// Called after each test.
    /// </summary>
    public override void shutdown()
    {
    }

    #region Tests
    /// <summary>
    /// Tests the initialize.
    /// </summary>
    [UnitTestMethod]
    public void initialize()
    {
        s_collection.init();

        Assert.isEqual(s_item_prefabs, s_collection.ItemPrefabs);
        Assert.isEqual(4, s_collection.ItemPrefabs.Length);
        Assert.isEqual("test_blue_prize_system_id", (s_collection.ItemPrefabs[0]).SystemId);
        Assert.isEqual("test_pink_prize_system_id", (s_collection.ItemPrefabs[1]).SystemId);
        Assert.isEqual("test_yellow_prize_system_id", (s_collection.ItemPrefabs[2]).SystemId);
        Assert.isEqual("test_red_prize_system_id", (s_collection.ItemPrefabs[3]).SystemId);
        Assert.isFalse(s_collection.PlatinumTierLimitMaxed);
        Assert.isEqual("Shared", s_collection.MachineName);
        Assert.isEqual("Ducky", s_collection.PrizeLineIdentifier);
        Assert.isEqual("test_bonus_id", s_collection.BonusIdentifier);
        Assert.isTrue(s_collection.PrizeLineType == PrizeLineType.Prize);
        Assert.isEqual(s_collection.NumCollectedPrizes, 0);
        Assert.isFalse(s_collection.IsLocked);
        Assert.isFalse(s_collection.FeaturedNewPrizeLineDialogEnabled);
        Assert.isNull(s_collection.FeaturedNewPrize);
        Assert.isEqual("collection_name", s_collection.DisplayName);
        Assert.isEqual("Ducky", s_collection.UniqueID);
        Assert.isEqual(0, s_collection.SortWeight);
        // With every count at zero, no sale can lock a bonus.
        Assert.isFalse(s_collection.will_selling_lock_bonus(0));
        Assert.isEqual(0, s_collection.get_prize_count(0));
        Assert.isFalse(s_collection.is_tier_limit_increase_available());
        s_collection.unlock_collection();

        //contains rarity
        Assert.isTrue(s_collection.contains_rarity(Rarity.Common));
        Assert.isFalse(s_collection.contains_rarity(Rarity.Rare));
        Assert.isFalse(s_collection.contains_rarity(Rarity.SuperRare));
        Assert.isFalse(s_collection.contains_rarity(Rarity.Uncommon));

        //index/item id accessors
        Assert.isEqual("test_blue_prize_item_id", s_collection.get_item_id_from_index(0));
        Assert.isEqual(2, s_collection.get_index_from_item_id("test_yellow_prize_item_id"));
        Assert.isNotNull(s_collection.get_prefab_by_item_id("test_red_prize_item_id"));

        //event for selling an uncollectable prize.
        Assert.isFalse(m_prize_cannot_sell_fired);
        // This event is static, reached through the Collection type, while
        // on_prize_count_changed_event is subscribed per instance. Selling index 0 while its count
        // is 0 must raise the cannot-sell event.
        Collection.on_prize_cannot_sell_event += on_prize_cannot_sell_listener;
        s_collection.sell_trinket(0);
        Assert.isTrue(m_prize_cannot_sell_fired);
    }

    /// <summary>
    /// Tests altering the prize counts.
    /// </summary>
    [UnitTestMethod]
    public void alter_prize_counts()
    {   
        Assert.isEqual(s_collection.NumCollectedPrizes, 0);
        Assert.isFalse(s_collection.will_selling_lock_bonus(0));
        Assert.isEqual(0, s_collection.get_prize_count(0));
        Assert.isFalse(s_collection.is_tier_limit_increase_available());

        //event for altering a prize count.
        Assert.isFalse(m_prize_count_changed_listener_fired);
        s_collection.on_prize_count_changed_event += on_prize_count_changed_listener;
        s_collection.modify_prize_count("test_blue_prize_item_id", 1);
        Assert.isTrue(m_prize_count_changed_listener_fired);

        s_collection.modify_prize_count("test_pink_prize_item_id", 2);
        s_collection.modify_prize_count("test_red_prize_item_id", 1);
        // Counts are blue 1, pink 2, red 1, yellow 0, so the total is 4.
        Assert.isEqual(4, s_collection.NumCollectedPrizes);

        //event for still-locked bonus changed when sold.
        Assert.isFalse(m_prize_bonus_level_changed_listener_fired);
        Collection.on_prize_bonus_level_changed_event += on_prize_bonus_level_changed_listener;

        // Yellow becomes 1, so every prize is held at least once and the total is 5; the
        // bonus-level event is asserted right after.
        s_collection.modify_prize_count("test_yellow_prize_item_id", 1);
        Assert.isTrue(m_prize_bonus_level_changed_listener_fired);
        Assert.isEqual(5, s_collection.NumCollectedPrizes);
        // Selling is flagged as locking the bonus for each index held once (blue, yellow, red),
        // but not for pink, which is held twice.
        Assert.isTrue(s_collection.will_selling_lock_bonus(0));
        Assert.isFalse(s_collection.will_selling_lock_bonus(1));
        Assert.isTrue(s_collection.will_selling_lock_bonus(2));
        Assert.isTrue(s_collection.will_selling_lock_bonus(3));

        //event for selling a prize successfully.
        Collection.on_prize_sold_event += on_prize_sold_listener;
        Assert.isFalse(m_prize_sold_listener_fired);
        // Sells pink (index 1); the listener asserts the reported sell value is 185.
        s_collection.sell_trinket(1);
        Assert.isTrue(m_prize_sold_listener_fired);

        //gain another set of trinkets
        Assert.isFalse(s_collection.is_tier_limit_increase_available());
        // After the sale the total is 4. Adding 2 to each prize gives 12, which the test expects
        // alongside a TierLimit of 3 and a banked increase.
        s_collection.modify_prize_count("test_blue_prize_item_id", 2);
        s_collection.modify_prize_count("test_pink_prize_item_id", 2);
        s_collection.modify_prize_count("test_red_prize_item_id", 2);
        s_collection.modify_prize_count("test_yellow_prize_item_id", 2);
        Assert.isEqual(12, s_collection.NumCollectedPrizes);
        Assert.isEqual(3, s_collection.TierLimit);
        Assert.isTrue(s_collection.is_tier_limit_increase_available());

        //unlock the tier with the limit increase banked
        s_collection.unlock_available_tiers();
        Assert.isFalse(s_collection.is_tier_limit_increase_available());

        //fill up the pachinko balls to allow another tier limit increase.
        s_collection.modify_prize_count("test_blue_prize_item_id", 3);
        s_collection.modify_prize_count("test_pink_prize_item_id", 3);
        s_collection.modify_prize_count("test_red_prize_item_id", 3);
        s_collection.modify_prize_count("test_yellow_prize_item_id", 3);
        Assert.isEqual(24, s_collection.NumCollectedPrizes);
        Assert.isEqual(6, s_collection.TierLimit);
        Assert.isTrue(s_collection.is_tier_limit_increase_available());

        //event for the tier unlock
        Assert.isFalse(m_tier_limit_unlock_fired);
        s_collection.on_tier_limit_unlock_event += on_tier_limit_unlock_listener;

        // The tier-unlock event fires here and TierLimit rises from 6 to 9.
        s_collection.unlock_available_tiers();
        Assert.isTrue(m_tier_limit_unlock_fired);
        Assert.isEqual(9, s_collection.TierLimit);
        Assert.isFalse(s_collection.is_tier_limit_increase_available());

        //fill up the pachinko balls to allow the last tier limit increase.
        s_collection.modify_prize_count("test_blue_prize_item_id", 3);
        s_collection.modify_prize_count("test_pink_prize_item_id", 3);
        s_collection.modify_prize_count("test_red_prize_item_id", 3);
        s_collection.modify_prize_count("test_yellow_prize_item_id", 3);
        Assert.isEqual(36, s_collection.NumCollectedPrizes);
        Assert.isFalse(s_collection.is_tier_limit_increase_available());
        Assert.isFalse(s_collection.PlatinumTierLimitMaxed);

        //increment the final limit
        s_collection.increment_platinum_tier();
        // One platinum increment raises TierLimit from 9 to 10.
        Assert.isEqual(10, s_collection.TierLimit);

        //increment up to the first one over the new limit
        for(int i = s_collection.TierLimit; i < 12 + 6; i++)
        {
            // The loop start reads TierLimit once (10), so i runs 10 to 17: 8 calls, taking
            // TierLimit from 10 to 18.
            s_collection.increment_platinum_tier();
        }

        Assert.isEqual(18, s_collection.TierLimit);
        // At 18 the platinum limit counts as maxed.
        Assert.isTrue(s_collection.PlatinumTierLimitMaxed);

        //check for an error from incremeting past the max.
        s_collection.increment_platinum_tier();
        // One more increment past the max leaves TierLimit unchanged at 18.
        Assert.isEqual(18, s_collection.TierLimit);
    }

    /// <summary>
    /// Receives the new tier limit but only records that the event fired, then detaches from the
    /// instance event.
    /// </summary>
    private void on_tier_limit_unlock_listener(int tier_limit)
    {
        m_tier_limit_unlock_fired = true;
        s_collection.on_tier_limit_unlock_event -= on_tier_limit_unlock_listener;
    }

    #endregion

    #region Tests' Listeners
    /// <summary>
    /// Static-event handler; detaching through the type keeps it from firing on later sells.
    /// </summary>
    private void on_prize_cannot_sell_listener()
    {
        m_prize_cannot_sell_fired = true;
        Collection.on_prize_cannot_sell_event -= on_prize_cannot_sell_listener;
    }

    /// <summary>
    /// Detaches after the first change, so later modify_prize_count calls in the same test don't
    /// re-enter it.
    /// </summary>
    private void on_prize_count_changed_listener()
    {
        m_prize_count_changed_listener_fired = true;
        s_collection.on_prize_count_changed_event -= on_prize_count_changed_listener;
    }

    /// <summary>
    /// The bonus-level arguments are ignored; the test checks only that the event fired.
    /// </summary>
    private void on_prize_bonus_level_changed_listener(string PrizeLineIdentifier, int bonus_level_before, int bonus_level_now)
    {
        m_prize_bonus_level_changed_listener_fired = true;
        Collection.on_prize_bonus_level_changed_event -= on_prize_bonus_level_changed_listener;
    }

    private void on_prize_sold_listener(int sell_value)
    {
        m_prize_sold_listener_fired = true;
        // 185 is the pink prize's sell value, so this confirms the payout comes from the prize
        // that was sold.
        Assert.isEqual(185, sell_value);
        Collection.on_prize_sold_event -= on_prize_sold_listener;
    }
    #endregion
}
