using Xunit;

/// <summary>
/// UserFeedback's email shape check, which the sweepstakes claim and affidavit dialogs make before
/// sending a winner's address.
/// </summary>
public class UserFeedbackTests : EngineTestBase
{
	[Fact]
	public void email_check_accepts_an_address_and_rejects_the_placeholder_and_malformed_text()
	{
		Assert.True(UserFeedback.is_email_format_valid("winner.name@example.org"));
		Assert.False(UserFeedback.is_email_format_valid("User@Mail.com"));
		Assert.False(UserFeedback.is_email_format_valid("winner@example org"));
		Assert.False(UserFeedback.is_email_format_valid("winner.example.org"));
		Assert.False(UserFeedback.is_email_format_valid(null));
	}
}
