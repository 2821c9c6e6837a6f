/*
 * Checks that each text property and the prefab array of CollectionDisplayInfo return the value
 * last assigned. A single component is created in class_setup, shared by the test and destroyed
 * with its GameObject in class_shutdown.
 */
using UnitTest;
using UnityEngine;

public class CollectionDisplayInfoUnitTests : UnitTest.TestCase
{
    /// <summary>
    /// Static so that the object built in class_setup can be reached from the test and from
    /// class_shutdown.
    /// </summary>
    private static CollectionDisplayInfo s_collection_display_info = null;

    public CollectionDisplayInfoUnitTests() 
    { 
        
    }

    public override void class_setup()
    {
        s_collection_display_info = UnityUnitTestHelper.create_unit_test_object<CollectionDisplayInfo>(null);
    }

    public override void class_shutdown()
    {
        UnityEngine.Object.Destroy(s_collection_display_info.gameObject);
    }

    [UnitTestMethod]
    public void test_properties()
    {
        s_collection_display_info.collection_name = "collection_name";
        Assert.isEqual("collection_name", s_collection_display_info.collection_name);

        s_collection_display_info.legacy_prize_name = "legacy_prize_name";
        Assert.isEqual("legacy_prize_name", s_collection_display_info.legacy_prize_name);

        s_collection_display_info.base_bonus_text = "base_bonus_text";
        Assert.isEqual("base_bonus_text", s_collection_display_info.base_bonus_text);

        s_collection_display_info.higher_tier_bonus_text = "higher_tier_bonus_text";
        Assert.isEqual("higher_tier_bonus_text", s_collection_display_info.higher_tier_bonus_text);

        // A one-element array holding a fresh GameObject is enough to show that the array property
        // round-trips. The GameObject is destroyed at the end so it does not outlive the test.
        GameObject[] display_prefabs = new GameObject[1];
        display_prefabs[0] = new GameObject();
        s_collection_display_info.display_prefabs = display_prefabs;
        Assert.isEqual(display_prefabs, s_collection_display_info.display_prefabs);

        GameObject.Destroy(display_prefabs[0]);
    }
}
