using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

/// <summary>
/// Purchases through IAPManager as the shop makes them (offer.purchase with the metric snapshot). The offer catalogue of
/// these tests is the game's with an offer of their own added, a settings asset in a folder of its own, added to the
/// resource folders when the test assembly loads (IAPManager reads its catalogue once per program).
/// </summary>
public class IAPAndAdsTests : EngineTestBase
{
	private const string BROKEN_OFFER = "test.iapads.broken";

	[ModuleInitializer]
	internal static void add_test_catalogue()
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-tests-iapads-resources");
		Directory.CreateDirectory(folder);
		// The game's own offers stay in the catalogue, as the starts of other tests read it.
		System.Text.Json.Nodes.JsonNode catalog = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "IAPOfferCatalog.json")));
		catalog["m_offers"].AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse(
			"{\"m_name\":\"" + BROKEN_OFFER + "\",\"m_price\":\"$1.99\",\"m_usd_price\":\"$1.99\",\"m_actions\":[\"TestGrant:500\",\"NoSuchAction:1\"]}"));
		File.WriteAllText(Path.Combine(folder, "IAPOfferCatalog.json"), catalog.ToJsonString());
		string roots = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", string.IsNullOrEmpty(roots) ? folder : roots + Path.PathSeparator + folder);
	}

	/// <summary>Outcome of one purchase as the offer's listeners heard it.</summary>
	private sealed class PurchaseOutcome
	{
		public int Successes;
		public string OfferError;
	}

	/// <summary>Buys the offer the way ShopManager.attempt_purchase does and records what its listeners heard.</summary>
	private static PurchaseOutcome buy(IAPOffer offer)
	{
		PurchaseOutcome outcome = new PurchaseOutcome();
		Action<IAPOffer> on_success = o => outcome.Successes++;
		Action<IAPOffer, string> on_failure = (o, error) => outcome.OfferError = error;
		offer.on_purchase_successful_event += on_success;
		offer.on_purchase_failed_event += on_failure;
		try
		{
			offer.purchase(new Dictionary<string, string> { { "Source", "Shop" }, { "Value", "500" } });
		}
		finally
		{
			offer.on_purchase_successful_event -= on_success;
			offer.on_purchase_failed_event -= on_failure;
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

