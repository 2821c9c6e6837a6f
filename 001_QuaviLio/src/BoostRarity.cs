/// <summary>
/// Boost rarity tiers; each nonzero value is a distinct power of two.
/// </summary>
public enum BoostRarity {
		Invalid = 0,
		Common = 64,
		Uncommon = 4096,
		Rare = 524288,
		SuperRare = 33554432
	}
