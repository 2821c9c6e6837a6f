/*
 * Creates a GameObject from a ResourceID or a legacy prefab on demand, keeps it as CachedResource,
 * and hides or destroys it on unload. Each loader joins a static registry keyed by its GameObject
 * name in Awake and leaves it in OnDestroy; lookups search that registry by resource id or by name
 * plus "Loader". load subscribes to the machine-close event, whose listener forces a destroying
 * unload even for a caching loader. The create_new_loader overloads build child loaders that
 * destroy themselves on unload.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ResourceLoader : MonoBehaviour
{
    /// <summary>
    /// When true, unload waits for the end of the frame in a coroutine before hiding or destroying
    /// the object.
    /// </summary>
    [SerializeField] private bool m_wait_for_end_of_frame_to_unload = false;
    [SerializeField] private string m_loader_id = null;
    /// <summary>
    /// When true and the unload does not destroy, the object is only hidden and the next load
    /// reuses it.
    /// </summary>
    [SerializeField] private bool m_is_caching = false;
    [SerializeField] private GameObject m_or_prefab = null;
    [SerializeField] private bool m_destroy_on_unload = false;

    [SerializeField] private ResourceID m_resource_id_new;
    [SerializeField] private bool m_unload_on_machine_switch = true;

    // Used to signal that we should disconnect from the machine close listener: see comments in unload_internal().
    bool m_unload_from_machine_close = false;

    public GameObject CachedResource { get; private set; }

    #region Properties
    public string LoaderID { get { return m_loader_id; } set { m_loader_id = value; } }

    public bool IsCaching { get { return m_is_caching; } set { m_is_caching = value; } }

    public GameObject Prefab { get { return m_or_prefab; } set { m_or_prefab = value; } }

    public bool DestroyLoaderOnUnload { get { return m_destroy_on_unload; } set { m_destroy_on_unload = value; } }

    public ResourceID ResourceIDNew { get { return m_resource_id_new; } }
    #endregion

    public void Awake()
    {
        // If prefab and resource id aren't set in the editor, set up a blank one
        if (m_resource_id_new == null)
        {
            // Gives later checks a non-null id; load falls back to the prefab whenever this id is
            // not valid.
            m_resource_id_new = new ResourceID();
        }

        // If new resource id and prefab are both valid, throw an exception due to ambiguity
        if (m_resource_id_new != null && m_resource_id_new.IsValid && m_or_prefab != null)
        {
            // Only reported: both stay set, and load then uses the ResourceID.
            LogUtil.logException(new System.InvalidOperationException("Both a ResourceID and a legacy prefab GameObject" +
                "are referenced on the ResourceLoader " + LoaderID + ". Ambiguous" +
                "behavior is to be avoided."));
        }

        if (UnityEngine.Debug.isDebugBuild && s_all_loaders.ContainsKey(name))
        {
            LogUtil.logException(new System.ArgumentException("ResourceLoader with ID " + name + " already exists.  Multiple ResourceLoaders with the same ID are called?  Destroying this one."));
        }
        // A duplicate name is reported only in debug builds, and the newer loader replaces the
        // older entry either way.
        s_all_loaders[name] = this;
    }

    public void OnDestroy()
    {
        s_all_loaders.Remove(gameObject.name);
        // A loader destroyed with what holds it (a machine's HUD) no longer answers the machine's close.
        MachineProxy.on_machine_close_event -= on_machine_close_listener;
    }

    public static ResourceLoader get_loader_from_id(ResourceID resource_id)
    {
        if(!resource_id.IsValid)
        {
            return null;
        }

        foreach (ResourceLoader loader in s_all_loaders.Values)
        {
            // Scans linearly and returns the first matching ID; Dictionary enumeration order is
            // not defined.
            if (loader.m_resource_id_new.ID == resource_id.ID)
                return loader;
        }

        return null;
    }

    public static ResourceLoader get_loader_from_name(string loader_name)
    {
        foreach (string key in s_all_loaders.Keys)
        {
            // Callers pass the base name, so "Shop" finds the key "ShopLoader", the name that
            // create_new_loader gives.
            if (key == loader_name + "Loader")
            {
                return s_all_loaders[key];
            }
        }

        return null;
    }

    public GameObject load()
    {
        // We don't check for nulls here, because we need the warning behavior below.
        // Pass false here so that loading resources will not automatically set it to be culled on scene switch.
        if (CachedResource == null)
        {
            if (m_resource_id_new != null && m_resource_id_new.IsValid)
            {
                CachedResource = MonoBehaviourSingleton<ResourceManager>.Instance.create(m_resource_id_new, transform);
            }
            else
            {
                CachedResource = Utility.instantiate_child_to_parent(Prefab, gameObject, true, true, true);
            }
        }

        // Still null here only when neither source produced an object, for example when there is
        // no valid id and no prefab.
        if (CachedResource == null)
        {
            LogUtil.logError("Cannot load " + LoaderID + " - no resource");
            return null;
        }

        if (m_unload_on_machine_switch)
        {
            // Listens once however many times the loader is asked to load.
            MachineProxy.on_machine_close_event -= on_machine_close_listener;
            MachineProxy.on_machine_close_event += on_machine_close_listener;
        }

        CachedResource.SetActive(true);
        return CachedResource;
    }

    public void unload()
    {
        if (!m_wait_for_end_of_frame_to_unload)
        {
            unload_internal();
        }
        else
        {
            StartCoroutine(unload_coroutine());
        }
    }

    IEnumerator unload_coroutine()
    {
        yield return new WaitForEndOfFrame();

        unload_internal();
    }

    void unload_internal()
    {
        if (CachedResource == null)
        {
            LogUtil.logError("Cannot unload " + LoaderID + " - no loaded resource");
            return;
        }

        CachedResource.SetActive(false);

        // A caching loader unloaded normally is only hidden, but the same loader unloaded through
        // machine close is destroyed and creates a new object on the next load.
        if (!IsCaching || DestroyLoaderOnUnload || m_unload_from_machine_close)
        {
            // Machine is closing -- destroy the loader and everything it has loaded.
            Destroy(CachedResource);
            CachedResource = null;

            if (m_unload_on_machine_switch)
            {
                // Once the object is destroyed the loader stops listening; the next load
                // subscribes again.
                MachineProxy.on_machine_close_event -= on_machine_close_listener;
            }
        }

        if (DestroyLoaderOnUnload)
        {
            Destroy(gameObject);
        }

        if (ResourceIDNew != null && ResourceIDNew.IsValid)
        {
            MonoBehaviourSingleton<ResourceManager>.Instance.unload_unused_assets_next_frame();
        }

        // Reset on every path that reaches here, so a later ordinary unload of a caching loader
        // keeps its object.
        m_unload_from_machine_close = false;
    }

    #region ResourceLoader Utilities

    public static ResourceLoader create_new_loader(string base_name,
        GameObject parent_object, ResourceID id)
    {
        ResourceLoader new_loader = create_new_loader(base_name, parent_object);
        // Set after AddComponent, which runs Awake at once when the hierarchy is active, so
        // Awake's registration and checks see no id or prefab yet.
        new_loader.m_resource_id_new = id;

        return new_loader;
    }

    public static ResourceLoader create_new_loader(string base_name,
        GameObject parent_object, GameObject prefab)
    {
        ResourceLoader new_loader = create_new_loader(base_name, parent_object);
        new_loader.m_or_prefab = prefab;

        return new_loader;
    }

    public static ResourceLoader create_new_loader(string base_name,
        GameObject parent_object)
    {
        return create_new_loader(base_name, parent_object.transform);
    }

    public static ResourceLoader create_new_loader(string base_name,
        Transform parent_object)
    {
        GameObject new_loader_object = new GameObject(base_name + "Loader");
        Transform new_loader_transform = new_loader_object.transform;
        new_loader_transform.parent = parent_object;
        new_loader_transform.localPosition = MathHelper.VECTOR3_ZERO;
        new_loader_transform.localEulerAngles = MathHelper.VECTOR3_ZERO;
        new_loader_transform.localScale = MathHelper.VECTOR3_ONE;

        ResourceLoader new_loader = new_loader_object.AddComponent<ResourceLoader>();
        // Unloading a loader made here destroys both its object and the loader itself.
        new_loader.DestroyLoaderOnUnload = true;
        return new_loader;
    }

    public static ResourceLoader find_loader(string loader_name)
    {
        if (!string.IsNullOrEmpty(loader_name))
        {
            // GameObject.Find returns only active objects, so an inactive loader is not found;
            // this lookup does not use the registry.
            GameObject obj = GameObject.Find(loader_name);
            if (obj != null)
            {
                return obj.GetComponent<ResourceLoader>();
            }
        }

        return null;
    }

    void on_machine_close_listener()
    {
        // With the end-of-frame option, the flag stays set until the coroutine runs
        // unload_internal.
        m_unload_from_machine_close = true;
        unload();
    }

    /// <summary>
    /// Shared by every loader and keyed by the GameObject name as it was in Awake.
    /// </summary>
    static Dictionary<string, ResourceLoader> s_all_loaders = new Dictionary<string, ResourceLoader>();
    #endregion
}
