using System.Collections.Generic;

/// <summary>
/// The store of the device as IAPManager sees it: it takes one purchase at a time and answers it through
/// IAPManager.on_transaction_finished. IAPPlatformImpl&lt;T&gt; is the base of the real platforms.
/// </summary>
public abstract class IAPPlatform
{
	/// <summary>
	/// True while a purchase waits for the store's answer.
	/// </summary>
	public abstract bool HasActiveTransaction { get; }

	/// <summary>
	/// Connects to the store.
	/// </summary>
	public abstract void init();

	/// <summary>
	/// Asks the store for the player's past purchases (answered through IAPManager.on_transactions_restored).
	/// </summary>
	public abstract void restore_transactions();

	/// <summary>
	/// Starts the purchase of an offer; false (and no answer) when another purchase is still waiting.
	/// </summary>
	public abstract bool make_purchase(IAPOffer offer, Dictionary<string, string> metric_parameters, string developer_payload);
}
