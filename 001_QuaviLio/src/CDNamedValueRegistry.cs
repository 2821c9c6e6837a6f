/// <summary>
/// Registry of the older named-value API: holds CDNamedValues (SmartValues) by name in a
/// NamedValueRegistry, with the same rules (a name registered again replaces the old value).
/// </summary>
public class CDNamedValueRegistry : ICDNamedValueRegistry
{
	private NamedValueRegistry m_values = new NamedValueRegistry();

	/// <summary>
	/// Holds the value under the name, replacing any value of that name.
	/// </summary>
	public void register_value(string name, CDNamedValue value_in)
	{
		m_values.register_value(name, value_in);
	}

	/// <summary>
	/// The value held under the name, or null.
	/// </summary>
	public CDNamedValue get_named_value(string name)
	{
		return m_values.get_named_value(name) as CDNamedValue;
	}

	/// <summary>
	/// The data of the SmartValue&lt;T&gt; held under the name; default(T) when the name is missing
	/// or holds another type.
	/// </summary>
	public T get_named_value<T>(string name)
	{
		SmartValue<T> typed_value = get_named_value(name) as SmartValue<T>;
		return typed_value == null ? default(T) : typed_value.Value;
	}

	/// <summary>
	/// Lists the held values for debugging.
	/// </summary>
	public void output_debug_info()
	{
		m_values.output_debug_info();
	}
}
