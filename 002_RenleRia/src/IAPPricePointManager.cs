using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sells some products at a price that moves with the player's behaviour: each price point (set in the scene) is a
/// ladder of offers, and move_price_point moves a whole group of them up or down. While disabled, the game sells
/// the plain offers.
/// </summary>
public class IAPPricePointManager : MonoBehaviourSingleton<IAPPricePointManager>
{
	[SerializeField] private bool m_enabled = true;
	[SerializeField] private IAPPricePoint[] m_price_points = new IAPPricePoint[0];

	private Dictionary<string, List<IAPPricePoint>> m_group_ids_to_price_point_list = null;

	/// <summary>
	/// Raised with the price point asked to move, after its group moved.
	/// </summary>
	public static event Action<IAPPricePoint> on_price_point_group_updated;

	/// <summary>
	/// Whether get_current_price_point_offer answers; false makes the game sell the plain offers.
	/// </summary>
	public bool Enabled
	{
		get { return m_enabled; }
		set { m_enabled = value; }
	}

	/// <summary>
	/// The price points by group id.
	/// </summary>
	public Dictionary<string, List<IAPPricePoint>> GroupIDsToPricePointList
	{
		get
		{
			if (m_group_ids_to_price_point_list == null)
			{
				m_group_ids_to_price_point_list = new Dictionary<string, List<IAPPricePoint>>();
				foreach (IAPPricePoint price_point in m_price_points ?? new IAPPricePoint[0])
				{
					string group_id = price_point.GroupID ?? string.Empty;
					List<IAPPricePoint> list;
					if (!m_group_ids_to_price_point_list.TryGetValue(group_id, out list))
					{
						list = new List<IAPPricePoint>();
						m_group_ids_to_price_point_list.Add(group_id, list);
					}

					list.Add(price_point);
				}
			}

			return m_group_ids_to_price_point_list;
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// The offer sold now for the product the game knows by default_offer_name; null when disabled, when no price
	/// point has that default offer, or when its current offer is unknown to IAPManager.
	/// </summary>
	public IAPOffer get_current_price_point_offer(string default_offer_name)
	{
		if (!m_enabled)
		{
			return null;
		}

		IAPPricePoint price_point = find(default_offer_name);
		if (price_point == null || price_point.CurrentOffer == null)
		{
			return null;
		}

		return IAPManager.Instance.get_offer_by_name(price_point.CurrentOffer);
	}

	/// <summary>
	/// Moves every price point of the group of the product known by default_offer_name by the given steps
	/// (positive: dearer), each stopping at its ends, then raises on_price_point_group_updated; does nothing for an
	/// unknown product.
	/// </summary>
	public void move_price_point(string default_offer_name, int steps)
	{
		IAPPricePoint price_point = find(default_offer_name);
		if (price_point == null)
		{
			return;
		}

		foreach (IAPPricePoint member in GroupIDsToPricePointList[price_point.GroupID ?? string.Empty])
		{
			member.move(steps);
		}

		if (on_price_point_group_updated != null)
		{
			on_price_point_group_updated(price_point);
		}
	}

	private IAPPricePoint find(string default_offer_name)
	{
		if (string.IsNullOrEmpty(default_offer_name))
		{
			return null;
		}

		foreach (IAPPricePoint price_point in m_price_points ?? new IAPPricePoint[0])
		{
			if (price_point.DefaultOffer == default_offer_name)
			{
				return price_point;
			}
		}

		return null;
	}
}
