/*
 * Initialises Progression, then creates an OfferWallManagerCoinDozer test instance. The test
 * checks that a fresh init leaves every unlock, free-offer, tutorial and loading-screen flag
 * false, then asks the manager to show an offerwall.
 */
using UnityEngine;

public class OfferwallManagerUnitTests : UnitTest.TestCase
{
	private static OfferWallManagerCoinDozer s_offerwall_manager = null;

	public OfferwallManagerUnitTests() : base()
	{

	}

	public override void class_setup()
	{
		MonoBehaviourSingleton<Progression>.Instance.init();
		// Both singletons created here are destroyed in class_shutdown.
		s_offerwall_manager = MonoBehaviourSingleton<OfferWallManagerCoinDozer>.create_unit_test_instance();
	}

	public override void class_shutdown()
	{
		GameObject.Destroy(s_offerwall_manager.gameObject);
		GameObject.Destroy(MonoBehaviourSingleton<Progression>.Instance.gameObject);
	}

	public override void setup()
	{

	}

	public override void shutdown()
	{

	}

	[UnitTest.UnitTestMethod]
	public void test_initialize_and_call_show_offerwall()
	{
		// Test initialization
		s_offerwall_manager.init();
		UnitTest.Assert.isFalse(s_offerwall_manager.IsPremiumOfferwallUnlocked);
		UnitTest.Assert.isFalse(s_offerwall_manager.IsPrimaryOfferwallUnlocked);
		UnitTest.Assert.isFalse(s_offerwall_manager.IsFreePremiumVideoAvailable);
		UnitTest.Assert.isFalse(s_offerwall_manager.IsFreePrimaryVideoAvailable);
		UnitTest.Assert.isFalse(s_offerwall_manager.IsFreePremiumAvailable);
		UnitTest.Assert.isFalse(s_offerwall_manager.IsFreePrimaryAvailable);
		UnitTest.Assert.isFalse(s_offerwall_manager.IsLoadingScreenDisplayed);
		UnitTest.Assert.isFalse(s_offerwall_manager.IsTutorialEnabled);
		UnitTest.Assert.isFalse(s_offerwall_manager.IsVideoTutorialEnabled);
		UnitTest.Assert.isFalse(s_offerwall_manager.ForceTutorialVideoFail);

		// Nothing is asserted after this call; it only runs the show path for the DebugFreeCoins
		// placement on the freshly initialised manager.
		s_offerwall_manager.show_offerwall(OfferWallPlacement.DebugFreeCoins);
	}
}
