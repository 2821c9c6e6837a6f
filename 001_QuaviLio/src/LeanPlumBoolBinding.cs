/*
 * Turns an A/B variable, looked up by the name in m_leanplum_value, into a single bool and passes
 * it to trigger_binding, which subclasses override. Update retries the lookup every frame until a
 * bool, int or float variable is found; after that, OnEnable reapplies the state. A bool variable
 * is used directly, while numeric variables are compared against m_reference_value. m_invert can
 * flip the result.
 */
using System.Diagnostics;
using UnityEngine;

public class LeanplumBoolBinding : MonoBehaviour
{
    // ----------------------------------------
    // Public Functions
    // ----------------------------------------
    
    [Conditional("UNITY_EDITOR")]
    private void validity_checks()
    {
        if (string.IsNullOrEmpty(m_leanplum_value))
        {
            UnityEngine.Debug.LogError("Invalid m_leanplum_value!", this);
        }
    }

    //==========================================================================
    public virtual void Awake()
    {
        // Calling Update here tries the lookup once before the first frame, so a variable that
        // already exists is applied during Awake.
        Update();
    }

    //==========================================================================
    void OnDisable()
    {
    }

    //==========================================================================
    void OnEnable()
    {
        // Reapplies the current state whenever the component is enabled; before a variable is
        // bound this does nothing, because set_value returns early.
        set_value(calc_parameter_state());
    }

    //==========================================================================
    void on_value_changed_listener_bool(NamedValueBase value_in)
    {
        if (value_in != null)
            set_value(calc_parameter_state());
    }

    //==========================================================================
    void on_value_changed_listener_int(NamedValueBase value_in)
    {
        if (value_in != null)
            set_value(calc_parameter_state());
    }

    //==========================================================================
    void on_value_changed_listener_float(NamedValueBase value_in)
    {
        if (value_in != null)
            set_value(calc_parameter_state());
    }


    //==========================================================================
    void set_value(bool bool_value)
    {
        set_value(gameObject, bool_value);
    }

    //==========================================================================
    void set_value(GameObject game_object, bool bool_value)
    {
        // Until Update has bound a variable, no state reaches trigger_binding.
        if (m_trigger_value_bool == null && m_trigger_value_int == null && m_trigger_value_float == null)
            return;

        trigger_binding(game_object, bool_value);
    }

    //==========================================================================
    protected virtual void trigger_binding(GameObject game_object, bool bool_value)
    {
    }

    //==========================================================================
    public bool calc_parameter_state()
    {
        // Only one of the three references can be set, because Update assigns them through an
        // if/else chain.
        bool ret_value = false;

        if (m_trigger_value_bool != null)
        {
            ret_value = m_trigger_value_bool.Value;
        }
        else
        {
            bool numeric = false;
            float numeric_value = 0;

            // Numeric variables are compared as floats. Example: an int of 3 becomes 3.0, so
            // LessThanReference with a reference of 5 gives true.
            if (m_trigger_value_float != null)
            {
                numeric_value = m_trigger_value_float.Value;
                numeric = true;
            }
            else if (m_trigger_value_int != null)
            {
                numeric_value = (float)m_trigger_value_int.Value;
                numeric = true;
            }

            if (numeric)
            {
                // Equality is an exact float comparison, and an enum value that matches no case
                // leaves the result false.
                switch (m_reference_check_type)
                {
                    case ReferenceCheckType.EqualToReference:
                        ret_value = numeric_value == m_reference_value;
                        break;

                    case ReferenceCheckType.LessThanReference:
                        ret_value = numeric_value < m_reference_value;
                        break;
                    case ReferenceCheckType.GreaterThanReference:
                        ret_value = numeric_value > m_reference_value;
                        break;
                }
            }
            else
            {
                // No numeric parameter found. This should never happen.
                return false;
            }
        }

        // Example: a bool variable that reads true yields false when m_invert is set. The early
        // return above, taken when no variable is bound, skips inversion and always yields false.
        if (m_invert)
        {
            ret_value = !ret_value;
        }

        return ret_value;
    }

    //==========================================================================
    void Update()
    {
        // Once any variable is bound, the per-frame work stops; until then, ABVariableBase.find is
        // called with the name every frame.
        if (m_trigger_value_bool != null || m_trigger_value_int != null || m_trigger_value_float != null)
            return;

        if (m_trigger_value_bool == null && m_trigger_value_int == null && m_trigger_value_float == null)
        {
            ABVariableBase named_value = ABVariableBase.find(m_leanplum_value);

            if (named_value != null)
            {
                // A found variable of any other type binds nothing, so the lookup repeats on the
                // next frame.
                if (named_value is ABVariableBool)
                    m_trigger_value_bool = named_value as ABVariableBool;
                else if (named_value is ABVariableInt)
                    m_trigger_value_int = named_value as ABVariableInt;
                else if (named_value is ABVariableFloat)
                    m_trigger_value_float = named_value as ABVariableFloat;

                set_value(calc_parameter_state());
            }
        }
    }

    private enum ReferenceCheckType
    {
        EqualToReference, LessThanReference, GreaterThanReference,       
    }
        
    // ----------------------------------------
    // Data Members
    // ----------------------------------------

    [SerializeField]
    private string m_leanplum_value = null;
    [SerializeField]
    private bool m_invert = false;
    [SerializeField]
    private ReferenceCheckType m_reference_check_type = ReferenceCheckType.EqualToReference;

    /// <summary>
    /// Used only for int and float variables; bool variables ignore it.
    /// </summary>
    [SerializeField]
    protected float m_reference_value = 0;

    /// <summary>
    /// At most one of these is non-null; Update sets them and nothing shown clears them.
    /// </summary>
    ABVariableBool m_trigger_value_bool;
    ABVariableInt m_trigger_value_int;
    ABVariableFloat m_trigger_value_float;
}
