using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Makes the scene objects that unit tests need without a prefab: a new, inactive GameObject holding the script, its
/// serialized fields filled from a dictionary of field name to value (as a prefab would have them). The object stays
/// inactive, so Awake and OnEnable run only when the test activates it, after its own further setup.
/// </summary>
public static class UnityUnitTestHelper
{
	private const BindingFlags FIELD_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	/// <summary>
	/// Adds a T to the given game object (a test builds a script on the object of another, to find it again with
	/// GetComponent), or to a new inactive GameObject named after T when none is given, with the given fields set;
	/// returns the T.
	/// </summary>
	public static T create_unit_test_object<T>(GameObject game_object, Dictionary<string, object> field_values = null) where T : Component
	{
		return (T)create_unit_test_object(typeof(T), game_object, field_values);
	}

	/// <summary>
	/// The same for a script type known at run time (MonoBehaviourSingleton's create_unit_test_instance uses it).
	/// A field name that the script lacks, or a value that does not fit the field, is logged as an error.
	/// </summary>
	public static Component create_unit_test_object(Type type, GameObject holder, Dictionary<string, object> field_values)
	{
		GameObject game_object = holder;
		if (game_object == null)
		{
			game_object = new GameObject(type.Name);
			game_object.SetActive(false);
		}
		Component component = game_object.AddComponent(type);

		if (field_values != null)
		{
			foreach (KeyValuePair<string, object> pair in field_values)
			{
				FieldInfo field = find_field(type, pair.Key);
				if (field == null)
				{
					Debug.LogError("UnityUnitTestHelper: " + type.Name + " has no field " + pair.Key);
					continue;
				}
				object value;
				if (!try_convert(pair.Value, field.FieldType, out value))
				{
					Debug.LogError("UnityUnitTestHelper: " + type.Name + "." + pair.Key + " cannot hold " + pair.Value);
					continue;
				}
				field.SetValue(component, value);
			}
		}
		return component;
	}

	/// <summary>
	/// The field of that name declared by the type or one of its bases (private ones included).
	/// </summary>
	private static FieldInfo find_field(Type type, string name)
	{
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			FieldInfo field = t.GetField(name, FIELD_FLAGS | BindingFlags.Static);
			if (field != null)
			{
				return field;
			}
		}
		return null;
	}

	/// <summary>
	/// The value as the field's type: as is when it fits, an enum from its name or number, a number of another
	/// type, or an array from a list of fitting elements.
	/// </summary>
	private static bool try_convert(object value, Type target, out object result)
	{
		result = value;
		if (value == null)
		{
			return !target.IsValueType || Nullable.GetUnderlyingType(target) != null;
		}
		if (target.IsInstanceOfType(value))
		{
			return true;
		}
		Type underlying = Nullable.GetUnderlyingType(target) ?? target;
		try
		{
			if (underlying.IsEnum)
			{
				result = value is string ? Enum.Parse(underlying, (string)value) : Enum.ToObject(underlying, value);
				return true;
			}
			if (target.IsArray && value is IList)
			{
				IList list = (IList)value;
				Array array = Array.CreateInstance(target.GetElementType(), list.Count);
				for (int i = 0; i < list.Count; i++)
				{
					object element;
					if (!try_convert(list[i], target.GetElementType(), out element))
					{
						return false;
					}
					array.SetValue(element, i);
				}
				result = array;
				return true;
			}
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
			{
				result = Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
				return true;
			}
		}
		catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
		{
		}
		return false;
	}
}
