/*
 * Builds a grouped-list widget from current game state and sends it to the widget service.
 * UpdateHeroWidget checks that the service is available, creates the widget, and fills a "Stats"
 * group with a level/XP entry and a coins entry. It then fills a "Prizes" group with one entry per
 * collection from the manager stored by set_handlers, and passes the assembled Java objects to the
 * service. Each Create helper returns null whenever the service is unavailable. set_handlers must
 * run before UpdateHeroWidget, because the prize loop reads the stored manager.
 */
using UnityEngine;

/// <summary>
/// Handles the HeroWidget for the application.
/// </summary>
public class CoinDozerHeroWidget
{
	private const string iconURLPath = "http://hwdemo.s3.amazonaws.com/";
	private const string item1IconPath = iconURLPath + "Item1.png";
	private const string item2IconPath = iconURLPath + "Item2.png";
	private const string item3IconPath = iconURLPath + "Item3.png";
	
	/// <summary>
	/// Every entry in both groups gets this style, so all entries render alike.
	/// </summary>
	private static readonly GroupedListHeroWidget.VisualStyle VISUAL_STYLE = GroupedListHeroWidget.VisualStyle.CARDS;
	
	/// <summary>
	/// Singleton
	/// </summary>
	/// <value>The instance.</value>
	private static CoinDozerHeroWidget s_instance = null;
	/// <summary>
	/// The instance is created on the first read, and later reads return that same object. The
	/// constructor is public, so separate instances can still be made directly.
	/// </summary>
	public static CoinDozerHeroWidget Instance { get { if (s_instance == null) s_instance = new CoinDozerHeroWidget(); return s_instance; } }
	
	private static CollectionsManager s_collections_manager = null;
	/// <summary>
	/// Stores the manager whose Collections build the Prizes group. The field stays null until this
	/// is called.
	/// </summary>
	public static void set_handlers(CollectionsManager collections_manager)
	{
		s_collections_manager = collections_manager;
	}

	public CoinDozerHeroWidget()
	{
	}
	
	#region Grouped List Hero Widget Helper
		
	// Helper function because the Unity Editor can't find the HeroWidget library.
	private GroupedListHeroWidget CreateGroupedListWidget()
	{
		GroupedListHeroWidget widget = null;
		// This helper and the ones below it all follow the same pattern: return the service-built
		// object when the service is available, and null otherwise.
		if (HeroWidgetServiceWrapper.Instance.IsServiceAvailable())
		{
			widget = HeroWidgetServiceWrapper.Instance.CreateGroupedListHeroWidget();
		}
		return widget;
	}
	private GroupedListHeroWidget.Group CreateGroupedListGroup()
	{
		GroupedListHeroWidget.Group group = null;
		if (HeroWidgetServiceWrapper.Instance.IsServiceAvailable())
		{
			group = HeroWidgetServiceWrapper.Instance.CreateGroupedListGroup();
		}
		return group;
	}
	private GroupedListHeroWidget.GroupList CreateGroupedListGroupList()
	{
		GroupedListHeroWidget.GroupList groupList = null;
		if (HeroWidgetServiceWrapper.Instance.IsServiceAvailable())
		{
			groupList = HeroWidgetServiceWrapper.Instance.CreateGroupedListGroupList();
		}
		return groupList;
	}
	private GroupedListHeroWidget.ListEntry CreateGroupedListListEntry()
	{
		GroupedListHeroWidget.ListEntry listEntry = null;
		if (HeroWidgetServiceWrapper.Instance.IsServiceAvailable())
		{
			listEntry = HeroWidgetServiceWrapper.Instance.CreateGroupedListListEntry();
		}
		return listEntry;
	}
	private GroupedListHeroWidget.ListEntryList CreateGroupedListListEntryList()
	{
		GroupedListHeroWidget.ListEntryList listEntryList = null;
		if (HeroWidgetServiceWrapper.Instance.IsServiceAvailable())
		{
			listEntryList = HeroWidgetServiceWrapper.Instance.CreateGroupedListListEntryList();
		}
		return listEntryList;		
	}	
	#endregion
	
	/// <summary>
	/// Updates the Hero Widget to the current application state.
	/// </summary>
	public void UpdateHeroWidget()
	{
		// Only update the HeroWidget if we are in a HeroWidget compatible environment.
		if (!HeroWidgetServiceWrapper.Instance.IsServiceAvailable())
		{
			// Returning here means no widget objects are built and nothing is sent.
			return;
		}
		
		GroupedListHeroWidget groupedListWidget = CreateGroupedListWidget();
		if (groupedListWidget == null)
		{
			Debug.LogWarning("HeroWidget: could not create GroupedListHeroWidget");
			return;
		}		
		
		GroupedListHeroWidget.GroupList printableGroups = null;
		printableGroups = CreateGroupedListGroupList();
		
        GroupedListHeroWidget.Group group = CreateGroupedListGroup();
        if (group == null)
        {
            Debug.LogWarning("HeroWidget: could not create group");
            return;
        }
        group.SetGroupName("Stats");
		GroupedListHeroWidget.ListEntryList listEntryList1 = CreateGroupedListListEntryList();			
		GroupedListHeroWidget.ListEntry entry1;
		
		// Add XP entry.
		entry1 = CreateGroupedListListEntry();
		entry1.SetContentIntent("XP");
		entry1.SetVisualStyle(VISUAL_STYLE);
		
		// Concatenates the progression values, so level 5 at 40 percent reads "Level 5 (40%)".
		entry1.SetPrimaryText("Level " + MonoBehaviourSingleton<Progression>.Instance.CurrentLevel + " (" + MonoBehaviourSingleton<Progression>.Instance.LevelProgressPercentage + "%)");
		// Shows current XP against the next level's requirement, for example "XP: 120 / 300".
		entry1.SetSecondaryText("XP: " + MonoBehaviourSingleton<Progression>.Instance.CurrentXP + " / " + MonoBehaviourSingleton<Progression>.Instance.NextLevelXPRequirement);
		entry1.SetIcon(1, "http://cdn.example/coindozer/amazon/GoldStar.png");

		listEntryList1.Add(entry1);
		
		// Add Coin entry.
		entry1 = CreateGroupedListListEntry();
		entry1.SetContentIntent("Coins");
		entry1.SetVisualStyle(VISUAL_STYLE);
		
		entry1.SetPrimaryText("Coins: " + MonoBehaviourSingleton<CoinManager>.Instance.PlayerCoins);
		entry1.SetIcon(1, "http://cdn.example/coindozer/amazon/PileOfCoins.png");
		
		listEntryList1.Add(entry1);
		// The group receives the list's Java object rather than the wrapper, so entries must be
		// added before this call.
		group.SetListEntries(listEntryList1.GetAndroidJavaObject());
		
		printableGroups.Add(group);
		
		// Create Prize Entries
		listEntryList1 = CreateGroupedListListEntryList();
		group = CreateGroupedListGroup();
		group.SetGroupName("Prizes");
        foreach (Collection collection in s_collections_manager.Collections)
		{
			entry1 = CreateGroupedListListEntry();
			entry1.SetContentIntent(collection.PrizeLineName);
			entry1.SetVisualStyle(VISUAL_STYLE);
			
			entry1.SetPrimaryText(collection.PrizeLineName);
			// Prize counts at indexes 0 to 3 are labelled Blue, Pink, Yellow and Red, each against
			// the same TierLimit. The newline splits them into two lines, for example "Blue 2 / 10
			// Pink 0 / 10" then "Yellow 1 / 10 Red 0 / 10".
			entry1.SetSecondaryText("Blue " + collection.get_prize_count(0) + " / " + collection.TierLimit
				 + " Pink " + collection.get_prize_count(1) + " / " + collection.TierLimit
				 + "\nYellow " + collection.get_prize_count(2) + " / " + collection.TierLimit
				 + " Red " + collection.get_prize_count(3) + " / " + collection.TierLimit);
			// The icon file name comes from the lowercased singular prize-line name, so "Gem"
			// gives prize_gem.png.
			entry1.SetIcon(1, "http://cdn.example/coindozer/amazon/prize_" + collection.PrizeLineNameSingular.ToString().ToLower() + ".png");
			
			listEntryList1.Add(entry1);
		}
		group.SetListEntries(listEntryList1.GetAndroidJavaObject());
		printableGroups.Add(group);
		
		// Groups are attached only after both have been added. Then the finished widget's Java
		// object is pushed to the service in one update.
		groupedListWidget.SetGroups(printableGroups.GetAndroidJavaObject());
		HeroWidgetServiceWrapper.Instance.UpdateWidget(groupedListWidget.GetAndroidJavaObject());		
	}
}
