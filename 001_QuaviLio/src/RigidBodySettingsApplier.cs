/*
 * Applies RigidBodySetting lists to a Rigidbody and runs timed changes that restore the previous
 * value. The timed path runs its coroutines on the static s_instance, so an instance must have
 * awakened first. The last instance to awaken is the one used.
 */
using System.Collections;
using UnityEngine;

public class RigidBodySettingsApplier : MonoBehaviour
{
	private static RigidBodySettingsApplier s_instance = null;

	private void Awake()
	{
		s_instance = this;
	}

	public static void apply_temporary_setting(Rigidbody rigid_body, RigidBodySetting rigid_body_setting, float duration)
	{
		if (!(rigid_body == null) && rigid_body_setting != null && !(s_instance == null))
		{
			s_instance.StartCoroutine(s_instance.apply_setting_temporarily_coroutine(rigid_body, rigid_body_setting, duration));
		}
	}

	public static void apply(Rigidbody rigid_body, RigidBodySetting[] rigid_body_settings)
	{
		if (!(rigid_body == null) && rigid_body_settings != null)
		{
			for (int i = 0; i < rigid_body_settings.Length; i++)
			{
				if (rigid_body_settings[i] != null)
				{
					RigidBodySetting.set_setting(rigid_body, rigid_body_settings[i]);
				}
			}
		}
	}

	/// <summary>
	/// Captures the original value before the change and writes it back after duration seconds of
	/// scaled time. When timed changes to one property overlap, each restores the value it saw when
	/// it started.
	/// </summary>
	private IEnumerator apply_setting_temporarily_coroutine(Rigidbody rigid_body, RigidBodySetting rigid_body_setting, float duration)
	{
		RigidBodySetting original_setting = RigidBodySetting.get_setting(rigid_body, rigid_body_setting.Type);
		RigidBodySetting.set_setting(rigid_body, rigid_body_setting);
		yield return new WaitForSeconds(duration);
		RigidBodySetting.set_setting(rigid_body, original_setting);
	}
}
