using UnityEngine;
using System.Collections.Generic;

// This class is only intended to be used by unit tests. Do not use this class in any other context!
public class MachineProxyUnitTests : UnitTest.TestCase
{
	public MachineProxyUnitTests() : base()
	{

	}

	/// <summary>
	/// Parents a new MachineProxy and a ResourceLoader with loader id "Test" under one new
	/// GameObject and activates both. ItemStorageUnitTests calls this before load_machine("Test",
	/// ...).
	/// </summary>
	public static void generate_test_object_for_unit_tests()
	{
		GameObject game_object = new GameObject();
		Transform transform = game_object.transform;

		MachineProxy machine = MonoBehaviourSingleton<MachineProxy>.create_unit_test_instance(null);

		machine.gameObject.transform.parent = transform;

        ResourceLoader res_loader = UnityUnitTestHelper.create_unit_test_object<ResourceLoader>(null, new Dictionary<string, object>() { { "m_loader_id", "Test" }, { "m_resource_id_new", UnitTestRunner.MachineResourceID } });
		res_loader.gameObject.transform.parent = transform;
		res_loader.gameObject.SetActive(true);

		machine.gameObject.SetActive(true);
	}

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
