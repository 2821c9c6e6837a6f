/*
 * Once a second, adjusts the rigidbody's mass and angular drag from the object's world z position.
 * Mass is interpolated between a start and end mass across a start and end z, while angular drag
 * switches between two values at a single z threshold. The coroutine starts in Start, relies on
 * references cached in Awake, and stops for good if no Rigidbody was found.
 */
using System.Collections;
using UnityEngine;

public class ItemVariablePhysics : MonoBehaviour {

	private const float MIN_MASS = 0.1f;
	private const float PHYSICS_UPDATE_INTERVAL = 1.0f;

	public enum VariableType {
		LerpPositionZ
	}

	[SerializeField] private VariableType m_lerp_type;
	[SerializeField] private Vector3 m_mass_start_position = new Vector3(0, 0, 0.0898982f);
	[SerializeField] private Vector3 m_mass_end_position = new Vector3(0, 0, -2.011883f);
	[SerializeField] private float m_starting_mass = 17f;
	[SerializeField] private float m_ending_mass = 6f;

	[SerializeField] private Vector3 m_drag_ending_position = new Vector3(0, 0, -1.798442f);
	[SerializeField] private float m_angular_drag_start = 15f;
	[SerializeField] private float m_angular_drag_end = 5f;

	private Transform m_cached_transform;
	private Rigidbody m_cached_rigid_body;

	private void Awake() {
		m_cached_transform = transform;
		m_cached_rigid_body = GetComponent<Rigidbody>();
	}

	private void Start() {
		StartCoroutine(update_physics_properties_coroutine());
	}

	private IEnumerator update_physics_properties_coroutine() {
		while (true) {
			// The wait comes first, so the first adjustment happens one interval after Start.
			yield return new WaitForSeconds(PHYSICS_UPDATE_INTERVAL);

			if (m_cached_rigid_body == null) {
				yield break;
			}

			if (m_lerp_type == VariableType.LerpPositionZ) {
				m_cached_rigid_body.mass = calculate_mass(m_cached_transform.position.z,
					m_mass_start_position.z, m_mass_end_position.z,
					m_starting_mass, m_ending_mass);
				m_cached_rigid_body.angularDrag = calculate_angular_drag(m_cached_transform.position.z,
					m_drag_ending_position.z,
					m_angular_drag_start, m_angular_drag_end);
			}
		}
	}

	private float calculate_mass(float current_pos, float starting_pos, float ending_pos, float starting_mass, float ending_mass) {
		var position_difference  = ending_pos - starting_pos;
		// Equal start and end z would divide by zero, so the end mass is used directly.
		if (MathHelper.is_zero(position_difference, 1e-07f)) {
			return ending_mass;
		}

		var percent_complete = (current_pos - starting_pos) / position_difference;
		// Mathf.Lerp clamps the fraction to 0..1: with the default 17 to 6 masses, z at the start
		// gives 17, halfway gives 11.5, and any z past the end stays at 6.
		var mass = Mathf.Lerp(starting_mass, ending_mass, percent_complete);
		// MIN_MASS matters only when serialized masses are at or below it; there is no upper
		// limit.
		return Mathf.Clamp(mass, MIN_MASS, float.MaxValue);
	}

	private float calculate_angular_drag(float current_pos, float ending_pos_for_drag, float starting_angular_drag, float ending_angular_drag) {
		// With defaults, z at or above -1.798442 keeps drag 15 and any lower z gets 5.
		return current_pos >= ending_pos_for_drag ? starting_angular_drag : ending_angular_drag;
	}
}
