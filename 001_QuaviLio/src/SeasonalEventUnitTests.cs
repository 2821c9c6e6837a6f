using UnitTest;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Unit tests for seasonal event content manager
/// </summary>
public class SeasonalEventUnitTests : TestCase
{
	// Instance of seasonal content manager - need to reference it directly or destroying it in class_shutdown will crash
	// because it's already destroyed when class_shutdown is called
	private static SeasonalContentManager s_seasonal_content_manager = null;

	// Player unlock level
	private const int UNLOCK_LEVEL = 8;

	// Prefab to use for seasonal content events
	private const string SEASONAL_CONTENT_PREFAB_BUNDLE_PATH = "Screens/AnchoredObjects/BundleDefintions/SeasonalLifecycle";

	// If the phase changed callback was fired
	private bool m_phase_changed_fired = false;

	// If the event started callback was fired
	private bool m_event_started_fired = false;

	// If the event over callback was fired
	private bool m_event_over_fired = false;

	/// <summary>
	/// Constructor
	/// </summary>
	public SeasonalEventUnitTests()
	{
	}

	/// <summary>
	/// Class setup
	/// </summary>
	public override void class_setup()
	{
		// Progression must be initialized before the seasonal manager so the unlock level check
		// has a player level to read.
		MonoBehaviourSingleton<Progression>.Instance.init();
		MachineProxyUnitTests.generate_test_object_for_unit_tests();
		// The seasonal manager is built with a loaded machine proxy behind it.
		MonoBehaviourSingleton<MachineProxy>.Instance.load_machine("Test", "UnitTest");

		// Keys match the manager's serialized field names, and create_unit_test_object injects
		// these values into them.
		Dictionary<string, object> test_params = new Dictionary<string, object>();
		test_params.Add("m_unique_event_name", "SeasonalContent");
		test_params.Add("m_event_user_attribute_key", "CurrentSeasonalEvent");
		test_params.Add("m_unlock_level", UNLOCK_LEVEL);
		test_params.Add("m_event_content_enabled_leanplum_id", "SeasonalContent.Enabled");
		test_params.Add("m_event_content_bundle_type_leanplum_id", "SeasonalContent.Details.Theme");
		test_params.Add("m_event_preview_start_date_leanplum_id", "SeasonalContent.Details.PreviewStartDate");
		test_params.Add("m_event_start_date_leanplum_id", "SeasonalContent.Details.StartDate");
		test_params.Add("m_event_end_date_leanplum_id", "SeasonalContent.Details.EndDate");
		test_params.Add("m_event_claim_end_date_leanplum_id", "SeasonalContent.Details.ClaimEndDate");
		// The test resource id stands in for the screen field so no real screen asset is needed.
		test_params.Add("m_screen_dozer_is_full", UnitTestRunner.TestResourceID);

		// Prefab
		GameObject seasonal_content_prefab = MonoBehaviourSingleton<ResourceManager>.Instance.load_prefab(SEASONAL_CONTENT_PREFAB_BUNDLE_PATH);

		// Provide access to resource loader object
		ResourceLoader[] loader_objects =
		{
			ResourceLoader.create_new_loader("seasonal_content_bundle", ResourceManager.Instance.gameObject, seasonal_content_prefab)
		};
		// Supplies the seasonal bundle prefab as a built-in loader so the content counts as
		// already downloaded, which initialize asserts.
		test_params.Add("m_built_in_event_resource_loaders", loader_objects);

		s_seasonal_content_manager = UnityUnitTestHelper.create_unit_test_object<SeasonalContentManager>(null, test_params);
		s_seasonal_content_manager.gameObject.SetActive(true);
		s_seasonal_content_manager.init();
	}

	/// <summary>
	/// Class shutdown
	/// </summary>
	public override void class_shutdown()
	{
		GameObject.Destroy(s_seasonal_content_manager.gameObject);
		// The static is cleared so a later test class can't reach the destroyed object.
		s_seasonal_content_manager = null;

		GameObject.Destroy(MonoBehaviourSingleton<Progression>.Instance.gameObject);
		// Instance is passed here rather than its gameObject, unlike the two calls above.
		GameObject.Destroy(MonoBehaviourSingleton<MachineProxy>.Instance);
		GameObject.Destroy(MonoBehaviourSingleton<ResourceManager>.Instance);
	}

	/// <summary>
	/// Runs before each test is setup
	/// </summary>
	public override void setup()
	{		
	}

	/// <summary>
	///  Runs after each test is finished
	/// </summary>
	public override void shutdown()
	{		
	}

	/// <summary>
	/// Test initializing
	/// </summary>
	[UnitTest.UnitTestMethod]
	public void initialize()
	{
		// Still not unlocked because player's level isn't set yet
		Assert.isFalse(s_seasonal_content_manager.IsUnlocked);
		// Asserts the phase stays inactive while the feature is still locked.
		Assert.isEqual(EventContentManager.EventContentPhase.Inactive, s_seasonal_content_manager.CurrentPhase);

		// The player becomes a returning player at the unlock level, which unlocks the feature for the assert below.
		StateScript.debug_turn_off_new_player();
		MonoBehaviourSingleton<Progression>.Instance.debug_increase_level(UNLOCK_LEVEL - 1);
		Assert.isTrue(s_seasonal_content_manager.IsUnlocked);

		// Verify values match what we've set
		// Intentionally didn't set the machine metadata on SeasonalConfig script -- it's optional and isn't something that really needs to be unit tested
		// we have plenty of coverage of these flags in integration tests
		Assert.isFalse(s_seasonal_content_manager.IsFakeDownloadErrorEnabled);
		Assert.isEqual(AssetBundleType.Invalid, s_seasonal_content_manager.ActiveAssetBundle);
		Assert.isEqual(AssetBundleType.LifeCycleEvent, s_seasonal_content_manager.AssetBundle);
		Assert.isEqual(AssetBundleType.Invalid, s_seasonal_content_manager.CurrentThemeType);
		Assert.isFalse(s_seasonal_content_manager.IsContentReadyForActiveDateRange);
		Assert.isTrue(s_seasonal_content_manager.IsCurrentAssetBundleDownloaded);
		Assert.isFalse(s_seasonal_content_manager.IsCurrentAssetBundleDownloadInProgress);
		Assert.isTrue(s_seasonal_content_manager.IsCurrentEventContentAvailable);
		Assert.isFalse(s_seasonal_content_manager.IsPhaseActive);
	}	

	/// <summary>
	/// Test changing phases for event availability
	/// </summary>
	/// <returns></returns>
	[UnitTest.UnitTestMethod]
	public TestCasePhase test_phase_change()
	{
		// Verify events are inactive before setting phase
		Assert.isEqual(EventContentManager.EventContentPhase.Inactive, s_seasonal_content_manager.CurrentPhase);

		// Set theme we're testing
		s_seasonal_content_manager.PreviewStartDate = System.DateTime.Now.AddSeconds(-1);
		
		// Set to start in 100 seconds -- just to be sure the unit test doesn't cause an active change to happen
		s_seasonal_content_manager.StartDate = System.DateTime.Now.AddSeconds(100);
		// The dates keep the order preview, start, end, claim end; each later step only pulls one
		// date close to now.
		s_seasonal_content_manager.EndDate = System.DateTime.Now.AddSeconds(200);
		s_seasonal_content_manager.ClaimEndDate = System.DateTime.Now.AddSeconds(300);

		// Set the thematic reskin we're testing - needed because preview functionality requires this to not be invalid
		s_seasonal_content_manager.AssetBundle = AssetBundleType.CraftingEventFrostCoin;
		
		// The seasonal manager's events, which the asserts below wait for (never removed).
		SeasonalContentManager.on_phase_changed_event += on_phase_changed_listener;
		SeasonalContentManager.on_event_started_event += on_event_started_listener;
		SeasonalContentManager.on_event_over_event += on_event_over_listener;

		// Verify feature unlocked but event hasn't changed
		Assert.isFalse(m_phase_changed_fired);

		// Give time for on process callback
		return new TestCasePhase("test_phase_delay_1", 1.1f);
	}

	/// <summary>
	/// Phase changed callback
	/// </summary>
	private void on_phase_changed_listener()
	{
		m_phase_changed_fired = true;
	}

	/// <summary>
	/// Event started callback
	/// </summary>
	/// <param name="theme_type"></param>
	private void on_event_started_listener(string theme_type)
	{
		m_event_started_fired = true;
	}

	/// <summary>
	/// Event over callback
	/// </summary>
	/// <param name="theme_type"></param>
	/// <param name="claim_data"></param>
	/// <param name="progress_total"></param>
	private void on_event_over_listener(string theme_type, string claim_data, int progress_total)
	{
		m_event_over_fired = true;
	}

	/// <summary>
	/// Phase delay after test case runs
	/// </summary>
	/// <returns></returns>
	public TestCasePhase test_phase_delay_1()
	{
		// Verify event is in preview
		Assert.isTrue(m_phase_changed_fired);
		// The phase checks run on a timer, so each delay gives at least one processing pass after
		// the date change.
		Assert.isEqual(AssetBundleType.CraftingEventFrostCoin, s_seasonal_content_manager.AssetBundle);
		Assert.isEqual(EventContentManager.EventContentPhase.Preview, s_seasonal_content_manager.CurrentPhase);
		Assert.isEqual(AssetBundleType.CraftingEventFrostCoin, s_seasonal_content_manager.CurrentThemeType);
		Assert.isTrue(s_seasonal_content_manager.IsEnabled);
		Assert.isTrue(s_seasonal_content_manager.IsCurrentAssetBundleDownloaded);
		Assert.isFalse(s_seasonal_content_manager.IsCurrentAssetBundleDownloadInProgress);

		// Verify event started callback not fired
		Assert.isFalse(m_event_started_fired);

		// Now make the event start
		s_seasonal_content_manager.StartDate = System.DateTime.Now.AddSeconds(1);

		// Give time for delayed callback
		return new TestCasePhase("test_phase_delay_2", 2.1f);
	}

	/// <summary>
	/// Phase delay after test case runs
	/// </summary>
	/// <returns></returns>
	public TestCasePhase test_phase_delay_2()
	{
		// Verify event is active
		Assert.isTrue(m_event_started_fired);
		// The active phase must be confirmed before EndDate is moved, or the manager could skip
		// from preview straight to claim.
		Assert.isEqual(EventContentManager.EventContentPhase.Active, s_seasonal_content_manager.CurrentPhase);

		// Now make event end
		s_seasonal_content_manager.EndDate = System.DateTime.Now.AddSeconds(1);

		// Give time for delayed callback
		return new TestCasePhase("test_phase_delay_3", 2.1f);
	}

	/// <summary>
	/// Phase delay after test case runs
	/// </summary>
	/// <returns></returns>
	public TestCasePhase test_phase_delay_3()
	{
		// Verify event is in claim phase
		Assert.isFalse(m_event_over_fired);
		// The event-over callback fires only when the claim phase ends, not when the active phase
		// ends.
		Assert.isEqual(EventContentManager.EventContentPhase.Claim, s_seasonal_content_manager.CurrentPhase);

		// Now make claim phase end
		s_seasonal_content_manager.ClaimEndDate = System.DateTime.Now.AddSeconds(1);

		// Give time for delayed callback
		return new TestCasePhase("test_phase_delay_4", 2.1f);
	}

	/// <summary>
	/// Phase delay after test case runs
	/// </summary>
	/// <returns></returns>
	public TestCasePhase test_phase_delay_4()
	{
		// Verify event is over
		Assert.isTrue(m_event_over_fired);
		// After the claim end date passes, the phase returns to inactive, which completes the
		// lifecycle.
		Assert.isEqual(EventContentManager.EventContentPhase.Inactive, s_seasonal_content_manager.CurrentPhase);

		// Returning null ends the phased test.
		return null;
	}
}
