using UnityEngine;

/// <summary>
/// The settings asset listing the offers the game sells (Resources/IAPOfferCatalog), read by IAPManager.initialize.
/// </summary>
public class IAPOfferCatalog : ScriptableObject
{
	/// <summary>
	/// Where IAPManager loads the catalogue from.
	/// </summary>
	public const string RESOURCE_PATH = "IAPOfferCatalog";

	[SerializeField] private IAPOffer[] m_offers = new IAPOffer[0];
	[SerializeField] private string[] m_sales = new string[0];

	/// <summary>
	/// The offers, in the catalogue's order.
	/// </summary>
	public IAPOffer[] Offers
	{
		get { return m_offers ?? new IAPOffer[0]; }
	}

	/// <summary>
	/// The names (IAPSaleName) of the sales that may run, in order of precedence.
	/// </summary>
	public string[] Sales
	{
		get { return m_sales ?? new string[0]; }
	}
}
