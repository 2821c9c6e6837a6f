/*
 * A component at a dialog's root that relays lifecycle transitions to every IDialogCallbacks
 * component under it. cache_callback_list collects those components, including this DialogBase
 * itself, into ListOfCallbacks. on_showing, on_covering, on_uncovering and on_hiding then call the
 * matching completion callback on each entry unless HasShowing, HasCovering or HasHiding is set.
 * cache_callback_list must run before these transitions, or the list is empty and nothing is
 * forwarded. on_create spawns extra prefabs and resources, and the static metrics events report
 * the dialog name when the matching flags are enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public sealed class DialogBase : MonoBehaviour , IDialogCallbacks
{
	//Designer Parameters
	[SerializeField] private string m_name;
	/// <summary>
	/// When set, on_shown raises on_dialog_displayed_metrics_event with m_name.
	/// </summary>
	[SerializeField] private bool m_send_display_event_to_metrics;
	[SerializeField] private bool m_send_hide_event_to_metrics;
	[SerializeField] private bool m_is_unique;
	[SerializeField] private bool m_is_back_stop;
	[SerializeField] private bool m_is_tutorial;
	/// <summary>
	/// Parent for spawned prefabs and resources; when null, this dialog's own transform is used.
	/// </summary>
	[SerializeField] private Transform m_additional_prefabs_parent;
	[SerializeField] private GameObject[] m_additional_prefabs;
	/// <summary>
	/// Each ID is created through ResourceManager when the dialog is created, after the additional
	/// prefabs.
	/// </summary>
	[SerializeField] private ResourceID[] m_on_create_resource_ids;
	[SerializeField] private float m_depth_adjustment;

	//Events
	public event Action<DialogBase> on_hidden_event;
	public event Action<DialogBase> on_destroy_event;
	public static event Action<string> on_dialog_displayed_metrics_event;
	public static event Action<string> on_dialog_hidden_metrics_event;

	// Properties
	private System.Collections.Generic.List<IDialogCallbacks> m_list_of_callbacks = new System.Collections.Generic.List<IDialogCallbacks>();
	public float DepthAdjustment { get { return m_depth_adjustment; } }
	public string Name { get { return m_name; } }
    /// <summary>
    /// When true, on_showing does not forward on_shown to the callback list.
    /// </summary>
    public bool HasShowing { get { return m_has_showing; } set { m_has_showing = value; } }
    public bool HasHiding { get { return m_has_hiding; } set { m_has_hiding = value; } }
    /// <summary>
    /// One flag gates both on_covering and on_uncovering forwarding; DialogDisableCovering sets it
    /// in Awake.
    /// </summary>
    public bool HasCovering { get { return m_has_covering; } set { m_has_covering = value; } }
    /// <summary>
    /// Cleared whenever the dialog starts showing.
    /// </summary>
    public bool IsClosing { get { return m_is_closing; } set { m_is_closing = value; } }
	public System.Collections.Generic.List<IDialogCallbacks> ListOfCallbacks { get { return m_list_of_callbacks; } }
	public bool IsUnique { get { return m_is_unique; } }
	public bool IsBackStop { get { return m_is_back_stop; } }
	public bool IsTutorial { get { return m_is_tutorial; } }

    //Internal
    bool m_has_showing;
    bool m_has_hiding;
    bool m_has_covering;
    bool m_is_closing;

    //Lifecycle Methods
    void Awake()
	{
	}

	/// <summary>
	/// Calls to this method are compiled out unless UNITY_EDITOR is defined.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void validity_checks()
	{
        if(string.IsNullOrEmpty(Name))
            {
                Debug.LogError("Name is invalid",this);
            }
            
            // The array helper only runs for non-empty arrays.
            if(m_additional_prefabs.Length > 0 && !Utility.validity_check_array(m_additional_prefabs, this))
            {
                Debug.LogError("m_additional_prefabs is invalid.");
            }
            
	}

	public void cache_callback_list()
	{
		// Clearing first means repeated calls rebuild the list instead of appending duplicates.
		m_list_of_callbacks.Clear();
		// This includes components on this GameObject, DialogBase itself among them, but skips
		// components on inactive objects.
		foreach (MonoBehaviour behaviour in GetComponentsInChildren<MonoBehaviour>())
		{
			IDialogCallbacks callback = behaviour as IDialogCallbacks;
			if (callback != null)
				m_list_of_callbacks.Add(callback);
		}
	}

	public void instantiate_additional_prefabs()
	{
        if(m_additional_prefabs.Length > 0) 
            {
                for(int i = 0; i < m_additional_prefabs.Length; i++)
                {
                instantiate_game_object(m_additional_prefabs[i], m_additional_prefabs_parent);
				}
			}
        if(m_on_create_resource_ids.Length > 0) 
            {
                for(int i = 0; i < m_on_create_resource_ids.Length; i++)
                {
                // Resources fall back to this transform when no parent is assigned, matching
                // instantiate_game_object.
                MonoBehaviourSingleton<ResourceManager>.Instance.create(m_on_create_resource_ids[i], m_additional_prefabs_parent == null ? transform : m_additional_prefabs_parent);
				}
			}
	}

    void initialize_ngui_panels()
    {
    }

    /// <summary>
    /// Assigning transform.parent keeps the world position, which changes local values. Copying the
    /// prefab's local position, rotation and scale afterwards places the instance as authored
    /// relative to its new parent.
    /// </summary>
    private GameObject instantiate_game_object(GameObject prefab, Transform parent = null)
    {
        var go_instance = Object.Instantiate(prefab) as GameObject;
        go_instance.transform.parent = (parent == null ? transform : parent);
        go_instance.transform.localPosition = prefab.transform.localPosition;
        go_instance.transform.localRotation = prefab.transform.localRotation;
        go_instance.transform.localScale = prefab.transform.localScale;
        return go_instance;
    }

    public void shutdown()
    {
    }

    //IDialogCallbacks
    void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list) {}
	void IDialogCallbacks.on_create()
	{
		instantiate_additional_prefabs();
		initialize_ngui_panels();
    }

    void IDialogCallbacks.on_destroy()
    {
        shutdown();
    }
    
    void IDialogCallbacks.on_enable() {}
    void IDialogCallbacks.on_disable() {}
    void IDialogCallbacks.on_showing()
    {
        // Reactivates the object first so the components receiving on_shown are active.
        gameObject.SetActive(true);
        IsClosing = false;

        if (!HasShowing)
        {
            foreach (IDialogCallbacks callback in ListOfCallbacks)
            {
                // Because DialogBase is in its own list, this also calls its on_shown, which sends
                // the display metric.
                callback.on_shown();
            }
        }
    }
    
    void IDialogCallbacks.on_shown()
    {
        if (m_send_display_event_to_metrics)
        {
			if (on_dialog_displayed_metrics_event != null)
			{
                on_dialog_displayed_metrics_event(m_name);
            }
        }
    }

    void IDialogCallbacks.on_covering()
    {
        if (!HasCovering)
        {
            foreach (IDialogCallbacks callback in ListOfCallbacks)
            {
                // DialogBase's own on_covered deactivates the GameObject.
                callback.on_covered();
            }
        }
    }
	void IDialogCallbacks.on_covered()
	{
		gameObject.SetActive(false);
	}
    void IDialogCallbacks.on_uncovering()
    {
        if (!HasCovering)
        {
            foreach (IDialogCallbacks callback in ListOfCallbacks)
            {
                // Its own on_uncovered reactivates the object; this is skipped when HasCovering is
                // set.
                callback.on_uncovered();
            }
        }
    }
    void IDialogCallbacks.on_uncovered()
    {
        gameObject.SetActive(true);
    }

    void IDialogCallbacks.on_hiding()
	{
		if (!HasHiding)
		{
            foreach (IDialogCallbacks callback in ListOfCallbacks)
            {
                // This reaches DialogBase.on_hidden as well, which deactivates the object and
                // raises the hidden events.
                callback.on_hidden();
            }
        }
    }
    
    void IDialogCallbacks.on_hidden()
    {
        // Deactivates the object, then calls on_disable on every cached callback, then sends the
        // metric, then raises on_hidden_event last.
        gameObject.SetActive(false);
		foreach (IDialogCallbacks callback in ListOfCallbacks)
        {
            callback.on_disable();
        }

		if (m_send_hide_event_to_metrics)
		{
			if (on_dialog_hidden_metrics_event != null)
            {
                on_dialog_hidden_metrics_event(m_name);
            }
        }

		if (on_hidden_event != null)
        {
            on_hidden_event(this);
        }
    }

    //Static methods
    public static DialogBase find_dialog_base(GameObject starting_object)
    {
        // Walks up from the starting object, itself included, and returns the nearest DialogBase,
        // or null if no ancestor has one.
        Transform transform = starting_object.transform;
        while(transform != null)
        {
            DialogBase dialog_base = transform.GetComponent<DialogBase>();
            if (dialog_base != null)
            {
                return dialog_base;
            }

            transform = transform.parent;
        }

        return null;
    }

	void OnDestroy()
    {
        // Raised from Unity's OnDestroy so listeners can drop references to this dialog.
        if(on_destroy_event != null)
        {
            on_destroy_event(this);
        }
    }
}
