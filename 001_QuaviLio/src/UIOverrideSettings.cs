/*
 * Keeps a serialized, per-component list of screens, each with color and anchor overrides, and
 * pushes them into a UIOverrideManager. The add and remove methods edit that list, creating a
 * screen entry on demand and refusing duplicates by returning false. set_active(true) writes every
 * stored color and object into the manager, and set_active(false) clears the same keys to null
 * rather than restoring any earlier value.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIOverrideSettings : MonoBehaviour
{
	#region Members

	// Screens that need overriding
	// Example: trade_in_dialog_widget
	[SerializeField]
	[HideInInspector]
	private List<UIOverrideManager.Screen> m_target_screens = new List<UIOverrideManager.Screen>();
	
	#endregion // Members

	public List<UIOverrideManager.Screen> TargetScreens
	{
		get
		{
			return m_target_screens;
		}
	}

	/// <summary>
	/// Returns false without adding when a screen with this type already exists.
	/// </summary>
	public bool add_screen_type(string screen_type)
	{
		if (TargetScreens.Exists(x => x.ScreenType == screen_type))
		{
			return false;
		}

		TargetScreens.Add(new UIOverrideManager.Screen(screen_type));
		return true;
	}

	/// <summary>
	/// Removes every entry with this type, together with its overrides and anchors.
	/// </summary>
	public void remove_screen_type(string screen_type)
	{
		TargetScreens.RemoveAll(x => x.ScreenType == screen_type);
	}

	/// <summary>
	/// Empty or null names are rejected; an existing override of the same type is left unchanged
	/// and false is returned, so the new color is not stored.
	/// </summary>
	public bool add_color_override_type(string screen_type, string override_type, Color color)
	{
		if (string.IsNullOrEmpty(screen_type) || string.IsNullOrEmpty(override_type))
		{
			return false;
		}

		UIOverrideManager.Screen current_ui_screen = TargetScreens.Find(x => x.ScreenType == screen_type);
		if (current_ui_screen == null)
		{
			current_ui_screen = new UIOverrideManager.Screen(screen_type);
			TargetScreens.Add(current_ui_screen);
		}

		var overrides = current_ui_screen.Overrides;
		if (!overrides.Exists(x => x.OverrideType == override_type))
		{
			overrides.Add(new UIOverrideManager.Override(override_type, color));
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Silently returns when the screen is unknown.
	/// </summary>
	public void remove_color_override_type(string screen_type, string override_type)
	{
		UIOverrideManager.Screen current_ui_screen = TargetScreens.Find(x => x.ScreenType == screen_type);
		if (current_ui_screen == null)
		{
			return;
		}

		var overrides = current_ui_screen.Overrides;
		overrides.RemoveAll(x => x.OverrideType == override_type);
	}

	/// <summary>
	/// A ResourceID whose ID is 0 is rejected before any screen entry is created.
	/// </summary>
	public bool add_anchor_type(string screen_type, string anchor_type, ResourceID resource_id)
	{
		if (string.IsNullOrEmpty(screen_type) || string.IsNullOrEmpty(anchor_type))
		{
			return false;
		}

		if (resource_id.ID == 0)
			return false;

		UIOverrideManager.Screen current_ui_screen = TargetScreens.Find(x => x.ScreenType == screen_type);
		if (current_ui_screen == null)
		{
			current_ui_screen = new UIOverrideManager.Screen(screen_type);
			TargetScreens.Add(current_ui_screen);
		}

		var anchors = current_ui_screen.Anchors;
		if (!anchors.Exists(x => x.AnchorType == anchor_type))
		{
			anchors.Add(new UIOverrideManager.Anchor(anchor_type, resource_id));
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Same rules as the ResourceID overload, but requires a non-null prefab.
	/// </summary>
	public bool add_anchor_type(string screen_type, string anchor_type, GameObject prefab)
	{
		if (string.IsNullOrEmpty(screen_type) || string.IsNullOrEmpty(anchor_type))
		{
			return false;
		}

		if (prefab == null)
			return false;

		UIOverrideManager.Screen current_ui_screen = TargetScreens.Find(x => x.ScreenType == screen_type);
		if (current_ui_screen == null)
		{
			current_ui_screen = new UIOverrideManager.Screen(screen_type);
			TargetScreens.Add(current_ui_screen);
		}

		var anchors = current_ui_screen.Anchors;
		if (!anchors.Exists(x => x.AnchorType == anchor_type))
		{
			anchors.Add(new UIOverrideManager.Anchor(anchor_type, prefab));
			return true;
		}
		else
		{
			return false;
		}
	}

	public void remove_anchor_type(string screen_type, string anchor_type)
	{
		UIOverrideManager.Screen current_ui_screen = TargetScreens.Find(x => x.ScreenType == screen_type);
		if (current_ui_screen == null)
		{
			return;
		}

		var anchors = current_ui_screen.Anchors;
		anchors.RemoveAll(x => x.AnchorType == anchor_type);
	}

	/// <summary>
	/// With no manager passed, the shared Instance is used. Each call walks all screens, so
	/// clearing touches every key this component sets, even one that another component has set
	/// since.
	/// </summary>
	public void set_active(bool active, UIOverrideManager override_manager_instance = null)
	{
		override_manager_instance = override_manager_instance ?? UIOverrideManager.Instance;
		for (int screen_i = 0; screen_i < m_target_screens.Count; screen_i++)
		{
			List<UIOverrideManager.Override> screen_overrides = m_target_screens[screen_i].Overrides;
			for (int override_i = 0; override_i < screen_overrides.Count; override_i++)
			{
				if (active)
				{
					// Pushes the stored color; UIOverrideManager registers the key if init did not
					// already.
					override_manager_instance.set_color(m_target_screens[screen_i].ScreenType, screen_overrides[override_i].OverrideType, screen_overrides[override_i].OverrideColor);
				}
				else
				{
					override_manager_instance.clear_color(m_target_screens[screen_i].ScreenType, screen_overrides[override_i].OverrideType);
				}
			}

			List<UIOverrideManager.Anchor> screen_overriden_anchors = m_target_screens[screen_i].Anchors;
			for (int anchor_i = 0; anchor_i < screen_overriden_anchors.Count; anchor_i++)
			{
				if (active)
				{
					// A directly assigned prefab wins; otherwise the prefab is loaded through
					// ResourceManager from the anchor's ResourceID.
					GameObject prefab = screen_overriden_anchors[anchor_i].Prefab;
					if (prefab == null)
						prefab = MonoBehaviourSingleton<ResourceManager>.Instance.load_prefab(screen_overriden_anchors[anchor_i].ResourceID);
					override_manager_instance.set_object(m_target_screens[screen_i].ScreenType, screen_overriden_anchors[anchor_i].AnchorType, prefab);
				}
				else
				{
					override_manager_instance.clear_object(m_target_screens[screen_i].ScreenType, screen_overriden_anchors[anchor_i].AnchorType);
				}
			}
		}
	}

} // UIOverrideSettings
