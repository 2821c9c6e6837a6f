/*
 * Builds the boost fixture that the collection test classes depend on: a BoostManager singleton
 * test instance with nine boost objects attached beneath it. The class has no test methods, and
 * its four TestCase lifecycle overrides are empty. CollectionManagerUnitTests and
 * CollectionRefactorUnitTests call generate_test_object_for_unit_tests from their class_setup.
 * They call init on the BoostManager instance only later, after the children exist and the manager
 * is active.
 */
using System.Collections.Generic;
using UnitTest;
using UnityEngine;

public class BoostManagerUnitTests : UnitTest.TestCase
{
    public BoostManagerUnitTests() 
    { 
        
    }


    public static void generate_test_object_for_unit_tests()
    {
        // One dictionary serves every boost. m_rarity stays Common throughout, and only m_type is
        // reassigned before each create call, so all nine boosts are given Common rarity and
        // differ only by type.
        Dictionary<string, object> boost_data = new Dictionary<string, object>();
        boost_data.Add("m_rarity", BoostRarity.Common);

        // The manager is created first because each boost below is parented to its GameObject
        // through the Instance accessor.
        MonoBehaviourSingleton<BoostManager>.create_unit_test_instance(null, null);


        boost_data["m_type"] = BoostType.TimedBoostBonusMode;
        TimedBoostBonusMode timed_bonus_mode_asset = UnityUnitTestHelper.create_unit_test_object<TimedBoostBonusMode>(null, boost_data);
        // Each boost goes through the same steps: set the type, create it, parent it under the
        // manager's transform, then activate it.
        timed_bonus_mode_asset.gameObject.transform.parent = MonoBehaviourSingleton<BoostManager>.Instance.gameObject.transform;
        timed_bonus_mode_asset.gameObject.SetActive(true);
        
        boost_data["m_type"] = BoostType.TimedBoostMultiplierShakePoints;
        TimedBoostMultiplier timed_multiplier_asset = UnityUnitTestHelper.create_unit_test_object<TimedBoostMultiplier>(null, boost_data);
        timed_multiplier_asset.gameObject.transform.parent = MonoBehaviourSingleton<BoostManager>.Instance.gameObject.transform;
        timed_multiplier_asset.gameObject.SetActive(true);
        

        // TimedBoostMultiplier is created three times, with the shake points, crafting spawn rate
        // and crafting rare spawn weight types. One component class therefore backs three boost
        // types here.
        boost_data["m_type"] = BoostType.TimedBoostMultiplierCraftingItemSpawnRate;
        TimedBoostMultiplier timed_crafting_multiplier_asset = UnityUnitTestHelper.create_unit_test_object<TimedBoostMultiplier>(null, boost_data);
        timed_crafting_multiplier_asset.gameObject.transform.parent = MonoBehaviourSingleton<BoostManager>.Instance.gameObject.transform;
        timed_crafting_multiplier_asset.gameObject.SetActive(true);
        

        boost_data["m_type"] = BoostType.TimedBoostMultiplierCraftingItemRareSpawnWeight;
        TimedBoostMultiplier second_timed_crafting_multiplier_asset = UnityUnitTestHelper.create_unit_test_object<TimedBoostMultiplier>(null, boost_data);
        second_timed_crafting_multiplier_asset.gameObject.transform.parent = MonoBehaviourSingleton<BoostManager>.Instance.gameObject.transform;
        second_timed_crafting_multiplier_asset.gameObject.SetActive(true);
        

        boost_data["m_type"] = BoostType.TimedBoostOfflineRegen;
        TimedBoostOfflineRegen timed_offline_regen = UnityUnitTestHelper.create_unit_test_object<TimedBoostOfflineRegen>(null, boost_data);
        timed_offline_regen.gameObject.transform.parent = MonoBehaviourSingleton<BoostManager>.Instance.gameObject.transform;
        timed_offline_regen.gameObject.SetActive(true);
        

        // The instant boosts follow the timed ones, each with its own component class and matching
        // type.
        boost_data["m_type"] = BoostType.InstantBoostSpeedDozer;
        InstantBoostSpeedDozer speed_dozer_asset = UnityUnitTestHelper.create_unit_test_object<InstantBoostSpeedDozer>(null, boost_data);
        speed_dozer_asset.gameObject.transform.parent = MonoBehaviourSingleton<BoostManager>.Instance.gameObject.transform;
        speed_dozer_asset.gameObject.SetActive(true);
        


        boost_data["m_type"] = BoostType.InstantBoostGiantCoinShower;
        InstantBoostGiantCoinShower coin_shower_asset = UnityUnitTestHelper.create_unit_test_object<InstantBoostGiantCoinShower>(null, boost_data);
        coin_shower_asset.gameObject.transform.parent = MonoBehaviourSingleton<BoostManager>.Instance.gameObject.transform;
        coin_shower_asset.gameObject.SetActive(true);
        


        boost_data["m_type"] = BoostType.InstantBoostMegaPushWithCoinWave;
        InstantBoostMegaPushWithCoinWave mega_push_with_wave_asset = UnityUnitTestHelper.create_unit_test_object<InstantBoostMegaPushWithCoinWave>(null, boost_data);
        mega_push_with_wave_asset.gameObject.transform.parent = MonoBehaviourSingleton<BoostManager>.Instance.gameObject.transform;
        mega_push_with_wave_asset.gameObject.SetActive(true);
        

        
        boost_data["m_type"] = BoostType.InstantBoostJackpotSequence;
        InstantBoostJackpotSequence jackpot_payout_asset = UnityUnitTestHelper.create_unit_test_object<InstantBoostJackpotSequence>(null, boost_data);
        jackpot_payout_asset.gameObject.transform.parent = MonoBehaviourSingleton<BoostManager>.Instance.gameObject.transform;
        jackpot_payout_asset.gameObject.SetActive(true);
        

        // The manager is activated only after all nine children are in place. Callers then run its
        // init.
        MonoBehaviourSingleton<BoostManager>.Instance.gameObject.SetActive(true);

    }

    /// <summary>
    /// These hooks are empty because the fixture is built only when another test class calls the
    /// static method above.
    /// </summary>
    public override void class_setup()
    {
    }

    public override void class_shutdown()
    {
    }

    public override void setup()
    {
    }

    public override void shutdown()
    {
    }
}
