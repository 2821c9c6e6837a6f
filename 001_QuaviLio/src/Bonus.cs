/*
 * Holds a named value whose current setting is chosen by level from an optional lookup table, and
 * raises on_level_changed_event when the level is set. on_level_changed_listener lets one bonus
 * follow another bonus's level events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Bonus<T> : NamedValue<T> where T : IComparable
{
	public event Action<int> on_level_changed_event;

	public T Value
	{
		get { return base.Value; }
	}
	
	private int m_level;
	public virtual int Level
	{
		get
		{
			return m_level;
		}
		set
		{
			// The level is stored before the range check. Setting Level to 5 with a three-entry
			// table keeps Level at 5 but leaves Value at its old entry and raises no event.
			m_level = value;
			
			if (m_lookup_table != null)
			{
				if (m_level >= m_lookup_table.Length)
					return;
				
				base.Value = m_lookup_table[m_level];
			}
			
			// Without a lookup table the event still fires, and Value stays default(T).
			if (on_level_changed_event != null)
			{
				on_level_changed_event(m_level);
			}
		}
	}
	
	private T[] m_lookup_table;
	public T[] LookupTable
	{
		set
		{
			m_lookup_table = value;
		}
	}

	public Bonus(string name)
		: base(name, default(T))
	{}
	
	public void on_level_changed_listener(int level_in)
	{
		Level = level_in;
	}
	
	public override string ToString()
	{
		return string.Format("Bonus<{0}>: Name={1}, Value={2}, Level={3}", typeof(T).Name, Name, Value, Level);
	}
	
	public List<string> debug_string_data()
	{
		List<string> data = new List<string>();
		data.Add(Name);
		data.Add(string.Format("Value={0}", Value));
		data.Add(string.Format("Level={0}", Level));
		
		if (m_lookup_table != null)
		{
			string lookup_table = "{";
			for (int i = 0; i < m_lookup_table.Length; i++)
			{
				// Every entry is followed by a comma, so the entries 1, 2, 3 print as "{1,2,3,}".
				lookup_table += m_lookup_table[i].ToString() + ",";
			}
			lookup_table += "}";
			
			data.Add(lookup_table);
		}
		else
		{
			data.Add("No lookup table");
		}

		return data;
	}
}
