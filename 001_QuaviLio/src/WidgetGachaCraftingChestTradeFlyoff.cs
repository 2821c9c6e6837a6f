/*
 * When a gacha key chest is bought, this widget launches one flyoff per configured entry, each
 * from its own origin toward a shared destination. After the shortest flyoff duration plus an
 * offset, it plays an impact tween and particle effect. Awake subscribes to the purchase and
 * dismiss events and builds the waits once; OnDestroy unsubscribes and hides flyoffs still
 * tracked. Overlapping purchases share one impact: a counter keeps the effects running until the
 * last coroutine's duration ends, and OnDisable resets it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public sealed class WidgetGachaCraftingChestTradeFlyoff : MonoBehaviour
{
	/// <summary>
	/// Keys are the flyoffs this widget showed that have not yet been dismissed; whatever remains
	/// is hidden in OnDestroy.
	/// </summary>
	private readonly Dictionary<FlyoffBase, bool> m_active_flyoffs = new Dictionary<FlyoffBase, bool> ();

	[SerializeField] private FlyoffData[] m_flyoff_data = null;
	[SerializeField] private Transform m_destination = null;
	[SerializeField] private UITweener m_tween_impact = null;
	[SerializeField] private ParticleSystem m_fx_impact = null;
	[SerializeField] private float m_impact_delay_offset = 0.0f;
	[SerializeField, Range (0.0f, 10.0f)] private float m_base_impact_duration = 0.2f;
	/// <summary>
	/// Built once in calculate_yields and reused by every trigger_fx run.
	/// </summary>
	private WaitForSeconds m_impact_delay = null;
	private WaitForSeconds m_impact_duration = null;
	/// <summary>
	/// Number of trigger_fx coroutines currently in their impact phase.
	/// </summary>
	private int m_num_active_impacts = 0;

	private void Awake ()
	{
		CraftingChestManager.on_chest_purchased_event += on_chest_purchased_listener;
		FlyoffBase.s_on_dismiss_event += on_flyoff_dismiss_listener;
		calculate_yields ();
	}
	private void calculate_yields ()
	{
		// Starts at infinity so Min keeps the shortest duration; for example, durations 0.8 and
		// 1.2 with an offset of 0.1 give a 0.9 s wait.
		float delay_to_final = float.PositiveInfinity;
		for (int i = 0; i < m_flyoff_data.Length; ++i)
		{
			delay_to_final = Mathf.Min (delay_to_final, MonoBehaviourSingleton<FlyoffManager>.Instance.get_flyoff_duration (m_flyoff_data [i].ResourceID));
		}
		m_impact_delay = new WaitForSeconds (delay_to_final + m_impact_delay_offset);
		m_impact_duration = new WaitForSeconds (m_base_impact_duration);
	}
	private void OnDestroy ()
	{
		CraftingChestManager.on_chest_purchased_event -= on_chest_purchased_listener;
		FlyoffBase.s_on_dismiss_event -= on_flyoff_dismiss_listener;
		// The dismiss listener is already removed, so any flyoff still tracked is hidden here.
		foreach (KeyValuePair<FlyoffBase, bool> item in m_active_flyoffs)
		{
			item.Key.gameObject.SetActive (false);
		}
		m_active_flyoffs.Clear ();
	}
	private void OnDisable ()
	{
		// Resetting the counter means a later impact starts counting from zero.
		m_num_active_impacts = 0;
		TweenHelper.Stop (m_tween_impact);
		m_fx_impact.Stop ();
	}

	private void on_chest_purchased_listener (CraftingChestManager.CraftingChestType chest_type)
	{
		// With an empty data array, the purchase is ignored, so the infinite delay from
		// calculate_yields is never awaited.
		if (chest_type != CraftingChestManager.CraftingChestType.GachaKeyChest || m_flyoff_data.Length <= 0)
		{
			// if this is not a gacha key chest, skip
			return;
		}
		// One options object serves every entry; only the origin and sprite change per flyoff.
		Choreography.Options options = new Choreography.Options ()
		{
			BezierOptions = new BezierPath.Options ()
			{
				End = m_destination,
				IsEndMoving = true
			}
		};
		FlyoffData chest_item_data;
		for (int i = 0; i < m_flyoff_data.Length; ++i)
		{
			chest_item_data = m_flyoff_data [i];
			options.ChoreographyOrigin = chest_item_data.Origin;
			options.SpriteName = chest_item_data.Sprite.spriteName;
			// The flyoff returned by show_flyoff is recorded so OnDestroy can hide it if it has
			// not been dismissed.
			m_active_flyoffs [MonoBehaviourSingleton<FlyoffManager>.Instance.show_flyoff (chest_item_data.ResourceID, options)] = true;
		}
		StartCoroutine (trigger_fx ());
	}
	private void on_flyoff_dismiss_listener (FlyoffBase flyoff)
	{
		m_active_flyoffs.Remove (flyoff);
	}

	private IEnumerator trigger_fx ()
	{
		// Timed to the fastest flyoff, so the impact plays as the first one arrives.
		yield return m_impact_delay;   // wait for flyoffs to approach impact location

		m_tween_impact.PlayForward ();
		m_fx_impact.Play ();
		m_num_active_impacts++;

		yield return m_impact_duration;

		m_num_active_impacts--;
		// Only the last overlapping impact stops the effects: after two purchases 0.1 s apart, the
		// first finish drops the count from 2 to 1 and the effects keep playing.
		if (m_num_active_impacts == 0)
		{
			TweenHelper.Stop (m_tween_impact);
			m_fx_impact.Stop ();
		}
	}

	[Serializable]
	public sealed class FlyoffData
	{
		public ResourceID ResourceID;
		public Transform Origin;
		public UISprite Sprite;
	}
}
