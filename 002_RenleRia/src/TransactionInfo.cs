using System.Collections.Generic;

/// <summary>
/// One purchase on its way through the store: what is bought, and how the store answered. Each platform may
/// derive its own kind (TransactionInfoIOS).
/// </summary>
public class TransactionInfo
{
	/// <summary>
	/// The offer being bought.
	/// </summary>
	public IAPOffer Offer { get; set; }

	/// <summary>
	/// The store's product id of the offer.
	/// </summary>
	public string ProductId { get; set; }

	/// <summary>
	/// Extra data handed to the store with the purchase (may be null).
	/// </summary>
	public string DeveloperPayload { get; set; }

	/// <summary>
	/// The purchase's parameters whose keys are in IAPManager.generic_metric_parameter_keys.
	/// </summary>
	public Dictionary<string, string> MetricParameters { get; set; }

	/// <summary>
	/// True once the store reported the purchase paid.
	/// </summary>
	public bool Succeeded { get; set; }

	/// <summary>
	/// Why the purchase failed (empty when it succeeded).
	/// </summary>
	public string Error { get; set; }

	/// <summary>
	/// The store's receipt of a paid purchase (empty when there is none).
	/// </summary>
	public string Receipt { get; set; }

	/// <summary>
	/// A transaction for nothing yet.
	/// </summary>
	public TransactionInfo()
	{
		Error = string.Empty;
		Receipt = string.Empty;
	}
}
