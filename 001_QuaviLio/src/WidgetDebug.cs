/*
 * Runs a debug-build-only overlay menu built on an NGUI popup list. A subclass supplies
 * create_main_menu and builds FunctionMenu objects that map item labels to actions. It shows them
 * through open_sub_menu, which pushes each new menu onto a stack so the added "[Go Back]" item can
 * return to the previous one. Long menus are shown in pages of NUM_ITEMS, moved by the up and down
 * buttons or the scroll wheel. Separately, a label shows one line per registered info function
 * every frame, such as FPS readings. The anchor side the user last chose is saved between
 * sessions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DictionaryKeyCodeBoostType : UnitySerializableDictionary<KeyCode, BoostType> { }

/// <summary>
/// Awake leaves the object inactive and sets Instance, and init reactivates it only in debug
/// builds.
/// </summary>
public abstract class WidgetDebug : MonoBehaviourSingleton<WidgetDebug>
{
	private const string BACK_SELECTION = "[Go Back]";
	private const string ANCHOR_SAVE_KEY = "DebugMenuAnchor";
	private const string COLOR_ACTIVE = "[92CD00]";
	private const string COLOR_UNAVAILABLE = "[515151]";
	private const int NUM_ITEMS = 20; // Max is 20 because to have 20 items need 22 slots and max slots is 24, scroll wheel lists take 1 slot while the other 2 are 'background and scroller'.
	private const float DELAY_BETWEEN_REFRESH = 1.0f;

	/// <summary>
	/// Holds the labels and actions of one menu, plus the Populate callback that refresh_menu
	/// reruns to rebuild it.
	/// </summary>
	protected class FunctionMenu
	{
		public FunctionMenu(Action populate, float auto_refresh_interval = 0f, bool can_click_repeat = false, string function_name = null)
		{
			Populate = populate;
			FunctionDictionary = new Dictionary<string, Action>();
			AutoRefreshInterval = auto_refresh_interval;
			CanClickRepeat = can_click_repeat;
			// Without an explicit name, the populate method's name is used, so two menus built by
			// the same method share a Name, which open_sub_menu compares to avoid stacking the
			// same menu twice in a row.
			Name = function_name ?? populate.Method.Name;
		}

		/// <summary>
		/// Keys are both the labels shown in the popup and the lookup keys for the selected value,
		/// and their count drives paging.
		/// </summary>
		public Dictionary<string, Action> FunctionDictionary { get; private set; }
		public Action Populate { get; private set; }
		public float AutoRefreshInterval { get; private set; }
		public string Name { get; private set; }
		public bool CanClickRepeat { get; private set; }

		//    this makes it so you can have sub menus that never need to be refreshed
		public void insert(string item_name)
		{
			// The no-op is a non-null action, so the label is stored and shown, while the other
			// overload drops null actions.
			insert(item_name, no_op);
		}

		public void insert(string item_name, Action action_to_execute)
		{
			if (action_to_execute == null)
				return;

			// A duplicate label keeps its first action, and the new one is ignored.
			if (FunctionDictionary.ContainsKey(item_name))
			{
			}
			else
			{
				FunctionDictionary.Add(item_name, action_to_execute);
			}
		}

		void no_op()
		{
		}
	}

	[SerializeField] private GCPopupList m_popup_list = null;
	[SerializeField] private UIPanel m_panel = null;
	[SerializeField] private UISprite m_button_down = null;
	[SerializeField] private UISprite m_button_up = null;
	[SerializeField] private UIAnchor m_anchor_primary = null;
	[SerializeField] private UIAnchor m_anchor_secondary = null;
	[SerializeField] private UILabel m_label_info = null;
	/// <summary>
	/// Click rate and delay are copied onto the OnClickRepeater added to each list entry of a
	/// CanClickRepeat menu.
	/// </summary>
	[SerializeField] private float m_repeater_click_rate;
	[SerializeField] private float m_repeater_delay;
	private FunctionMenu m_current_menu = null;
	/// <summary>
	/// The top of the stack is the menu currently shown, and go_back_a_menu pops it to return to
	/// the one below.
	/// </summary>
	private Stack<FunctionMenu> m_menu_stack = new Stack<FunctionMenu>();
	private FPSCounter m_fps_counter = null;
	private List<Func<string>> m_info_functions = new List<Func<string>>();
	private UISprite m_background_info = null;
	/// <summary>
	/// Set by refresh_menu and compared with the current menu's own AutoRefreshInterval in Update.
	/// </summary>
	private float m_last_refresh_time = 0f;
	/// <summary>
	/// Index of the first dictionary key shown on the current page.
	/// </summary>
	private int m_function_index = 0;
	/// <summary>
	/// Drives the fixed once-per-DELAY_BETWEEN_REFRESH check in Update, separate from
	/// m_last_refresh_time.
	/// </summary>
	private float m_time_of_last_refresh = 0f;

	protected abstract void create_main_menu();
	
	public virtual void init()
	{
		// Outside debug builds the object stays inactive, as Awake left it.
		if(!Debug.isDebugBuild)
			return;

		StopwatchHelper.Start(string.Empty);

		NGUITools.SetActive(gameObject, true);
		m_popup_list.value = "Debug";
		m_background_info = m_label_info.GetComponentInChildren<UISprite>();
		NGUITools.SetActive(m_label_info, false);

		// The saved side defaults to the inspector's primary side, and only BottomRight needs the
		// popup mirrored, as change_anchor does.
		UIAnchor.Side saved_side = SaveSystemHelper.get_enum<UIAnchor.Side>(ANCHOR_SAVE_KEY, m_anchor_primary.side);
		if(saved_side == UIAnchor.Side.BottomRight)
		{
			m_anchor_primary.side = UIAnchor.Side.BottomRight;
			m_anchor_secondary.side = UIAnchor.Side.BottomLeft;
			m_popup_list.transform.localPosition = new Vector3(-m_popup_list.transform.localPosition.x, m_popup_list.transform.localPosition.y, 0f);
		}
		reposition_info();
		refresh_buttons();

		UICamera.onScreenResize += on_screen_resize_listener;

		StopwatchHelper.Stop(string.Empty);
	}

	public void toggle_visibility()
	{
		if(m_panel.gameObject.activeSelf)
		{
			NGUITools.SetActive(m_panel, false);
		}
		else
		{
			refresh_buttons();
			NGUITools.SetActive(m_panel, true);
			// A list left open while hidden is repopulated so its entries are current again.
			if(m_popup_list.isOpen)
			{
				refresh_menu();
			}
		}
	}

	public void on_debug_click()
	{
		if(m_popup_list.isOpen)
		{
			close_menu();
			refresh_buttons();
		}
		else
		{
			// The first open builds the main menu, and later opens rerun Populate of the last menu
			// shown.
			if(m_current_menu == null)
			{
				create_main_menu();
			}
			else
			{
				refresh_menu();
			}
		}
	}

	public void on_up_click()
	{
		if(!m_button_up.gameObject.activeSelf)
			return;

		// Steps back one page, e.g. index 40 becomes 20 and index 10 becomes 0.
		m_function_index = Math.Max(0, m_function_index - NUM_ITEMS);
		refresh_menu();
	}

	public void on_down_click()
	{
		if(!m_button_down.gameObject.activeSelf)
			return;

		// Clamps so the last page is full: with 45 keys, index 0 goes to 20, then to min(25, 40) =
		// 25, so pages can overlap, while with 12 keys the index stays 0.
		m_function_index = Math.Min(Math.Max(0, m_current_menu.FunctionDictionary.Keys.Count - NUM_ITEMS), m_function_index + NUM_ITEMS);
		refresh_menu();
	}

	public void on_menu_item_selected()
	{
		if(m_current_menu == null)
		{
			return;
		}

		Action function = null;
		if(m_current_menu.FunctionDictionary.TryGetValue(m_popup_list.value, out function))
		{
			if(function != null)
			{
				MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.ReelSpin);
				function();
				// Repeat-click menus skip repopulating so the list and its repeaters stay in place
				// between rapid presses.
				if(!m_current_menu.CanClickRepeat)
				{
					refresh_menu();
				}
			}
		}
		// Clears the selection after every pick, whether or not a label matched.
		m_popup_list.value = null;
	}

	protected void close_menu()
	{
		m_popup_list.Close();
	}

	/// <summary>
	/// The first call adds an FPSCounter and three info lines, and the next call removes them and
	/// destroys the counter.
	/// </summary>
	private void toggle_fps_info()
	{
		if(m_fps_counter == null)
		{
			m_fps_counter = gameObject.AddComponent<FPSCounter>();
			add_info_tracking(get_fps_info);
			add_info_tracking(get_average_fps_info);
			add_info_tracking(get_lowest_fps_info);
		}
		else
		{
			remove_info_tracking(get_fps_info);
			remove_info_tracking(get_average_fps_info);
			remove_info_tracking(get_lowest_fps_info);
			Destroy(m_fps_counter);
			m_fps_counter = null;
		}
	}

	private string get_fps_info()
	{
		return "Fps: " + m_fps_counter.FPS.ToString("f2");
	}

	private string get_average_fps_info()
	{
		return "Avg: " + m_fps_counter.AverageFPS.ToString("f2");
	}

	private string get_lowest_fps_info()
	{
		// A lowest value of float.MaxValue means no sample has lowered it yet, so "Waiting" is
		// shown.
		return "Low: " + (m_fps_counter.LowestFPS == float.MaxValue ? "Waiting" : m_fps_counter.LowestFPS.ToString("f2"));
	}

	private void change_anchor()
	{
		// The secondary anchor takes the old primary side while the primary flips between left and
		// right, then the popup is mirrored on x and the new side is saved.
		m_anchor_secondary.side = m_anchor_primary.side;
		if(m_anchor_primary.side == UIAnchor.Side.BottomLeft)
		{
			m_anchor_primary.side = UIAnchor.Side.BottomRight;
		}
		else
		{
			m_anchor_primary.side = UIAnchor.Side.BottomLeft;
		}

		close_menu();
		m_popup_list.transform.localPosition = new Vector3(-m_popup_list.transform.localPosition.x, m_popup_list.transform.localPosition.y, 0f);
		reposition_info();
		SaveSystemHelper.set_enum(ANCHOR_SAVE_KEY, m_anchor_primary.side);
	}

	private void reposition_info()
	{
		// On the right side the label is shifted left by the background width plus its offset, so
		// the text stays on screen.
		m_label_info.transform.localPosition = new Vector3(m_anchor_secondary.side == UIAnchor.Side.BottomRight ? -m_background_info.width - m_background_info.transform.localPosition.x : 0f, 0f, 0f);
	}

	private void close_popup_list()
	{
		// Hides the scroll buttons and closes the list after a 0.1 second delay.
		GameHelper.wait_to_call(this, () =>
		{
			NGUITools.SetActive(m_button_up, false);
			NGUITools.SetActive(m_button_down, false);
			close_menu();
		}, 0.1f);
	}

	private void set_current_menu(FunctionMenu menu)
	{
		m_current_menu = menu;
		// Every menu except the main one (recognised by Populate being create_main_menu) gets a
		// Back item, inserted only once per menu object.
		if(!m_current_menu.FunctionDictionary.ContainsKey(BACK_SELECTION) && menu.Populate != create_main_menu)
		{
			m_current_menu.insert(BACK_SELECTION, go_back_a_menu);
		}
		m_popup_list.items = new List<string>();
		List<string> function_names = new List<string>(m_current_menu.FunctionDictionary.Keys);

		for(int i = m_function_index; i < function_names.Count && m_popup_list.items.Count < NUM_ITEMS; i++)
		{
			m_popup_list.items.Add(function_names[i]);
		}
	
		// If the Back key lies beyond this page, it is appended, e.g. with 25 keys page 0 shows 20
		// labels plus Back.
		if(m_popup_list.items.last() != BACK_SELECTION && menu.Populate != create_main_menu)
		{
			m_popup_list.items.Add(BACK_SELECTION);
		}
	}

	private void refresh_buttons()
	{
		if(!m_popup_list.isOpen)
		{
			NGUITools.SetActive(m_button_up, false);
			NGUITools.SetActive(m_button_down, false);
			return;
		}

		// Up appears past the first page, and down while keys extend beyond index + NUM_ITEMS.
		NGUITools.SetActive(m_button_up, m_function_index > 0);
		NGUITools.SetActive(m_button_down, m_current_menu.FunctionDictionary.Keys.Count > m_function_index + NUM_ITEMS);

		// wish I knew why I had to do this
		Vector3 add_value = new Vector3((m_anchor_primary.side == UIAnchor.Side.BottomLeft ? m_popup_list.background_width : 0f) - 4f, 5f, 0f);
		m_button_up.transform.position = m_popup_list.get_label_position(0);
		m_button_down.transform.position = m_popup_list.get_label_position(m_popup_list.items.Count - 2); //  we want them both to start at our face, the +/- indexing is done as part of the calculation
		m_button_up.transform.localPosition += add_value;
		m_button_down.transform.localPosition += add_value;
		m_button_up.pivot = m_button_down.pivot = m_anchor_primary.side == UIAnchor.Side.BottomLeft ? UIWidget.Pivot.TopLeft : UIWidget.Pivot.TopRight;
		m_button_up.ResizeCollider();
		m_button_down.ResizeCollider();
	}

	protected void open_sub_menu(FunctionMenu menu, bool add_to_stack = true)
	{
		close_menu();
		// Reopening the menu already on top, as a repopulate does, neither pushes it again nor
		// resets the page index, so the current page is kept.
		if(m_menu_stack.Count > 0 && m_menu_stack.Peek().Name == menu.Name)
		{
			add_to_stack = false;
		}
		if(add_to_stack)
		{
			m_function_index = 0;
			m_menu_stack.Push(menu);
		}
		set_current_menu(menu);
		// Opens the popup with the items just set.
		m_popup_list.OnClick();
		refresh_buttons();

		if(menu.CanClickRepeat && m_popup_list.DropDownList != null)
		{
			foreach(Transform t in m_popup_list.DropDownList.transform)
			{
				OnClickRepeater repeater = t.gameObject.AddComponent<OnClickRepeater>();
				repeater.Message = "OnPress";
				repeater.ClickRate = m_repeater_click_rate;
				repeater.Delay = m_repeater_delay;
			}
		}
	}

	protected void refresh_menu()
	{
		if(m_current_menu == null)
			return;

		m_current_menu.Populate();
		m_last_refresh_time = Time.time;
	}

	protected void go_back_a_menu()
	{
		m_function_index = 0;
		// A stack of one means the root menu is shown, so Back just closes the list.
		if(m_menu_stack.Count > 1)
		{
			m_menu_stack.Pop();
			// Passing false keeps the revealed menu from being pushed a second time.
			open_sub_menu(m_menu_stack.Peek(), false);
		}
		else
		{
			close_menu();
		}
	}

	protected void add_info_tracking(Func<string> info_func)
	{
		// The first function shows the label, and a function already tracked is not added twice.
		if(m_info_functions.Count == 0)
		{
			NGUITools.SetActive(m_label_info, true);
		}
		else if(m_info_functions.Contains(info_func))
		{
			return;
		}

		m_info_functions.Add(info_func);
	}

	protected void remove_info_tracking(Func<string> info_func)
	{
		// Delegate equality compares target and method, so a fresh method-group delegate removes
		// the matching entry.
		m_info_functions.Remove(info_func);
		if(m_info_functions.Count == 0)
		{
			NGUITools.SetActive(m_label_info, false);
		}
	}

	protected void clear_info()
	{
		m_info_functions.Clear();
		NGUITools.SetActive(m_label_info, false);
	}

	protected void set_menu_size(float size)
	{
		// Both anchors get the same uniform scale on x and y.
		Vector3 value = new Vector3(size, size, 1f);
		m_anchor_primary.transform.localScale = value;
		m_anchor_secondary.transform.localScale = value;
	}
	
	private void on_screen_resize_listener()
	{
		toggle_game_object();
	}
	
	private void toggle_game_object()
	{
		//Deactivate and reactivate if we're visible
		if(gameObject.activeSelf)
		{
			// Turning the object off and on again after a screen resize, then repopulating an open
			// list, lays the menu out for the new size.
			gameObject.SetActive(false);
			gameObject.SetActive(true);
			if(m_popup_list.isOpen)
			{
				refresh_menu();
			}
		}
	}

	protected virtual void Update()
	{
		if(m_label_info.gameObject.activeSelf && m_info_functions.Count > 0)
		{
			// Lines are joined by newlines, e.g. "Fps: 59.87\nAvg: 60.00\nLow: Waiting".
			string temp = m_info_functions[0]();
			for(int i = 1; i < m_info_functions.Count; i++)
			{
				temp += "\n" + m_info_functions[i]();
			}
			m_label_info.text = temp;
			reposition_info();
		}

		if(!m_popup_list.isOpen)
			return;

		// An open list whose menu has its own interval, other than a repeat-click menu, is
		// repopulated at least once every DELAY_BETWEEN_REFRESH seconds.
		if(Time.time - m_time_of_last_refresh > DELAY_BETWEEN_REFRESH)
		{
			// The timer restarts each second whether or not a refresh follows.
			m_time_of_last_refresh = Time.time;
			if(m_current_menu != null && m_current_menu.AutoRefreshInterval > 0 && !m_current_menu.CanClickRepeat)
			{
				refresh_menu();
			}
		}

		//  Scroll wheel
		float axis = Input.GetAxis("Mouse ScrollWheel");
		// Each nonzero wheel tick moves a whole page.
		if(axis > 0)
		{
			on_up_click();
		}
		else if(axis < 0)
		{
			on_down_click();
		}
		else
		{
			//  Auto refresh
			if(m_current_menu.AutoRefreshInterval > 0 && Time.time - m_last_refresh_time >= m_current_menu.AutoRefreshInterval)
			{
				refresh_menu();
			}
		}
	}

	private void Awake()
	{
		// Starts inactive until init runs in a debug build.
		NGUITools.SetActive(this, false);
		Instance = this;
	}
}
