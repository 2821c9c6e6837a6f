/*
 * Applies the bool from LeanplumBoolBinding to four serialized lists, skipping null entries.
 * Behaviours in the first list are enabled or disabled. Objects in the show list have their
 * colliders, renderers and UIWidgets toggled. The activate list follows the state, and the
 * deactivate list gets its opposite.
 */
using System.Diagnostics;
using UnityEngine;

public class LeanplumEnableBinding : LeanplumBoolBinding
{
    // ----------------------------------------
    // Public Functions
    // ----------------------------------------

    [Conditional("UNITY_EDITOR")]
    private void validity_checks()
    {
        if (!NamedValueUtility.validity_check_array(m_behaviors_to_enable, this) &&
            !NamedValueUtility.validity_check_array(m_game_objects_to_show, this) && 
            !NamedValueUtility.validity_check_array(m_game_objects_to_activate, this) && 
            !NamedValueUtility.validity_check_array(m_game_objects_to_deactivate, this))
        {
            UnityEngine.Debug.LogError("No behaviors or game objects to change!", this);
        }
    }

    //==========================================================================
    public override void Awake()
    {
        // Delegates to the base Awake, which may bind the variable and call trigger_binding right
        // away.
        base.Awake();
    }

    //==========================================================================
    protected override void trigger_binding(GameObject game_object, bool enabled_status)
    {
        bool at_least_one_target = false;

        // Like the other lists, this list skips null entries.
        for (int i = 0; i < m_behaviors_to_enable.Length; ++i)
        {
            if (m_behaviors_to_enable[i] == null)
                continue;
            
            m_behaviors_to_enable[i].enabled = enabled_status;
            at_least_one_target = true;
        }
        
        // Showing toggles only the Collider, Renderer and UIWidget components found on each listed
        // object itself, and leaves the GameObject's active state alone.
        for (int i = 0; i < m_game_objects_to_show.Length; ++i)
        {
            if (m_game_objects_to_show[i] == null)
                continue;
            
            Collider[] colliders = m_game_objects_to_show[i].GetComponents<Collider>();
            
            for (int j = 0; j < colliders.Length; ++j)
            {
                colliders[j].enabled = enabled_status;
                at_least_one_target = true;
            }
            
            Renderer[] renderers = m_game_objects_to_show[i].GetComponents<Renderer>();
            
            for (int j = 0; j < renderers.Length; ++j)
            {
                renderers[j].enabled = enabled_status;
                at_least_one_target = true;
            }
            
            UIWidget[] widgets = m_game_objects_to_show[i].GetComponents<UIWidget>();
            
            for (int j = 0; j < widgets.Length; ++j)
            {
                widgets[j].enabled = enabled_status;
                at_least_one_target = true;
            }
        }

        // Objects in this list are set active when the state is true and inactive when it is
        // false.
        for (int i = 0; i < m_game_objects_to_activate.Length; ++i)
        {
            if (m_game_objects_to_activate[i] == null)
                continue;
            
            m_game_objects_to_activate[i].SetActive(enabled_status);
            at_least_one_target = true;
        }

        // Objects in this list get the opposite state: true turns them off and false turns them
        // on.
        for (int i = 0; i < m_game_objects_to_deactivate.Length; ++i)
        {
            if (m_game_objects_to_deactivate[i] == null)
                continue;
            
            m_game_objects_to_deactivate[i].SetActive(!enabled_status);
            at_least_one_target = true;
        }
    }


    // ----------------------------------------
    
    [SerializeField]
    private Behaviour[] m_behaviors_to_enable = null;
    [SerializeField]
    private GameObject[] m_game_objects_to_show = null;
    [SerializeField]
    private GameObject[] m_game_objects_to_activate = null;
    [SerializeField]
    private GameObject[] m_game_objects_to_deactivate = null;
}
