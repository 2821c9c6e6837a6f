using System;
using UnityEngine;

/// <summary>
/// A ladder of offers for one product at rising prices (m_offers, cheapest first). The game names the product by
/// its DefaultOffer; CurrentIndex, kept in the save, says which rung is sold now. Price points of one group move
/// together.
/// </summary>
[Serializable]
public class IAPPricePoint
{
	private const string CURRENT_INDEX_SAVE_KEY = "IAPPricePoint.{0}.CurrentIndex";

	[SerializeField] private string m_name = string.Empty;
	[SerializeField] private string m_group_id = string.Empty;
	[SerializeField] private string m_default_offer = string.Empty;
	[SerializeField] private int m_default_index = 0;
	[SerializeField] private string[] m_offers = new string[0];

	/// <summary>
	/// The price point's name (its save key).
	/// </summary>
	public string Name
	{
		get { return m_name; }
	}

	/// <summary>
	/// The group it moves with.
	/// </summary>
	public string GroupID
	{
		get { return m_group_id; }
	}

	/// <summary>
	/// The offer name by which the game asks for this product.
	/// </summary>
	public string DefaultOffer
	{
		get { return m_default_offer; }
	}

	/// <summary>
	/// The rung sold now, within the ladder; starts at the default rung.
	/// </summary>
	public int CurrentIndex
	{
		get { return clamp(SaveSystem.get_int(string.Format(CURRENT_INDEX_SAVE_KEY, m_name), m_default_index)); }
		private set { SaveSystem.set_int(string.Format(CURRENT_INDEX_SAVE_KEY, m_name), clamp(value)); }
	}

	/// <summary>
	/// The name of the offer sold now, null when the ladder is empty.
	/// </summary>
	public string CurrentOffer
	{
		get { return (m_offers == null || m_offers.Length == 0) ? null : m_offers[CurrentIndex]; }
	}

	/// <summary>
	/// Moves the rung by the given steps (positive: dearer), stopping at either end.
	/// </summary>
	public void move(int steps)
	{
		CurrentIndex = CurrentIndex + steps;
	}

	private int clamp(int index)
	{
		int last = (m_offers == null || m_offers.Length == 0) ? 0 : m_offers.Length - 1;
		return Mathf.Clamp(index, 0, last);
	}
}
