/*
 * Tests that CollectionsManager, once its init runs, finds the single test collection placed under
 * it, both by identifier and by bonus identifier. class_setup does the following in order: builds
 * the boost fixture, a test collection with bonus id test_bonus_id, and the manager singleton;
 * parents the collection under the manager; clears the collection's saved keys; then calls init on
 * BoostManager and Progression. setup refills the collection's CollectionDisplayInfo before each
 * test. class_shutdown destroys the manager, BoostManager and Progression objects.
 */
using System.Collections.Generic;
using UnitTest;
using UnityEngine;

public class CollectionManagerUnitTests : UnitTest.TestCase
{
    private static Collection s_collection = null;
    private static CollectionsManager s_collection_manager = null;

    public CollectionManagerUnitTests() 
    { 
        
    }

    /// <summary>
    /// Both wait properties return one second in place of the TestCase values. The names point to
    /// pauses after class setup and class shutdown.
    /// </summary>
    public override float PostClassSetupWaitSeconds
    {
        get { return 1.0f; }
    }
    public override float PostClassShutdownWaitSeconds
    {
        get { return 1.0f; }
    }

    public override void class_setup()
    {
        BoostManagerUnitTests.generate_test_object_for_unit_tests();

        s_collection = CollectionUnitTests.generate_test_collection("test_bonus_id", null);

        Dictionary<string, object> data = new Dictionary<string, object>();
        // The dictionary pairs names with values handed to create_unit_test_instance. A bare
        // GameObject is given under the sparkle prefab name.
        data.Add("PREFAB_FX_NEW_PRIZE_SPARKLE", new GameObject());
        s_collection_manager = (CollectionsManager)(MonoBehaviourSingleton<CollectionsManager>.create_unit_test_instance(null, data));

        // The collection is placed under the manager's GameObject before the manager's init runs
        // in the test. The test then expects it to be the only entry in Collections.
        s_collection.gameObject.transform.parent = s_collection_manager.gameObject.transform;

        s_collection_manager.gameObject.SetActive(true);

        // Prize count keys for indexes 0 to 3 are deleted, followed by the three tier keys. This
        // way no counts or tiers saved earlier remain under these keys, and initialize can expect
        // zero collected prizes and zero completed tiers.
        SaveSystemHelper.delete_key(Collection.build_prize_count_save_key(s_collection.PrizeLineIdentifier, 0));
        SaveSystemHelper.delete_key(Collection.build_prize_count_save_key(s_collection.PrizeLineIdentifier, 1));
        SaveSystemHelper.delete_key(Collection.build_prize_count_save_key(s_collection.PrizeLineIdentifier, 2));
        SaveSystemHelper.delete_key(Collection.build_prize_count_save_key(s_collection.PrizeLineIdentifier, 3));
        SaveSystemHelper.delete_key(s_collection.build_current_unlocked_tier_save_key());
        SaveSystemHelper.delete_key(s_collection.build_tier_unlock_available_save_key());
        SaveSystemHelper.delete_key(s_collection.build_highest_tier_ever_completed_save_key());

        MonoBehaviourSingleton<BoostManager>.Instance.init();
        MonoBehaviourSingleton<Progression>.Instance.init();
    }

    public override void class_shutdown()
    {
        UnityEngine.Object.Destroy(s_collection_manager.gameObject);
        UnityEngine.Object.Destroy(MonoBehaviourSingleton<BoostManager>.Instance.gameObject);
        UnityEngine.Object.Destroy(MonoBehaviourSingleton<Progression>.Instance.gameObject);
    }

    public override void setup()
    {
        // The display info is read from the collection's own component and filled before every
        // test.
        CollectionDisplayInfo display_info = s_collection.GetComponent<CollectionDisplayInfo>();
        display_info.collection_name = "collection_name";
        display_info.legacy_prize_name = "legacy_prize_name";
        display_info.base_bonus_text = "base_bonus_text";
        display_info.higher_tier_bonus_text = "higher_tier_bonus_text";
        GameObject[] display_prefabs = new GameObject[1];
        display_prefabs[0] = new GameObject();
        display_info.display_prefabs = display_prefabs;
    }

    public override void shutdown()
    {
    }

    [UnitTestMethod]
    public void initialize()
    {
        // init is called inside the test rather than in class_setup. The asserts therefore check
        // state right after initialisation: no prizes, no completed tiers, the single collection
        // and no pending forced spawns.
        s_collection_manager.init();

        Assert.isEqual(0, s_collection_manager.TotalNumCollectedPrizes);
        Assert.isEqual(0, s_collection_manager.TotalTiersCompleted);
        Assert.isEqual(1, s_collection_manager.Collections.Length);
        Assert.isEqual(s_collection, s_collection_manager.Collections[0]);
        Assert.isEqual(1, s_collection_manager.AvailableCollections.Length);

        // Ducky is the identifier the generated test collection carries. The bonus lookup below
        // uses the id passed to generate_test_collection.
        Collection fetched_collection = s_collection_manager.find_collection_by_identifier("Ducky");
        Assert.isEqual(fetched_collection, s_collection);

        Collection bonus_item_collection = s_collection_manager.find_collection_by_bonus_identifier("test_bonus_id");
        Assert.isEqual(bonus_item_collection, s_collection);


        Assert.isEqual(0, s_collection_manager.NumPendingForcedSpawns);
    }

}
