// Stand-in for the Amazon Hero Widget plug-in's service wrapper (not in the repo): the widget service exists only
// on Amazon devices, so here it is never available, creates nothing (null) and sends nothing.
using UnityEngine;

/// <summary>The link to the device's hero widget service.</summary>
public class HeroWidgetServiceWrapper
{
    private static HeroWidgetServiceWrapper s_instance;

    /// <summary>The one wrapper.</summary>
    public static HeroWidgetServiceWrapper Instance { get { return s_instance ?? (s_instance = new HeroWidgetServiceWrapper()); } }

    /// <summary>Whether the device has the service: never here.</summary>
    public bool IsServiceAvailable() { return false; }

    /// <summary>A new widget; null without the service.</summary>
    public GroupedListHeroWidget CreateGroupedListHeroWidget() { return null; }
    /// <summary>A new group; null without the service.</summary>
    public GroupedListHeroWidget.Group CreateGroupedListGroup() { return null; }
    /// <summary>A new list of groups; null without the service.</summary>
    public GroupedListHeroWidget.GroupList CreateGroupedListGroupList() { return null; }
    /// <summary>A new entry; null without the service.</summary>
    public GroupedListHeroWidget.ListEntry CreateGroupedListListEntry() { return null; }
    /// <summary>A new list of entries; null without the service.</summary>
    public GroupedListHeroWidget.ListEntryList CreateGroupedListListEntryList() { return null; }

    /// <summary>Shows the widget on the device: nothing here.</summary>
    public void UpdateWidget(AndroidJavaObject widget) { }
}
