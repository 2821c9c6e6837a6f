using UnitTest;
using UnityEngine;

/// <summary>
/// TutorialManager unit tests.
/// </summary>
public class TutorialManagerUnitTests : TestCase
{
	// If call back was executed
	private static bool m_call_back_executed = false;

	// Instance of TutorialManager. Have to grab a copy since not all tests will instantiate this object.
	// This way we can make sure the tutorial manager is destroyed to prevent issues with other unit tests
	private static TutorialManager s_tutorial_manager = null;

	// Instance of resource manager. Have to grab a copy since not all tests will instantiate this object.
	// This way we can make sure the resource manager is destroyed to prevent issues with other unit tests
	private static ResourceManager s_resource_manager = null;

	/// <summary>
	/// Constructor
	/// </summary>
	public TutorialManagerUnitTests()
	{
	}

	/// <summary>
	/// Class setup
	/// </summary>
	public override void class_setup()
	{
		// References are kept in statics because not every test creates these singletons, so
		// class_shutdown can always destroy the ones made here.
		s_resource_manager = MonoBehaviourSingleton<ResourceManager>.create_unit_test_instance();
		s_resource_manager.gameObject.SetActive(true);

		s_tutorial_manager = MonoBehaviourSingleton<TutorialManager>.create_unit_test_instance();
		s_tutorial_manager.gameObject.SetActive(true);
		// init runs once for the class; per-test state is reset by dismiss_all_tutorials in
		// shutdown.
		TutorialManager.Instance.init();
	}

	/// <summary>
	/// Class shutdown
	/// </summary>
	public override void class_shutdown()
	{
		GameObject.Destroy(s_tutorial_manager.gameObject);
		GameObject.Destroy(s_resource_manager.gameObject);
	}

	/// <summary>
	/// Runs before each test is setup
	/// </summary>
	public override void setup()
	{
		// The flag is static because the dismiss listener is static, so it must be reset before
		// each test.
		m_call_back_executed = false;
	}

	/// <summary>
	///  Runs after each test is finished
	/// </summary>
	public override void shutdown()
	{
		// Dismissing after each test keeps a tutorial left queued or showing from leaking into the
		// next test.
		TutorialManager.Instance.dismiss_all_tutorials();
	}

	// Test initializing
	[UnitTest.UnitTestMethod]
	public void initialize()
	{
		// Tutorials should be enabled from a fresh install
		Assert.isTrue(TutorialManager.TutorialsEnabled);
	}

	// Test adding a tutorial
	[UnitTest.UnitTestMethod]
	public void test_add_tutorial()
	{
		// Disabled tutorials must reject add_tutorial without attaching the callback.
		TutorialManager.TutorialsEnabled = false;

		// Create a test tutorial
		TutorialPrompt tutorial = new TutorialPrompt();
		// The test resource id avoids loading a real tutorial prefab.
		tutorial.ResourceId = UnitTestRunner.TestResourceID;

		// Verify that pending tutorials count is 0 if tutorials are disabled
		TutorialManager.Instance.add_tutorial(tutorial, null);
		Assert.isEqual(0, TutorialManager.Instance.NumPendingTutorials);

		// Verify the tutorial does not have the dismiss callback since we did not give it one
		Assert.isNull(tutorial.on_dismiss_callback);

		// Verify tutorials are still disabled
		Assert.isFalse(TutorialManager.TutorialsEnabled);

		// Enable tutorials
		TutorialManager.TutorialsEnabled = true;

		// Verify tutorials enabled is true
		Assert.isTrue(TutorialManager.TutorialsEnabled);

		// Verify that pending tutorials count is 1 if tutorials are enabled
		TutorialManager.Instance.add_tutorial(tutorial, on_test_tutorial_dismiss_callback_listener);
		// The same prompt object rejected above is added again once tutorials are enabled.
		Assert.isEqual(1, TutorialManager.Instance.NumPendingTutorials);

		// Verify the tutorial has the dismiss callback
		bool result = CheckEventSubscriber.IsSubscribed<TutorialPrompt, System.Action>(
					"on_dismiss_callback",
					on_test_tutorial_dismiss_callback_listener,
					tutorial);
		// The callback was attached to the prompt's own on_dismiss_callback.
		Assert.isTrue(result);

		// Verify that tutorial has not yet been shown unless we showed it
		Assert.isFalse(TutorialManager.Instance.get_has_been_shown(null));
		// A null prompt counts as not shown.
		Assert.isFalse(TutorialManager.Instance.get_has_been_shown(tutorial));
	}
	
	/// <summary>
	/// Test to show a tutorial then dismiss it
	/// </summary>
	/// <returns></returns>
	[UnitTest.UnitTestMethod]
	public TestCasePhase test_show_and_dismiss_tutorial()
	{
		// Create a test tutorial
		TutorialPrompt tutorial = new TutorialPrompt();
		// Hardware buttons are allowed, pausing is off and popups are left alone so showing the
		// prompt doesn't block the runner or the back-button test.
		tutorial.AllowHardwareButtonsWhenShown = true;
		tutorial.Pause = false;
		tutorial.ClearAndDisablePopups = false;
		tutorial.ResourceId = UnitTestRunner.TestResourceID;
		TutorialManager.Instance.add_tutorial(tutorial, on_test_tutorial_dismiss_callback_listener);

		// Now show the prompt
		TutorialManager.Instance.show_tutorial(tutorial);

		// Verify if the current tutorial is ours, and it's showing
		Assert.isEqual(TutorialManager.Instance.CurrentTutorial, tutorial);
		// show_tutorial takes effect in the same frame, so no delay is needed before these checks.
		Assert.isTrue(TutorialManager.Instance.IsTutorialShowing);

		// Destroy the tutorial
		TutorialManager.Instance.dismiss_all_tutorials();

		// Verify tutorial was dismissed, and we executed the dismiss callback
		Assert.isTrue(TutorialManager.Instance.get_has_been_shown(tutorial));
		// Dismissal both marks the prompt as shown and runs its callback.
		Assert.isTrue(m_call_back_executed);
		Assert.isNull(TutorialManager.Instance.CurrentTutorial);
		Assert.isFalse(TutorialManager.Instance.IsTutorialShowing);

		// Cleanup!
		TutorialManager.Instance.set_has_been_shown(tutorial, false);
		// The shown flag is cleared so the same test resource isn't treated as already shown by
		// later tests.
		Assert.isFalse(TutorialManager.Instance.get_has_been_shown(tutorial));

		// Wait before the next test
		return new TestCasePhase(null, 1f);
	}

	/// <summary>
	/// Test to show a tutorial and back out with the Android back key
	/// </summary>
	/// <returns>null</returns>
	[UnitTest.UnitTestMethod]
	public TestCasePhase test_show_and_back_out_of_tutorial()
	{
		// Create a test tutorial
		TutorialPrompt tutorial = new TutorialPrompt();
		tutorial.AllowHardwareButtonsWhenShown = true;
		tutorial.Pause = false;
		tutorial.ClearAndDisablePopups = false;
		tutorial.ResourceId = UnitTestRunner.TestResourceID;
		TutorialManager.Instance.add_tutorial(tutorial, on_test_tutorial_dismiss_callback_listener);

		// Now show the prompt
		TutorialManager.Instance.show_tutorial(tutorial);

		// The one-second wait gives the prompt time to finish showing before the back button is
		// simulated.
		return new TestCasePhase("test_show_and_back_out_of_tutorial_phase_2", 1f);
	}

	/// <summary>
	/// Phase call for test_show_and_back_out_of_tutorial
	/// </summary>
	/// <returns></returns>
	public TestCasePhase test_show_and_back_out_of_tutorial_phase_2()
	{
		// Verify the tutorial is showing
		Assert.isTrue(TutorialManager.Instance.IsTutorialShowing);

		// Simulate hitting the hardware back button
		TutorialManager.Instance.hardware_back_button_up();

		// Verify tutorial was dismissed
		Assert.isTrue(m_call_back_executed);
		// This test relies on shutdown calling dismiss_all_tutorials to clear any leftover state.
		return null;
	}

	// Static callback method since System.Action callbacks cannot be declared lambda/anonymous functions -- if we need to verify close
	// we would have would need to test with a specifig tutorial since it's also a static method due to being a delegate
	private static void on_test_tutorial_dismiss_callback_listener()
	{
		// Sets the shared static flag that setup resets before each test.
		m_call_back_executed = true;
	}
}
