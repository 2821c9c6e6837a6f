public enum PrizeEventEffectType {
		/// <summary>
		/// Invalid is 0 and the effects are 1 to 3.
		/// </summary>
		Invalid = 0,
		None = Invalid, // Another name for no effect.
		Spawn = 1,
		Transform = 2,
		Reversion = 3,
	}
