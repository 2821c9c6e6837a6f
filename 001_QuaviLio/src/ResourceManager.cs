/*
 * Loads prefabs by numbered ResourceID and keeps pools of spare instances keyed by that ID. A path
 * comes from ResourceRecords and is tried in the resource's asset bundle first when it has one,
 * falling back to Resources.Load. create<T> and preload fill and drain the pools for components
 * that record their own ID, and return_to_pool puts objects back. Named enum resources load
 * straight from Resources by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResourceManager : MonoBehaviourSingleton<ResourceManager> 
{
	/// <summary>
	/// The older named resources, loaded by name from Resources (the prefab under Resources has the
	/// id's name), apart from the numbered ResourceID table.
	/// </summary>
	public enum ResourceId
	{
		BonusItemsScreen,
		PrizeBoxBonus,
		CoinWallsBonus,
		GiftCoinsBonus,
		NewMachinesAddedDialog,
		DAILY_MYSTERY_BOX_WIN,
		CasinoPurchaseNoDozerDollars,
	}

	/// <summary>
	/// Pool lists are keyed by ResourceID.ID and created on first ask by fetch_pool_list.
	/// </summary>
	Dictionary<int, List<Component>> m_pool_objects = new Dictionary<int, List<Component>>(); // pooled objects

	public T create<T>(ResourceID resource_id, Transform parent, bool reset_transform = true) where T : Component, IPoolResource 
	{
		if (resource_id == null)
		{
			return null;
		}

		// attempt to fetch from pool
		var tr = fetch_pool_resource<T>(resource_id);

		if (tr == null) { return null; }

		// The parent is set even when it is null, unlike the non-generic create, which keeps the
		// current parent in that case.
		tr.transform.parent = parent;

		if (reset_transform) {
			GameHelper.reset_locals (tr.transform);
		}
		else {

			// Without a reset, the transform is set from the prefab through GameHelper.set_locals,
			// which needs the prefab loaded even for a pooled object.
			GameObject prefab = load_prefab(resource_id);

			if (prefab != null) {

				GameHelper.set_locals (tr.transform, prefab);
			}
		}

		return tr;
	}

	public GameObject create(ResourceID resource_id, Transform parent = null, bool reset_transform = true) 
	{
		if (resource_id == null || !resource_id.IsValid) {

			return null;
		}

		GameObject instantiated_object = null;
		GameObject prefab_object = null;

		// attempt to fetch from pool
		var tr = fetch_pool_resource (resource_id.ID);

		if (tr == null) {

			prefab_object = load_prefab(resource_id);

			if (prefab_object == null) {

				return null;
			}

			instantiated_object = (GameObject)Instantiate(prefab_object);
			instantiated_object.name = instantiated_object.name.Replace("(Clone)", "");

		} else {

			instantiated_object = tr.gameObject;
		}

		if (parent != null) {

			instantiated_object.transform.parent = parent;
		}

		if (reset_transform) {

			GameHelper.reset_locals (instantiated_object.transform);

		} else {

			// Loaded here only when the object came from the pool; a fresh instance already has
			// prefab_object.
			if (prefab_object == null) {

				prefab_object = load_prefab (resource_id);
			}

			if (prefab_object != null) {

				GameHelper.set_locals (instantiated_object.transform, prefab_object);
			}
		}
		
		return instantiated_object;
	}

	public void preload<T>(ResourceID resource_id, Transform parent = null) where T : Component, IPoolResource
	{
		if (resource_id == null || resource_id.PreloadCount <= 0) {
			
			return;
		}

		// Tops the pool up to PreloadCount: a count of 5 with 2 already pooled calls create<T>
		// three times.
		int num_preload = resource_id.PreloadCount - fetch_pool_list(resource_id.ID).Count;

		if (num_preload <= 0)
		{
			return;
		}

		List<T> preloaded_objects = new List<T>(num_preload);

		for (;num_preload > 0;num_preload--)
		{
			T obj = create<T>(resource_id, parent, false);

			if (obj != null)
			{
				preloaded_objects.Add(obj);
			}
		}

		// Objects are returned only after all are created; returning each one at once would let
		// the next create<T> pop the same object again.
		while (preloaded_objects.Count > 0)
		{
			T obj = preloaded_objects.pop();
			obj.gameObject.SetActive(false);
			return_to_pool(obj);
		}
	}

	public GameObject load_prefab(ResourceID resource_id)
	{
		return load<GameObject>(resource_id);
	}

	public GameObject load_prefab(string resource_path)
	{
		return load<GameObject>(resource_path);
	}

	private T load<T>(string resource_path) where T : UnityEngine.Object
	{
		T loaded_object = Resources.Load (resource_path) as T;

		return loaded_object;
	}

	private T load<T>(ResourceID resource_id) where T : UnityEngine.Object
	{
		if (resource_id == null) {

			return null;
		}

		string resource_path = ResourceRecords.Instance.get_path(resource_id);

		// An ID with no recorded path yields null without trying any fallback.
		if (string.IsNullOrEmpty (resource_path)) {

			return null;
		}

		T loaded_object = null;

		if (resource_id.AssetBundleType != AssetBundleType.Invalid) {

			loaded_object = load_from_asset_bundle<T>(resource_id, resource_path);
		}

		// Reached when no bundle type is set, the bundle is missing or the asset is not in it; the
		// same path is then tried under Resources.
		if (loaded_object == null) {

			// If resource id and resource path are bad, we want to know immediately, so don't backup to recovery load.
			loaded_object = load<T> (resource_path);
		}

		return loaded_object;
	}

	private T load_from_asset_bundle<T>(ResourceID resource_id, string path) where T : UnityEngine.Object 
	{
		AssetBundle bundle = AssetBundleManager.get_asset_bundle(resource_id.AssetBundleType);

		if (bundle == null)
		{
			return null;
		}

		T loaded_object = null;
		// Bundle assets are looked up by the recorded path plus the file extension stored for this
		// ID.
		string path_with_extension = path + ResourceRecords.Instance.get_extension(resource_id.ID);

		loaded_object = bundle.LoadAsset<T>(path_with_extension);

		return loaded_object;
	}

	/// <summary>
	/// Loads the named resource (Resources/&lt;id name&gt;); null if it is missing or not a T.
	/// </summary>
	public static T load_from_resources<T>(ResourceId resource_id) where T : UnityEngine.Object
	{
		return Resources.Load(resource_id.ToString()) as T;
	}

	/// <summary>
	/// Debug check: loads every named resource once and logs an error for each one that is missing.
	/// </summary>
	public static void load_all_resources_debug()
	{
		foreach (ResourceId resource_id in System.Enum.GetValues(typeof(ResourceId)))
		{
			if (load_from_resources<UnityEngine.Object>(resource_id) == null)
			{
				Debug.LogError("ResourceManager: resource '" + resource_id + "' is missing from Resources");
			}
		}
	}

	public void unload_unused_assets_next_frame()
	{
		// Stopping all coroutines first means several calls in one frame leave one pending unload,
		// but it also stops any other coroutine on this component.
		StopAllCoroutines ();
		StartCoroutine (unload_unused_assets_next_frame_coroutine ());
	}

	public void return_to_pool(IPoolResource pool_resource)
	{
		var obj = pool_resource as Component;

		if (pool_resource == null || obj == null)
		{
			return;
		}

		var pool_list = fetch_pool_list(pool_resource.ResourceID);
		// Filed under the int ID the component carries; the object is not deactivated here.
		pool_list.Add(obj);
	}

	// Internal methods
	private T fetch_pool_resource<T>(ResourceID resource_id) where T : Component, IPoolResource
	{
		var obj = fetch_pool_resource (resource_id.ID) as T;
		
		if (obj != null)
		{
			return obj;
		}

		// not available, force instantiate new pool resource
		GameObject prefab = load_prefab(resource_id);

		if (prefab == null)
		{
			return null;
		}

		GameObject instantiated_object = (GameObject)Instantiate(prefab);
		instantiated_object.name = instantiated_object.name.Replace("(Clone)", "");
		// The prefab must carry T on its root object; otherwise the new instance is destroyed and
		// null is returned.
		obj = instantiated_object.GetComponent<T>();
		
		if (obj == null) 
		{
			GameHelper.destroy(instantiated_object);
			return null;
		}
		
		// Stamps the pool key so that return_to_pool later files this object under the same ID.
		obj.ResourceID = resource_id.ID;

		return obj;
	}

	private Component fetch_pool_resource(int pool_key)
	{
		var pool_list = fetch_pool_list(pool_key);

		if (pool_list.Count == 0) 
		{
			return null;
		}

		var pooled_object = pool_list.pop();

		return pooled_object;
	}

	private List<Component> fetch_pool_list(int pool_key)
	{
		List<Component> pool_list = null;

		if (!m_pool_objects.TryGetValue(pool_key, out pool_list))
		{
			// Every key gets a list on first lookup, so callers never receive null.
			pool_list = new List<Component>(50);
			m_pool_objects[pool_key] = pool_list;
		}

		return pool_list;
	}

	private IEnumerator unload_unused_assets_next_frame_coroutine()
	{
		// Waits for the end of the current frame before asking Unity to unload assets that nothing
		// references.
		yield return new WaitForEndOfFrame();
		Resources.UnloadUnusedAssets ();
	}

	void Awake()
	{
		Instance = this;
	}
}
