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
/// The menu's object shows it as WidgetDebug does: the debug button (on_debug_click) opens and closes a popup list of
/// the page's lines, NUM_ITEMS at a time with up and down buttons to page through; a click on a line selects it
/// (on_menu_item_selected).
/// </summary>
public class DebugMenuDisplay : MonoBehaviourSingleton<DebugMenuDisplay>
{
	/// <summary>
	/// The entry that every page but the main one ends with.
	/// </summary>
	public const string BACK_SELECTION = "[Go Back]";

	/// <summary>
	/// Lines that the list shows at once.
	/// </summary>
	private const int NUM_ITEMS = 20;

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

	[SerializeField] private GCPopupList m_popup_list = null;
	[SerializeField] private GameObject m_button_up = null;
	[SerializeField] private GameObject m_button_down = null;

	/// <summary>
	/// The first line of the page that the list shows.
	/// </summary>
	private int m_function_index = 0;

	/// <summary>
	/// Whether a page is shown.
	/// </summary>
	private bool IsOpen { get; set; }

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
	private List<string> MenuItems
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
	/// Collects the top-level entries, shows the menu's object (the debug button) and starts the auto refresh.
	/// Nothing happens outside debug builds, or the second time.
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
		NGUITools.SetActive(gameObject, true);
		refresh_buttons();
	}

	/// <summary>
	/// The debug button: closes the open menu, else opens the page last shown (rebuilt), or the main page.
	/// </summary>
	public void on_debug_click()
	{
		if (IsOpen)
		{
			close_menu();
		}
		else if (CurrentMenu == null)
		{
			open_main_menu();
		}
		else
		{
			CurrentMenu.Populate();
		}
	}

	/// <summary>
	/// The up button: the lines before those shown.
	/// </summary>
	public void on_up_click()
	{
		if (!m_button_up.activeSelf)
		{
			return;
		}
		m_function_index = Math.Max(0, m_function_index - NUM_ITEMS);
		show_current_menu();
	}

	/// <summary>
	/// The down button: the lines after those shown (the last page is a full one).
	/// </summary>
	public void on_down_click()
	{
		if (!m_button_down.activeSelf)
		{
			return;
		}
		m_function_index = Math.Min(Math.Max(0, MenuItems.Count - NUM_ITEMS), m_function_index + NUM_ITEMS);
		show_current_menu();
	}

	/// <summary>
	/// Shows the main page, as the only page on the stack.
	/// </summary>
	private void open_main_menu()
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
			// A new page starts at its first line.
			m_menu_stack.Add(menu);
			m_function_index = 0;
		}
		IsOpen = true;
		m_last_refresh_time = Time.realtimeSinceStartup;
		show_current_menu();
	}

	/// <summary>
	/// Hides the menu; the page stack stays for the next open.
	/// </summary>
	public void close_menu()
	{
		IsOpen = false;
		m_popup_list.Close();
		refresh_buttons();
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
	/// The popup list's onChange: the clicked line of the current page is selected, and the value cleared so that the
	/// same line can be clicked again. "[Go Back]" returns to the page below, an entry runs its action (what it throws
	/// is logged) and then, if its page is still shown, the page is rebuilt. Lines not shown do nothing.
	/// </summary>
	public void on_menu_item_selected()
	{
		string item_name = m_popup_list.value;
		m_popup_list.value = null;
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
		m_function_index = 0;
		refresh_menu();
	}

	/// <summary>
	/// Shows the current page's lines from m_function_index in the popup list, which opens anew; a sub page's list
	/// always offers "[Go Back]".
	/// </summary>
	private void show_current_menu()
	{
		List<string> items = MenuItems;
		m_popup_list.items = items.GetRange(m_function_index, Math.Max(0, Math.Min(NUM_ITEMS, items.Count - m_function_index)));
		if (m_menu_stack.Count > 1 && (m_popup_list.items.Count == 0 || m_popup_list.items[m_popup_list.items.Count - 1] != BACK_SELECTION))
		{
			m_popup_list.items.Add(BACK_SELECTION);
		}
		m_popup_list.Close();
		m_popup_list.OnClick();
		refresh_buttons();
	}

	/// <summary>
	/// The up and down buttons are shown while the open list has lines before or after those shown.
	/// </summary>
	private void refresh_buttons()
	{
		NGUITools.SetActive(m_button_up, IsOpen && m_function_index > 0);
		NGUITools.SetActive(m_button_down, IsOpen && MenuItems.Count > m_function_index + NUM_ITEMS);
	}

	/// <summary>
	/// Rebuilds the open page when its interval has passed.
	/// </summary>
	private void Awake()
	{
		// The menu starts hidden; initialize shows it only in debug builds.
		Instance = this;
		NGUITools.SetActive(gameObject, false);
	}

	private void on_update_listener(float delta_time)
	{
		if (IsOpen && CurrentMenu != null && CurrentMenu.AutoRefreshInterval > 0f
			&& Time.realtimeSinceStartup - m_last_refresh_time >= CurrentMenu.AutoRefreshInterval)
		{
			refresh_menu();
		}
	}
}
