/*
 * Adjusts shared PhysicMaterial assets at run time so that their friction and bounce match the
 * current distribution. Each PhysicMaterialSetter pairs one material with an ordered list of
 * ConfigDistributionPhysicMaterialSetting entries. Each entry pairs a list of distribution types
 * with a PhysicMaterialData block of values. Awake registers this component as the singleton
 * instance. init, called on that instance after Awake, walks the setters and writes the values of
 * each setter's first matching entry onto its material.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine;

public class PhysicMaterialSettingsInitializer : MonoBehaviourSingleton<PhysicMaterialSettingsInitializer>
{
	[Serializable]
	private class PhysicMaterialSetter
	{
		[SerializeField]
		private PhysicMaterial m_physic_material;

		[SerializeField]
		private ConfigDistributionPhysicMaterialSetting[] m_settings_for_distributions;

		/// <summary>
		/// The Conditional attribute removes calls to this method outside editor builds. It gathers
		/// the distribution types of all entries into one list so that
		/// Config.validity_check_distribution can judge them together.
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public void validity_checks()
		{
			if (m_physic_material == null)
			{
				Debug.LogError("m_physic_material is null");
			}
			if (m_settings_for_distributions.Length <= 0)
			{
				Debug.LogError("m_settings_for_distributions is empty");
			}
			List<Config.DistributionType> affected_distributions = new List<Config.DistributionType>();
			ConfigDistributionPhysicMaterialSetting[] settings_for_distributions = m_settings_for_distributions;
			foreach (ConfigDistributionPhysicMaterialSetting setting in settings_for_distributions)
			{
				affected_distributions.AddRange(setting.AffectedDistributions);
			}
			if (!Config.validity_check_distribution(affected_distributions))
			{
				Debug.LogError("list_of_types failed validity checks for " + m_physic_material.name);
			}
		}

		/// <summary>
		/// When no entry matches, nothing is written, so the material keeps the values it already
		/// had.
		/// </summary>
		public void apply_setting(Config.DistributionType distribution)
		{
			ConfigDistributionPhysicMaterialSetting setting = get_setting_from_distribution_type(m_settings_for_distributions, distribution);
			if (setting != null)
			{
				m_physic_material.dynamicFriction = setting.Data.DynamicFriction;
				m_physic_material.staticFriction = setting.Data.StaticFriction;
				m_physic_material.bounciness = setting.Data.Bounciness;
				m_physic_material.frictionCombine = setting.Data.FrictionCombine;
				m_physic_material.bounceCombine = setting.Data.BounceCombine;
			}
		}

		/// <summary>
		/// Scans the entries in array order and returns the first one that matches. If two entries
		/// both match the distribution, the earlier one wins. Returns null when none match.
		/// </summary>
		private ConfigDistributionPhysicMaterialSetting get_setting_from_distribution_type(ConfigDistributionPhysicMaterialSetting[] settings, Config.DistributionType distribution)
		{
			for (int i = 0; i < settings.Length; i++)
			{
				if (does_setting_match_distribution(settings[i], distribution))
				{
					return settings[i];
				}
			}
			return null;
		}

		/// <summary>
		/// An entry matches when Config.does_distribution_contain_matching_bits returns true for
		/// any one of its listed types. An entry with an empty list never matches.
		/// </summary>
		private bool does_setting_match_distribution(ConfigDistributionPhysicMaterialSetting setting, Config.DistributionType distribution)
		{
			for (int i = 0; i < setting.AffectedDistributions.Length; i++)
			{
				if (Config.does_distribution_contain_matching_bits(setting.AffectedDistributions[i], distribution))
				{
					return true;
				}
			}
			return false;
		}
	}

	[Serializable]
	private class ConfigDistributionPhysicMaterialSetting
	{
		[SerializeField]
		private Config.DistributionType[] m_affected_distributions;

		[SerializeField]
		private PhysicMaterialData m_data;

		public Config.DistributionType[] AffectedDistributions
		{
			get
			{
				return m_affected_distributions;
			}
		}

		public PhysicMaterialData Data
		{
			get
			{
				return m_data;
			}
		}
	}

	[Serializable]
	private class PhysicMaterialData
	{
		[SerializeField]
		private float m_dynamic_friction;

		[SerializeField]
		private float m_static_friction;

		[SerializeField]
		private float m_bounciness;

		[SerializeField]
		private PhysicMaterialCombine m_friction_combine;

		[SerializeField]
		private PhysicMaterialCombine m_bounce_combine;

		[SerializeField]
		private float m_dynamic_friction_2;

		[SerializeField]
		private float m_static_friction_2;

		[SerializeField]
		private Vector3 m_friction_direction2 = MathHelper.VECTOR3_ZERO;

		public float DynamicFriction
		{
			get
			{
				return m_dynamic_friction;
			}
		}

		public float StaticFriction
		{
			get
			{
				return m_static_friction;
			}
		}

		public float Bounciness
		{
			get
			{
				return m_bounciness;
			}
		}

		public PhysicMaterialCombine FrictionCombine
		{
			get
			{
				return m_friction_combine;
			}
		}

		public PhysicMaterialCombine BounceCombine
		{
			get
			{
				return m_bounce_combine;
			}
		}

		public Vector3 FrictionDirection2
		{
			get
			{
				return m_friction_direction2;
			}
		}

		public float DynamicFriction2
		{
			get
			{
				return m_dynamic_friction_2;
			}
		}

		public float StaticFriction2
		{
			get
			{
				return m_static_friction_2;
			}
		}
	}

	/// <summary>
	/// Each element handles one material, and init skips null elements.
	/// </summary>
	[SerializeField]
	private PhysicMaterialSetter[] m_physic_material_settings;

	private void Awake()
	{
		MonoBehaviourSingleton<PhysicMaterialSettingsInitializer>.Instance = this;
	}

	/// <summary>
	/// Every setter is given Config.DistributionWithoutAttributes, so the choice of entry depends
	/// only on that one value.
	/// </summary>
	public void init()
	{
		StopwatchHelper.Start(string.Empty);
		for (int i = 0; i < m_physic_material_settings.Length; i++)
		{
			if (m_physic_material_settings[i] != null)
			{
				m_physic_material_settings[i].apply_setting(Config.DistributionWithoutAttributes);
			}
		}
		StopwatchHelper.Stop(string.Empty);
	}
}
