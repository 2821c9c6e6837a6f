using System;
using System.Collections.Generic;

/// <summary>
/// One page of the debug menu: the entries that its builder (the populate function) inserted, in order. A page is
/// rebuilt by calling the populate function again, which makes a new DebugMenuFunction of the same name and opens
/// it, so the page shows current values; an open page is rebuilt on its own every resetDelay seconds.
/// </summary>
public class DebugMenuFunction
{
	/// <summary>
	/// One line of the page.
	/// </summary>
	public class Entry
	{
		/// <summary>
		/// The line's text, which also identifies it on the page.
		/// </summary>
		public string Name;

		/// <summary>
		/// Runs when the line is selected (nothing, for a plain text line).
		/// </summary>
		public Action Action;

		/// <summary>
		/// "Key,Value" states of which one must hold for the line to be shown; null or empty: always shown.
		/// </summary>
		public List<string> Requirements;
	}

	private readonly List<Entry> m_entries = new List<Entry>();

	/// <summary>
	/// Seconds between rebuilds of an open page that gives no resetDelay of its own; 0 or less: such pages are not
	/// rebuilt on their own. Main sets it once the game is up.
	/// </summary>
	public static float DefaultAutoRefreshInterval { get; set; }

	/// <summary>
	/// A page built by populate. resetDelay: seconds between its rebuilds while open (0: the default interval,
	/// less than 0: never). parentFunctionName names the page when populate is a lambda (the menu tells a
	/// rebuild of the open page from a new page by this name); else the page is named after populate's method.
	/// </summary>
	public DebugMenuFunction(Action populate, float resetDelay = 0f, string parentFunctionName = null)
	{
		Populate = populate;
		AutoRefreshInterval = resetDelay == 0f ? DefaultAutoRefreshInterval : resetDelay;
		Name = parentFunctionName ?? populate.Method.DeclaringType.FullName + "." + populate.Method.Name;
	}

	/// <summary>
	/// Builds the page again.
	/// </summary>
	public Action Populate { get; private set; }

	/// <summary>
	/// Seconds between rebuilds while open; 0 or less: none.
	/// </summary>
	public float AutoRefreshInterval { get; private set; }

	/// <summary>
	/// Identifies the page.
	/// </summary>
	public string Name { get; private set; }

	/// <summary>
	/// The entries in the order they are shown.
	/// </summary>
	public IList<Entry> Entries
	{
		get { return m_entries.AsReadOnly(); }
	}

	/// <summary>
	/// Adds a line of text that does nothing when selected (information, a separator).
	/// </summary>
	public void insert(string item_name)
	{
		insert(item_name, no_op);
	}

	/// <summary>
	/// Adds an entry that runs the action when selected, at the given position (less than 0 or past the end: at
	/// the end), shown only while one of the requirements holds (none: always). A null action adds a line that does
	/// nothing when selected, and a name already on the page keeps its first entry.
	/// </summary>
	public void insert(string item_name, Action action_to_execute, int index = -1, List<string> requirements = null)
	{
		if (m_entries.Exists(e => e.Name == item_name))
		{
			return;
		}

		Entry entry = new Entry { Name = item_name, Action = action_to_execute ?? no_op, Requirements = requirements };
		if (index < 0 || index > m_entries.Count)
		{
			m_entries.Add(entry);
		}
		else
		{
			m_entries.Insert(index, entry);
		}
	}

	private static void no_op()
	{
	}
}
