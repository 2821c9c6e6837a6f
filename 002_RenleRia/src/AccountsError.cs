/// <summary>
/// Error values to compare an account answer's ErrorCode with: an ErrorCode greater than None is an
/// error.
/// </summary>
public static class AccountsError
{
	/// <summary>
	/// No error (AccountsApiRelay.ErrorCode.SUCCESS).
	/// </summary>
	public const AccountsApiRelay.ErrorCode None = AccountsApiRelay.ErrorCode.SUCCESS;
}
