/*
 * Asks the grid to lay out its children again whenever an offer is activated, from Awake until
 * OnDestroy.
 */
using UnityEngine;

public class WidgetSpecialOfferPacks : MonoBehaviour
{
	[SerializeField] private UIGrid m_grid = null;

	private void Awake ()
	{
		OfferPackManager.on_offer_activated_event += on_offer_activated_listener;
	}

	private void OnDestroy ()
	{
		OfferPackManager.on_offer_activated_event -= on_offer_activated_listener;
	}
	private void on_offer_activated_listener ()
	{
		// With no grid assigned, the event is ignored.
		if (m_grid != null)
		{
			m_grid.repositionNow = true;
		}
	}
}
