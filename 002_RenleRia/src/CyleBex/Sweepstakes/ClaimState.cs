namespace CyleBex.Sweepstakes
{
	/// <summary>
	/// Where the claim of a won prize stands on the server. The server sends the name. Inactive (0) is the default and
	/// also the state of a drawing the player did not win.
	/// </summary>
	public enum ClaimState
	{
		Inactive = 0,
		/// <summary>Won; the prize waits for the player to claim it.</summary>
		Pending,
		/// <summary>Claimed; the claim is being processed.</summary>
		Processing,
		/// <summary>The prize was sent to the player.</summary>
		Sent,
		/// <summary>The player has seen the sent prize.</summary>
		Viewed,
		/// <summary>The claim time passed without a claim.</summary>
		Unclaimed,
		/// <summary>The prize can no longer be claimed.</summary>
		Expired,
		/// <summary>The claim was refused.</summary>
		ClaimFailed,
		/// <summary>Ready to claim, with the player's details verified.</summary>
		ReadyToClaimSweepstakes,
		/// <summary>Ready to claim, but the player's details are not verified yet.</summary>
		NotValidatedButReadyToClaim,
		/// <summary>Claimed, but the player's email is not verified yet.</summary>
		ClaimedButNotValidated,
		/// <summary>Claimed and verified; the player still has to choose the reward.</summary>
		ClaimedAndValidatedPendingRewardChoice,
		/// <summary>Claimed and verified.</summary>
		ClaimedAndValidated,
		/// <summary>The payment of the prize waits for confirmation.</summary>
		PaymentConfirmationPending,
		/// <summary>The prize could not be delivered.</summary>
		ShippingUnsuccessful,
		/// <summary>The player won a lower tier, which needs no claim.</summary>
		NotATierOneWinner
	}
}
