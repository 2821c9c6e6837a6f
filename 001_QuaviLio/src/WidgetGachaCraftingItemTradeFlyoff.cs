/*
 * When a gacha-for-item trade matches its treasure type, this widget sends up to
 * m_max_flyoffs_per_resource trade flyoffs, staggered by m_delay_between_flyoffs, from the trade
 * origin to the destination. After the trade flyoff duration plus an offset, it shows a "+N"
 * reward flyoff and plays the impact tween and particles. The impact lasts longer as more flyoffs
 * are sent, so it runs until the last staggered one lands. Awake subscribes to the trade and
 * dismiss events and builds the waits once; OnDestroy unsubscribes and hides tracked flyoffs. A
 * shared counter keeps overlapping impacts alive until the last ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class WidgetGachaCraftingItemTradeFlyoff : MonoBehaviour
{
	/// <summary>
	/// Keys are trade flyoffs shown and not yet dismissed; the reward flyoff is not tracked here.
	/// </summary>
	private readonly Dictionary<FlyoffBase, bool> m_active_flyoffs = new Dictionary<FlyoffBase, bool> ();

	[SerializeField] private KompuGacha.Treasure m_treasure_type;
	[SerializeField] private ResourceID m_trade_resource_id;
	[SerializeField] private UISprite m_trade_sprite = null;
	[SerializeField] private Transform m_trade_origin = null;
	[SerializeField] private Transform m_trade_destination = null;
	[SerializeField] private ResourceID m_reward_resource_id;
	[SerializeField] private Transform m_reward_origin = null;
	[SerializeField] private Vector3 m_reward_offset = Vector3.zero;
	[SerializeField] private UITweener m_tween_impact = null;
	[SerializeField] private ParticleSystem m_fx_impact = null;
	[SerializeField] private float m_impact_delay_offset = 0.0f;
	[SerializeField, Range (0.0f, 10.0f)] private float m_base_impact_duration = 0.2f;
	[SerializeField, Range (0, 20)] private int m_max_flyoffs_per_resource = 5;
	[SerializeField, Range (0.0f, 10.0f)] private float m_delay_between_flyoffs = 0.2f;
	private WaitForSeconds m_impact_delay = null;
	/// <summary>
	/// Indexed by flyoff count, from 0 to m_max_flyoffs_per_resource.
	/// </summary>
	private WaitForSeconds[] m_impact_duration_by_item_count = null;
	private int m_num_active_impacts = 0;

	private void Awake ()
	{
		CraftingManager.on_trade_gacha_for_item_event += on_trade_gacha_for_item_listener;
		FlyoffBase.s_on_dismiss_event += on_flyoff_dismiss_listener;
		calculate_yields ();
	}
	private void calculate_yields ()
	{
		// Based on a single trade flyoff's duration, so the impact begins when the first flyoff
		// arrives.
		m_impact_delay = new WaitForSeconds (MonoBehaviourSingleton<FlyoffManager>.Instance.get_flyoff_duration (m_trade_resource_id) + m_impact_delay_offset);
		m_impact_duration_by_item_count = new WaitForSeconds[m_max_flyoffs_per_resource + 1];
		// Index 0 stays null, so a trade_amount of 0 yields null and the impact lasts one frame.
		// With a base of 0.2 and a delay of 0.2, a count of 1 gives 0.2 s and a count of 3 gives
		// 0.6 s.
		for (int i = 1; i < m_impact_duration_by_item_count.Length; ++i)
		{
			m_impact_duration_by_item_count [i] = new WaitForSeconds (m_base_impact_duration + m_delay_between_flyoffs * (i - 1));
		}
	}
	private void OnDestroy ()
	{
		CraftingManager.on_trade_gacha_for_item_event -= on_trade_gacha_for_item_listener;
		FlyoffBase.s_on_dismiss_event -= on_flyoff_dismiss_listener;
		foreach (KeyValuePair<FlyoffBase, bool> item in m_active_flyoffs)
		{
			item.Key.gameObject.SetActive (false);
		}
		m_active_flyoffs.Clear ();
	}
	private void OnDisable ()
	{
		m_num_active_impacts = 0;
		TweenHelper.Stop (m_tween_impact);
		m_fx_impact.Stop ();
	}

	private void on_trade_gacha_for_item_listener (KompuGacha.Treasure treasure_type, int trade_amount, int reward_amount)
	{
		if (treasure_type != m_treasure_type)
		{
			// if the treasure type does not match this widget's, skip
			return;
		}
		Choreography.Options options = new Choreography.Options ()
		{
			BezierOptions = new BezierPath.Options ()
			{
				End = m_trade_destination,
				IsEndMoving = true
			},
			ChoreographyOrigin = m_trade_origin,
			SpriteName = m_trade_sprite.spriteName
		};
		// Caps the visible count; for example, trading 12 with a maximum of 5 sends 5 flyoffs.
		int num_flyoffs = Mathf.Min (trade_amount, m_max_flyoffs_per_resource);
		for (int i = 0; i < num_flyoffs; ++i)
		{
			m_active_flyoffs [MonoBehaviourSingleton<FlyoffManager>.Instance.show_flyoff (m_trade_resource_id, options)] = true;
			// Each later flyoff starts m_delay_between_flyoffs after the previous one, which is
			// why longer impacts are precomputed for larger counts.
			options.ShowDelay += m_delay_between_flyoffs;
		}
		// The duration is chosen by num_flyoffs so the effect covers the last staggered arrival.
		StartCoroutine (trigger_fx (reward_amount, m_impact_duration_by_item_count [num_flyoffs]));
	}
	private void on_flyoff_dismiss_listener (FlyoffBase flyoff)
	{
		m_active_flyoffs.Remove (flyoff);
	}

	private IEnumerator trigger_fx (int reward_amount, WaitForSeconds impact_duration)
	{
		yield return m_impact_delay;   // wait for flyoffs to approach impact location

		// show reward flyoff
		Choreography.Options flyoff_options = new Choreography.Options ()
		{
			ChoreographyOrigin = m_reward_origin,
			ChoreographyOriginOffset = m_reward_offset,
			Text = string.Format ("+{0}", reward_amount)
		};
		// The reward flyoff uses reward_amount, not the capped trade count, so "+N" shows the full
		// reward.
		MonoBehaviourSingleton<FlyoffManager>.Instance.show_flyoff (m_reward_resource_id, flyoff_options);

		m_tween_impact.PlayForward ();
		m_fx_impact.Play ();
		m_num_active_impacts++;

		yield return impact_duration;

		m_num_active_impacts--;
		// Effects stop only when no other overlapping impact is still running.
		if (m_num_active_impacts == 0)
		{
			TweenHelper.Stop (m_tween_impact);
			m_fx_impact.Stop ();
		}
	}
}
