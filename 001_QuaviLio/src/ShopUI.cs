using System.Linq;

using UnityEngine;

/// <summary>
/// Keeps shop scroll lists consistent and hides the banner ad while the shop is open.
/// </summary>
public class ShopUI : MonoBehaviour
{
	#region Unity events

	void Awake()
	{
		// subscribe to the grids' and tables' reposition events and reset the scrollview

		var grids = GetComponentsInChildren<UIGrid>(true);
		for (var i = 0; i < grids.Length; ++i)
		{
			if(grids[i] != null)
			{
				grids[i].onReposition += on_reposition_listener;
			}
		}

		var tables = GetComponentsInChildren<UITable>(true);
		for (var i = 0; i < tables.Length; ++i)
		{
			if(tables[i] != null)
			{
				tables[i].onReposition += on_reposition_listener;
			}
		}

	}

	void on_reposition_listener()
	{
		// stop the scrollview from automatically moving to where it was on the grid
		// since it may not have been correct - i.e. items may have been added later
		var scrollview = GetComponentInChildren<UIScrollView>();
		if (scrollview != null)
		{
			// Items may be added after layout, so the remembered scroll offset could point to the
			// wrong place.
			scrollview.ResetPosition();
		}
	}

	void OnEnable()
	{
		// The banner is hidden while the shop is shown and restored in OnDisable; these two must
		// stay paired.
		MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.disable_banner();
		// reposition the grids and tables on enable so they are updated
		var grids = GetComponentsInChildren<UIGrid>(true);
		for (var i = 0; i < grids.Length; ++i)
		{
			if(grids[i] != null)
			{
				grids[i].Reposition();
			}
		}

		var tables = GetComponentsInChildren<UITable>(true);
		for (var i = 0; i < tables.Length; ++i)
		{
			if(tables[i] != null)
			{
				tables[i].Reposition();
			}
		}
	}

	void OnDisable()
	{
		MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner(false);
	}

	#endregion
}
