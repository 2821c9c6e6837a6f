/*
 * Prize collectable with a rarity, a sell value, a spawn weight and optional effects played per
 * event type. When m_transformation_target is set, the prize reports that target's system, group,
 * item and metrics ids, so id-based lookups such as ItemStorage's counts treat it as the target.
 * Weight combines the serialized base weight with a rarity-specific multiplier and, for rares, a
 * bonus-mode factor. play_effect turns on the particle objects and plays the valid sounds of the
 * first effect entry of a type; play_effect_then_activate_method does the same, then calls a
 * callback after that entry's delay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ItemTypePrize : ItemCollectable, IWeightedObject {
	private const string VARIABLE_WEIGHT_MULTIPLIER_PREFIX = "Prizes.Weights.";
	private const string VARIABLE_WEIGHT_MULTIPLIER_POSTFIX = "WeightMultiplier";

	[HideInInspector]
	public ItemTypePrize m_transformation_target = null;
	[SerializeField] PrizeEventEffect[] m_prize_event_effects_data;
	[SerializeField] int m_sell_value = 0;
	[SerializeField] Rarity m_item_rarity = Rarity.Common;
	[SerializeField] bool m_adjust_drag = true;
	[SerializeField] private float m_base_weight = 10;

	public bool AdjustDrag { get { return m_adjust_drag; } }
	public int SellValue { get { return m_sell_value; } }
	/// <summary>
	/// The serialized rarity is used only while the prize line refactor flag is on; otherwise the
	/// base class decides.
	/// </summary>
	public override Rarity Rarity {
		get {
			if (CollectionsManager.Instance.PrizeLineRefactorEnabled) {
				return m_item_rarity;
			}
			return base.Rarity;
		}
	}
	public float Weight {
		get {
			// The multiplier key is built from the rarity name, e.g.
			// "Prizes.Weights.RareWeightMultiplier" for Rare. Example: base weight 10, multiplier
			// 2 and bonus factor 1.5 give 30; non-rare prizes keep a factor of 1.
			float typeVariableConfigured = ABVariables.get_float(string.Format("{0}{1}{2}", VARIABLE_WEIGHT_MULTIPLIER_PREFIX, this.Rarity, VARIABLE_WEIGHT_MULTIPLIER_POSTFIX));
			float rarityTypeBoost = 1f;
			if(this.Rarity == Rarity.Rare)
			{
				TimedBoostBonusMode bonusModeActive = (TimedBoostBonusMode) BoostManager.get_timed_boost(BoostType.TimedBoostBonusMode);
				if(bonusModeActive != null)
				{
					rarityTypeBoost = bonusModeActive.ActiveFactorRarePrizeSpawnRate;
				}
			}
			return m_base_weight * typeVariableConfigured * rarityTypeBoost;
		}
	}

	/// <summary>
	/// Each id getter defers to the transformation target, which may in turn defer to its own
	/// target.
	/// </summary>
	public override string SystemId {
		get {
			if (null != m_transformation_target) {
				return m_transformation_target.SystemId;
			}
			return base.SystemId;
		}
	}

	public override string GroupId {
		get {
			if (null != m_transformation_target) {
				return m_transformation_target.GroupId;
			}
			return base.GroupId;
		}
	}

	public override string ItemId {
		get {
			if (null != m_transformation_target) {
				return m_transformation_target.ItemId;
			}
			return base.ItemId;
		}
	}

	public override string MetricsId {
		get {
			if (null != m_transformation_target) {
				return m_transformation_target.MetricsId;
			}
			return base.MetricsId;
		}
	}

	public void play_effect(PrizeEventEffectType play_this_effect) {
		// Undefined enum values and None are ignored, so callers can pass a raw or default value
		// without effect.
		if (!System.Enum.IsDefined(typeof (PrizeEventEffectType), play_this_effect) ||
			play_this_effect == PrizeEventEffectType.None) {
			return;
		}

		// Only the first entry with a matching type is used, so later duplicates never play; no
		// match means nothing happens.
		var effect = m_prize_event_effects_data.FirstOrDefault(x => x.m_effect_type == play_this_effect);

		if (effect == null) {
			return;
		}

		foreach (ParticleSystem effect_particles in effect.m_particle_effect_data) {
			effect_particles.gameObject.SetActive(true);
		}

		foreach (var effect_sound in effect.m_sound_effect_data) {
			if (effect_sound.IsValid) {
				MonoBehaviourSingleton< Sound >.Instance.play_sfx(effect_sound, false);
			}
		}
	}

	public void play_effect_then_activate_method(PrizeEventEffectType play_this_effect, Action< object[] > activation_function, object[] activation_parameters) {
		if (!System.Enum.IsDefined(typeof (PrizeEventEffectType), play_this_effect) ||
			play_this_effect == PrizeEventEffectType.None) {
			return;
		}

		var effect = m_prize_event_effects_data.FirstOrDefault(x => x.m_effect_type == play_this_effect);

		if (effect == null) {
			return;
		}

		foreach (ParticleSystem effect_particles in effect.m_particle_effect_data) {
			effect_particles.gameObject.SetActive(true);
		}

		foreach (var effect_sound in effect.m_sound_effect_data) {
			if (effect_sound.IsValid) {
				MonoBehaviourSingleton< Sound >.Instance.play_sfx(effect_sound, false);
			}
		}

		// The callback runs on a coroutine of this component, so in Unity it does not fire if the
		// object is deactivated or destroyed before the delay ends.
		StartCoroutine(call_action_with_delay(activation_function, activation_parameters, effect.m_activation_delay));
	}

	IEnumerator call_action_with_delay(Action< object[] > activation_function, object[] activation_parameters, float delay_length) {
		yield return new WaitForSeconds(delay_length);
		activation_function(activation_parameters);
	}

	[Serializable]
	public class PrizeEventEffect {
		public PrizeEventEffectType m_effect_type;
		public ParticleSystem[] m_particle_effect_data;
		public Sound.SerializableSoundData[] m_sound_effect_data;
		public float m_activation_delay;
	}
}
