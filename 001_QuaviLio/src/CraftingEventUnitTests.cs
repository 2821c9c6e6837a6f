using System;
using System.Collections.Generic;
using UnityEngine;
using UnitTest;

/// <summary>
/// Steps a CraftingEventManager through Inactive, Preview, Active, Claim and back to Inactive by
/// moving its dates and waiting real time between test phases.
/// </summary>
public class CraftingEventUnitTests : TestCase
{
	/// <summary>
	/// Level the manager reads from "m_unlock_level"; initialize expects the event to report
	/// unlocked after init.
	/// </summary>
	private const int UNLOCK_LEVEL = 8;
	private const string CRAFTING_EVENT_PREFAB_BUNDLE_PATH = "Screens/AnchoredObjects/BundleDefintions/FrostCoinEvent";
	
	public CraftingEventUnitTests() {}
	public override void class_setup()
	{
		// MachineProxy has to exist and hold a loaded machine before the manager is built and
		// initialised.
		MachineProxyUnitTests.generate_test_object_for_unit_tests();
		MonoBehaviourSingleton<MachineProxy>.Instance.load_machine("Test", "UnitTest");
		// Keys match the manager's serialized field names, so renaming a field there means
		// renaming the key here.
		Dictionary<string, object> data = new Dictionary<string, object>()
		{
			{ "m_unique_event_name", "CraftingEvent" },
			{ "m_event_user_attribute_key", "CraftingEvent"},
			{ "m_unlock_level", UNLOCK_LEVEL },
			{ "m_event_content_enabled_leanplum_id", "CraftingEvent.Enabled" },
			{ "m_event_content_bundle_type_leanplum_id", "CraftingEvent.Details.Theme" },
			{ "m_event_preview_start_date_leanplum_id", "CraftingEvent.Details.PreviewStartDate" },
			{ "m_event_start_date_leanplum_id", "CraftingEvent.Details.StartDate" },
			{ "m_event_end_date_leanplum_id", "CraftingEvent.Details.EndDate" },
			{ "m_event_claim_end_date_leanplum_id", "CraftingEvent.Details.ClaimEndDate" }
		};

		// The bundle definition prefab is loaded under ResourceManager and handed in through a
		// ResourceLoader, so the test runs without downloading an asset bundle.
		GameObject anchored_prefab = MonoBehaviourSingleton<ResourceManager>.Instance.load_prefab(CRAFTING_EVENT_PREFAB_BUNDLE_PATH);
		ResourceLoader resource_loader = ResourceLoader.create_new_loader("frost_event_bundle", MonoBehaviourSingleton<ResourceManager>.Instance.gameObject, anchored_prefab);
		data.Add("m_frost_coin_bundle_definition_resource_loader", resource_loader);

		// Static so that one manager is shared by every test method and phase of this class; tests
		// run in order against that shared state.
		s_crafting_event_manager = UnityUnitTestHelper.create_unit_test_object<CraftingEventManager>(null, data);
		s_crafting_event_manager.gameObject.SetActive(true);

		// Progression and the open-chest prerequisite flag are set before init, so init sees them
		// when it runs.
		MonoBehaviourSingleton<Progression>.Instance.init();
		SaveSystemHelper.save_bool("CraftingEvent.OpenChestPrerequisiteMet", true);
		s_crafting_event_manager.init();	
	}

	/// <summary>
	/// Tears down in the reverse order of class_setup.
	/// </summary>
	public override void class_shutdown()
	{
		GameObject.Destroy(s_crafting_event_manager.gameObject);
		s_crafting_event_manager = null;

		GameObject.Destroy(MonoBehaviourSingleton<Progression>.Instance.gameObject);
		// Destroy gets the singleton components here rather than their GameObjects.
		GameObject.Destroy(MonoBehaviourSingleton<MachineProxy>.Instance);
		GameObject.Destroy(MonoBehaviourSingleton<ResourceManager>.Instance);
	}

	public override void setup() {}

 	public override void shutdown() {}

	// Basic stuff initialized properly?
	[UnitTestMethod]
	public void initialize()
	{
		// The asserts in this method run in order against the state left by class_setup.
		Assert.isFalse(s_crafting_event_manager.IsUnlocked);

		// All stuff is in the proper inactive state
		Assert.isEqual(EventContentManager.EventContentPhase.Inactive, s_crafting_event_manager.CurrentPhase);		
		
		// Unlock status
		// The player becomes a returning player at the unlock level.
		StateScript.debug_turn_off_new_player();
		MonoBehaviourSingleton<Progression>.Instance.debug_increase_level(UNLOCK_LEVEL - 1);
		Assert.isTrue(s_crafting_event_manager.IsUnlocked);

		// This should default to none
		Assert.isFalse(s_crafting_event_manager.IsFakeDownloadErrorEnabled);

		// This should default to none
		Assert.isEqual(AssetBundleType.Invalid, s_crafting_event_manager.ActiveAssetBundle);
		
		// This should be set to the proper valid enum
		Assert.isEqual(AssetBundleType.CraftingEventFrostCoin, s_crafting_event_manager.AssetBundle);

		// This should default to none
		Assert.isEqual(AssetBundleType.Invalid, s_crafting_event_manager.CurrentThemeType);

		// Checking if all the flags are in the default state
		Assert.isFalse(s_crafting_event_manager.HasEarnedGrandPrize);
		Assert.isFalse(s_crafting_event_manager.HasShownEventOverTutorial);
		Assert.isFalse(s_crafting_event_manager.HasShownEventTutorial);
		Assert.isFalse(s_crafting_event_manager.IsContentReadyForActiveDateRange);
		Assert.isTrue(s_crafting_event_manager.IsCurrentAssetBundleDownloaded);
		Assert.isFalse(s_crafting_event_manager.IsCurrentAssetBundleDownloadInProgress);
		Assert.isTrue(s_crafting_event_manager.IsCurrentEventContentAvailable);
		Assert.isFalse(s_crafting_event_manager.IsPhaseActive);
		Assert.isFalse(s_crafting_event_manager.is_current_event_grand_prize_unlocked());
	}

	// Testing the phase transitions of the event
	[UnitTestMethod]
	public TestCasePhase test_phase_change()
	{
		// Confirming we are in the pre-active state
		Assert.isEqual(EventContentManager.EventContentPhase.Inactive, s_crafting_event_manager.CurrentPhase);

		// Run through entire event cycle
		s_crafting_event_manager.PreviewStartDate = DateTime.Now.AddSeconds(-1);
		// Preview starts one second ago, so the first phase check after 1.1 s should see Preview;
		// Active, End and ClaimEnd stay 100, 200 and 300 s away until later phases pull them in.
		s_crafting_event_manager.StartDate = DateTime.Now.AddSeconds(100);
		s_crafting_event_manager.EndDate = DateTime.Now.AddSeconds(200);
		s_crafting_event_manager.ClaimEndDate = DateTime.Now.AddSeconds(300);
		s_crafting_event_manager.AssetBundle = AssetBundleType.CraftingEventFrostCoin;

		// Adding event listeners now
		CraftingEventManager.on_phase_changed_event += on_phase_changed_listener;
		// The handlers are static events, added here and never removed, so they outlive this test
		// instance.
		CraftingEventManager.on_event_started_event += on_event_started_listener;
		CraftingEventManager.on_event_over_event += on_event_over_listener;

		// Since we've now reset the pre-active date we should NOT see the reset the phase change event as having fired
		Assert.isFalse(m_phase_changed_fired);

		// Wait for the phase to change
		return new TestCasePhase("test_phase_delay_1", 1.1f );		
	}

	// Called when the phase change happens
	private void on_phase_changed_listener()
	{
		// The listeners only set flags; the phases below check those flags after each wait.
		m_phase_changed_fired = true;
	}

	private void on_event_started_listener(string theme_type)
	{
		m_event_started_fired = true;
	}

	private void on_event_over_listener(string theme_type, string claim_data, int progress_total)
	{
		m_event_over_fired = true;
	}

	// Validate that we are in the preview phase post change
	public TestCasePhase test_phase_delay_1()
	{
		// Reached by name from the TestCasePhase returned above; renaming a phase method means
		// changing that string as well.
		Assert.isTrue(m_phase_changed_fired);
		Assert.isEqual(AssetBundleType.CraftingEventFrostCoin, s_crafting_event_manager.AssetBundle);
		Assert.isEqual(EventContentManager.EventContentPhase.Preview, s_crafting_event_manager.CurrentPhase);
		Assert.isEqual(AssetBundleType.CraftingEventFrostCoin, s_crafting_event_manager.CurrentThemeType);
		Assert.isTrue(s_crafting_event_manager.IsEnabled);
		Assert.isTrue(s_crafting_event_manager.IsCurrentAssetBundleDownloaded);
		Assert.isFalse(s_crafting_event_manager.IsCurrentAssetBundleDownloadInProgress);
		// StartDate is still about 99 s ahead, so the start event must not have fired yet.
		Assert.isFalse(m_event_started_fired);

		// End this preview asap! Start this event!
		s_crafting_event_manager.StartDate = DateTime.Now.AddSeconds(1);

		// Wait for the phase to change
		return new TestCasePhase("test_phase_delay_2", 2.1f);		
	}

	// Validate that we are in the active phase post change
	public TestCasePhase test_phase_delay_2()
	{
		// StartDate was moved to 1 s ahead and the wait was 2.1 s, leaving about a second of
		// margin for the phase check.
		Assert.isTrue(m_event_started_fired);
		Assert.isEqual(EventContentManager.EventContentPhase.Active, s_crafting_event_manager.CurrentPhase);

		// End this event asap!
		s_crafting_event_manager.EndDate = DateTime.Now.AddSeconds(1);

		// Wait for the phase to change
		return new TestCasePhase("test_phase_delay_3", 2.1f);		
	}

	// Validate that we are in the claim phase post change
	public TestCasePhase test_phase_delay_3()
	{
		// The over event has not fired when Claim begins; the listener's flag is expected to be
		// set only after the claim window closes.
		Assert.isFalse(m_event_over_fired);
		Assert.isEqual(EventContentManager.EventContentPhase.Claim, s_crafting_event_manager.CurrentPhase);

		// End this claim asap!
		s_crafting_event_manager.ClaimEndDate = DateTime.Now.AddSeconds(1);

		// Wait for the phase to change
		return new TestCasePhase("test_phase_delay_4", 2.1f);		
	}

	// Validate that we are in the inactive phase post change
	public TestCasePhase test_phase_delay_4()
	{
		// Over fires once ClaimEndDate passes, which also returns the phase to Inactive; returning
		// null ends the sequence.
		Assert.isTrue(m_event_over_fired);
		Assert.isEqual(EventContentManager.EventContentPhase.Inactive, s_crafting_event_manager.CurrentPhase);

		// Done testing!
		return null;
	}

	private static CraftingEventManager s_crafting_event_manager = null;
	private bool m_phase_changed_fired = false;
	private bool m_event_started_fired = false;
	private bool m_event_over_fired = false;
}
