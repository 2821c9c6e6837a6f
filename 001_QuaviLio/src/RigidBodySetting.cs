/*
 * Stores one Rigidbody property as a type tag and a string value, so the property can be set in
 * the inspector or captured from a live body. get_setting reads a property into a new setting.
 * set_setting parses the string back and writes it to the body. Used together, they save a
 * property and later restore it.
 */
using System;
using UnityEngine;

[Serializable]
public class RigidBodySetting
{
	[Serializable]
	public enum SettingType
	{
		Default = 0,
		Mass = 1,
		Drag = 2,
		AngularDrag = 3,
		UseGravity = 4,
		IsKinematic = 5,
		Interpolate = 6,
		CollisionDetection = 7,
		Constraints = 8
	}

	[SerializeField]
	private SettingType m_type;

	/// <summary>
	/// The value in text form. Mass and the drags are numbers, and the flags are True or False.
	/// Interpolation and collision detection use an enum name, and constraints use an integer.
	/// </summary>
	[SerializeField]
	private string m_value;

	public SettingType Type
	{
		get
		{
			return m_type;
		}
		private set
		{
			m_type = value;
		}
	}

	public string Value
	{
		get
		{
			return m_value;
		}
		private set
		{
			m_value = value;
		}
	}

	public static RigidBodySetting get_setting(Rigidbody rigid_body, SettingType type)
	{
		if (rigid_body == null)
		{
			return null;
		}
		// SettingType.Default has no case here, so its Value is left null.
		RigidBodySetting rigidBodySetting = new RigidBodySetting();
		rigidBodySetting.Type = type;
		switch (type)
		{
		case SettingType.Mass:
			rigidBodySetting.Value = rigid_body.mass.ToString();
			break;
		case SettingType.Drag:
			rigidBodySetting.Value = rigid_body.drag.ToString();
			break;
		case SettingType.AngularDrag:
			rigidBodySetting.Value = rigid_body.angularDrag.ToString();
			break;
		case SettingType.UseGravity:
			rigidBodySetting.Value = rigid_body.useGravity.ToString();
			break;
		case SettingType.IsKinematic:
			rigidBodySetting.Value = rigid_body.isKinematic.ToString();
			break;
		case SettingType.Interpolate:
			rigidBodySetting.Value = rigid_body.interpolation.ToString();
			break;
		case SettingType.CollisionDetection:
			rigidBodySetting.Value = rigid_body.collisionDetectionMode.ToString();
			break;
		case SettingType.Constraints:
			// Constraints are stored as an integer so that a combination of flags survives as one
			// number. Enum.Parse in set_setting accepts that numeric string.
			rigidBodySetting.Value = ((int)rigid_body.constraints).ToString();
			break;
		}
		return rigidBodySetting;
	}

	public static void set_setting(Rigidbody rigid_body, RigidBodySetting setting)
	{
		if (rigid_body == null || setting == null)
		{
			return;
		}
		// Each branch parses first and writes only if parsing succeeds. A parse failure, including
		// a null Value, breaks out and leaves the Rigidbody unchanged. Default and unknown types
		// do nothing.
		switch (setting.Type)
		{
		case SettingType.Mass:
		{
			float mass = 0f;
			try
			{
				mass = float.Parse(setting.Value);
			}
			catch (Exception)
			{
				break;
			}
			rigid_body.mass = mass;
			break;
		}
		case SettingType.Drag:
		{
			float drag = 0f;
			try
			{
				drag = float.Parse(setting.Value);
			}
			catch (Exception)
			{
				break;
			}
			rigid_body.drag = drag;
			break;
		}
		case SettingType.AngularDrag:
		{
			float angular_drag = 0f;
			try
			{
				angular_drag = float.Parse(setting.Value);
			}
			catch (Exception)
			{
				break;
			}
			rigid_body.angularDrag = angular_drag;
			break;
		}
		case SettingType.UseGravity:
		{
			bool use_gravity = true;
			try
			{
				// bool.Parse ignores case, so True, true and TRUE all parse.
				use_gravity = bool.Parse(setting.Value);
			}
			catch (Exception)
			{
				break;
			}
			rigid_body.useGravity = use_gravity;
			break;
		}
		case SettingType.IsKinematic:
		{
			bool is_kinematic = false;
			try
			{
				is_kinematic = bool.Parse(setting.Value);
			}
			catch (Exception)
			{
				break;
			}
			rigid_body.isKinematic = is_kinematic;
			break;
		}
		case SettingType.Interpolate:
		{
			RigidbodyInterpolation interpolation = RigidbodyInterpolation.None;
			try
			{
				// Enum.Parse takes the member name as written by ToString in get_setting, such as
				// Interpolate.
				interpolation = (RigidbodyInterpolation)Enum.Parse(typeof(RigidbodyInterpolation), setting.Value);
			}
			catch (Exception)
			{
				break;
			}
			rigid_body.interpolation = interpolation;
			break;
		}
		case SettingType.CollisionDetection:
		{
			CollisionDetectionMode collision_detection_mode = CollisionDetectionMode.Discrete;
			try
			{
				collision_detection_mode = (CollisionDetectionMode)Enum.Parse(typeof(CollisionDetectionMode), setting.Value);
			}
			catch (Exception)
			{
				break;
			}
			rigid_body.collisionDetectionMode = collision_detection_mode;
			break;
		}
		case SettingType.Constraints:
		{
			RigidbodyConstraints constraints = RigidbodyConstraints.None;
			try
			{
				constraints = (RigidbodyConstraints)Enum.Parse(typeof(RigidbodyConstraints), setting.Value);
			}
			catch (Exception)
			{
				break;
			}
			rigid_body.constraints = constraints;
			break;
		}
		}
	}
}
