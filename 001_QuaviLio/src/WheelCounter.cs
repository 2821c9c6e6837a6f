 using System.Collections;
using UnityEngine;

/// <summary>
/// Rolls a two-wheel digit display toward TargetValue, one digit every m_seconds_per_digit seconds.
/// </summary>
public class WheelCounter : MonoBehaviour {
	[SerializeField] private float m_seconds_per_digit = 0f;

	private bool m_is_spinning = false;
	private float m_current_value = 0f;

	public float TargetValue { 
		get {
			return m_target_value;
		} 
		// Setting the value while a spin is running only moves its goal; the running coroutine
		// reads m_target_value every frame.
		set {
			m_target_value = value;
			if (!m_is_spinning) {
				m_is_spinning = true;
				StartCoroutine(spin_wheels());
			}
		}
	}
	private Vector3 m_ones_angles = MathHelper.VECTOR3_ZERO;
	private Vector3 m_tens_angles = MathHelper.VECTOR3_ZERO;

	[SerializeField] private Transform m_ones_wheel = null;
	[SerializeField] private Transform m_tens_wheel = null;
	
	private float m_angle_per_digit = 0f;
	[SerializeField] private float m_starting_digit = 0f; //When starting from zero, it will have this much rolled towards the final number even in a fraction of a second. Doing this further offsets the counting

	private Transform m_cached_ones_transform = null;
	private Transform m_cached_tens_transform = null;

	[SerializeField] private float m_target_value = 0;

	public void Update() {
		if (!m_is_spinning) {
			// Restarts the spin when the serialized target was changed directly, for example in
			// the inspector, without the setter.
			if (TargetValue != m_current_value) {
				TargetValue = TargetValue;
			}
		}
	}

	public void Awake() {
		if (m_ones_wheel != null) {
			m_cached_ones_transform = m_ones_wheel.transform;
		}
		if (m_tens_wheel != null) {
			m_cached_tens_transform = m_tens_wheel.transform;
		}
		// Ten digits per full turn: 360 / 10 = 36 degrees per digit.
		m_angle_per_digit = 36;
		update_wheels();
	}

	private IEnumerator spin_wheels() {
		bool done = false;
		while (!done) {
			float direction = 1;
			if (m_target_value < m_current_value) {
				direction = -1;
			}
			// A zero m_seconds_per_digit gives an infinite rate, so the first frame jumps straight
			// to the target.
			float digits_per_second = 1f / m_seconds_per_digit;
			float change = Time.deltaTime * digits_per_second * direction;
			// The size of the change is compared, so a spin in either direction stops on the target.
			if (m_seconds_per_digit == 0f || Mathf.Abs(change) > (Mathf.Abs(m_current_value - m_target_value))) {
				m_current_value = m_target_value;
				done = true;
			} else {
				m_current_value += change;
			}
			update_wheels();
			yield return new WaitForEndOfFrame();
		}
		m_is_spinning = false;
	}

	private void update_wheels() {
		// The ones wheel turns through the whole value; at 23 it sits at 36 * 23 = 828 degrees,
		// which lands on digit 3.
		m_ones_angles.Set(m_angle_per_digit * (m_current_value - m_starting_digit), 0, 0);
		m_cached_ones_transform.localEulerAngles = m_ones_angles;
		float tens_value = Mathf.Floor(m_current_value / 10f);
		// This is how far past x9 the value is. At 19.4: tens = 1, ones_amount = 19.4 - 20 + 1 =
		// 0.4, so the tens wheel shows 1.4.
		float ones_amount = m_current_value - ((tens_value + 1) * 10) + 1;
		if (MathHelper.within(ones_amount, 0f, 1f)) { //While in the first 10th of the top number, start rolling towards the new digit of tens
			tens_value += ones_amount;
		}
		m_tens_angles.Set(m_angle_per_digit * (tens_value - m_starting_digit), 0, 0);
		m_cached_tens_transform.localEulerAngles = m_tens_angles;
	}
}
