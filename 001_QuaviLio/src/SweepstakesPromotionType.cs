public enum SweepstakesPromotionType {
		/// <summary>
		/// VirtualCurrency is 0 and is the default.
		/// </summary>
		VirtualCurrency = 0,
		GiftCard = 1
	}
