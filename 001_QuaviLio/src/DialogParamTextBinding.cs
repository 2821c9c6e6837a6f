/*
 * Writes one dialog parameter into this object's text as prefix + value + postfix. Awake caches
 * the UILabel and TextMesh on this object. on_parameters reads the entry keyed by m_parameter and
 * turns a string or int into text. set_text then writes the result to whichever of the two
 * components exist.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogParamTextBinding : MonoBehaviour,
									  IDialogCallbacks
{
	// INTERNAL


	[SerializeField] DialogParamType m_parameter;
	[SerializeField] string m_prefix;
	[SerializeField] string m_postfix;


	/// <summary>
	/// Last accepted value, which set_text combines with the prefix and postfix.
	/// </summary>
	string m_parameter_value;

	UILabel m_cached_ui_label;
	TextMesh m_cached_text_mesh;
	// LIFECYCLE

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void		validity_checks()
	{
		// Editor-only check, because the Conditional attribute removes calls elsewhere.
		if (m_parameter == DialogParamType.Invalid)
		{
			Debug.LogError("Invalid m_parameter!", this);
		}
	}

	void		Awake()
	{
		m_cached_ui_label = GetComponent<UILabel>();
		m_cached_text_mesh = GetComponent<TextMesh>();
	}

    void        set_text()
    {
        string text = string.Empty;

        // A null or empty prefix or postfix adds nothing; for example, prefix "x", value 5 and no
        // postfix give "x5".
        if (!string.IsNullOrEmpty(m_prefix))
        { text += m_prefix; }

        text += m_parameter_value;

        if (!string.IsNullOrEmpty(m_postfix))
        { text += m_postfix; }

		// Both text components are updated if both are present.
		if (m_cached_ui_label != null)
		{ m_cached_ui_label.text = text; }

		if (m_cached_text_mesh != null)
		{ m_cached_text_mesh.text = text; }

	}

	// IDialogCallbacks

	void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list)
	{
		object parameter_value = null;
		// A missing key leaves the current text unchanged.
		if (!param_list.TryGetValue(m_parameter, out parameter_value))
		{
			return;
		}

		// A null value fails both type tests, and any other type such as a float returns without
		// touching the text; an int 250 becomes "250".
		if (parameter_value is string)
		{ m_parameter_value = parameter_value as string; }
		else if (parameter_value is int)
		{
			int int_value = (int)parameter_value;
			m_parameter_value = int_value.ToString();
		}
		else
		{ return; }

		set_text();
	}

	void IDialogCallbacks.on_create()
	{}
	
	void IDialogCallbacks.on_destroy()
	{}
	
	void IDialogCallbacks.on_enable()
	{}
	
	void IDialogCallbacks.on_disable()
	{}
	
	void IDialogCallbacks.on_showing()
	{}
	void IDialogCallbacks.on_shown()
	{}
	
	void IDialogCallbacks.on_covering()
	{}
	void IDialogCallbacks.on_covered()
	{}
	
	void IDialogCallbacks.on_uncovering()
	{}
	void IDialogCallbacks.on_uncovered()
	{}
	
	void IDialogCallbacks.on_hiding()
	{}
	void IDialogCallbacks.on_hidden()
	{}
}
