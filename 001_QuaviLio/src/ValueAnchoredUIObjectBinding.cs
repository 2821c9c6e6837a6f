using System;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Instantiates the object held by a named value under this transform and swaps it whenever the
/// value changes. A null value falls back to the default object.
/// </summary>
public class ValueAnchoredUIObjectBinding : ValueBindingBase
{
	[SerializeField]
	[HideInInspector]
	private GameObject m_default_game_object = null;
	private GameObject m_current_game_object = null;
	private NamedValueObject m_prefab_value = null;

	[SerializeField]
	[HideInInspector]
	private string m_screen_type = string.Empty;

	[SerializeField]
	[HideInInspector]
	private string m_anchor_type = string.Empty;

	[Conditional("UNITY_EDITOR")]
	public void set_named_value(string named_value)
	{
		m_named_value = named_value;
		m_prefab_value = null;
		m_current_game_object = null;
	}

	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		// ensure that every widget has a named value that was set in the inspector
		if (string.IsNullOrEmpty(m_named_value))
		{
			UnityEngine.Debug.LogError("Invalid m_named_value!", this);
		}
	}

	#region MonoBehaviour functions
	/// <summary>
	/// The default object is set as current first, so the first set_object call compares against it
	/// and does not rebuild an identical object.
	/// </summary>
	void Awake()
	{
		m_current_game_object = m_default_game_object;
		Update();
	} // Awake()

	void OnDestroy()
	{
		if (m_prefab_value != null)
		{
			disconnect_trigger();
		}
	} // OnDestroy()
	#endregion //MonoBehaviour functions

	private void on_value_changed_listener(NamedValueBase value_in)
	{
		set_object();
	}

	private void on_value_disconnect_listener(NamedValueBase value_in)
	{
		disconnect_trigger();
	} // on_value_disconnect_listener()

	/// <summary>
	/// Unsubscribes and clears the reference so that the next Update looks the value up again.
	/// </summary>
	private void disconnect_trigger()
	{
		m_prefab_value.on_changed_event -= on_value_changed_listener;
		m_prefab_value.on_disconnect_event -= on_value_disconnect_listener;

		m_prefab_value = null;
	} // disconnect_trigger()

	public void set_object()
	{
		if (m_prefab_value != null)
		{
			GameObject new_game_object = m_prefab_value.get_value();
			if (new_game_object == null && m_default_game_object != null)
				new_game_object = m_default_game_object;

			// Objects are compared by name, and the instantiated clone's name differs from the
			// prefab's, so a matching name mostly means the default object itself is kept.
			// Otherwise the old object is destroyed (the default object only hidden) before the new
			// one is shown.
			if (m_current_game_object != null)
			{
				if (new_game_object != null && new_game_object.name == m_current_game_object.name)
				{
					return;
				}
				if (m_current_game_object == m_default_game_object)
					m_default_game_object.SetActive(false);
				else
					GameObject.Destroy(m_current_game_object);
			}

			if (new_game_object == null)
				return;

			if (new_game_object == m_default_game_object)
			{
				m_default_game_object.SetActive(true);
				m_current_game_object = m_default_game_object;
				return;
			}

			var tmp_go = GameObject.Instantiate(new_game_object) as GameObject;
			if (tmp_go != null)
			{
				Activator.activate_all_activators(tmp_go, Activator.TriggerType.OnDisplay);

				tmp_go.layer = gameObject.layer;
				NGUITools.SetChildLayer(tmp_go.transform, gameObject.layer);
				
				// The prefab's local position and scale are kept after reparenting, rather than
				// the world values.
				Vector3 original_pos = tmp_go.transform.localPosition;
				Vector3 original_scale = tmp_go.transform.localScale;
				tmp_go.transform.parent = gameObject.transform;
				tmp_go.transform.localPosition = original_pos;
				tmp_go.transform.localScale = original_scale;
				
				m_current_game_object = tmp_go;
			}
		}
	}

	/// <summary>
	/// Keeps retrying every frame until the registry and an object value are found; after that,
	/// changes arrive through events.
	/// </summary>
	private void Update()
	{
		if (m_prefab_value != null) // already set up so don't need to do anything
			return;

		if (!cache_value_registry())
			return;

		NamedValueBase named_value = m_value_registry.get_named_value(m_named_value);
		m_prefab_value = named_value as NamedValueObject;
		if (m_prefab_value != null)
		{
			m_prefab_value.on_changed_event += on_value_changed_listener;
			m_prefab_value.on_disconnect_event += on_value_disconnect_listener;
		}
		set_object();
	}
} // ValueAnchoredUIObjectBinding (class)
