/// <summary>
/// A holder of values of the older named-value API, read by name.
/// </summary>
public interface ICDNamedValueRegistry
{
	/// <summary>
	/// Holds the value under the name, replacing any value of that name.
	/// </summary>
	void register_value(string name, CDNamedValue value_in);

	/// <summary>
	/// The value held under the name, or null.
	/// </summary>
	CDNamedValue get_named_value(string name);

	/// <summary>
	/// The data of the SmartValue&lt;T&gt; held under the name, or default(T).
	/// </summary>
	T get_named_value<T>(string name);

	/// <summary>
	/// Lists the held values for debugging.
	/// </summary>
	void output_debug_info();
}
