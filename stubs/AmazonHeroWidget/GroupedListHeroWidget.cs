// Stand-in for the Amazon Hero Widget plug-in's grouped-list widget (not in the repo): its parts hold what they
// are given; the Java objects they would pass to the device are plain stand-ins.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A hero widget made of named groups of entries.</summary>
public class GroupedListHeroWidget
{
    /// <summary>How the entries are drawn.</summary>
    public enum VisualStyle { DEFAULT = 0, SIMPLE = 1, CARDS = 2 }

    /// <summary>A named group of entries.</summary>
    public class Group
    {
        public string Name { get; private set; }
        public AndroidJavaObject ListEntries { get; private set; }
        public void SetGroupName(string name) { Name = name; }
        public void SetListEntries(AndroidJavaObject list_entries) { ListEntries = list_entries; }
    }

    /// <summary>The groups of a widget.</summary>
    public class GroupList
    {
        private readonly List<Group> m_groups = new List<Group>();
        public void Add(Group group) { m_groups.Add(group); }
        public AndroidJavaObject GetAndroidJavaObject() { return new AndroidJavaObject("java.util.ArrayList"); }
    }

    /// <summary>One entry: texts, icon, style and the intent it opens.</summary>
    public class ListEntry
    {
        public string ContentIntent { get; private set; }
        public VisualStyle Style { get; private set; }
        public string PrimaryText { get; private set; }
        public string SecondaryText { get; private set; }
        public string IconUrl { get; private set; }
        public void SetContentIntent(string content_intent) { ContentIntent = content_intent; }
        public void SetVisualStyle(VisualStyle style) { Style = style; }
        public void SetPrimaryText(string text) { PrimaryText = text; }
        public void SetSecondaryText(string text) { SecondaryText = text; }
        public void SetIcon(int index, string url) { IconUrl = url; }
    }

    /// <summary>The entries of a group.</summary>
    public class ListEntryList
    {
        private readonly List<ListEntry> m_entries = new List<ListEntry>();
        public void Add(ListEntry entry) { m_entries.Add(entry); }
        public AndroidJavaObject GetAndroidJavaObject() { return new AndroidJavaObject("java.util.ArrayList"); }
    }

    public AndroidJavaObject Groups { get; private set; }
    public void SetGroups(AndroidJavaObject groups) { Groups = groups; }
    public AndroidJavaObject GetAndroidJavaObject() { return new AndroidJavaObject("java.lang.Object"); }
}
