/*
 * Adapts a timed boost to ISortable and takes the display name and ID from the boost.
 */
using UnityEngine;

public sealed class SortableActiveBoost : ISortable
{
	TimedBoostBase m_timed_boost;

	public SortableActiveBoost( TimedBoostBase timed_boost )
	{
		m_timed_boost = timed_boost;
	}

	public TimedBoostBase TimedBoost
	{
		get { return m_timed_boost; }
		set { m_timed_boost = value; }
	}

	//
	// ISortable Interface methods
	//
	public string DisplayName
	{
		get { return m_timed_boost.DisplayName; }
	}
	
	public string UniqueID
	{
		get { return m_timed_boost.Type.ToString(); }
	}
	
	public int SortWeight
	{
		get
		{
			if ( m_timed_boost.IsActive )
			{
				return (int)m_timed_boost.SecondsRemaining;
			}
			// Active boosts sort by seconds left. Inactive ones are pushed two billion higher,
			// after active boosts with shorter remaining times.
			return 2000000000 + m_timed_boost.SortWeight;
		}
	}
}
