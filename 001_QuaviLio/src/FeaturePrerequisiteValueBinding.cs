/*
 * Prerequisite bound to a registry value named in the inspector. Each read of IsMet looks the name
 * up again and keeps a reference of whichever type it resolves to (bool, int or float). A bool is
 * used as is, a number is compared against m_reference_value, and m_invert flips the outcome.
 */
using System.Collections.Generic;
using UnityEngine;

public class FeaturePrerequisiteValueBinding : FeaturePrerequisite, INamedValueConsumer
{
	private enum ReferenceCheckType
	{
		EqualToReference = 0,
		LessThanReference = 1,
		GreaterThanReference = 2
	}

	[SerializeField]
	private string m_named_value;

	[SerializeField]
	private bool m_invert;

	[SerializeField]
	private ReferenceCheckType m_reference_check_type;

	[SerializeField]
	protected float m_reference_value;

	private NamedValueBool m_trigger_value_bool;

	private NamedValueInt m_trigger_value_int;

	private NamedValueFloat m_trigger_value_float;

	public override bool IsMet
	{
		get
		{
			determine_value_type();
			return calc_parameter_state();
		}
	}

	public IEnumerable<string> NamedValues
	{
		get
		{
			// Yields just the one bound name.
			yield return m_named_value;
		}
	}

	public bool calc_parameter_state()
	{
		bool is_met = false;
		if (m_trigger_value_bool != null)
		{
			is_met = m_trigger_value_bool.get_value();
		}
		else
		{
			bool has_numeric_value = false;
			float numeric_value = 0f;
			// Float is checked before int, though determine_value_type keeps only one of them set
			// at a time.
			if (m_trigger_value_float != null)
			{
				numeric_value = m_trigger_value_float.get_value();
				has_numeric_value = true;
			}
			else if (m_trigger_value_int != null)
			{
				// Ints are widened to float. So 5 compared with LessThanReference against a
				// reference of 10 is met, and with m_invert set it is not.
				numeric_value = m_trigger_value_int.get_value();
				has_numeric_value = true;
			}
			if (has_numeric_value)
			{
				switch (m_reference_check_type)
				{
				case ReferenceCheckType.EqualToReference:
					// This is exact float equality, so a float value matches only when it equals
					// the reference exactly.
					is_met = numeric_value == m_reference_value;
					break;
				case ReferenceCheckType.LessThanReference:
					is_met = numeric_value < m_reference_value;
					break;
				case ReferenceCheckType.GreaterThanReference:
					is_met = numeric_value > m_reference_value;
					break;
				}
			}
		}
		// Inversion also applies when nothing was resolved: no value gives false, which m_invert
		// turns into true.
		if (m_invert)
		{
			is_met = !is_met;
		}
		return is_met;
	}

	private void determine_value_type()
	{
		// An empty name, or one the registry doesn't know, returns early and leaves any reference
		// from an earlier lookup in place.
		if (string.IsNullOrEmpty(m_named_value))
		{
			return;
		}
		NamedValueBase named_value = NamedValueRegistry.Root.get_named_value(m_named_value);
		if (named_value == null)
		{
			return;
		}
		NamedValueBool namedValueBool = named_value as NamedValueBool;
		if (namedValueBool != null)
		{
			m_trigger_value_bool = namedValueBool;
			m_trigger_value_int = null;
			m_trigger_value_float = null;
			return;
		}
		NamedValueInt namedValueInt = named_value as NamedValueInt;
		if (namedValueInt != null)
		{
			m_trigger_value_bool = null;
			m_trigger_value_int = namedValueInt;
			m_trigger_value_float = null;
			return;
		}
		NamedValueFloat namedValueFloat = named_value as NamedValueFloat;
		if (namedValueFloat != null)
		{
			m_trigger_value_bool = null;
			m_trigger_value_int = null;
			m_trigger_value_float = namedValueFloat;
		}
	}
}
