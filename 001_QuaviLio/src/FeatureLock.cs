/*
	Features whose functionality is turned on/off as the game progresses and the player accomplishes certain things.
*/

using System;
using System.Diagnostics;
using UnityEngine;

public class FeatureLock : MonoBehaviour
{
	//-------------------------Serialized Attributes-------------------------
	// There are two ways to save a feature lock. Use one of these:
	//	Option 1 (new saves): This is the preferred option for new saves. Fill in m_save_key_id, and leave m_save_key empty.
	//	Option 2 (existing saves): Paste the existing save key into m_save_key, and leave m_save_key_id completely empty.
	//
	// If you're migrating an existing save over to option 1, then fill in m_save_key_id and m_legacy_save_key_id_to_migrate, and leave m_save_key empty.
	//
	[SerializeField] private GameSaveKeys.Ids m_save_key_id;
	[SerializeField] private GameSaveKeys.Ids m_legacy_save_key_id_to_migrate; // Set this to read the value corresponding to this save key, and write the value under m_save_key_id.
																			   // Inverts the on state version of the key (From locked on to unlocked on and vice versa).
	[SerializeField] private string m_save_key;

	/// <summary>
	/// Defaults to locked until load() finds a saved value.
	/// </summary>
	private NamedValueBool m_is_locked = new NamedValueBool("IsLocked", true);
	private bool m_loaded = false;

	//-------------------------Public Static Functions-------------------------
	// Returns true as soon as it sees one FeatureLock that's still 'IsLocked'.
	public static bool is_feature_locked(GameObject game_object)
	{
		if (game_object == null)
		{
			return false;
		}

		// Several locks may sit on one object; any single locked one keeps the feature locked.
		FeatureLock[] feature_locks = game_object.GetComponents<FeatureLock>();
		for (int i = 0; i < feature_locks.Length; ++i)
		{
			if (feature_locks[i] == null)
			{
				continue;
			}

			if (feature_locks[i].IsLocked)
			{
				return true;
			}
		}

		return false;
	}

	public static FeatureLock get_feature_lock(GameObject game_object)
	{
		if (game_object == null)
		{
			return null;
		}

		FeatureLock[] feature_locks = game_object.GetComponents<FeatureLock>();
		if (feature_locks.Length > 0)
		{
			// Only the first lock is returned even when several are attached.
			return feature_locks[0];
		}
		else
		{
			return null;
		}
	}

	//----------------------------Public Interface----------------------------
	public event Action<bool> on_feature_lock_change_event;

	public bool IsLocked
	{
		get { return m_is_locked.get_value(); }
		set
		{
			// Setting the same value is a no-op, so neither a save nor the change event fires.
			if (m_is_locked.get_value() == value)
			{
				return;
			}

			m_is_locked.set_value(value);
			// Save runs before listeners are told, so a listener that reads the save sees the new
			// state.
			save();

			if (on_feature_lock_change_event != null)
			{
				on_feature_lock_change_event(value);
			}
		}
	}

	public NamedValueBool IsLockedValue
	{
		get { return m_is_locked; }
	}

	public bool Loaded
	{
		get { return m_loaded; }
	}

	public void set_is_locked_value(string named_value)
	{
		// Rebinds the lock to a registry entry, carrying the current state over as that entry's
		// value.
		m_is_locked = NamedValueRegistry.Root.set_bool(named_value, m_is_locked.get_value());
	}

	//----------------------------MonoBehaviour Implementation----------------------------
	private void Awake()
	{
		load();
	}

	//----------------------------Private Implementation----------------------------
	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_save_key_id == GameSaveKeys.Ids.NULL_KEY && string.IsNullOrEmpty(m_save_key))
		{
		}
	}

	public void save()
	{
		// Saving before load would overwrite a stored state with the default, so it is skipped
		// until loaded.
		if (!m_loaded)
		{
			return;
		}

		if (string.IsNullOrEmpty(m_save_key)) // Use the new save method.
		{
			// Stored as an int: 1 means locked and 0 means unlocked.
			SaveSystemHelper.set_int(GameSaveKeys.get_save_key(m_save_key_id), m_is_locked ? 1 : 0);
		}
		else // Use the old (legacy) save method.
		{
			SaveSystemHelper.set_int(m_save_key, m_is_locked ? 1 : 0);
		}
	}

	public void load()
	{
		if (m_loaded)
		{
			return;
		}

		string save_key = (string.IsNullOrEmpty(m_save_key) ? GameSaveKeys.get_save_key(m_save_key_id) : m_save_key);
		if (SaveSystemHelper.has_key(save_key)) // The player has a save for this game object; load it.
		{
			// A missing or odd value reads as locked, since only 1 means locked.
			m_is_locked.set_value(SaveSystemHelper.get_int(save_key, 1) == 1);
		}
		else if (m_legacy_save_key_id_to_migrate != GameSaveKeys.Ids.NULL_KEY) // The player has no save for this new key (First time migrating from the old system), but has a save that uses the old system; migrate that gracefully.
		{
			string legacy_save_key = GameSaveKeys.get_save_key(m_legacy_save_key_id_to_migrate);
			if (SaveSystemHelper.has_key(legacy_save_key))
			{
				// The legacy value has the opposite meaning, so 0 there means locked; a stored 1
				// loads as unlocked.
				m_is_locked.set_value(SaveSystemHelper.get_int(legacy_save_key, 1) == 0);
			}
		}
		//The game object has no previous save. Just default to what's filled in the inspector.

		m_loaded = true;
	}
}
