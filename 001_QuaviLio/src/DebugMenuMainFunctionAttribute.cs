using System;

/// <summary>
/// Marks a static parameterless method of a [DebugMenuMainFunctionClass] class as a top-level debug menu entry: the
/// entry shows the given name, the main menu lists entries by sort order (lowest first), and selecting it calls the
/// method, which opens its sub menu. An entry with requirements ("Key,Value", e.g. "Machine,Casino") is listed only
/// while one of them matches the menu's current state (DebugMenuDisplay.add_current_state).
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
public class DebugMenuMainFunctionAttribute : Attribute
{
	/// <summary>
	/// An entry at a numbered place (0, the first place, when none is given).
	/// </summary>
	public DebugMenuMainFunctionAttribute(string name, int sort_order = 0, params string[] requirements)
	{
		Name = name;
		SortOrder = sort_order;
		Requirements = requirements ?? new string[0];
	}

	/// <summary>
	/// An entry at a named place.
	/// </summary>
	public DebugMenuMainFunctionAttribute(string name, DebugSortOrder sort_order, params string[] requirements)
		: this(name, (int)sort_order, requirements)
	{
	}

	/// <summary>
	/// The entry's text in the main menu.
	/// </summary>
	public string Name { get; private set; }

	/// <summary>
	/// Place in the main menu; lower comes first.
	/// </summary>
	public int SortOrder { get; private set; }

	/// <summary>
	/// "Key,Value" states of which one must hold for the entry to be listed; none: always listed.
	/// </summary>
	public string[] Requirements { get; private set; }
}
