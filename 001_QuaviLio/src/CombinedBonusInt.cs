/*
 * Presents several integer bonuses as one named value whose Value and Level are recomputed on
 * every read as sums over the child bonuses. The constructor subscribes to each child's level
 * event, and each such event is raised again here with the summed level.
 */
using System;

public class CombinedBonusInt : NamedValue<int>
{
	private Bonus<int>[] m_bonuses;
	
	public event Action<int> on_level_changed_event;
	
	public CombinedBonusInt(string name, Bonus<int>[] bonuses) : base(name, 0)
	{
		m_bonuses = bonuses;
		
		for (int bonus_index = 0; bonus_index < m_bonuses.Length; bonus_index++)
		{
			m_bonuses[bonus_index].on_level_changed_event += on_level_changed_listener;
		}
	}
	
	public int Value
	{
		get
		{			
			int value = 0;

			for (int bonus_index = 0; bonus_index < m_bonuses.Length; bonus_index++)
			{
				value += m_bonuses[bonus_index].Value;
			}
			
			return value;
		}
	}
	
	public int Level
	{
		get
		{
			int level = 0;
			
			for (int bonus_index = 0; bonus_index < m_bonuses.Length; bonus_index++)
			{
				level += m_bonuses[bonus_index].Level;
			}
			
			return level;
		}
	}

	public void on_level_changed_listener(int level_in)
	{
		if (on_level_changed_event != null)
		{
			// Passes the combined level rather than the child's. With children at levels 2 and 3,
			// moving the first child to 4 raises the event with 7.
			on_level_changed_event(Level);
		}
	}
	
	public override string ToString()
	{
		string bonusesStr = string.Empty;

		for (int bonus_index = 0; bonus_index < m_bonuses.Length; bonus_index++)
		{
			bonusesStr += m_bonuses[bonus_index].ToString();
			bonusesStr += "\n";
		}

		bonusesStr += string.Format("CombinedBonus<{0}>: Name={1}, Value={2}, Level={3}", typeof(int).Name, Name, Value, Level);

		return bonusesStr;
	}
}
