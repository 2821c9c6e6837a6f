/*
 * Lets tests force A/B variables to fixed values by name and undo the overrides afterwards. Each
 * set_ab_var_override overload looks up the variable, casts it to its typed subclass, sets its
 * unit-test value and records it in a shared static list. clear_ab_var_overrides clears the value
 * on every recorded variable and empties the list, so it needs to run after any test that set
 * overrides.
 */
using System.Collections.Generic;

public class PresetABVarsForUnitTests
{
	/// <summary>
	/// Static and shared by all callers. A variable overridden twice is listed twice and cleared
	/// twice.
	/// </summary>
	private static List<ABVariableBase> s_ab_vars = new List<ABVariableBase>();

	public static void set_ab_var_override(string var_name, bool value)
	{
		// If no variable has this name, or it is not a bool variable, the cast yields null: a
		// warning is logged and nothing is recorded.
		ABVariableBool ab_var = ABVariableBase.find(var_name) as ABVariableBool;
		if (ab_var != null)
		{
			ab_var.set_UnitTestValue(value);
			s_ab_vars.Add(ab_var);
		}
		else
		{
			LogUtil.LogWarning("Failed to place var override for " + var_name);
		}
	}
	public static void set_ab_var_override(string var_name, float value)
	{
		// Same lookup as the bool overload; a name belonging to a non-float variable also yields
		// null and only logs the name and value.
		ABVariableFloat ab_var = ABVariableBase.find(var_name) as ABVariableFloat;
		if (ab_var != null)
		{
			ab_var.set_UnitTestValue(value);
			s_ab_vars.Add(ab_var);
		}
		else
		{
			LogUtil.LogWarning
			(
				string.Format
				(
					"Failed to place var override for:\n" +
						"\tvar_name={0}\n" +
						"\tvalue={1}",
						var_name,
						value
				)
			);
		}
	}
	public static void set_ab_var_override(string var_name, int value)
	{
		ABVariableInt ab_var = ABVariableBase.find(var_name) as ABVariableInt;
		if (ab_var != null)
		{
			ab_var.set_UnitTestValue(value);
			s_ab_vars.Add(ab_var);
		}
		else
		{
			LogUtil.LogWarning
			(
				string.Format
				(
					"Failed to place var override for:\n" +
					"\tvar_name={0}\n" +
					"\tvalue={1}",
					var_name,
					value
				)
			);
		}
	}
	public static void set_ab_var_override(string var_name, string value)
	{
		ABVariableString ab_var = ABVariableBase.find(var_name) as ABVariableString;
		if (ab_var != null)
		{
			ab_var.set_UnitTestValue(value);
			s_ab_vars.Add(ab_var);
		}
		else
		{
			LogUtil.LogWarning
			(
				string.Format
				(
					"Failed to place var override for:\n" +
					"\tvar_name={0}\n" +
					"\tvalue={1}",
					var_name,
					value
				)
			);
		}
	}

	public static void clear_ab_var_overrides()
	{
		// Each recorded entry is one of the four typed subclasses added by the overloads, and
		// clear_UnitTestValue is called through that concrete type.
		foreach (ABVariableBase ab_var in s_ab_vars)
		{
			if (ab_var is ABVariableBool)
			{
				(ab_var as ABVariableBool).clear_UnitTestValue();
			}
			else if (ab_var is ABVariableFloat)
			{
				(ab_var as ABVariableFloat).clear_UnitTestValue();
			}
			else if (ab_var is ABVariableInt)
			{
				(ab_var as ABVariableInt).clear_UnitTestValue();
			}
			else if (ab_var is ABVariableString)
			{
				(ab_var as ABVariableString).clear_UnitTestValue();
			}
		}
		// Emptying the list keeps variables that are already cleared from being cleared again by
		// the next call.
		s_ab_vars.Clear();
	}
}
