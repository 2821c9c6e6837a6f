using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// base class that defines systems for a single active theme within holiday/event system
/// </summary>
public abstract class EventContentBase : MonoBehaviour
{
	/// <summary>
	/// Holiday/Event/Theme name (populated at runtime)
	/// </summary>
	[SerializeField] protected string m_event_name;

	/// <summary>
	/// The Asset Bundle to get the Event UI from
	/// </summary>
	[SerializeField] protected AssetBundleType m_theme_type = AssetBundleType.Invalid;

	/// <summary>
	/// A list of machines that this event content is valid for
	/// Ex. Jackpot event content should not be on Vanilla machine
	/// </summary>
	[SerializeField] protected List<MachineNames> m_available_machines = new List<MachineNames>()
	{
		{ MachineNames.RedBrick },
		{ MachineNames.Jackpot },
		{ MachineNames.Haunted },
		{ MachineNames.Pirates }
	};

	/// <summary>
	/// AB variable to read from to get the event identifier out of for when this event content can be used for more than one event
	/// Defaults to m_theme_type
	/// </summary>
	[SerializeField] protected string m_event_identifier_variable_key = "SeasonalContent.Details.StartDate";

	/// <summary>
	/// atlas to add to UIAtlasManger's atlas list
	/// </summary>
	[SerializeField] protected UIAtlas m_event_atlas;

	/// <summary>
	/// UI override settings found on this object
	/// </summary>
	protected UIOverrideSettings m_override_settings;

	/// <summary>
	/// AppTypes that valid the event mutliple reward bases are availible for.
	/// </summary>
	[SerializeField, HideInInspector] protected List<AppType> m_project_types = new List<AppType>();
	/// <summary>
	/// gameObjects mapped to project types to reference when generating prizes for the event
	/// </summary>
	[SerializeField, HideInInspector] protected List<GameObject> m_project_reward_bases = new List<GameObject>();

	/// <summary>
	/// Index of event's reference base reward for current build
	/// </summary>
	protected int m_project_reward_base_index = -1;

	#region Callbacks

	/// <summary>
	/// Returns true if this event's theme is active.
	/// Used when Seasonal Content determines if it is active
	/// Seasonal content will allow if all content is satisfied
	/// </summary>
	public abstract bool IsMyThemeActive { get; }

	/// <summary>
	/// Returns if there is a reward that can be claimed
	/// </summary>
	public abstract bool HasClaimableReward { get; }

	#endregion

	public string EventName
	{
		get
		{
			return m_event_name;
		}
	}

	public AssetBundleType ThemeType
	{
		get
		{
			return m_theme_type;
		}
	}

	public UIAtlas Atlas
	{
		get
		{
			return m_event_atlas;
		}
	}

	public UIOverrideSettings UIOverrideSettings
	{
		get
		{
			return m_override_settings;
		}
	}

	public virtual string EventIdentifier
	{
		get
		{
			// An empty or null key skips ABVariables and uses the theme name directly.
			if (string.IsNullOrEmpty(m_event_identifier_variable_key))
			{
				return ThemeType.ToString();
			}

			// The theme name is also the fallback when the variable is missing.
			return ABVariables.get_string(m_event_identifier_variable_key, ThemeType.ToString());
		}
	}

	/// <summary>
	/// called once during Seasonal Content awake cycle
	/// </summary>
	public virtual void init()
	{
		// Stays -1 when the current app type is not listed in m_project_types.
		m_project_reward_base_index = m_project_types.IndexOf(Platforms.AppType);
		// Null when the object has no UIOverrideSettings.
		m_override_settings = GetComponent<UIOverrideSettings>();
	}

	/// <summary>
	/// called once during Seasonal Content awake cycle to verify data
	/// </summary>
	public virtual void load_game_state() { }

	/// <summary>
	/// will occur after data has been verify, but while the theme is still active
	/// </summary>
	public virtual void save_game_state() { }

	/// <summary>
	/// Returns if this content is valid for a specific machine
	/// </summary>
	/// <param name="machine"></param>
	/// <returns></returns>
	public bool is_valid_for_machine(MachineNames machine)
	{
		// A null or empty list makes the content valid on every machine.
		return m_available_machines.is_null_or_empty() || m_available_machines.Contains(machine);
	}

	/// <summary>
	/// Returns if this content is valid for a specific machine
	/// </summary>
	/// <param name="machine"></param>
	/// <returns></returns>
	public bool is_valid_for_machine(string machine)
	{
		MachineNames machine_name;
		try
		{
			// Enum.Parse is case-sensitive here. Unknown names or null throw, and the catch turns
			// that into false.
			machine_name = (MachineNames)Enum.Parse(typeof(MachineNames), machine);
		}
		catch (Exception)
		{
			return false;
		}

		return is_valid_for_machine(machine_name);
	}
}
