/*
 * Holds one collectable's identity (system, group and item ids), its metrics id, display name,
 * rarity and per-machine name and texture overrides. It also stores that record through
 * SaveSystemHelper under keys built from a machine name and a slot index. Awake caches the
 * transform, which save_from_index and load_from_index then read and write, so Awake or init must
 * run before either call. OnEnable applies the current machine's texture override and takes a
 * fresh InstanceID from a static counter. Listeners learn of removal through on_destroy_event,
 * raised from OnDestroy, and on_delete_event, raised by prepare_for_deletion.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine;

[System.Serializable]
public class DictionaryMachineNamesString : UnitySerializableDictionary<MachineNames, string> { }
[System.Serializable]
public class DictionaryMachineTextures : UnitySerializableDictionary<MachineNames, Texture2D> { }

public class ItemCollectable : MonoBehaviour
{
	public event System.Action<ItemCollectable> on_destroy_event;
	/// <summary>
	/// Raised only by prepare_for_deletion, not by destruction; ItemCollisionTracker listens to it
	/// to drop the item from its list.
	/// </summary>
	public event System.Action<ItemCollectable> on_delete_event;

	[SerializeField] string m_system_id;
	[SerializeField] string m_group_id;
	[SerializeField] string m_item_id;
	[SerializeField] string m_metrics_id;
	[SerializeField] string m_display_name;
	/// <summary>
	/// Both maps are looked up by the current machine's MachineNameEnum: the name map in
	/// DisplayName, the texture map in OnEnable.
	/// </summary>
	[HideInInspector][SerializeField] DictionaryMachineNamesString m_machine_display_name_overrides;
	[HideInInspector][SerializeField] DictionaryMachineTextures m_machine_textures_overrides;

	/// <summary>
	/// Runtime metrics id, empty until MetricsId is first read or set and then seeded from
	/// m_metrics_id; save_from_index stores it only when it differs from that serialized value.
	/// </summary>
	string m_current_metrics_id;
	/// <summary>
	/// -1 means no FTUE index: save_from_index writes it only when it is above -1, and
	/// load_from_index reads -1 when no key exists.
	/// </summary>
	int m_ftue_index = -1;

	/// <summary>
	/// Shared by every instance and advanced in each OnEnable, so an item that is disabled and
	/// enabled again gets a new InstanceID.
	/// </summary>
	static int s_instance_id_counter = 0;
	public int InstanceID { get; private set; }

	public int FTUEIndex
	{
		get { return m_ftue_index; }
		set { m_ftue_index = value; }
	}

	/// <summary>
	/// Each read builds a new ID object from the virtual getters, so subclass overrides show up
	/// here; the setter writes the backing fields directly.
	/// </summary>
	public ItemCollectableID ItemCollectableID
	{
		get { return new ItemCollectableID(SystemId, GroupId, ItemId); }
		set
		{
			m_system_id = value.SystemID;
			m_group_id = value.GroupID;
			m_item_id = value.ItemID;
		}
	}

	// SystemId is not protected by virtuals & sets, as it's meant to be locked
	public virtual string SystemId { get { return m_system_id; } }

	public virtual string GroupId { get { return m_group_id; } set { m_group_id = value; } }
	public virtual string ItemId { get { return m_item_id; } set { m_item_id = value; } }
	public virtual string MetricsId
	{
		get
		{
			// Protect m_metrics_id by making it private, building it up on first request.
			// This way we don't have to update all external metrics id calls to only use the
			// current item's id, and can instead manage it internally.
			if (string.IsNullOrEmpty(m_current_metrics_id)) { m_current_metrics_id = m_metrics_id; }
			// Setting null or empty makes the next read fall back to m_metrics_id, because the
			// check above reseeds the value.
			return m_current_metrics_id;
		}
		set { m_current_metrics_id = value; }
	}

	public virtual string DisplayName
	{
		get
		{
			string display_name = string.Empty;
			// An override for the current machine wins; with no entry, the serialized
			// m_display_name is used.
			if (m_machine_display_name_overrides.TryGetValue(MachineProxy.CurrentMachine.MachineNameEnum, out display_name)) { return display_name; }
			return m_display_name;
		}
		set { m_display_name = value; }
	}

	[SerializeField] Rarity m_rarity = Rarity.Common;
	public virtual Rarity Rarity { get { return m_rarity; } }

	[SerializeField] bool m_is_affected_by_shake = true;
	public virtual bool IsAffectedByShake { get { return m_is_affected_by_shake; } }

	public virtual bool DisplayNameOverrideOptionsEnabled { get { return false; } }
	public virtual bool TextureOverrideOptionsEnabled { get { return false; } }

	Transform m_cached_transform;
	/// <summary>
	/// Caches the transform that save_from_index and load_from_index read and write; Awake calls
	/// it, and both methods use the cached value, so it must have run first.
	/// </summary>
	public void init()
	{
		m_cached_transform = transform;
	}

	protected virtual void Awake()
	{
		init();
	}

	protected virtual void OnEnable()
	{
		Texture2D machine_texture = null;
		if (m_machine_textures_overrides.TryGetValue(MachineProxy.CurrentMachine.MachineNameEnum, out machine_texture))
		{
			Renderer render = GetComponent<Renderer>();
			if (render != null)
			{
				// A new Material copied from the renderer's current one is assigned before the
				// texture changes, so the override affects only this item's renderer.
				render.material = new Material(render.material);
				render.material.mainTexture = machine_texture;
			}
		}
		InstanceID = s_instance_id_counter++;
	}

	protected virtual void OnDestroy()
	{
		if (on_destroy_event != null) { on_destroy_event(this); }
	}

	public void prepare_for_deletion()
	{
		if (on_delete_event != null) { on_delete_event(this); }
	}

	/// <summary>What a touch on the item does (debug collect/gutter); nothing unless a kind overrides it.</summary>
	public virtual void respond_to_touch() { }

	#region Validity_Checks
	/// <summary>
	/// Calls to this method are kept only when UNITY_EDITOR is defined; it logs an error for each
	/// missing id or missing shared mesh.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (string.IsNullOrEmpty(SystemId)) { Debug.LogError("ItemCollectable(" + name + "): SystemId is null!"); }
		if (string.IsNullOrEmpty(GroupId)) { Debug.LogError("ItemCollectable(" + name + "): GroupId is null!"); }

		MeshFilter mesh_filter = GetComponent<MeshFilter>();
		if (mesh_filter != null && mesh_filter.sharedMesh == null) { Debug.LogError("ItemCollectable(" + name + "): MeshFilter mesh is null!"); }

		MeshCollider mesh_collider = GetComponent<MeshCollider>();
		if (mesh_collider != null && mesh_collider.sharedMesh == null) { Debug.LogError("ItemCollectable(" + name + "): MeshCollider mesh is null!"); }
	}
	#endregion

	#region Keys

	/// <summary>
	/// Base key for a slot: machine "M" and index 3 give "M.Item[03]". The "00" format pads to two
	/// digits, while 123 stays "123". An empty machine name gives an empty string.
	/// </summary>
	static string build_item_save_key_base_prefix(string machine_name, int index)
	{
		if (string.IsNullOrEmpty(machine_name)) { return string.Empty; }
		return machine_name + ".Item[" + index.ToString("00") + "]";
	}

	static string build_item_system_id_save_key(string machine_name, int index)
	{
		return build_generic_postfix_key(machine_name, index) + ".SystemID";
	}

	static string build_item_group_id_save_key(string machine_name, int index)
	{
		return build_generic_postfix_key(machine_name, index) + ".GroupID";
	}

	static string build_item_item_id_save_key(string machine_name, int index)
	{
		return build_generic_postfix_key(machine_name, index) + ".ItemID";
	}

	static string build_item_metrics_id_save_key(string machine_name, int index)
	{
		return build_generic_postfix_key(machine_name, index) + ".MetricsID";
	}

	static string build_item_ftue_index_save_key(string machine_name, int index)
	{
		return build_generic_postfix_key(machine_name, index) + ".FTUEIndex";
	}

	static string build_item_old_item_id_index_save_key(string machine_name, int index)
	{
		return build_generic_postfix_key(machine_name, index) + ".FormerItemId";
	}

	/// <summary>
	/// Returns the same base prefix, and each field key appends its suffix, so slot 3 of "M" keeps
	/// its group under "M.Item[03].GroupID". With an empty machine name, only the suffix remains.
	/// </summary>
	protected static string build_generic_postfix_key(string machine_name, int index)
	{
		if (string.IsNullOrEmpty(machine_name)) { return string.Empty; }
		string key = build_item_save_key_base_prefix(machine_name, index);
		return key;
	}

	/// <summary>
	/// Rebuilds the stored ID for a slot. It returns null when the system or group string is
	/// missing, which is how an empty slot is detected; an empty item id is allowed.
	/// </summary>
	public static ItemCollectableID get_item_collectable_id_from_save_key(string machine_name, int index)
	{
		string system_id_key = build_item_system_id_save_key(machine_name, index);
		string group_id_key = build_item_group_id_save_key(machine_name, index);
		string item_id_key = build_item_item_id_save_key(machine_name, index);

		string system_id = SaveSystemHelper.get_string(system_id_key, string.Empty);
		string group_id = SaveSystemHelper.get_string(group_id_key, string.Empty);
		string item_id = SaveSystemHelper.get_string(item_id_key, string.Empty);

		
		if (string.IsNullOrEmpty(system_id)) { return null; }
		if (string.IsNullOrEmpty(group_id)) { return null; }
		return new ItemCollectableID(system_id, group_id, item_id);
	}
	#endregion

	public void save_from_index(string machine_name, int index, bool save_transform = true)
	{
		if (save_transform) { SaveSystemHelper.set_transform(m_cached_transform, build_item_save_key_base_prefix(machine_name, index)); }
		SaveSystemHelper.set_string(build_item_system_id_save_key(machine_name, index), SystemId);
		SaveSystemHelper.set_string(build_item_group_id_save_key(machine_name, index), GroupId);
		SaveSystemHelper.set_string(build_item_item_id_save_key(machine_name, index), ItemId);

		// Only save the metrics id if it changed from the original... else delete any stored key
		string metrics_key = build_item_metrics_id_save_key(machine_name, index);
		// The metrics key is written only when the runtime id differs from the serialized one. On
		// Haunted platforms, a HauntedItemTypePrize also stores its pre-transform item id. When
		// the two ids match, any earlier key is removed so load_from_index won't restore an old
		// value.
		if (m_current_metrics_id != m_metrics_id)
		{
			SaveSystemHelper.set_string(build_item_metrics_id_save_key(machine_name, index), MetricsId);

			if(Platforms.IsHaunted)
			{
				HauntedItemTypePrize hauntedItem = this as HauntedItemTypePrize;
				if(null != hauntedItem)
				{
					SaveSystemHelper.set_string(build_item_old_item_id_index_save_key(machine_name, index), hauntedItem.item_id_before_transform);
				}
			}
		}
		else if (SaveSystemHelper.has_key(metrics_key)) { SaveSystemHelper.delete_key(metrics_key); }

		if (m_ftue_index > -1) { SaveSystemHelper.set_int(build_item_ftue_index_save_key(machine_name, index), m_ftue_index); }
	}

	public void load_from_index(string machine_name, int index, bool handle_legacy_coin_transform = false)
	{
		// Scale is read before the stored transform overwrites it. For legacy Coin saves, the old
		// scale is put back and the rotation gets an extra 90 degrees about X.
		Vector3 rescue_scale = m_cached_transform.localScale;
		SaveSystemHelper.get_transform(ref m_cached_transform, build_item_save_key_base_prefix(machine_name, index));
		if (SystemId == "Coin" && handle_legacy_coin_transform)
		{
			m_cached_transform.localScale = rescue_scale;
			m_cached_transform.localRotation = m_cached_transform.localRotation * Quaternion.Euler(90, 0, 0);
		}

		string metrics_key = build_item_metrics_id_save_key(machine_name, index);
		// With no metrics key, the runtime id is left alone, so MetricsId keeps seeding from the
		// serialized value.
		if (SaveSystemHelper.has_key(metrics_key))
		{
			MetricsId = SaveSystemHelper.get_string(metrics_key, string.Empty);

			if(Platforms.IsHaunted)
			{
				HauntedItemTypePrize hauntedItem = this as HauntedItemTypePrize;
				if(null != hauntedItem)
				{
					string oldItemIdKey = build_item_old_item_id_index_save_key(machine_name, index);
					if(SaveSystemHelper.has_key(oldItemIdKey))
					{
						hauntedItem.item_id_before_transform = SaveSystemHelper.get_string(oldItemIdKey, string.Empty);
					}
				}
			}
		}

		m_ftue_index = SaveSystemHelper.get_int(build_item_ftue_index_save_key(machine_name, index), -1);
	}

	/// <summary>
	/// Deletes the five field keys of a slot and, only when at least one existed, its stored
	/// transform; returns whether anything was deleted.
	/// </summary>
	public static bool delete_from_index(string machine_name, int index)
	{
		bool os_key_deleted = false;
		string key = build_item_system_id_save_key(machine_name, index);
		if (SaveSystemHelper.has_key(key)) { os_key_deleted = true; SaveSystemHelper.delete_key(key); }

		key = build_item_group_id_save_key(machine_name, index);
		if (SaveSystemHelper.has_key(key)) { os_key_deleted = true; SaveSystemHelper.delete_key(key); }

		key = build_item_item_id_save_key(machine_name, index);
		if (SaveSystemHelper.has_key(key)) { os_key_deleted = true; SaveSystemHelper.delete_key(key); }

		key = build_item_metrics_id_save_key(machine_name, index);
		if (SaveSystemHelper.has_key(key)) { os_key_deleted = true; SaveSystemHelper.delete_key(key); }

		key = build_item_ftue_index_save_key(machine_name, index);
		if (SaveSystemHelper.has_key(key)) { os_key_deleted = true; SaveSystemHelper.delete_key(key); }

		if (os_key_deleted) { SaveSystemHelper.delete_transform(build_item_save_key_base_prefix(machine_name, index)); }

		return os_key_deleted;
	}
}
