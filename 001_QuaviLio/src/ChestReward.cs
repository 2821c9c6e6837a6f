/*
 * Base for one weighted entry in a chest's reward table. Weight is worked out lazily on first
 * read. An A/B value can replace the inspector weight, and a bonus named by
 * m_weight_adjustment_bonus_identifier can then add to it or multiply it. Later bonus level
 * changes recompute it through an event, which OnDestroy unsubscribes. Subclasses supply the
 * identifier, display name, availability and the actual reward item.
 */
using System;


using UnityEngine;

public abstract class ChestReward : MonoBehaviour, IWeightedObject
{
	private const string VARIABLE_IDENTIFIER_PREFIX = "ChestReward";

	[SerializeField]
	private string m_weight_adjustment_bonus_identifier;
	[SerializeField]
	private WeightAdjustmentOperation m_weight_adjustment_operation;
	[SerializeField]
	protected bool m_exclusive = true;
	[SerializeField]
	protected bool m_guaranteed;
	[SerializeField]
	protected float m_weight;
	[SerializeField]
	protected int m_display_order_priority;

	protected ItemCollectable m_current_reward_item;

	/// <summary>
	/// float.MaxValue means not yet computed; Weight calls setup_weight while it holds.
	/// </summary>
	private float m_calculated_weight = float.MaxValue;

	public string ChestIdentifier { get; set; }
	public virtual string VariableIdentifier { get { return string.Empty; } }
	public virtual bool IsAvailable { get { return true; } }
	public virtual int NumToSpawn { get { return 1; } }

	public virtual bool GuaranteedSpawn
	{
		get 
		{ 
			if (UnityEngine.Debug.isDebugBuild || Application.isEditor)
			{
				// In debug and editor builds a reward also counts as guaranteed when its
				// Identifier is in the subclass's debug list.
				return m_guaranteed || debug_is_reward_type_guaranteed_spawn_enabled(Identifier);
			}

			return m_guaranteed;
		}
	}

	public virtual bool ExclusiveSpawn { get { return m_exclusive; } }

	public ItemCollectable Reward
	{
		get { return m_current_reward_item; }
	}

	public virtual float Weight
	{
		get
		{
			if (m_calculated_weight == float.MaxValue)
			{
				setup_weight();
			}

			return m_calculated_weight;
		}

		set
		{
			m_weight = value;
		}
	}

	public float DisplayOrderPriority
	{
		get
		{
			return m_display_order_priority;
		}
	}    


	public abstract string Identifier { get; }
	public abstract string DisplayName { get; }

	public abstract void generate_new_reward();

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public abstract void debug_toggle_guaranteed_reward_type(string allowed_reward_type);
	public abstract bool debug_is_reward_type_guaranteed_spawn_enabled(string allowed_reward_type);
	private void setup_weight()
	{
		// Get new weight for A/B testing
		if (!string.IsNullOrEmpty(VariableIdentifier))
		{
			// The key is ChestReward.<chest identifier>.<variable identifier>, with the current
			// m_weight as the default when no value is found.
			m_weight = ABVariables.get_float(string.Format(
				"{0}.{1}.{2}", 
				VARIABLE_IDENTIFIER_PREFIX,
				ChestIdentifier,
				VariableIdentifier), 
				m_weight);
		}

		// Get weight from bonus if applicable, otherwise set in inspector
		System.Object chance_bonus = MonoBehaviourSingleton<BonusSystem>.Instance.get_bonus(m_weight_adjustment_bonus_identifier);
		if (chance_bonus != null)
		{
			// listen to bonus for changes
			BonusSystem.on_bonus_level_changed_event += on_bonus_level_changed_listener;
			calculate_bonus_weight();
		}
		else
		{
			m_calculated_weight = m_weight;
		}

	}

	private void on_bonus_level_changed_listener(string bonus_identifier, int level)
	{
		// The event fires for every bonus, so only changes to this reward's own bonus recompute
		// the weight.
		if (bonus_identifier == m_weight_adjustment_bonus_identifier)
		{
			calculate_bonus_weight();
		}
	}

	private void calculate_bonus_weight()
	{
		float bonus_value = System.Convert.ToSingle(MonoBehaviourSingleton<BonusSystem>.Instance.get_bonus_value(m_weight_adjustment_bonus_identifier));
		if (m_weight_adjustment_operation == WeightAdjustmentOperation.Additive)
		{
			m_calculated_weight = m_weight + bonus_value;
		}
		else
		{
			// Multiplicative bonuses below 1 are raised to 1, so they can never shrink the weight:
			// weight 10 with bonus 0.5 stays 10, and with bonus 2 becomes 20; an additive bonus of
			// 2 would give 12.
			if (bonus_value < 1f)
			{
				bonus_value = 1f;
			}
			m_calculated_weight = m_weight * bonus_value;
		}
	}

	private void OnDestroy()
	{
		BonusSystem.on_bonus_level_changed_event -= on_bonus_level_changed_listener;
	}

	private enum WeightAdjustmentOperation
	{
		Additive,
		Multiplicative,
	}
}
