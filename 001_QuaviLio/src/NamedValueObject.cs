using UnityEngine;

/// <summary>
/// A named object reference, as the UI reads it through a registry. A change is a different reference.
/// </summary>
public class NamedValueObject : NamedValue
{
	/// <summary>
	/// The held object. Writing it directly tells no one; bindings read it when they bind or are
	/// enabled. set_value or Value tell the listeners.
	/// </summary>
	public GameObject value;

	/// <summary>
	/// A value of the given name holding the given object.
	/// </summary>
	public NamedValueObject(string name, GameObject value_in)
	{
		Name = name;
		value = value_in;
	}

	/// <summary>
	/// The held object; setting it is set_value.
	/// </summary>
	public GameObject Value
	{
		get
		{
			return this.value;
		}

		set
		{
			// 'value' here is the assigned value, not the field.
			set_value(value);
		}
	}

	/// <summary>
	/// The held object.
	/// </summary>
	public GameObject get_value()
	{
		return value;
	}

	/// <summary>
	/// Holds the new object and tells the listeners, unless it is the one already held.
	/// </summary>
	public void set_value(GameObject value_in)
	{
		if (object.ReferenceEquals(value, value_in))
		{
			return;
		}
		value = value_in;
		notify_changed();
	}

	/// <summary>
	/// Holds a loaded asset (a prefab comes back as an Object); anything that is no GameObject is held as none.
	/// </summary>
	public void set_value(Object value_in)
	{
		set_value(value_in as GameObject);
	}

	/// <summary>
	/// The name of the held object; empty for none.
	/// </summary>
	public override string get_data_as_string()
	{
		return value == null ? string.Empty : value.name;
	}
}
