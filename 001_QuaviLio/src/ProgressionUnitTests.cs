using UnitTest;
using UnityEngine;

/// <summary>
/// Progression unit tests
/// </summary>
public class ProgressionUnitTests : TestCase
{
	// Instance of progression -  need to reference it directly or destroying it in class_shutdown will crash
	// because it's already destroyed when class_shutdown is called
	private static ProgressionUI s_progression_ui = null;

	// If xp changed listener was fired
	private bool m_xp_changed_listener_fired;

	// If level changed listener was fired
	private bool m_level_changed_listener_fired;

	/// <summary>
	/// Constructor
	/// </summary>
	public ProgressionUnitTests()
	{
	}

	/// <summary>
	/// Class setup
	/// </summary>
	public override void class_setup()
	{
		// Held in a static field because the singleton's own reference is already gone by
		// class_shutdown, and destroying through it there would crash.
		s_progression_manager = MonoBehaviourSingleton<Progression>.create_unit_test_instance();
		s_progression_manager.gameObject.SetActive(true);

		s_progression_ui = MonoBehaviourSingleton<ProgressionUI>.create_unit_test_instance();
		s_progression_ui.gameObject.SetActive(true);

		// Popups are disabled so that a level-up during the tests doesn't queue a popup that
		// nothing in the test dismisses.
		MonoBehaviourSingleton<PopupManager>.create_unit_test_instance();
		PopupManager.Instance.disable_popups();

		// Reset saved data
		SaveSystemHelper.delete_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerXp));
		// All four progression keys are cleared so init starts from level 1 with 0 xp and a 40 xp
		// requirement, the values the initialize test asserts.
		SaveSystemHelper.delete_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerLevel));
		SaveSystemHelper.delete_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerPrevLevelXp));
		SaveSystemHelper.delete_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PlayerNextLevelXp));
	}

	/// <summary>
	/// Class shutdown
	/// </summary>
	public override void class_shutdown()
	{
		// Destroys through the references kept in class_setup, not through Instance.
		GameObject.Destroy(s_progression_manager.gameObject);
		GameObject.Destroy(s_progression_ui.gameObject);
	}

	/// <summary>
	/// Runs before each test is setup
	/// </summary>
	public override void setup()
	{
		// Listener flags are reset per test so one test's events can't satisfy another's asserts.
		m_xp_changed_listener_fired = false;
		m_level_changed_listener_fired = false;
	}

	/// <summary>
	///  Runs after each test is finished
	/// </summary>
	public override void shutdown()
	{		
	}

	/// <summary>
	/// Generates the progression objects to use in unit testing
	/// </summary>
	public static void generate_test_object_for_unit_tests()
	{
		// Creates the singletons without activating or initializing them; callers must call init
		// themselves.
		MonoBehaviourSingleton<Progression>.create_unit_test_instance();
		MonoBehaviourSingleton<ProgressionUI>.create_unit_test_instance();
	}

	/// <summary>
	/// Test initializing
	/// </summary>
	[UnitTest.UnitTestMethod]
	public void initialize()
	{
		// Set event listeners
		Progression.on_level_change_event += on_level_change_listener;
		// The listeners are subscribed before init and are never removed.
		Progression.on_xp_changed_event += on_xp_changed_listener;

		// Init progression manager
		Progression.Instance.init();

		// Init progression ui
		ProgressionUI.Instance.init();

		// Verify our values after init
		Assert.isTrue(Progression.Instance.NextLevelXPRequirement == 40);
		// With a 40 xp requirement, LevelProgressPercentage is 0 at 0 xp and 50 at 20 xp.
		Assert.isTrue(Progression.Instance.CurrentLevel == 1);
		Assert.isTrue(Progression.Instance.CurrentXP == 0);
		Assert.isTrue(Progression.Instance.CurrentXPString == "0");
		Assert.isEqual(Progression.Instance.LevelProgress, 0f);
		Assert.isTrue(Progression.Instance.LevelProgressPercentage == 0);

		// Checks that ProgressionUI.init subscribed its own listener to the level change event.
		bool result = CheckEventSubscriber.IsSubscribed<Progression, System.Action<int, int>>(
				"on_level_change_event",
				ProgressionUI.Instance.on_level_change_listener);

		// Verify listeners were added
		Assert.isTrue(result);

		// Verify that adding xp will level us to 2, and limit us at 40 xp
		int test_num = 20;
		Assert.isFalse(m_xp_changed_listener_fired);
		Progression.Instance.add_xp(test_num);
		Assert.isTrue(Progression.Instance.CurrentXP == test_num);
		Assert.isTrue(m_xp_changed_listener_fired);
		Assert.isTrue(Progression.Instance.LevelProgressPercentage == 50);
		Assert.isTrue(Progression.Instance.CurrentXPString == test_num.ToString());
		Assert.isTrue(Progression.Instance.CurrentLevel == 1);
		Assert.isFalse(m_level_changed_listener_fired);
		// The second 20 xp brings the total to 40, which meets the requirement, so the level
		// becomes 2 and progress into the new level goes back to 0 percent.
		Progression.Instance.add_xp(test_num);
		Assert.isTrue(Progression.Instance.CurrentXP == 40);
		Assert.isTrue(m_level_changed_listener_fired);
		Assert.isTrue(Progression.Instance.LevelProgressPercentage == 0);
		Assert.isTrue(Progression.Instance.CurrentLevel == 2);
	}

	/// <summary>
	/// Listener for level change
	/// </summary>
	/// <param name="current_level">Current level</param>
	/// <param name="previous_level">Previous level</param>
	private void on_level_change_listener(int current_level, int previous_level)
	{
		m_level_changed_listener_fired = true;
	}

	/// <summary>
	/// Listener for xp change
	/// </summary>
	/// <param name="current_xp">Current xp</param>
	/// <param name="delta">Delta amt that was added to xp</param>
	private void on_xp_changed_listener(int current_xp, int delta)
	{
		m_xp_changed_listener_fired = true;
	}

	// Instance of progression - need to reference it directly or destroying it in class_shutdown will crash
	// because it's already destroyed when class_shutdown is called
	private static Progression s_progression_manager = null;
}
