/*
 * Turns an item into a one-shot bomb. On its first collision it pushes nearby rigidbodies, applies
 * a shake, fires OnLanding activators and vibrates. After m_post_explosion_clean_up_delay it
 * restores altered masses and drags, moves the item to layer 2 and removes this component. Trinket
 * or Puzzle items are pulled toward the shared explosion target with temporary mass and drag,
 * while others are blown outward and upward. set_explosion_target must be called first: with a
 * null target the push and cleanup are skipped, though the shake still runs and the flag is set.
 */
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

/**
* A bombed item state that will behave diffrently when hitting the ground. Once it does a bomb effect will occur
* applying forces to other nearby items.
*/
public class ItemBomb : Saveable
{
	private const string EXPLODED_SAVE_KEY_SUFFIX = ".exploded";
	private const string LAYER_SAVE_KEY_SUFFIX = ".layer";

	[SerializeField]
	private GameSaveKeys.Ids m_instance_data_save_key;
	private GameObject m_cached_game_object;
	private bool m_is_inited;
	private bool m_exploded;

	[SerializeField]
	private float m_explosion_radius = 0.4f;
	[SerializeField]
	private float m_explosion_force = 2.0f;

	[SerializeField]
	private float m_explosion_force_on_prizes_or_puzzles = 10.0f;

	[SerializeField]
	private float m_explosion_direction_vertical_modifier = 1.6f;
	[SerializeField]
	private float m_maximum_lateral_impulse = 0.5f;
	[SerializeField]
	private float m_random_torque_magnitude = 80.0f;
	[SerializeField]
	private float m_explosion_effect_rigid_body_mass = 1.0f;
	[SerializeField]
	private float m_explosion_effect_rigid_body_drag = 2.0f;
	[SerializeField]
	private float m_post_explosion_clean_up_delay = 1.0f;

	[SerializeField]
	private ShakeSystem.ShakeLevel m_shake_level = ShakeSystem.ShakeLevel.Small;

	[SerializeField]
	private string[] m_special_tags = {"Trinket", "Puzzle"};

	private List<ObjectPhysicsInfoToRestore> m_object_physics_to_restore = new List<ObjectPhysicsInfoToRestore>();
	private List<int> m_objects_hit = new List<int>();

	/// <summary>
	/// Shared by every bomb in the scene.
	/// </summary>
	private static Transform s_explosion_target = null;
	/// <summary>
	/// Saved layer; 2 is also the load default and the value written after cleanup.
	/// </summary>
	private int m_layer = 2;

	/// <summary>
	/// Unity Awake function. Cache off the game object for less get caching.
	/// </summary>
	private void Awake()
	{
		m_cached_game_object = gameObject;
	}

	// Called at beginning of scene
	private void Start()
	{
		init();
	}

	private void init()
	{
		// With save data the loaded layer is applied; an item with none starts on layer 8.
		if (IsDataLoaded)
		{
			m_cached_game_object.layer = m_layer;
		}
		else
		{
			m_layer = 8;
			m_cached_game_object.layer = 8;
		}

		m_is_inited = true;
	}

	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_instance_data_save_key == GameSaveKeys.Ids.None)
		{
			UnityEngine.Debug.LogError("m_instance_data_save_key is invalid", this);
			return;
		}
	}
	
	public override void save_instance_data(int identifier)
	{
		string save_key = build_game_save_key(identifier);

		string exploded_key = save_key + EXPLODED_SAVE_KEY_SUFFIX;
		SaveSystemHelper.set_int(exploded_key, m_exploded ? 1 : 0);

		string layer_key = save_key + LAYER_SAVE_KEY_SUFFIX;
		SaveSystemHelper.set_int(layer_key, m_layer);
	}

	public override void load_instance_data(int identifier)
	{
		// Data is already loaded
		if (IsDataLoaded)
		{
			return;
		}

		// Init has been called (no save file), so no need to call again.
		if (m_is_inited)
		{
			return;
		}

		string save_key = build_game_save_key(identifier);

		string exploded_key = save_key + EXPLODED_SAVE_KEY_SUFFIX;
		// A missing key reads as exploded (1), so an item without saved state does not explode on
		// collision.
		int saved_exploded = SaveSystemHelper.get_int(exploded_key, 1);
		m_exploded =  saved_exploded == 0 ? false : true;

		string layer_key = save_key + LAYER_SAVE_KEY_SUFFIX;
		m_layer = SaveSystemHelper.get_int(layer_key, 2);

		IsDataLoaded = true;
	}

	private string build_game_save_key(int index)
	{
		return GameSaveKeys.get_save_key(m_instance_data_save_key) + "[" + index + "]";
	}

	private void OnCollisionEnter(Collision collision)
	{
		// One-shot guard; the flag is set after the effects and persisted through
		// save_instance_data.
		if (m_exploded)
		{
			return;
		}

		apply_effect();
		apply_effect_ui();
		m_exploded = true;
	}

	public static void set_explosion_target(Transform explosion_target)
	{
		StopwatchHelper.Start("");
		s_explosion_target = explosion_target;
		StopwatchHelper.Stop("");
	}

	// Bomb explosion effect 
	private void apply_effect()
	{
		if (s_explosion_target == null)
		{
			return;
		}

		Vector3 bomb_center = this.transform.position;
		Collider[] overlap_colliders = Physics.OverlapSphere(bomb_center, m_explosion_radius);
		Vector3 direction = MathHelper.VECTOR3_ZERO;
		Vector3 impulse = MathHelper.VECTOR3_ZERO;
		m_object_physics_to_restore.Clear();

		// Apply the bomb explosion effect to each collider.
		foreach (Collider coll_comp in overlap_colliders)
		{
			if (coll_comp == null)
			{
				continue;
			}

			GameObject current_game_object = coll_comp.gameObject;
			if (current_game_object == m_cached_game_object)
			{
				continue;
			}

			Rigidbody rigid_body_comp = coll_comp.GetComponent<Rigidbody>();
			if (rigid_body_comp == null)
			{
				continue;
			}

			// Instance ids are kept so that an object with several colliders inside the sphere is
			// pushed only once.
			if (m_objects_hit.Contains(current_game_object.GetInstanceID()))
			{
				continue;
			}

			// Register this item to the object hit list
			m_objects_hit.Add(current_game_object.GetInstanceID());

			bool is_special_tag = false;
			for (int i = 0; i < m_special_tags.Length; i++)
			{
				if (m_special_tags[i] == coll_comp.tag)
				{
					is_special_tag = true;
					break;
				}
			}

			if (is_special_tag)
			{
				// Calculate towards center of tray
				impulse = s_explosion_target.position - coll_comp.transform.position;
				// The impulse is a unit vector toward the target times
				// m_explosion_force_on_prizes_or_puzzles, so 10 long with the defaults.
				impulse.Normalize();
				impulse *= m_explosion_force_on_prizes_or_puzzles;

				// Mass and drag are recorded before the override so that
				// wait_and_cleanup_coroutine can put them back.
				ObjectPhysicsInfoToRestore obj_data = new ObjectPhysicsInfoToRestore();
				obj_data.saved_mass = rigid_body_comp.mass;
				obj_data.saved_drag = rigid_body_comp.drag;
				obj_data.game_object = current_game_object;

				m_object_physics_to_restore.Add(obj_data);

				rigid_body_comp.mass = m_explosion_effect_rigid_body_mass;
				rigid_body_comp.drag = m_explosion_effect_rigid_body_drag;
			}
			else
			{
				direction = (coll_comp.transform.position - this.transform.position);
				// Raising y before normalising tilts the push up. A flat offset (0.3, 0, 0)
				// becomes (0.3, 1.6, 0), which normalises to about (0.18, 0.98, 0) and, times the
				// default force of 2, gives (0.37, 1.97, 0).
				direction.y += m_explosion_direction_vertical_modifier;
				impulse = direction.normalized * m_explosion_force;
			}

			rigid_body_comp.AddTorque(Random.Range(-m_random_torque_magnitude,m_random_torque_magnitude), 
				Random.Range(-m_random_torque_magnitude,m_random_torque_magnitude),
				Random.Range(-m_random_torque_magnitude,m_random_torque_magnitude));

			adjust_impulse(ref impulse);
			rigid_body_comp.AddForce(impulse, ForceMode.Impulse);
		}

		// Clean up all the altered items.
		StartCoroutine(wait_and_cleanup_coroutine());
	}

	private void apply_effect_ui()
	{
		MonoBehaviourSingleton<ShakeSystem>.Instance.apply_shake(m_shake_level);

		// Punch scale the object
		Activator.activate_all_activators(this, Activator.TriggerType.OnLanding);
		Utility.vibrate();
	}

	/// <summary>
	/// A nonzero x or z component smaller in size than m_maximum_lateral_impulse gets that amount
	/// added in its own sign's direction. With 0.5, x = 0.37 becomes 0.87 and x = -0.2 becomes
	/// -0.7, while components at zero or of size 0.5 or more stay unchanged.
	/// </summary>
	private void adjust_impulse(ref Vector3 impulse)
	{
		// IF THE RANGE IS TOO SMALL THEN THIS CHECK NOT TRIGGERED
		if (impulse.x < m_maximum_lateral_impulse && impulse.x > 0)
		{
			impulse.x += m_maximum_lateral_impulse;
		}
		if (impulse.x > -m_maximum_lateral_impulse && impulse.x < 0)
		{
			impulse.x -= m_maximum_lateral_impulse;
		}
		if (impulse.z < m_maximum_lateral_impulse && impulse.z > 0)
		{
			impulse.z += m_maximum_lateral_impulse;
		}
		if (impulse.z > -m_maximum_lateral_impulse && impulse.z < 0)
		{
			impulse.z -= m_maximum_lateral_impulse;
		}
	}

	private IEnumerator wait_and_cleanup_coroutine()
	{
		yield return new WaitForSeconds(m_post_explosion_clean_up_delay);

		for (int i = 0; i < m_object_physics_to_restore.Count; i++)
		{
			ObjectPhysicsInfoToRestore obj_data = m_object_physics_to_restore[i];
			GameObject prizeGameObject = obj_data.game_object;

			// Objects destroyed during the delay are skipped.
			if (prizeGameObject == null)
			{
				continue;
			}

			Rigidbody rigid_body_comp = prizeGameObject.GetComponent<Rigidbody>();
			if (rigid_body_comp == null)
			{
				continue;
			}

			rigid_body_comp.mass = obj_data.saved_mass;
			rigid_body_comp.drag = obj_data.saved_drag;
		}
		m_object_physics_to_restore.Clear();

		// Reenable collision
		m_cached_game_object.layer = 2;
		m_layer = 2;
		m_objects_hit.Clear();
		// Only this component is removed; the item remains, now on layer 2.
		Destroy(this);
	}

	/// <summary>
	/// Physics values of one special-tagged object as they were before the explosion override.
	/// </summary>
	private class ObjectPhysicsInfoToRestore
	{
		public float saved_mass;
		public float saved_drag;
		public GameObject game_object;
	}
}
