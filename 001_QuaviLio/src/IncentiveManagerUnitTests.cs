using System.Collections.Generic;
using UnityEngine;
using UnitTest;

/// Put unit tests here, that specifically test the IncentiveManager.
public class IncentiveManagerUnitTests : TestCase
{
	/// <summary>
	/// Holds no tests of its own; only the static helper is used, from other test classes.
	/// </summary>
	public IncentiveManagerUnitTests() {}
	/// <summary>
	/// Builds the IncentiveManager singleton with one PrizelineSpawn Incentivized placement as its
	/// child, then activates and initialises it.
	/// </summary>
	public static void generate_test_object_for_unit_tests()
	{
		// Generate the Incentive Manager object
		Dictionary<string, object> data = new Dictionary<string, object>()
		{
			{ "m_loading_video_blocker_resource_id", UnitTestRunner.TestResourceID }
		};

		// Incentivized and IncentivizedInfo are parented to this object, so it has to be created
		// first.
		IncentiveManager incentive_manager = MonoBehaviourSingleton<IncentiveManager>.create_unit_test_instance(null, data);

		// Generate the incentive info object
		IncentivizedInfo incentive_info = MonoBehaviourSingleton<IncentivizedInfo>.create_unit_test_instance(incentive_manager.gameObject, null);

		// Now generate the Incentivized object that plugs in to the manager
		data = new Dictionary<string, object>()
		{
			{ "m_placement_type", IncentVideoPlacement.PrizelineSpawn },
			{ "m_placement_alias", "PrizelineSpawn" },
			{ "m_ab_variable_name", "PrizelineSpawn" }
		};

		UnityUnitTestHelper.create_unit_test_object<Incentivized>(incentive_manager.gameObject, data);

		MonoBehaviourSingleton<IncentiveManager>.Instance.gameObject.SetActive(true);
		// Init runs only after the Incentivized child exists and the object is active, so the
		// manager can find that placement.
		MonoBehaviourSingleton<IncentiveManager>.Instance.init();
		MonoBehaviourSingleton<IncentivizedInfo>.Instance.init();
	}

	public override void class_setup() {}
	public override void class_shutdown() {}
	public override void setup() {}
 	public override void shutdown() {}
}
