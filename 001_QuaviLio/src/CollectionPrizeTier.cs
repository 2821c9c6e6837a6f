/// <summary>
/// The position of a prize within its collection (0 for the first prize of ItemPrefabs); converts
/// to and from that index.
/// </summary>
public struct CollectionPrizeTier
{
	readonly int m_index;

	CollectionPrizeTier(int index)
	{
		m_index = index;
	}

	public static implicit operator CollectionPrizeTier(int index)
	{
		return new CollectionPrizeTier(index);
	}

	public static implicit operator int(CollectionPrizeTier prize_tier)
	{
		return prize_tier.m_index;
	}
}
