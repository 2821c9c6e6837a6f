using System.Collections.Generic;

/// <summary>
/// The platform where no store is bound (the editor, and any build without a store plug-in): it answers every
/// purchase at once as not paid ("cancelled"), and a restore finds nothing owned.
/// Stand-in setting for tests (restore it after the test):
///   IAPPlatformEditor.StandInPurchaseSucceeds - true: purchases answer paid (default false: unpaid).
/// </summary>
public class IAPPlatformEditor : IAPPlatformImpl<TransactionInfo>
{
	/// <summary>
	/// The error a purchase answers with when it is not paid.
	/// </summary>
	public const string PURCHASE_CANCELLED_ERROR = "cancelled";

	/// <summary>
	/// Stand-in setting, only for a test's own use: true makes purchases answer paid. False by default.
	/// </summary>
	public static bool StandInPurchaseSucceeds = false;

	/// <summary>
	/// Nothing to connect to.
	/// </summary>
	public override void init()
	{
	}

	/// <summary>
	/// Nothing is owned: reports an empty restore.
	/// </summary>
	public override void restore_transactions()
	{
		finish_restore(new string[0]);
	}

	/// <summary>
	/// Answers at once: unpaid, unless StandInPurchaseSucceeds.
	/// </summary>
	protected override void make_purchase_internal(TransactionInfo info)
	{
		if (StandInPurchaseSucceeds)
		{
			finish_transaction(true, null, null);
		}
		else
		{
			finish_transaction(false, PURCHASE_CANCELLED_ERROR, null);
		}
	}
}
