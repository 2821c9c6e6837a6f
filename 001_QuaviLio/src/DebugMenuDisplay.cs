using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The debug menu (debug builds only): its main page lists the top-level entries that the [DebugMenuMainFunctionClass]
/// classes declare with [DebugMenuMainFunction], sorted by their sort order. Selecting one runs its builder, which
/// opens a sub page (open_sub_menu); the pages form a stack that "[Go Back]" walks back. Entries with requirements
/// are shown only while the menu's current state (add_current_state, e.g. the loaded machine) meets one of them.
/// The open page is rebuilt every AutoRefreshInterval seconds, after each selection and on refresh_menu.
/// </summary>
public class DebugMenuDisplay : Singleton<DebugMenuDisplay>
{
	/// <summary>
	/// The entry that every page but the main one ends with.
	/// </summary>
	public const string BACK_SELECTION = "[Go Back]";

	private const BindingFlags MAIN_FUNCTION_FLAGS = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary>
	/// The top-level entries found by initialize, in their order on the main page.
	/// </summary>
	private readonly List<KeyValuePair<DebugMenuMainFunctionAttribute, Action>> m_main_functions =
		new List<KeyValuePair<DebugMenuMainFunctionAttribute, Action>>();

	/// <summary>
	/// The pages opened from the main page down to the one shown (on top).
	/// </summary>
	private readonly List<DebugMenuFunction> m_menu_stack = new List<DebugMenuFunction>();

	/// <summary>
	/// State key -> value that requirements "Key,Value" are checked against.
	/// </summary>
	private readonly Dictionary<string, string> m_current_state = new Dictionary<string, string>();

	private bool m_initialized = false;
	private float m_last_refresh_time = 0f;

	/// <summary>
	/// Whether a page is shown.
	/// </summary>
	public bool IsOpen { get; private set; }

	/// <summary>
	/// The page shown (or last shown); null before the menu was first opened.
	/// </summary>
	public DebugMenuFunction CurrentMenu
	{
		get { return m_menu_stack.Count > 0 ? m_menu_stack[m_menu_stack.Count - 1] : null; }
	}

	/// <summary>
	/// The lines of the current page as shown: the entries whose requirements hold, then "[Go Back]" on a sub page.
	/// </summary>
	public List<string> MenuItems
	{
		get
		{
			List<string> items = new List<string>();
			if (CurrentMenu == null)
			{
				return items;
			}
			items.AddRange(CurrentMenu.Entries.Where(e => are_requirements_met(e.Requirements)).Select(e => e.Name));
			if (m_menu_stack.Count > 1)
			{
				items.Add(BACK_SELECTION);
			}
			return items;
		}
	}

	/// <summary>
	/// Collects the top-level entries and starts the auto refresh. Nothing happens outside debug builds, or the
	/// second time.
	/// </summary>
	public void initialize()
	{
		if (!Debug.isDebugBuild || m_initialized)
		{
			return;
		}
		m_initialized = true;

		foreach (Type type in typeof(DebugMenuDisplay).Assembly.GetTypes())
		{
			if (!type.IsDefined(typeof(DebugMenuMainFunctionClassAttribute), false))
			{
				continue;
			}
			foreach (MethodInfo method in type.GetMethods(MAIN_FUNCTION_FLAGS))
			{
				DebugMenuMainFunctionAttribute attribute = method.GetCustomAttribute<DebugMenuMainFunctionAttribute>();
				if (attribute == null)
				{
					continue;
				}
				if (method.GetParameters().Length > 0 || method.ReturnType != typeof(void))
				{
					Debug.LogError("DebugMenuDisplay: " + type.Name + "." + method.Name + " must be a static void method without parameters");
					continue;
				}
				m_main_functions.Add(new KeyValuePair<DebugMenuMainFunctionAttribute, Action>(attribute, (Action)Delegate.CreateDelegate(typeof(Action), method)));
			}
		}
		m_main_functions.Sort((a, b) => a.Key.SortOrder != b.Key.SortOrder ? a.Key.SortOrder.CompareTo(b.Key.SortOrder) : string.CompareOrdinal(a.Key.Name, b.Key.Name));

		UnityEventManager.Instance.on_unity_update_event += on_update_listener;
	}

	/// <summary>
	/// Shows the main page, as the only page on the stack.
	/// </summary>
	public void open_main_menu()
	{
		m_menu_stack.Clear();
		DebugMenuFunction main_menu = new DebugMenuFunction(open_main_menu, -1f);
		foreach (KeyValuePair<DebugMenuMainFunctionAttribute, Action> main_function in m_main_functions)
		{
			main_menu.insert(main_function.Key.Name, main_function.Value, -1, main_function.Key.Requirements.ToList());
		}
		open_sub_menu(main_menu);
	}

	/// <summary>
	/// Shows the page. A page of the same name as the one shown replaces it (a rebuild); any other is opened on top,
	/// so that "[Go Back]" returns to the one shown now.
	/// </summary>
	public void open_sub_menu(DebugMenuFunction menu)
	{
		if (CurrentMenu != null && CurrentMenu.Name == menu.Name)
		{
			m_menu_stack[m_menu_stack.Count - 1] = menu;
		}
		else
		{
			m_menu_stack.Add(menu);
		}
		IsOpen = true;
		m_last_refresh_time = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Hides the menu; the page stack stays for the next open.
	/// </summary>
	public void close_menu()
	{
		IsOpen = false;
	}

	/// <summary>
	/// Rebuilds the shown page, so it shows current values; nothing while the menu is closed.
	/// </summary>
	public void refresh_menu()
	{
		if (IsOpen && CurrentMenu != null)
		{
			CurrentMenu.Populate();
			m_last_refresh_time = Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// Selects a line of the current page: "[Go Back]" returns to the page below, an entry runs its action (what it
	/// throws is logged) and then, if its page is still shown, the page is rebuilt. Lines not shown do nothing.
	/// </summary>
	public void select_item(string item_name)
	{
		if (!IsOpen || !MenuItems.Contains(item_name))
		{
			return;
		}
		if (item_name == BACK_SELECTION)
		{
			go_back_a_menu();
			return;
		}

		DebugMenuFunction menu = CurrentMenu;
		DebugMenuFunction.Entry entry = menu.Entries.First(e => e.Name == item_name);
		try
		{
			entry.Action();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		if (IsOpen && CurrentMenu == menu)
		{
			refresh_menu();
		}
	}

	/// <summary>
	/// Sets a state that entry requirements "Key,Value" are checked against, replacing its earlier value (e.g.
	/// "Machine" and the identifier of the machine just loaded).
	/// </summary>
	public void add_current_state(string key, string value)
	{
		m_current_state[key] = value;
	}

	/// <summary>
	/// The text in the given colour ("#RRGGBB"), as a rich-text colour tag.
	/// </summary>
	public static string get_colored_string(string color, string text)
	{
		return "<color=" + color + ">" + text + "</color>";
	}

	/// <summary>
	/// Whether there are no requirements or one of them ("Key,Value") matches the current state.
	/// </summary>
	private bool are_requirements_met(IList<string> requirements)
	{
		if (requirements == null || requirements.Count == 0)
		{
			return true;
		}
		foreach (string requirement in requirements)
		{
			int comma = requirement.IndexOf(',');
			string value;
			if (comma > 0 && m_current_state.TryGetValue(requirement.Substring(0, comma).Trim(), out value)
				&& value == requirement.Substring(comma + 1).Trim())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rebuilds the page below the shown one and shows it (only sub pages offer "[Go Back]").
	/// </summary>
	private void go_back_a_menu()
	{
		m_menu_stack.RemoveAt(m_menu_stack.Count - 1);
		refresh_menu();
	}

	/// <summary>
	/// Rebuilds the open page when its interval has passed.
	/// </summary>
	private void on_update_listener(float delta_time)
	{
		if (IsOpen && CurrentMenu != null && CurrentMenu.AutoRefreshInterval > 0f
			&& Time.realtimeSinceStartup - m_last_refresh_time >= CurrentMenu.AutoRefreshInterval)
		{
			refresh_menu();
		}
	}
}
