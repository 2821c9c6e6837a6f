using System;

/// <summary>
/// A holder of named values that bindings below it in the object tree read by name; a component
/// implementing it is found by NamedValueRegistry.find_registry.
/// </summary>
public interface INamedValueRegistry
{
	/// <summary>
	/// Holds the value under the name, replacing any value of that name.
	/// </summary>
	void register_value(string name, NamedValue value_in);

	/// <summary>
	/// The value held under the name, or null.
	/// </summary>
	NamedValue get_named_value(string name);

	/// <summary>
	/// The data of the value held under the name, or default(T).
	/// </summary>
	T get_named_value<T>(string name) where T : IComparable;

	/// <summary>
	/// Lists the held values for debugging.
	/// </summary>
	void output_debug_info();
}
