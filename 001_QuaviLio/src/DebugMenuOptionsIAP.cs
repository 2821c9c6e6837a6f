/*
 * Builds the in-app purchase section of the debug menu, with submenus for offer packs, themed
 * sales, boost sales and price point groups. Each menu method creates a DebugMenuFunction, fills
 * it with labelled entries through insert and passes it to
 * DebugMenuDisplay.Instance.open_sub_menu. An entry with a null action is a status line whose text
 * is fixed when the menu is built. Other entries either change state on a manager singleton or
 * call another menu method to open a deeper submenu. No state is kept in this class; everything
 * shown is read from the managers, the packs and their offers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[DebugMenuMainFunctionClass]
public static class DebugMenuOptionsIAP
{
	/// <summary>
	/// Tagged as a main debug menu function labelled "[IAP]"; every other menu in this class is
	/// reached only through entries inserted here or below.
	/// </summary>
	[DebugMenuMainFunction("[IAP]", 7)]
	private static void debug_menu_items()
	{
		// Each menu here passes its own builder method as the Action, so the menu can be rebuilt
		// by that same method. Labels are computed once, when the method runs, so a label shows
		// the value read at build time.
		DebugMenuFunction debugMenuFunction = new DebugMenuFunction(new Action(DebugMenuOptionsIAP.debug_menu_items), -1f, null);
		debugMenuFunction.insert("[Offer Packs]", new Action(DebugMenuOptionsIAP.offer_pack_menu), -1, null);
		debugMenuFunction.insert("Consume All Entitlements", delegate()
		{
		}, -1, null);
		// string.Format turns the boolean into "True" or "False"; the null action makes this a
		// read-only line.
		debugMenuFunction.insert(string.Format("IAPReadyForPurchase: {0}", IAPManager.Instance.ReadyForPurchases), null, -1, null);
		// The toggle flips the flag, but this label keeps the value read when the menu was built.
		debugMenuFunction.insert("HideRemoveAds: " + MonoBehaviourSingleton<ShopManager>.Instance.HideRemoveAdsIcons, delegate()
		{
			MonoBehaviourSingleton<ShopManager>.Instance.HideRemoveAdsIcons = !MonoBehaviourSingleton<ShopManager>.Instance.HideRemoveAdsIcons;
		}, -1, null);
		debugMenuFunction.insert("RemoveAdsPurchased: " + IAPOfferActionRemoveAds.HasPurchased, null, -1, null);
		debugMenuFunction.insert("MadePurchaseEver: " + IAPManager.Instance.MadePurchaseEver, null, -1, null);
		debugMenuFunction.insert("OnBoard State: " + MonoBehaviourSingleton<ShopSaleManager>.Instance.CurrentOnBoardState.ToString(), null, -1, null);
		// Goes through apply_remove_ads_effect_debug, which only unlocks remove-ads in debug
		// builds.
		debugMenuFunction.insert("Purchase Remove Ads", delegate()
		{
			DebugMenuOptionsIAP.apply_remove_ads_effect_debug();
		}, -1, null);
		debugMenuFunction.insert("Restore Ads", delegate()
		{
		}, -1, null);
		debugMenuFunction.insert("Shop Sale: " + (MonoBehaviourSingleton<ShopSaleManager>.Instance.IsAnySaleActive ? "Active" : "Inactive"), delegate()
		{
			if (MonoBehaviourSingleton<ShopSaleManager>.Instance.IsAnySaleActive)
			{
			}
		}, -1, null);
		debugMenuFunction.insert("IsThemeSaleActive: " + MonoBehaviourSingleton<ShopSaleManager>.Instance.IsThemedSaleActive, null, -1, null);
		debugMenuFunction.insert("IsDiscountSaleActive: " + MonoBehaviourSingleton<ShopSaleManager>.Instance.IsDiscountSaleActive, null, -1, null);
		debugMenuFunction.insert("[Themed Sales]", new Action(DebugMenuOptionsIAP.themed_sale_menu), -1, null);
		debugMenuFunction.insert("[Boost Sales]", new Action(DebugMenuOptionsIAP.boosts_sale_menu), -1, null);
		debugMenuFunction.insert("[Price Point Info]", new Action(DebugMenuOptionsIAP.price_point_info_menu), -1, null);
		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFunction);
	}

	private static void offer_pack_menu()
	{
		// The 0.5f passed here and in the pack submenus differs from the -1f the other menus pass;
		// it goes to DebugMenuFunction unchanged.
		DebugMenuFunction debugMenuFunction = new DebugMenuFunction(new Action(DebugMenuOptionsIAP.offer_pack_menu), 0.5f, null);
		debugMenuFunction.insert("GroupPacksEnabled: " + OfferPackManager.GroupOffersEnabled.ToString(), delegate()
		{
			OfferPackManager.GroupOffersEnabled = !OfferPackManager.GroupOffersEnabled;
		}, -1, null);
		// CurrentPack is a Unity object, so the overloaded == also treats a destroyed pack as null
		// and the line shows "None".
		debugMenuFunction.insert("Current: " + ((!(MonoBehaviourSingleton<OfferPackManager>.Instance.CurrentPack == null)) ? MonoBehaviourSingleton<OfferPackManager>.Instance.CurrentPack.name : "None"), null, -1, null);
		if (MonoBehaviourSingleton<OfferPackManager>.Instance.CurrentPack != null)
		{
			debugMenuFunction.insert(" Title: " + MonoBehaviourSingleton<OfferPackManager>.Instance.CurrentPack.Title, null, -1, null);
		}
		// Lists every pack except DefaultShopPack, which gets no submenu entry.
		for (int i = 0; i < MonoBehaviourSingleton<OfferPackManager>.Instance.Packs.Length; i++)
		{
			// The copy into the loop-local pack matters: the loop counter i is shared by every
			// iteration, but each lambda below captures its own pack. Reading Packs[i] inside the
			// lambda would use i's final value, which equals Packs.Length, and would go out of
			// range.
			OfferPackBase pack = MonoBehaviourSingleton<OfferPackManager>.Instance.Packs[i];
			if (pack != MonoBehaviourSingleton<OfferPackManager>.Instance.DefaultShopPack)
			{
				debugMenuFunction.insert("[" + pack.name + "]", delegate()
				{
					DebugMenuOptionsIAP.specific_offer_pack_menu(pack);
				}, -1, null);
			}
		}
		debugMenuFunction.insert("Deactivate Current Pack", delegate()
		{
			MonoBehaviourSingleton<OfferPackManager>.Instance.deactivate_current_pack();
		}, -1, null);
		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFunction);
	}

	private static void specific_offer_pack_menu(OfferPackBase pack)
	{
		// The rebuild delegate captures pack, so rebuilding reopens the menu for the same pack;
		// the string names this menu.
		DebugMenuFunction debugMenuFunction = new DebugMenuFunction(delegate()
		{
			DebugMenuOptionsIAP.specific_offer_pack_menu(pack);
		}, 0.5f, "specific_offer_pack_menu");
		debugMenuFunction.insert("Title: " + pack.Title, null, -1, null);
		debugMenuFunction.insert("Status: " + pack.Status, null, -1, null);
		debugMenuFunction.insert("Show Now", delegate()
		{
			// Any coroutines the pack has running are stopped before it is activated with the
			// reason "Show (Debug)".
			pack.StopAllCoroutines();
			MonoBehaviourSingleton<OfferPackManager>.Instance.activate_pack(pack, "Show (Debug)");
		}, -1, null);
		// Each offer gets an entry that opens its own detail menu. The foreach variable is a fresh
		// variable on each pass, so each lambda keeps its own offer.
		foreach (OfferPackIAPElement offer in pack.OfferPackIAPElements)
		{
			string text = offer.OfferName;
			debugMenuFunction.insert(string.Format("[{0}]", text), delegate()
			{
				DebugMenuOptionsIAP.specific_offer_pack_iap_menu(pack, offer);
			}, -1, null);
		}
		debugMenuFunction.insert("AllSoldOut: " + pack.AllSoldOut, null, -1, null);
		debugMenuFunction.insert(string.Format("IsPackDependancyMet: {0}", pack.IsPackDependancyMet), null, -1, null);
		debugMenuFunction.insert(string.Format("IsOnBoardingReqsMet: {0}", pack.IsOnBoardingRequirementMet), null, -1, null);
		debugMenuFunction.insert(string.Format("IsActivationReqsMet: {0}", pack.IsActivationRequirementMet), null, -1, null);
		// One read-only line is added for each message in RequirementsDebugInfo.
		foreach (string message in pack.RequirementsDebugInfo)
		{
			debugMenuFunction.insert(message, null, -1, null);
		}
		debugMenuFunction.insert(string.Format("StartDate: {0}", pack.StartDate), null, -1, null);
		debugMenuFunction.insert(string.Format("ExpireDate: {0}", pack.ExpireDate), null, -1, null);
		debugMenuFunction.insert(string.Format("DefaultDuration: {0}", pack.DefaultDuration), null, -1, null);
		debugMenuFunction.insert(string.Format("NextActivation: {0}", pack.NextActivationDate), null, -1, null);
		debugMenuFunction.insert("ForceActivate in 1 minute", delegate()
		{
		}, -1, null);
		debugMenuFunction.insert("ForceActivate in 6 seconds", delegate()
		{
		}, -1, null);
		debugMenuFunction.insert("ForceExpire in 1 minute", delegate()
		{
		}, -1, null);
		debugMenuFunction.insert("ForceExpire in 6 seconds", delegate()
		{
		}, -1, null);
		debugMenuFunction.insert("Set as Expired", delegate()
		{
		}, -1, null);
		debugMenuFunction.insert(string.Format("Times Activated: {0}", pack.TimesActivated), null, -1, null);
		debugMenuFunction.insert(string.Format("Times Purchased: {0}", pack.TimesPurchased), null, -1, null);
		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFunction);
	}

	private static void specific_offer_pack_iap_menu(OfferPackBase pack, OfferPackIAPElement iap_element)
	{
		// Both the pack and the offer element are captured, so a rebuild shows the same pair.
		DebugMenuFunction debugMenuFunction = new DebugMenuFunction(delegate()
		{
			DebugMenuOptionsIAP.specific_offer_pack_iap_menu(pack, iap_element);
		}, 0.5f, "specific_offer_pack_iap_menu");
		debugMenuFunction.insert("Pack Title: " + pack.Title, null, -1, null);
		debugMenuFunction.insert("Offer Name: " + iap_element.OfferName, null, -1, null);
		debugMenuFunction.insert("PriceText: " + iap_element.PriceText, null, -1, null);
		debugMenuFunction.insert("Quick Purchase", delegate()
		{
			// Starts a real purchase flow for this element, reported with ShopScreen as the
			// purchase source.
			iap_element.purchase(IAPPurchaseSource.ShopScreen);
		}, -1, null);
		debugMenuFunction.insert("CanRepeatPurchase: " + iap_element.CanRepeatPurchase, null, -1, null);
		debugMenuFunction.insert("CanUseDecoyOffer: " + iap_element.CanUseDecoyOffer, null, -1, null);
		// The decoy name line is added only when CanUseDecoyOffer is true at build time.
		if (iap_element.CanUseDecoyOffer)
		{
			debugMenuFunction.insert("DecoyOfferName: " + iap_element.DecoyOfferName, null, -1, null);
		}
		debugMenuFunction.insert("TimesPurchased: " + iap_element.TimesPurchased, null, -1, null);
		debugMenuFunction.insert("IsDefaultOffer: " + iap_element.IsDefaultOffer, null, -1, null);
		debugMenuFunction.insert("Position: " + iap_element.Position, null, -1, null);
		debugMenuFunction.insert("IsEnabled: " + iap_element.IsEnabled, null, -1, null);
		debugMenuFunction.insert("IsSoldOut: " + iap_element.IsSoldOut, null, -1, null);
		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFunction);
	}

	private static void themed_sale_menu()
	{
		DebugMenuFunction debugMenuFunction = new DebugMenuFunction(new Action(DebugMenuOptionsIAP.themed_sale_menu), -1f, null);
		// The toggle flips the flag and then calls try_to_activate_theme_sale, so the change is
		// applied at once.
		debugMenuFunction.insert("Theme Sales: " + ((!MonoBehaviourSingleton<ShopSaleManager>.Instance.IsThemedSaleEnabled) ? "Disabled" : "Enabled"), delegate()
		{
			MonoBehaviourSingleton<ShopSaleManager>.Instance.IsThemedSaleEnabled = !MonoBehaviourSingleton<ShopSaleManager>.Instance.IsThemedSaleEnabled;
			MonoBehaviourSingleton<ShopSaleManager>.Instance.try_to_activate_theme_sale();
		}, -1, null);
		debugMenuFunction.insert("Theme Type: " + MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleShopType.ToString(), delegate()
		{
			// Cycles to whatever get_next(false) returns, except that TreeOfSaving is skipped and
			// PermanentCoins is used in its place. This toggle therefore never selects
			// TreeOfSaving.
			MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleShopType = ((MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleShopType.get_next(false) != ShopSaleManager.ShopThemeType.TreeOfSaving) ? MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleShopType.get_next(false) : ShopSaleManager.ShopThemeType.PermanentCoins);
			// Activation is attempted again so the sale is evaluated with the new theme type.
			MonoBehaviourSingleton<ShopSaleManager>.Instance.try_to_activate_theme_sale();
		}, -1, null);
		debugMenuFunction.insert("Start Date: " + MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleStartDate.ToString(), null, -1, null);
		debugMenuFunction.insert("End Date:   " + MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleEndDate.ToString(), null, -1, null);
		debugMenuFunction.insert("Set Date Range to Today", delegate()
		{
			// The start is today's date and the end is now plus TimeSpan(0, 1, 0), which is one
			// minute. For example, at 14:30 the window runs from midnight to 14:31, giving a sale
			// that ends about a minute later.
			MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleStartDate = GCDateTime.Today;
			MonoBehaviourSingleton<ShopSaleManager>.Instance.ThemedSaleEndDate = GCDateTime.Now.Add(new TimeSpan(0, 1, 0));
			// Activation is attempted right after the dates are set, so the new window takes
			// effect.
			MonoBehaviourSingleton<ShopSaleManager>.Instance.try_to_activate_theme_sale();
		}, -1, null);
		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFunction);
	}

	private static void boosts_sale_menu()
	{
		DebugMenuFunction debugMenuFunction = new DebugMenuFunction(new Action(DebugMenuOptionsIAP.boosts_sale_menu), -1f, null);
		// Flips IsEnabled without calling try_to_activate; the date-range entry below is the one
		// that calls it.
		debugMenuFunction.insert("Boost Sale Enabled: " + MonoBehaviourSingleton<BonusItemsSale>.Instance.IsEnabled, delegate()
		{
			MonoBehaviourSingleton<BonusItemsSale>.Instance.IsEnabled = !MonoBehaviourSingleton<BonusItemsSale>.Instance.IsEnabled;
		}, -1, null);
		debugMenuFunction.insert("Sale Percentage: " + MonoBehaviourSingleton<BonusItemsSale>.Instance.BoostSalePercentage.ToString(), null, -1, null);
		debugMenuFunction.insert("Start Date: " + MonoBehaviourSingleton<BonusItemsSale>.Instance.StartDate.ToString(), null, -1, null);
		debugMenuFunction.insert("End Date:   " + MonoBehaviourSingleton<BonusItemsSale>.Instance.EndDate.ToString(), null, -1, null);
		debugMenuFunction.insert("Set Date Range to Today", delegate()
		{
			MonoBehaviourSingleton<BonusItemsSale>.Instance.StartDate = GCDateTime.Today;
			// TimeSpan(23, 59, 59) added to today's midnight gives 23:59:59 of the same day, so
			// the window covers the whole current day.
			MonoBehaviourSingleton<BonusItemsSale>.Instance.EndDate = GCDateTime.Today.Add(new TimeSpan(23, 59, 59));
			MonoBehaviourSingleton<BonusItemsSale>.Instance.try_to_activate();
		}, -1, null);
		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFunction);
	}

	private static void price_point_info_menu()
	{
		DebugMenuFunction debugMenuFunction = new DebugMenuFunction(new Action(DebugMenuOptionsIAP.price_point_info_menu), -1f, null);
		debugMenuFunction.insert(string.Format("Enabled: {0}", MonoBehaviourSingleton<IAPPricePointManager>.Instance.Enabled), delegate()
		{
			MonoBehaviourSingleton<IAPPricePointManager>.Instance.Enabled = !MonoBehaviourSingleton<IAPPricePointManager>.Instance.Enabled;
		}, -1, null);
		// One entry is added for each price point group, with the group ID as its label.
		foreach (KeyValuePair<string, List<IAPPricePoint>> groupIDsToPricePointList in MonoBehaviourSingleton<IAPPricePointManager>.Instance.GroupIDsToPricePointList)
		{
			// The key and value are copied into loop-local variables so each entry's lambda keeps
			// its own group.
			string group_id = groupIDsToPricePointList.Key;
			List<IAPPricePoint> price_points = groupIDsToPricePointList.Value;
			debugMenuFunction.insert(group_id, delegate()
			{
				DebugMenuOptionsIAP.price_point_group_menu(group_id, price_points);
			}, -1, null);
		}
		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFunction);
	}

	private static void price_point_group_menu(string group_id, List<IAPPricePoint> price_points)
	{
		DebugMenuFunction debugMenuFunction = new DebugMenuFunction(delegate()
		{
			DebugMenuOptionsIAP.price_point_group_menu(group_id, price_points);
		}, -1f, "price_point_group_menu");
		foreach (IAPPricePoint iappricePoint in price_points)
		{
			// Each price point is shown with its name and its current index.
			debugMenuFunction.insert(string.Format("{0}: index {1}", iappricePoint.Name, iappricePoint.CurrentIndex), null, -1, null);
		}
		// This guard matters because price_points[0] below would throw on an empty list; the move
		// entries appear only for a group with at least one price point.
		if (price_points.Count > 0)
		{
			debugMenuFunction.insert("Move Group Up", delegate()
			{
				// The first price point's DefaultOffer stands for the whole group; +1 is passed to
				// move_price_point here and -1 below.
				MonoBehaviourSingleton<IAPPricePointManager>.Instance.move_price_point(price_points[0].DefaultOffer, 1);
			}, -1, null);
			debugMenuFunction.insert("Move Group Down", delegate()
			{
				MonoBehaviourSingleton<IAPPricePointManager>.Instance.move_price_point(price_points[0].DefaultOffer, -1);
			}, -1, null);
		}
		DebugMenuDisplay.Instance.open_sub_menu(debugMenuFunction);
	}

	private static void apply_remove_ads_effect_debug()
	{
		// Outside a debug build this returns without doing anything; Debug.isDebugBuild is true in
		// the editor and in development builds.
		if (!Debug.isDebugBuild)
		{
			return;
		}
		// Unlocks the remove-ads effect directly, without going through a store purchase.
		IAPOfferActionRemoveAds.unlock();
	}
}
