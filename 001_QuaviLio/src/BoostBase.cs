/*
 * Abstract Unity component that holds a boost's inspector data (type, premium cost, sprite,
 * rarity) and its texts. The display name and info text can be replaced for the current machine
 * through override dictionaries keyed by that machine's name enum. Subclasses supply trigger,
 * init, load and save, and the parameterless trigger forwards a multiplier of 1. Awake caches the
 * premium cost as text, so DisplayCostPremium has no value before Awake runs.
 */
using UnityEngine;
using System;

public abstract class BoostBase : MonoBehaviour
{
	[SerializeField]
	protected BoostType m_type = BoostType.Invalid;
	public BoostType Type				{ get { return m_type; } }
	
	protected const string DOT = ".";
	[HideInInspector, SerializeField] private DictionaryMachineNamesString m_machine_display_name_overrides;
	[HideInInspector, SerializeField] private DictionaryMachineNamesString m_machine_info_text_overrides;
	[SerializeField] private string m_display_name;
	public string DisplayName
	{
		get
		{
			string display_name = string.Empty;
			// With no current machine, or no entry for its name enum, m_display_name is used. An
			// entry that is found is returned as stored, even an empty string.
			if(MachineProxy.CurrentMachine != null && m_machine_display_name_overrides.TryGetValue(MachineProxy.CurrentMachine.MachineNameEnum, out display_name))	// Use "else" in special cases if you need to.
			{
				return display_name;
			}
			return m_display_name;
		}
	}

	[SerializeField] private string m_info_text;
	public string InfoText
	{
		get
		{
			string info_txt = string.Empty;
			// Uses the same per-machine lookup and fallback as DisplayName.
			if (MachineProxy.CurrentMachine != null && m_machine_info_text_overrides.TryGetValue(MachineProxy.CurrentMachine.MachineNameEnum, out info_txt))		// Use "else" in special cases if you need to.
			{
				return info_txt;
			}
			return m_info_text;
		}
	}

	[SerializeField] protected int		m_cost_premium = 10;
	public int CostPremium				{ get { return m_cost_premium; } }
	[SerializeField] protected string	m_sprite_name = "Coin_Gift";
	public string SpriteName			{ get { return m_sprite_name; } }

	[SerializeField]
	private BoostRarity m_rarity = BoostRarity.Common;
	public BoostRarity Rarity		{ get { return m_rarity;}}

	private string m_display_cost_premium;
	public string DisplayCostPremium	{ get { return m_display_cost_premium; } }

	public abstract void trigger(float factor_multiplier);
	/// <summary>Triggers with the normal strength (multiplier 1).</summary>
	public void trigger() { trigger(1f); }

	public abstract void init();
	public abstract void load();
	public abstract void save();

	protected virtual void Awake()
	{
		// Cached once here, so later changes to m_cost_premium do not reach DisplayCostPremium.
		m_display_cost_premium = m_cost_premium.ToString();
	}
}
