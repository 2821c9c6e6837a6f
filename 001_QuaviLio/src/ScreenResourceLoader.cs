/*
 * Maps screen types to resource loaders. On every screen change announced by Menus, it releases
 * the outgoing screen's resource and loads or opens the incoming one. Entries can be restricted to
 * one machine id, and get_data_from_type returns the first entry for the screen whose machine id
 * is empty or matches the current machine. m_active_screens records the loader each screen used so
 * the next change can release it. Dialog screens go through DialogManager rather than loading
 * directly, and a shared default background is shown only for the listed screens.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/**
Utility to help with asset loading for the mobile UI game screens. The Menus level in
the game play session has a bunch of disabled game objects that are meant to represent
a "page" in the mobile UI game screen. This script will help enable/disable target game
objects by generating a mapping between the screen and a game component.
*/
public class ScreenResourceLoader : MonoBehaviourSingleton<ScreenResourceLoader>
{
    [System.Serializable]
    public class ScreenResourceData
    {
        [SerializeField]
        private ScreenType m_screen;
	    public ScreenType Screen { get { return m_screen; } }

	    [SerializeField]
        private ResourceLoader m_or_resource_loader;
	    public ResourceLoader ResourceLoader { get { return m_or_resource_loader; } }

        [SerializeField]
        private string m_machine_id;
	    public string MachineId { get { return m_machine_id; } }

	    [SerializeField]
        private bool m_is_dialog;
	    public bool IsDialog { get { return m_is_dialog; } }
    }

    [SerializeField]
    private Transform m_screen_parent = null;

    [SerializeField]
    private ScreenResourceData[] m_screen_resource_data = null;

    [SerializeField]
    private GameObject m_default_screen_background;

    [SerializeField]
    private ScreenType[] m_default_background_screens;

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so the listener relies on removing the outgoing
    /// screen before it adds the incoming one.
    /// </summary>
    private Dictionary<ScreenType, ResourceLoader> m_active_screens = new Dictionary<ScreenType, ResourceLoader>();

	private void Awake()
	{
		Instance = this;

        Menus.on_before_screen_change_event += on_before_screen_change_listener;
    }

    private void OnDestroy()
    {
        Menus.on_before_screen_change_event -= on_before_screen_change_listener;
    }

    /// <summary>
    /// The Conditional attribute strips calls to this method from non-editor builds.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    private void validity_checks()
    {
        if (m_screen_parent == null)
            Debug.LogError("m_screen_parent is null!", this);

        if (!Utility.validity_check_array(m_screen_resource_data, this))
            Debug.LogError("m_screen_resource_data is invalid.", this);

        // Enum.GetValues lists only defined members, so a serialized integer with no matching
        // member is reported as deprecated.
        ScreenType[] screen_types = Enum.GetValues(typeof(ScreenType)) as ScreenType[];

        for (int i = 0; i < m_screen_resource_data.Length; ++i)
        {
            if (m_screen_resource_data[i].Screen == ScreenType.None)
            {
                Debug.LogError("m_screen_resource_data[" + i + "].Screen is invalid", this);
                continue;
            }
            else if(!screen_types.Any(x => x == m_screen_resource_data[i].Screen))
            {
                Debug.LogError("m_screen_resource_data[" + i + "].Screen has a deprecated value of " + (int)m_screen_resource_data[i].Screen, this);
                continue;
            }
        }
    }

    public ScreenResourceData get_data_from_type(ScreenType screen_type)
    {
        for (int i = 0; i < m_screen_resource_data.Length; ++i)
        {
            var screenResourceData = m_screen_resource_data[i];
            if (screenResourceData.Screen == screen_type)
            {
                if (string.IsNullOrEmpty(screenResourceData.MachineId) || screenResourceData.MachineId == MachineProxy.CurrentMachineIdentifier)
                {
                    return screenResourceData;
                }
            }
        }
        return null;
    }

    private void on_before_screen_change_listener(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
    {
        var itemsToRemove = new List<ScreenType>();
        
        // Disable the default background element if we are transitioning to a screen without one
        if (m_default_screen_background != null)
        {
            var hasScreenBackground = false;
            foreach (var screenWithBackground in m_default_background_screens)
            {
                if (screenWithBackground == screen_after_change)
                {
                    hasScreenBackground = true;
                    break;
                }
            }
            
            // The background is shown only when the incoming screen appears in
            // m_default_background_screens; otherwise it is hidden.
            m_default_screen_background.SetActive(hasScreenBackground);
        }
        
        // The data is looked up again by type and machine id, so IsDialog reflects the current
        // entry rather than anything stored in m_active_screens.
        var data = this.get_data_from_type(screen_before_change);
        if (data != null)
        {
            // Removal goes through itemsToRemove because changing the dictionary while enumerating
            // its Keys would throw. The break means at most one key is ever collected.
            foreach (ScreenType key in m_active_screens.Keys)
            {
                if (key == screen_before_change)
                {
                    if (data.IsDialog)
                    {
                        var loader = m_active_screens[key];
                        if (loader != null && loader.CachedResource != null)
                        {
                            // Dialogs are closed by their cached resource. If nothing was cached,
                            // nothing is closed, but the entry is still dropped.
                            DialogManager.Instance.close(loader.CachedResource);
                        }
                    }
                    else
                    {
                        m_active_screens[key].unload();
                    }

                    itemsToRemove.Add(key);
                    break;
                }
            }
        }

        for (var i = 0; i < itemsToRemove.Count; ++i)
        {
            m_active_screens.Remove(itemsToRemove[i]);
        }

        data = this.get_data_from_type(screen_after_change);

        if (data != null)
        {
            ResourceLoader loader = data.ResourceLoader;
            // Screens without a loader are never tracked, so nothing is released for them on the
            // next change.
            if (loader != null)
            {
                if (data.IsDialog)
                {
                    DialogManager.Instance.open_from_loader(loader);
                }
                else
                {
                    loader.load();
                }

			    m_active_screens.Add(data.Screen, loader);
            }
        }
    }
}
