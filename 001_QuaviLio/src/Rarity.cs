using System;

/// <summary>
/// Flags, so rarities can be combined, for example Common | Rare = 5.
/// </summary>
[Flags]
public enum Rarity {
		None = 0, // No rarity flag set.
		Common = 1 << 0,
		Uncommon = 1 << 1,
		Rare = 1 << 2,
		SuperRare = 1 << 3
	}
