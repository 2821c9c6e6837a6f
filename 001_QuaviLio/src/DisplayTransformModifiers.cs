/*
 * Holds local transform overrides for each display type and applies the one that matches a
 * requested DisplayTransformType to this object's transform. apply_transform_modifiers picks the
 * first matching TransformData and writes position, rotation and scale. It then switches device
 * rotation on or off through a RotatingObjectReceiver on the same GameObject, when one exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisplayTransformModifiers : MonoBehaviour
{
	/// <summary>
	/// Order matters: Find returns the first entry whose type matches, so later duplicates are
	/// ignored.
	/// </summary>
	[SerializeField][HideInInspector]private List<TransformData> m_transform_modifiers = new List<TransformData>();

	private RotatingObjectReceiver m_device_rotation_receiver = null;

	[System.Serializable]
	public class TransformData
	{
		[SerializeField]private DisplayTransformType m_transform_type;
		public DisplayTransformType TransformType	{ get { return m_transform_type; } }

		[SerializeField]private Vector3 m_position_override = MathHelper.VECTOR3_ZERO;
		public Vector3 PositionOverride				{ get { return m_position_override; } }

		[SerializeField]private Vector3 m_rotation_override = MathHelper.VECTOR3_ZERO;
		public Vector3 RotationOverride				{ get { return m_rotation_override; } }

		[SerializeField]private Vector3 m_scale_override = MathHelper.VECTOR3_ZERO;
		public Vector3 ScaleOverride					{ get { return m_scale_override; } }

		[SerializeField]private bool m_device_rotation_enabled;
		public bool DeviceRotationEnabled				{ get { return m_device_rotation_enabled; } }

		public TransformData(DisplayTransformType transform_type, Vector3 position_override, Vector3 rotation_override, Vector3 scale_override, bool device_rotation_enabled)
		{
			m_transform_type = transform_type;
			m_position_override = position_override;
			m_rotation_override = rotation_override;
			m_scale_override = scale_override;
			m_device_rotation_enabled = device_rotation_enabled;
		}
	}

	public void apply_transform_modifiers(DisplayTransformType transform_type = DisplayTransformType.Inactive)
	{
		// Inactive, also the default argument, means no modifiers, so a call with no argument does
		// nothing.
		if (transform_type == DisplayTransformType.Inactive)
		{
			return;
		}

		TransformData transform_data = m_transform_modifiers.Find(x => x.TransformType == transform_type);
		// A type with no entry in the list leaves the transform untouched.
		if (transform_data == null)
		{
			return;
		}

		// A zero vector leaves the position as it is; the scale below follows the same rule.
		if (transform_data.PositionOverride != MathHelper.VECTOR3_ZERO)
		{
			transform.localPosition = transform_data.PositionOverride;
		}

		// Rotation has no zero check, so an override of (0,0,0) resets the local rotation to
		// identity.
		transform.localRotation = Quaternion.Euler(transform_data.RotationOverride);

		if (transform_data.ScaleOverride != MathHelper.VECTOR3_ZERO)
		{
			transform.localScale = transform_data.ScaleOverride;
		}

		// grab the rotation receiver if we need to and don't already have it
		if (m_device_rotation_receiver == null)
		{
			// Looked up lazily; when the component is absent this stays null and is looked up
			// again on the next call.
			m_device_rotation_receiver = this.GetComponent<RotatingObjectReceiver>();
		}

		if (m_device_rotation_receiver != null)
		{
			if (transform_data.DeviceRotationEnabled == true)
			{
				m_device_rotation_receiver.activate_rotation();
			}
			else
			{
				m_device_rotation_receiver.deactivate_rotation();
			}
		}
	}
}
