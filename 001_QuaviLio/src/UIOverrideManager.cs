/*
 * Holds per-screen color and anchor overrides in a ScriptableObject asset and exposes each one as
 * a named value in the root registry, keyed by screen, override kind and target. Instance loads
 * the asset from Resources on first use. init then registers a value for every serialized screen
 * entry, and set_color and set_object later write into those values, registering any key not seen
 * yet. The clear methods write null so bindings reading the value fall back to their own defaults,
 * and shutdown forgets the local lookup.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIOverrideManager : ScriptableObject
{
	[System.Serializable]
	public class Override
	{
		public string OverrideType;
		public Color OverrideColor;

		public Override(string override_type, Color color)
		{
			OverrideType = override_type;
			OverrideColor = color;
		}
	} // Override (class)

	[System.Serializable]
	public class Anchor : System.IComparable
	{
		public string AnchorType;
		public ResourceID ResourceID;
		public GameObject Prefab;

		public Anchor(string anchor_type)
		{
			AnchorType = anchor_type;
		}

		public Anchor(string anchor_type, ResourceID resource_id)
		{
			AnchorType = anchor_type;
			ResourceID = resource_id;
		}

		public Anchor(string anchor_type, GameObject prefab)
		{
			AnchorType = anchor_type;
			Prefab = prefab;
		}

		/// <summary>
		/// Orders anchors by AnchorType; this anchor compares greater than null or than any object
		/// that is not an Anchor.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj == null) return 1;

			Anchor other = obj as Anchor;
			if (other != null)
				return this.AnchorType.CompareTo(other.AnchorType);
			return 1;
		}
	} // Anchor (class)
	
	[System.Serializable]
	public class Screen
	{
		public string ScreenType;
		public List<Anchor> Anchors;
		public List<Override> Overrides;
		 
		public Screen(string screen_type)
		{
			ScreenType = screen_type;
			Anchors = new List<Anchor>();
			Overrides = new List<Override>();
		}

		/// <summary>
		/// Updates the first override with a matching type or appends a new one, so repeated calls
		/// with one type keep a single entry.
		/// </summary>
		public void set_color(string override_type, Color color)
		{
			int i = Overrides.FindIndex(x => x.OverrideType == override_type);
			if (i != -1)
			{
				Overrides[i].OverrideColor = color;
			}
			else
			{
				Overrides.Add(new Override(override_type, color));
			}
		}

		/// <summary>
		/// Only ResourceID is replaced on an existing anchor; its Prefab field is left as it was.
		/// </summary>
		public void set_object(string anchor_type, ResourceID resource_id)
		{
			int i = Anchors.FindIndex(x => x.AnchorType == anchor_type);
			if (i != -1)
			{
				Anchors[i].ResourceID = resource_id;
			}
			else
			{
				Anchors.Add(new Anchor(anchor_type, resource_id));
			}
		}
	} // Screen (class)
	
	public enum UIOverrideType
	{
		Anchor,
		Color
	}

	public static UIOverrideManager Instance
	{
		get
		{
			// The loaded asset is cached; if it is missing, the as cast yields null and each later
			// access tries loading again.
			if (s_instance == null)
			{
				s_instance = Resources.Load(ASSET_FILE_NAME) as UIOverrideManager;
			}
			return s_instance;
		}
	}
	private static UIOverrideManager s_instance = null;

	public const string ASSET_FILE_NAME = "UIOverrideManager";
	public const string ASSET_FILE_PATH = "Assets/Resources/UIOverrideManager.asset";

	[SerializeField]
	[HideInInspector]
	private List<Screen> m_screens_info = new List<Screen>();

	/// <summary>
	/// Example: screen "shop", UIOverrideType.Color and target "title" give
	/// "UIOverrideManager.shop.Color.title", since the enum formats as its member name.
	/// </summary>
	public const string NAMED_VALUE_FORMAT = "UIOverrideManager.{0}.{1}.{2}";
	/// <summary>
	/// Maps each formatted name to its registry value so the setters can reach it without another
	/// registry lookup.
	/// </summary>
	private Dictionary<string, NamedValueBase> m_named_values = new Dictionary<string, NamedValueBase>();

	public string get_named_value_name(string screen_type, UIOverrideType override_type, string target)
	{
		return string.Format(NAMED_VALUE_FORMAT, screen_type, override_type, target);
	}

	public NamedValueBase  get_named_value(string screen_type, UIOverrideType override_type, string target)
	{
		string name = get_named_value_name(screen_type, override_type, target);
		NamedValueBase value = null;
		m_named_values.TryGetValue(name, out value);
		return value;
	}

	public void init()
	{
		StopwatchHelper.Start(string.Empty);
		// Indexing by name rather than Add means calling init twice replaces entries instead of
		// throwing on duplicate keys; anchors start with a null object.
		for (int screen_i = 0; screen_i < m_screens_info.Count; screen_i++)
		{
			string screen_type = m_screens_info[screen_i].ScreenType;
			List<Override> screen_overrides = m_screens_info[screen_i].Overrides;
			for (int override_i = 0; override_i < screen_overrides.Count; override_i++)
			{
				string named_value_name = get_named_value_name(screen_type, UIOverrideType.Color, screen_overrides[override_i].OverrideType);
				m_named_values[named_value_name] = NamedValueRegistry.Root.set_named_value<ComparableColor>(named_value_name);
			}

			List<Anchor> screen_anchors = m_screens_info[screen_i].Anchors;
			for (int anchor_i = 0; anchor_i < screen_anchors.Count; anchor_i++)
			{
				string named_value_name = get_named_value_name(screen_type, UIOverrideType.Anchor, screen_anchors[anchor_i].AnchorType);
				m_named_values[named_value_name] = NamedValueRegistry.Root.set_object(named_value_name, null);
			}
		}
		StopwatchHelper.Stop(string.Empty);
	}

	public void shutdown()
	{
		// Only empties this lookup; the values stay wherever the root registry keeps them.
		m_named_values.Clear();
	}

	public void set_color(string screen_type, string override_type, Color new_color)
	{
		string name = get_named_value_name(screen_type, UIOverrideType.Color, override_type);
		NamedValueBase value = null;
		// If the name is registered with a different value type, the cast fails and the call does
		// nothing.
		if (m_named_values.TryGetValue(name, out value))
		{
			var color_value = value as NamedValue<ComparableColor>;
			if (color_value != null)
				color_value.set_value(new ComparableColor(new_color));
		}
		else
		{
			var color_value = NamedValueRegistry.Root.set_named_value<ComparableColor>(name);
			color_value.set_value(new ComparableColor(new_color));
			m_named_values[name] = color_value;
		}
	}

	public void clear_color(string screen_type, string override_type)
	{
		string name = get_named_value_name(screen_type, UIOverrideType.Color, override_type);
		NamedValueBase value = null;
		// Does nothing for a name that was never registered.
		if (m_named_values.TryGetValue(name, out value))
		{
			var color_value = value as NamedValue<ComparableColor>;
			if (color_value != null)
				color_value.set_value(null);
		}
	}

	public void set_object(string screen_type, string anchor, GameObject new_object)
	{
		string name = get_named_value_name(screen_type, UIOverrideType.Anchor, anchor);
		NamedValueBase value = null;
		if (m_named_values.TryGetValue(name, out value))
		{
			var object_value = value as NamedValueObject;
			if (object_value != null)
				object_value.set_value(new_object);
		}
		else
		{
			// Unknown anchors are registered on demand, the same way set_color handles unknown
			// colors.
			var object_value = NamedValueRegistry.Root.set_object(name, null);
			object_value.set_value(new_object);
			m_named_values[name] = object_value;
		}
	}

	public void clear_object(string screen_type, string anchor)
	{
		string name = get_named_value_name(screen_type, UIOverrideType.Anchor, anchor);
		NamedValueBase value = null;
		if (m_named_values.TryGetValue(name, out value))
		{
			var object_value = value as NamedValueObject;
			if (object_value != null)
				object_value.set_value(null);
		}
	}

} // UIOverrideManager (class)
