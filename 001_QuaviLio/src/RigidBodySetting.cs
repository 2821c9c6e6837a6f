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

	/// <summary>
	/// Captures a property as a string so set_setting can restore it later. Returns null for a null
	/// body.
	/// </summary>
	public static RigidBodySetting get_setting(Rigidbody rigid_body, SettingType type)
	{
		if (rigid_body == null)
		{
			return null;
		}
		RigidBodySetting rigidBodySetting = new RigidBodySetting();
		rigidBodySetting.Type = type;
		// Default is not handled, so its Value stays null, and setting it back changes nothing.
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
			// Constraints are stored as an integer string. Enum.Parse accepts this form when the
			// value is restored.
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
		// A value that fails to parse leaves the body unchanged, because the catch breaks before
		// assignment.
		switch (setting.Type)
		{
		case SettingType.Mass:
		{
			float result3 = 0f;
			try
			{
				// float.Parse uses the current culture, so a value written in one locale can fail
				// to parse in another.
				result3 = float.Parse(setting.Value);
			}
			catch (Exception)
			{
				break;
			}
			rigid_body.mass = result3;
			break;
		}
		case SettingType.Drag:
		{
			float result4 = 0f;
			try
			{
				result4 = float.Parse(setting.Value);
			}
			catch (Exception)
			{
				break;
			}
			rigid_body.drag = result4;
			break;
		}
		case SettingType.AngularDrag:
		{
			float result7 = 0f;
			try
			{
				result7 = float.Parse(setting.Value);
			}
			catch (Exception)
			{
				break;
			}
			rigid_body.angularDrag = result7;
			break;
		}
		case SettingType.UseGravity:
		{
			bool result6 = true;
			try
			{
				result6 = bool.Parse(setting.Value);
			}
			catch (Exception)
			{
				break;
			}
			rigid_body.useGravity = result6;
			break;
		}
		case SettingType.IsKinematic:
		{
			bool result5 = false;
			try
			{
				result5 = bool.Parse(setting.Value);
			}
			catch (Exception)
			{
				break;
			}
			rigid_body.isKinematic = result5;
			break;
		}
		case SettingType.Interpolate:
		{
			RigidbodyInterpolation result9 = RigidbodyInterpolation.None;
			try
			{
				result9 = (RigidbodyInterpolation)Enum.Parse(typeof(RigidbodyInterpolation), setting.Value);
			}
			catch (Exception)
			{
				break;
			}
			rigid_body.interpolation = result9;
			break;
		}
		case SettingType.CollisionDetection:
		{
			CollisionDetectionMode result10 = CollisionDetectionMode.Discrete;
			try
			{
				result10 = (CollisionDetectionMode)Enum.Parse(typeof(CollisionDetectionMode), setting.Value);
			}
			catch (Exception)
			{
				break;
			}
			rigid_body.collisionDetectionMode = result10;
			break;
		}
		case SettingType.Constraints:
		{
			RigidbodyConstraints result8 = RigidbodyConstraints.None;
			try
			{
				result8 = (RigidbodyConstraints)Enum.Parse(typeof(RigidbodyConstraints), setting.Value);
			}
			catch (Exception)
			{
				break;
			}
			rigid_body.constraints = result8;
			break;
		}
		}
	}
}
