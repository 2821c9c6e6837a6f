using System.Collections.Generic;

/// <summary>
/// Base of a store platform with its own kind of transaction T: it keeps the one purchase that waits for the store
/// (m_active_transaction) and passes the store's answer on to IAPManager.
/// </summary>
public abstract class IAPPlatformImpl<T> : IAPPlatform where T : TransactionInfo, new()
{
	/// <summary>
	/// The purchase waiting for the store's answer, null when none.
	/// </summary>
	protected T m_active_transaction;

	/// <summary>
	/// True while a purchase waits for the store's answer.
	/// </summary>
	public override bool HasActiveTransaction
	{
		get { return m_active_transaction != null; }
	}

	/// <summary>
	/// Makes the transaction, keeps it as the active one and hands it to the store; false while another purchase
	/// waits.
	/// </summary>
	public override bool make_purchase(IAPOffer offer, Dictionary<string, string> metric_parameters, string developer_payload)
	{
		if (m_active_transaction != null)
		{
			return false;
		}

		T info = new T();
		info.Offer = offer;
		info.ProductId = offer.ProductId;
		info.DeveloperPayload = developer_payload;
		info.MetricParameters = metric_parameters;
		m_active_transaction = info;

		make_purchase_internal(info);
		return true;
	}

	/// <summary>
	/// Hands the purchase to the store; the platform calls finish_transaction when the store answers.
	/// </summary>
	protected abstract void make_purchase_internal(T info);

	/// <summary>
	/// Ends the active purchase with the store's answer and tells IAPManager; does nothing when no purchase waits,
	/// so one purchase is answered once.
	/// </summary>
	protected void finish_transaction(bool paid, string error, string receipt)
	{
		T info = m_active_transaction;
		if (info == null)
		{
			return;
		}

		m_active_transaction = null;
		info.Succeeded = paid;
		info.Error = paid ? string.Empty : (error ?? string.Empty);
		info.Receipt = receipt ?? string.Empty;
		IAPManager.Instance.on_transaction_finished(info);
	}

	/// <summary>
	/// Passes the product ids the store reports as owned to IAPManager.
	/// </summary>
	protected void finish_restore(IEnumerable<string> owned_product_ids)
	{
		IAPManager.Instance.on_transactions_restored(owned_product_ids);
	}
}
