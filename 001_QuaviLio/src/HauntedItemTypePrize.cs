/*
 * Prize that can be flagged as full moon, which is recorded by appending a suffix to MetricsId. On
 * Awake it also registers a callback. For Rare or SuperRare prizes, that callback spawns the prize
 * hidden and without physics, then turns gravity, collision response and rendering back on once
 * the spawn effect has played.
 */
using System;
using UnityEngine;

public class HauntedItemTypePrize : ItemTypePrize
{
	protected const string FULL_MOON_METRICS_ID_SUFFIX = "FullMoon";

	// This is used to ensure a (slightly) different prize config animation because this prize was full moon
	[HideInInspector]
	public string item_id_before_transform;

	private bool m_is_full_moon_mode;

	public bool IsFullMoonPrize
	{
		get
		{
			if (m_is_full_moon_mode) { return true; } 
			// The flag is also inferred from MetricsId, so an id that already carries the suffix
			// reports true and caches it.
			if (MetricsId.Contains(FULL_MOON_METRICS_ID_SUFFIX)) { m_is_full_moon_mode = true; return true; }
			return false;
		}
		set
		{
			// Setting true a second time appends nothing more. Setting false clears only the flag,
			// and any suffix already in MetricsId stays.
			if(value == m_is_full_moon_mode) { return; }
			if (value) { MetricsId = MetricsId + FULL_MOON_METRICS_ID_SUFFIX; }
			m_is_full_moon_mode = value;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		DefaultCallbackRegistry.Instance.register_callback("HauntedItemTypePrize.SpawnPrizeHidden",
			new CallbackRegistryDelegate(spawn_prize_hidden));
	}

	private void spawn_prize_hidden(int index_in, GameObject object_in)
	{
		// Bitwise test: a prize with neither the Rare nor the SuperRare flag spawns normally.
		if ((this.Rarity & (Rarity.Rare | Rarity.SuperRare)) == 0) { return; }
		toggle_collision_and_visbility(false);
		play_effect_then_activate_method(PrizeEventEffectType.Spawn,
			toggle_collision_and_visbility, new object[] { true });
	}

	public void toggle_collision_and_visbility(object[] parameters)
	{
		// This object[] overload serves as the effect callback; any argument count other than one
		// is ignored.
		if(parameters.Length != 1) { return; }
		bool toggle_on = Convert.ToBoolean(parameters[0]);
		toggle_collision_and_visbility(toggle_on);
	}

	private void toggle_collision_and_visbility(bool toggle_state)
	{
		Rigidbody prize_rigidbody = gameObject.GetComponent<Rigidbody>();
		if (prize_rigidbody)
		{
			prize_rigidbody.useGravity = toggle_state;
			// The prize is kinematic while hidden, so physics does not move it.
			prize_rigidbody.isKinematic = !toggle_state;
		}

		Renderer prize_renderer = gameObject.GetComponent<Renderer>();
		if (prize_renderer)
		{
			prize_renderer.enabled = toggle_state;
		}
	}
}
