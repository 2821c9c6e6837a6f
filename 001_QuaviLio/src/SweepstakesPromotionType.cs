public enum SweepstakesPromotionType {
		UNDEFINED = -1, // Before the server has named the promotion.
		/// <summary>
		/// VirtualCurrency is 0 and is the default.
		/// </summary>
		VirtualCurrency = 0,
		GiftCard = 1
	}
