/*
 * While activated, makes an object follow a shared rotation from RotatingObjectsManager, with the
 * shared axes remapped to the object's own. It also keeps RotatingObjectsManager.RotationCount in
 * step. The count goes up for each receiver activated while its object is active. It goes down
 * when the receiver is deactivated or its object is disabled.
 */
using UnityEngine;

public class RotatingObjectReceiver : MonoBehaviour
{
	private enum AxesType
	{
		X = 0,
		InverseX = 1,
		Y = 2,
		InverseY = 3,
		Z = 4,
		InverseZ = 5
	}

	[SerializeField]
	private AxesType m_x_axis_type;

	[SerializeField]
	private AxesType m_y_axis_type = AxesType.Y;

	[SerializeField]
	private AxesType m_z_axis_type = AxesType.Z;

	private bool m_enabled;

	private Vector3 m_rotation;

	private bool m_initial_rotation_set;

	/// <summary>
	/// Counts only the change from off to on while the object is active. If the object is inactive,
	/// OnEnable adds it to the count later.
	/// </summary>
	public void activate_rotation()
	{
		if (!m_enabled && base.gameObject.activeInHierarchy)
		{
			RotatingObjectsManager.RotationCount++;
		}
		m_enabled = true;
	}

	public void deactivate_rotation()
	{
		if (m_enabled && base.gameObject.activeInHierarchy)
		{
			RotatingObjectsManager.RotationCount--;
		}
		m_enabled = false;
	}

	private void Update()
	{
		// The start rotation is captured once, on the first Update. Deactivating and then
		// reactivating therefore resumes from that same start plus the current shared rotation.
		if (!m_initial_rotation_set)
		{
			m_rotation = base.transform.localEulerAngles;
			m_initial_rotation_set = true;
		}
		if (m_enabled)
		{
			// The shared rotation is remapped and then added to the captured start, which is
			// kept in the object's own axes.
			Vector3 eulers = m_rotation + get_translated_vector(RotatingObjectsManager.CurrentRotation);
			base.transform.rotation = Quaternion.Euler(eulers);
		}
	}

	private Vector3 get_translated_vector(Vector3 original_vector)
	{
		Vector3 result = default(Vector3);
		result.x = get_corresponding_vector_coordinate(original_vector, m_x_axis_type);
		result.y = get_corresponding_vector_coordinate(original_vector, m_y_axis_type);
		result.z = get_corresponding_vector_coordinate(original_vector, m_z_axis_type);
		return result;
	}

	/// <summary>
	/// Example: m_x_axis_type set to InverseZ with a shared rotation of (10, 20, 30) gives x = -30.
	/// </summary>
	private float get_corresponding_vector_coordinate(Vector3 original_vector, AxesType corresponding_axis)
	{
		switch (corresponding_axis)
		{
		case AxesType.X:
			return original_vector.x;
		case AxesType.Y:
			return original_vector.y;
		case AxesType.Z:
			return original_vector.z;
		case AxesType.InverseX:
			return -original_vector.x;
		case AxesType.InverseY:
			return -original_vector.y;
		case AxesType.InverseZ:
			return -original_vector.z;
		default:
			return 0f;
		}
	}

	private void OnEnable()
	{
		if (m_enabled)
		{
			RotatingObjectsManager.RotationCount++;
		}
	}

	private void OnDisable()
	{
		if (m_enabled)
		{
			RotatingObjectsManager.RotationCount--;
		}
	}
}
