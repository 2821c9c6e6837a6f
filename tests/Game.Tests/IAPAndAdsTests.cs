using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

/// <summary>
/// Purchases through IAPManager as the shop makes them (offer.purchase with the metric snapshot), and an ad network
/// request with nothing to show. The offer catalogue of these tests is the game's with two offers of their own added, a
/// settings asset in a folder of its own, added to the resource folders when the test assembly loads (IAPManager reads
/// its catalogue once per program).
/// </summary>
public class IAPAndAdsTests : EngineTestBase
{
	private const string COINS_OFFER = "test.iapads.coins";
	private const string BROKEN_OFFER = "test.iapads.broken";

	[ModuleInitializer]
	internal static void add_test_catalogue()
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-tests-iapads-resources");
		Directory.CreateDirectory(folder);
		// The game's own offers stay in the catalogue, as the starts of other tests read it.
		System.Text.Json.Nodes.JsonNode catalog = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "IAPOfferCatalog.json")));
		catalog["m_offers"].AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse(
			"{\"m_name\":\"" + COINS_OFFER + "\",\"m_product_id\":\"com.test.coins\",\"m_price\":\"$0.99\",\"m_usd_price\":\"$0.99\",\"m_actions\":[\"TestGrant:500\"]}"));
		catalog["m_offers"].AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse(
			"{\"m_name\":\"" + BROKEN_OFFER + "\",\"m_price\":\"$1.99\",\"m_usd_price\":\"$1.99\",\"m_actions\":[\"TestGrant:500\",\"NoSuchAction:1\"]}"));
		File.WriteAllText(Path.Combine(folder, "IAPOfferCatalog.json"), catalog.ToJsonString());
		string roots = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", string.IsNullOrEmpty(roots) ? folder : roots + Path.PathSeparator + folder);
	}

	/// <summary>Outcome of one purchase as the offer's and IAPManager's listeners heard it.</summary>
	private sealed class PurchaseOutcome
	{
		public int Successes;
		public int ManagerSuccesses;
		public string OfferError;
		public string ManagerError;
	}

	/// <summary>Buys the offer the way ShopManager.attempt_purchase does and records what its listeners heard.</summary>
	private static PurchaseOutcome buy(IAPOffer offer)
	{
		PurchaseOutcome outcome = new PurchaseOutcome();
		Action<IAPOffer> on_success = o => outcome.Successes++;
		Action<IAPOffer, string> on_failure = (o, error) => outcome.OfferError = error;
		Action<IAPOffer> on_manager_success = o => outcome.ManagerSuccesses++;
		Action<string> on_manager_failure = error => outcome.ManagerError = error;
		offer.on_purchase_successful_event += on_success;
		offer.on_purchase_failed_event += on_failure;
		IAPManager.on_purchase_successful_event += on_manager_success;
		IAPManager.on_purchase_failed_event += on_manager_failure;
		try
		{
			offer.purchase(new Dictionary<string, string> { { "Source", "Shop" }, { "Value", "500" } });
		}
		finally
		{
			offer.on_purchase_successful_event -= on_success;
			offer.on_purchase_failed_event -= on_failure;
			IAPManager.on_purchase_successful_event -= on_manager_success;
			IAPManager.on_purchase_failed_event -= on_manager_failure;
		}
		return outcome;
	}

	private static IAPOffer offer(string name)
	{
		IAPManager.Instance.initialize(false);
		IAPOffer result = IAPManager.Instance.get_offer_by_name(name);
		Assert.NotNull(result);
		return result;
	}

	[Fact]
	public void purchase_answered_unpaid_fails_and_grants_nothing()
	{
		IAPOffer coins = offer(COINS_OFFER);
		int granted = TestGrantAction.s_granted;
		int completed = IAPManager.Instance.LifetimeIAPsCompleted;

		PurchaseOutcome outcome = buy(coins);

		Assert.Equal(IAPPlatformEditor.PURCHASE_CANCELLED_ERROR, outcome.OfferError);
		Assert.Equal(IAPPlatformEditor.PURCHASE_CANCELLED_ERROR, outcome.ManagerError);
		Assert.Equal(0, outcome.Successes + outcome.ManagerSuccesses);
		Assert.Equal(granted, TestGrantAction.s_granted);
		Assert.Equal(completed, IAPManager.Instance.LifetimeIAPsCompleted);
		Assert.True(IAPManager.Instance.ReadyForPurchases);
	}

	[Fact]
	public void paid_purchase_grants_the_offer_actions_once_and_counts_it()
	{
		IAPOffer coins = offer(COINS_OFFER);
		Assert.Equal(500, coins.consumable_info["TestGrant"]);
		int granted = TestGrantAction.s_granted;
		int completed = IAPManager.Instance.LifetimeIAPsCompleted;
		float spent = IAPManager.Instance.LifetimeIAPUSDSpent;

		IAPPlatformEditor.StandInPurchaseSucceeds = true;
		PurchaseOutcome outcome;
		try
		{
			outcome = buy(coins);
		}
		finally
		{
			IAPPlatformEditor.StandInPurchaseSucceeds = false;
		}

		Assert.Null(outcome.OfferError);
		Assert.Equal(1, outcome.Successes);
		Assert.Equal(1, outcome.ManagerSuccesses);
		Assert.Equal(granted + 500, TestGrantAction.s_granted);
		Assert.Equal(completed + 1, IAPManager.Instance.LifetimeIAPsCompleted);
		Assert.Equal(spent + 0.99f, IAPManager.Instance.LifetimeIAPUSDSpent, 3);
		Assert.True(IAPManager.Instance.MadePurchaseEver);
	}

	[Fact]
	public void offer_with_an_invalid_action_is_not_sold_even_when_the_store_would_pay()
	{
		IAPOffer broken = offer(BROKEN_OFFER);
		int granted = TestGrantAction.s_granted;

		IAPPlatformEditor.StandInPurchaseSucceeds = true;
		PurchaseOutcome outcome;
		try
		{
			outcome = buy(broken);
		}
		finally
		{
			IAPPlatformEditor.StandInPurchaseSucceeds = false;
		}

		Assert.False(broken.OfferEnabled);
		Assert.Equal(IAPManager.NOT_SELLABLE_ERROR, outcome.OfferError);
		Assert.Equal(0, outcome.Successes);
		Assert.Equal(granted, TestGrantAction.s_granted);
	}

	[Fact]
	public void ironsource_interstitial_request_without_fill_reports_the_failure_to_the_ad_system()
	{
		GameObject ad_system = new GameObject("AdSystem");
		AdResultRecorder recorder = ad_system.AddComponent<AdResultRecorder>();
		IronSourceAdapter adapter = ad_system.AddComponent<IronSourceAdapter>();
		adapter.initialize("AdSystem");
		IInterstitial interstitial = adapter;

		interstitial.show("LaunchInterstitial", "launch_placement");

		Assert.False(interstitial.has_cached("launch_placement"));
		Assert.Equal(new[] { "interstitial_failed_to_load_listener:IronSource_LaunchInterstitial", "track_interstitial_failed_to_load_listener:IronSource_LaunchInterstitial" }, recorder.Messages.ToArray());
		Assert.Equal(0, Debug.ExceptionCount);
	}
}

/// <summary>An offer action of these tests: adds its amount to a counter when granted.</summary>
[IAPOfferActionName("TestGrant")]
public class TestGrantAction : IAPOfferActionConsumable
{
	public static int s_granted = 0;
	private int m_amount;

	public override bool initialize(string val)
	{
		return int.TryParse(val, out m_amount) && m_amount > 0;
	}

	public override void unlock_from_purchase()
	{
		s_granted += m_amount;
	}

	public override int get_num_consumables()
	{
		return m_amount;
	}
}

/// <summary>Stands for the ad system's callback handler object: records the results the networks send it.</summary>
public class AdResultRecorder : MonoBehaviour
{
	public readonly List<string> Messages = new List<string>();

	private void interstitial_failed_to_load_listener(string source) { Messages.Add("interstitial_failed_to_load_listener:" + source); }

	private void track_interstitial_failed_to_load_listener(string source) { Messages.Add("track_interstitial_failed_to_load_listener:" + source); }
}
