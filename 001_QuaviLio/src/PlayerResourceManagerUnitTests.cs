/*
 * Tests PlayerResourceManager against four resources built in class_setup: primary currency,
 * premium currency, spin wheel prizes and spin wheel spins, each with singular and plural names
 * and a default amount. class_setup runs once, so the manager and its amounts are shared by all
 * tests. Each test works on a different resource type, so no test depends on the amounts another
 * leaves behind. setup attaches a handler to the static PlayerResource change event and shutdown
 * detaches it. The handler copies the event arguments into fields that the tests compare with the
 * change just made.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerResourceManagerUnitTests : UnitTest.TestCase
{
	/// <summary>
	/// Created once in class_setup and destroyed, together with the resources parented under it, in
	/// class_shutdown.
	/// </summary>
	private static PlayerResourceManager s_player_resource_manager = null;

	/// <summary>
	/// Arguments of the most recent change event. They are never reset, so each check must follow a
	/// call that raises the event.
	/// </summary>
	private int m_amount = 0;
	private int m_delta = 0;
	private string m_metrics_source = null;
	private string m_metrics_id = null;
	private PlayerResourceChangeType m_player_resource_change_type;
	private PlayerResourceType m_player_resource_type;

	public PlayerResourceManagerUnitTests() : base()
	{

	}

	public override void class_setup()
	{
		s_player_resource_manager = MonoBehaviourSingleton<PlayerResourceManager>.create_unit_test_instance();
		Dictionary<string, object> json_params;

		// Create a primary cash player resource.
		json_params = new Dictionary<string, object>();
		// All five keys are overwritten for each resource, so nothing carries over from the
		// previous one in the shared dictionary.
		json_params["m_identifier"] = "PrimaryCurrency";
		json_params["m_player_resource_type"] = PlayerResourceType.PrimaryCurrency;
		json_params["m_name_singular"] = "Coin";
		json_params["m_name_plural"] = "Coins";
		// The starting amount of 40 is what test_adding_resources checks first.
		json_params["m_default_amount"] = 40;
		PrimaryCurrencyPlayerResource cash_player_resource = UnityUnitTestHelper.create_unit_test_object<PrimaryCurrencyPlayerResource>(null, json_params);
		// Each resource is parented under the manager's GameObject and activated, and the
		// manager's init runs only after all four are attached.
		cash_player_resource.gameObject.transform.parent = s_player_resource_manager.gameObject.transform;
		cash_player_resource.gameObject.SetActive(true);

		// Create a premium currency player resource.
		json_params["m_identifier"] = "PremiumCurrency";
		json_params["m_player_resource_type"] = PlayerResourceType.PremiumCurrency;
		json_params["m_name_singular"] = "Gem";
		json_params["m_name_plural"] = "Gems";
		// The starting premium amount of 5 is what test_removing_resources depends on.
		json_params["m_default_amount"] = 5;
		PremiumCurrencyPlayerResource premium_player_resource = UnityUnitTestHelper.create_unit_test_object<PremiumCurrencyPlayerResource>(null, json_params);
		premium_player_resource.gameObject.transform.parent = s_player_resource_manager.gameObject.transform;
		premium_player_resource.gameObject.SetActive(true);

		// Create a spin wheel prize player resource.
		json_params["m_identifier"] = "SpinWheelPrizes";
		json_params["m_player_resource_type"] = PlayerResourceType.SpinWheelPrizes;
		json_params["m_name_singular"] = "Prize";
		json_params["m_name_plural"] = "Prizes";
		json_params["m_default_amount"] = 0;
		// The spin wheel resources use the base PlayerResource type rather than a currency
		// subclass.
		PlayerResource spin_wheel_resource = UnityUnitTestHelper.create_unit_test_object<PlayerResource>(null, json_params);
		spin_wheel_resource.gameObject.transform.parent = s_player_resource_manager.gameObject.transform;
		spin_wheel_resource.gameObject.SetActive(true);

		// Create a spin wheel spins player resource.
		json_params["m_identifier"] = "SpinWheelSpins";
		json_params["m_player_resource_type"] = PlayerResourceType.SpinWheelSpins;
		json_params["m_name_singular"] = "Spin";
		json_params["m_name_plural"] = "Spins";
		json_params["m_default_amount"] = 1;
		PlayerResource spin_wheel_spins = UnityUnitTestHelper.create_unit_test_object<PlayerResource>(null, json_params);
		spin_wheel_spins.gameObject.transform.parent = s_player_resource_manager.gameObject.transform;
		spin_wheel_spins.gameObject.SetActive(true);

		// Initialize manager
		s_player_resource_manager.init();
	}

	public override void class_shutdown()
	{
		GameObject.Destroy(s_player_resource_manager.gameObject);
	}

	public override void setup()
	{
		// Attached per test and removed in shutdown, so the static event does not keep this test
		// case subscribed between tests.
		PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;
	}

	public override void shutdown()
	{
		PlayerResource.on_player_resource_changed_event -= on_player_resource_changed_listener;
	}

	[UnitTest.UnitTestMethod]
	public void test_adding_resources()
	{
		// 40 is the default from class_setup. has_amount is expected to pass at exactly 40 and
		// fail at 41.
		UnitTest.Assert.isEqual(40, s_player_resource_manager.get_amount(PlayerResourceType.PrimaryCurrency));
		UnitTest.Assert.isTrue(s_player_resource_manager.has_amount(PlayerResourceType.PrimaryCurrency, 40));
		UnitTest.Assert.isFalse(s_player_resource_manager.has_amount(PlayerResourceType.PrimaryCurrency, 41));
		// 40 + 5 = 45. The event should report the new amount of 45 and a delta of +5, along with
		// the metrics strings and change type given here.
		s_player_resource_manager.add_amount(PlayerResourceType.PrimaryCurrency, 5, PlayerResourceChangeType.CoinDrop, "test_metrics_source", "test_metrics_id");
		UnitTest.Assert.isEqual(45, s_player_resource_manager.get_amount(PlayerResourceType.PrimaryCurrency));
		UnitTest.Assert.isEqual(45, m_amount);
		UnitTest.Assert.isEqual(5, m_delta);
		UnitTest.Assert.isEqual("test_metrics_id", m_metrics_id);
		UnitTest.Assert.isEqual("test_metrics_source", m_metrics_source);
		UnitTest.Assert.isEqual(PlayerResourceChangeType.CoinDrop, m_player_resource_change_type);
		UnitTest.Assert.isEqual(PlayerResourceType.PrimaryCurrency, m_player_resource_type);

		// Make sure not adding anything in doesn't change anything
		s_player_resource_manager.add_amount(PlayerResourceType.PrimaryCurrency, 0, PlayerResourceChangeType.CoinDrop, null);
		// Only the amount is checked here, not whether the event fired.
		UnitTest.Assert.isEqual(45, s_player_resource_manager.get_amount(PlayerResourceType.PrimaryCurrency));

		// Make sure attempting to add a negative number doesn't change anything
		s_player_resource_manager.add_amount(PlayerResourceType.PrimaryCurrency, -1, PlayerResourceChangeType.CoinDrop, null);
		UnitTest.Assert.isEqual(45, s_player_resource_manager.get_amount(PlayerResourceType.PrimaryCurrency));
	}

	[UnitTest.UnitTestMethod]
	public void test_removing_resources()
	{
		// Premium currency is still at its default of 5, since no other test changes it.
		UnitTest.Assert.isEqual(5, s_player_resource_manager.get_amount(PlayerResourceType.PremiumCurrency));

		// Test that trying to remove 0 results in an error
		bool success = s_player_resource_manager.remove_amount(PlayerResourceType.PremiumCurrency, 0, PlayerResourceChangeType.BoostPurchase);
		// A refused removal returns false and leaves the amount at 5.
		UnitTest.Assert.isFalse(success);
		UnitTest.Assert.isEqual(5, s_player_resource_manager.get_amount(PlayerResourceType.PremiumCurrency));

		// Test that trying to remove -1 results in an error (even when enough resources are available)
		success = s_player_resource_manager.remove_amount(PlayerResourceType.PremiumCurrency, -1, PlayerResourceChangeType.BoostPurchase);
		UnitTest.Assert.isFalse(success);

		// Test that trying to remove 6 results in an error
		success = s_player_resource_manager.remove_amount(PlayerResourceType.PremiumCurrency, 6, PlayerResourceChangeType.BoostPurchase);
		// 6 is more than the 5 available, so the removal is refused.
		UnitTest.Assert.isFalse(success);

		// Test removing 1 succeeds
		success = s_player_resource_manager.remove_amount(PlayerResourceType.PremiumCurrency, 1, PlayerResourceChangeType.BoostPurchase, "test_metrics_source", "test_metrics_id");
		// 5 - 1 = 4. For a removal, the event reports the new total as amount and a negative delta
		// of -1.
		UnitTest.Assert.isEqual(4, s_player_resource_manager.get_amount(PlayerResourceType.PremiumCurrency));
		UnitTest.Assert.isEqual(4, m_amount);
		UnitTest.Assert.isEqual(-1, m_delta);
		UnitTest.Assert.isEqual("test_metrics_id", m_metrics_id);
		UnitTest.Assert.isEqual("test_metrics_source", m_metrics_source);
		UnitTest.Assert.isEqual(PlayerResourceChangeType.BoostPurchase, m_player_resource_change_type);
		UnitTest.Assert.isEqual(PlayerResourceType.PremiumCurrency, m_player_resource_type);
	}

	private void on_player_resource_changed_listener(PlayerResourceType resource_type, int amount, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
	{
		// Copies every argument so the assertions can compare all of them with the call that
		// raised the event.
		m_amount = amount;
		m_delta = delta;
		m_metrics_source = metrics_source;
		m_metrics_id = metrics_id;
		m_player_resource_change_type = change_type;
		m_player_resource_type = resource_type;
	}

	[UnitTest.UnitTestMethod]
	public void test_resource_names()
	{
		// get_name puts the count and a space in front of the name, using the singular for 1 and
		// the plural for 2.
		UnitTest.Assert.isEqual("Coin", s_player_resource_manager.get_name_singular(PlayerResourceType.PrimaryCurrency));
		UnitTest.Assert.isEqual("Coins", s_player_resource_manager.get_name_plural(PlayerResourceType.PrimaryCurrency));
		UnitTest.Assert.isEqual("1 Coin", s_player_resource_manager.get_name(PlayerResourceType.PrimaryCurrency, 1));
		UnitTest.Assert.isEqual("2 Coins", s_player_resource_manager.get_name(PlayerResourceType.PrimaryCurrency, 2));

		// The same naming applies to a plain PlayerResource, not only to the currency subclasses.
		UnitTest.Assert.isEqual("Prize", s_player_resource_manager.get_name_singular(PlayerResourceType.SpinWheelPrizes));
		UnitTest.Assert.isEqual("Prizes", s_player_resource_manager.get_name_plural(PlayerResourceType.SpinWheelPrizes));
		UnitTest.Assert.isEqual("1 Prize", s_player_resource_manager.get_name(PlayerResourceType.SpinWheelPrizes, 1));
		UnitTest.Assert.isEqual("2 Prizes", s_player_resource_manager.get_name(PlayerResourceType.SpinWheelPrizes, 2));
	}
}
