/// <summary>
/// TransactionInfo with no extra members, used as IAPPlatformIOS's transaction type.
/// </summary>
public class TransactionInfoIOS : TransactionInfo
{
	public TransactionInfoIOS()
	{
	}
}
