using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This should be used to log button presses
/// </summary>
public class OnClickRegisterMetrics : OnClickBase, INamedValueConsumer
{
    public delegate void OnClickDelegate(string event_name, string secondary_key, string tertiary_key, string type, string button_id, string named_value_param);

    public static OnClickDelegate on_click_event = null;

    private const string DEFAULT_ON_CLICK_SUBTYPE_3 = "";

    /// <summary>
    /// Name of the MEG event being logged
    /// </summary>
    [SerializeField]
    private string m_event_name = "Pressed";

    /// <summary>
    /// the general section
    /// </summary>
    [SerializeField]
    private string on_click_subtype_2 = "Dialogs";

    /// <summary>
    /// specific place in the general section [button1, button2, button3]
    /// </summary>
    [SerializeField]
    private string on_click_subtype_3 = DEFAULT_ON_CLICK_SUBTYPE_3;

    /// <summary>
    /// identifier for the button pressed, leave this null if its unnecessary
    /// </summary>
    [SerializeField]
    private string m_type = string.Empty;

    /// <summary>
    /// identifier for the button pressed, leave this null if its unnecessary
    /// </summary>
    [SerializeField]
    private string m_button_id = string.Empty;

    /// <summary>
    /// An optional named value that will be sent to the metrics logger
    /// </summary>
    [SerializeField]
    private string m_named_value_param = string.Empty;

    public IEnumerable<string> NamedValues { get { if (!string.IsNullOrEmpty(m_named_value_param)) { yield return m_named_value_param; } } }

    // -----------------------------------------------
    // unity methods
    // -----------------------------------------------
    void Awake()
    {
#if UNITY_EDITOR
        validity_checks();
#endif
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void validity_checks()
    {
        // check if strings are null
        if (string.IsNullOrEmpty(m_event_name))
        {
            Debug.LogError("event_name is invalid!", this);
        }
    }

    // -----------------------------------------------
    // input events
    // -----------------------------------------------
    private void OnClick()
    {
        if (on_click_event != null)
        {
            string named_value_string = string.Empty;
            if (!string.IsNullOrEmpty(m_named_value_param))
            {
                named_value_string = string.Format("{0}:{1}", m_named_value_param, NamedValueRegistry.Root.get_named_value_data_as_string(m_named_value_param));
            }
            on_click_event(m_event_name, on_click_subtype_2, on_click_subtype_3, m_type, m_button_id, named_value_string);
        }
    }
}
