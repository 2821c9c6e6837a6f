/*
 * Decides whether the casino machines are enabled, then watches the player's level to show a
 * one-time "new machines added" dialog and one dialog per configured unlock, turning on the
 * machine selection button and badge along the way. init sorts the unlock list and settles the
 * casino A/B setting and cohort. Only if the casino is enabled does it load saved flags and
 * subscribe to level changes. Each level change runs refresh_conditions to raise pending flags,
 * try_to_show_dialogs to open at most one dialog, and save to write every flag to player prefs.
 * The flags are shared by these methods and persisted, so a dialog that could not be shown yet
 * stays pending across sessions.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Legacy;

/**
Keep track of specific dozer unlocks after users surpass a certain level.
Class listens for level up events and triggers different attempt UI dialogs.
*/

public class MachineUnlockEvents : MonoBehaviourSingleton<MachineUnlockEvents>
{
	/// <summary>
	/// One configured unlock. DialogShown is a property, so Unity does not serialize it; load and
	/// save instead restore it from and write it to player prefs under save_key.
	/// </summary>
	[System.Serializable]
	class MachineUnlockInfo
	{
		public ResourceManager.ResourceId dialog_resource_id;
		public Activator[] activate_these_when_unlocked;
		
		/// <summary>
		/// Default only. init sorts entries by this value, and the smallest becomes
		/// m_lowest_dozer_unlocked_level.
		/// </summary>
		public int unlock_level = 25;
		public string save_key = string.Empty;

		public bool DialogShown { get; set; }
	}

	/// <summary>
	/// The cohort a casino-enabled player is put in by setup_metrics_requirements. Disabled stays
	/// the state whenever no cohort flag has been set to true.
	/// </summary>
	public enum CasinoABTest
	{
		Disabled = -1,
		NewPlayer,
		Under25,
		EqualOrOver25,
	}

	const string EVER_SHOWN_DOZERS_ADDED_SAVE_KEY =						"MachineUnlock.EverShownDozersAddedDialog";
	const string NEED_TO_SHOW_DOZERS_ADDED_SAVE_KEY =					"MachineUnlock.NeedToShowDozersAddedDialog";
	const string NEED_TO_SHOW_DOZERS_UNLOCKED_SAVE_KEY =				"MachineUnlock.NeedToShowDozersUnlockedDialog";
	const string SHOWING_MACHINE_SELECT_BADGE_SAVE_KEY =				"MachineUnlock.ShowingMachineSelectBadge";
	const string IN_CASINO_AB_TEST_NEW_PLAYER_SAVE_KEY =				"AB.CasinoEnabled.NewPlayer";
	const string IN_CASINO_AB_TEST_UNDER_25_SAVE_KEY =					"AB.CasinoEnabled.Under25";
	const string IN_CASINO_AB_TEST_25_AND_OVER_SAVE_KEY =				"AB.CasinoEnabled.25AndOver";
	const string EVER_FIRED_CASINO_AB_TEST_NEW_PLAYER_LEVEL_8_EVENT_SAVE_KEY =	"AB.EverFiredCasinoABTestNewPlayerLevel8Event";

    /// <summary>
    /// Level from which the machine selection button is active and the "added" dialog may be
    /// flagged. It is also the level at which the new-player cohort event fires.
    /// </summary>
    [SerializeField] int m_dozers_added_level = 8;
    [SerializeField] List<MachineUnlockInfo> m_unlock_info_list = new List<MachineUnlockInfo>();

    Progression m_progression = null;
    DialogManager m_dialog_manager = null;

	bool m_ever_shown_dozers_added_dialog = false;
    bool m_need_to_show_dozers_added_dialog = false;
    bool m_need_to_show_dozers_unlocked_dialog = false;

	/// <summary>
	/// Placeholder until init replaces it with the lowest unlock_level after sorting. It splits the
	/// Under25 and EqualOrOver25 cohorts and closes the window for the "added" dialog.
	/// </summary>
	int m_lowest_dozer_unlocked_level = 25;
	bool m_ever_fired_casino_ab_test_new_player_level_8_event = false;

	CasinoABTest m_casino_ab_test_state = CasinoABTest.Disabled;

	public static event Action<CasinoABTest> on_casino_ab_test_decided_event;
	public static event Action on_casino_ab_test_new_player_level_8_event;

	/// <summary>
	/// Stays false until init has stored a Progression, which does not happen when the unlock list
	/// is empty.
	/// </summary>
	public bool IsCasinoUnlocked
	{
		get
		{
			if (m_progression == null)
			{
				return false;
			}
			bool casino_enabled = CasinoEnabled;
			bool level_reached = m_progression.CurrentLevel >= m_lowest_dozer_unlocked_level;
			return (casino_enabled && level_reached);
		}
	}

	/// <summary>
	/// Each of the three cohort setters also moves m_casino_ab_test_state when set to true. When
	/// several saved flags load as true, the last one set wins: 25AndOver over Under25 over
	/// NewPlayer.
	/// </summary>
	public bool InCasinoABTestNewPlayer
	{
		get
		{
			return m_is_in_casino_ab_test_new_player;
		}
		private set
		{
			m_is_in_casino_ab_test_new_player = value;
			if (value)
			{
				m_casino_ab_test_state = CasinoABTest.NewPlayer;
			}
		}
	}
	bool m_is_in_casino_ab_test_new_player = false;

	public bool InCasinoABTestUnder25
	{
		get
		{
			return m_is_in_casino_ab_test_under_25;
		}
		private set
		{
			m_is_in_casino_ab_test_under_25 = value;
			if (value)
			{
				m_casino_ab_test_state = CasinoABTest.Under25;
			}
		}
	}
	bool m_is_in_casino_ab_test_under_25 = false;

	public bool InCasinoABTest25AndOver
	{
		get
		{
			return m_is_in_casino_ab_test_25_and_over;
		}
		private set
		{
			m_is_in_casino_ab_test_25_and_over = value;
			if (value)
			{
				m_casino_ab_test_state = CasinoABTest.EqualOrOver25;
			}
		}
	}
	bool m_is_in_casino_ab_test_25_and_over = false;

	/// <summary>
	/// These three properties read and write named values created in Awake, so Awake must run
	/// before they are used.
	/// </summary>
	public bool MachineSelectionButtonActive
	{
		get { return m_machine_selection_button_active.Value; }
		private set { m_machine_selection_button_active.Value = value; }
	}
	NamedValueBool m_machine_selection_button_active;

	public bool MachineSelectionBadgeActive
	{
		get { return m_machine_selection_badge_active.Value; }
		private set { m_machine_selection_badge_active.Value = value; }		
	}
	NamedValueBool m_machine_selection_badge_active;

	public bool CasinoEnabled
	{
		get { return m_casino_enabled.Value; }
		private set { m_casino_enabled.Value = value; }
	}
	NamedValueBool m_casino_enabled;

	void Awake()
	{
		Instance = this;
		
		// cache the named values
		m_machine_selection_button_active = NamedValueRegistry.Root.set_bool("MachineUnlockEvents.MachineSelectionButtonActive", false);
		m_machine_selection_badge_active = NamedValueRegistry.Root.set_bool("MachineUnlockEvents.MachineSelectionBadgeActive", false);
		m_casino_enabled = NamedValueRegistry.Root.set_bool("MachineUnlockEvents.CasinoEnabled", false);

		// The badge press reaches this component through the callback registry under this string
		// name, not through a direct reference.
		DefaultCallbackRegistry.Instance.register_callback("MachineUnlockEvents.machine_selection_badge_pressed_receiver", new CallbackRegistryDelegate(machine_selection_badge_pressed_receiver));
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void validity_checks()
	{
		foreach (MachineUnlockInfo unlock_info in m_unlock_info_list)
		{
			for (int i = 0; i < unlock_info.activate_these_when_unlocked.Length; ++i)
			{
			}
		}
	}

	/// <summary>
	/// With an empty unlock list, init stores neither argument and the component stays inactive.
	/// </summary>
	public void init(Progression progression, DialogManager dialog_manager)
	{
		if (m_unlock_info_list.Count == 0)
		{
			return;
		}

		m_progression = progression;
		m_dialog_manager = dialog_manager;

		// Ascending order matters because refresh_conditions and try_to_show_dialogs take the
		// first pending entry, so unlocks are handled lowest level first. For example, levels 40
		// and 25 become 25, 40, and the lowest level is 25.
		m_unlock_info_list.Sort(delegate(MachineUnlockInfo a, MachineUnlockInfo b)
		{
			return a.unlock_level.CompareTo(b.unlock_level);
		});
		m_lowest_dozer_unlocked_level = m_unlock_info_list[0].unlock_level;

		// Must follow the sort, since cohort assignment compares the current level with
		// m_lowest_dozer_unlocked_level.
		setup_casino_ab_test();

		if (!CasinoEnabled)
		{
			return;
		}

		// load runs before subscribing and itself calls refresh_conditions. That lets the flags
		// catch up with a level reached while the listener was not attached.
		load();
		Progression.on_level_change_event += on_level_change_listener;
	}

	void setup_casino_ab_test()
	{
		// The randomized test only runs for players that already have a case stored under this
		// key, since has_test only checks that the key exists. Everyone else falls through to the
		// plain feature flag.
		bool is_casino_ab_enabled = MultivariativeTest<bool>.has_test(GameSaveKeys.get_save_key(GameSaveKeys.Ids.CasinoEnabled));
		if (is_casino_ab_enabled)
		{
			// Cases are weighted 75 to 25 against enabling. A stored case ID is reused; only an ID
			// that matches no case causes a new draw.
			MultivariativeTest<bool> casino_ab_test = new MultivariativeTest<bool>(
				false,
				"CasinoEnabled",
				GameSaveKeys.get_save_key(GameSaveKeys.Ids.CasinoEnabled),
				new VariativeCase<bool>[]
				{
					new VariativeCase<bool>("Disabled", 0, false, 75),
					new VariativeCase<bool>("Enabled", 1,  true, 25)
				});

			CasinoEnabled = casino_ab_test.Value;

			// Cohorts are only assigned inside the test branch, so players on the feature flag
			// keep CasinoABTest.Disabled.
			setup_metrics_requirements();
		}
		else
		{
			// Control. Keep behind standard feature flag
			CasinoEnabled = ABVariables.CASINO_MACHINE_ENABLED.Value;
		}
	}

	void setup_metrics_requirements()
	{
		if (!CasinoEnabled)
		{
			return;
		}

		// A cohort is chosen once and persisted. If any of these saved flags is true, the player
		// keeps it and the decided event is not raised again.
		InCasinoABTestNewPlayer = PlayerPrefHelper.load_bool(IN_CASINO_AB_TEST_NEW_PLAYER_SAVE_KEY);
		InCasinoABTestUnder25 = PlayerPrefHelper.load_bool(IN_CASINO_AB_TEST_UNDER_25_SAVE_KEY);
		InCasinoABTest25AndOver = PlayerPrefHelper.load_bool(IN_CASINO_AB_TEST_25_AND_OVER_SAVE_KEY);

		bool already_setup = InCasinoABTestNewPlayer || InCasinoABTestUnder25 || InCasinoABTest25AndOver;
		if (already_setup)
		{
			return;
		}

		bool is_new_player = StateScript.IsNewPlayer;
		// Example with the lowest unlock at 25: a returning player at level 10 goes to Under25 and
		// one at level 30 to EqualOrOver25. A new player goes to NewPlayer whatever the level.
		bool is_under_25 = m_progression.CurrentLevel < m_lowest_dozer_unlocked_level;		
		bool is_equal_or_above_25 = m_progression.CurrentLevel >= m_lowest_dozer_unlocked_level;

		if (is_new_player)
		{
			InCasinoABTestNewPlayer = true;
		}
		else if (is_under_25)
		{
			InCasinoABTestUnder25 = true;
		}
		else if (is_equal_or_above_25)
		{
			InCasinoABTest25AndOver = true;
		}
		else
		{
			return;
		}

		// All three flags are written, including the false ones, so the next run finds the chosen
		// one true and takes the early return.
		PlayerPrefHelper.save_bool(IN_CASINO_AB_TEST_NEW_PLAYER_SAVE_KEY, InCasinoABTestNewPlayer);
		PlayerPrefHelper.save_bool(IN_CASINO_AB_TEST_UNDER_25_SAVE_KEY, InCasinoABTestUnder25);
		PlayerPrefHelper.save_bool(IN_CASINO_AB_TEST_25_AND_OVER_SAVE_KEY, InCasinoABTest25AndOver);

		if (on_casino_ab_test_decided_event != null)
		{
			on_casino_ab_test_decided_event(m_casino_ab_test_state);
		}
	}

	void on_level_change_listener(int current_level, int previous_level)
	{
		refresh_conditions(current_level);
		// Dialogs are only attempted when a flag is pending, but save runs on every level change.
		if (m_need_to_show_dozers_added_dialog || m_need_to_show_dozers_unlocked_dialog)
		{
			try_to_show_dialogs();
		}
		save();
	}

	void refresh_conditions(int current_level)
	{
		// Example with the defaults 8 and 25: level 12 activates the button and flags the "added"
		// dialog. A player who jumps from 7 straight to 25 gets the button but only the unlocked
		// dialog, because the window has closed.
		bool new_machines_added = (current_level >= m_dozers_added_level);
		MachineSelectionButtonActive = new_machines_added;

		if (!m_ever_shown_dozers_added_dialog && current_level >= m_dozers_added_level && current_level < m_lowest_dozer_unlocked_level)
		{
			m_need_to_show_dozers_added_dialog = true;
			MachineSelectionBadgeActive = new_machines_added;
		}

		// Fires for the NewPlayer cohort the first time the level reaches m_dozers_added_level.
		// The fired flag is persisted by save, so it does not fire again in a later session.
		bool fire_casino_ab_test_event = InCasinoABTestNewPlayer && !m_ever_fired_casino_ab_test_new_player_level_8_event && current_level >= m_dozers_added_level;
		if (fire_casino_ab_test_event)
		{
			if (on_casino_ab_test_new_player_level_8_event != null)
			{
				on_casino_ab_test_new_player_level_8_event();
			}

			m_ever_fired_casino_ab_test_new_player_level_8_event = true;
		}

		// Only the first entry that is reached and not yet shown is acted on. Its activators are
		// requested again on every refresh until try_to_show_dialogs marks it shown.
		foreach (MachineUnlockInfo m_unlock_info in m_unlock_info_list)
		{
			if (current_level >= m_unlock_info.unlock_level && m_unlock_info.DialogShown == false)
			{
				m_need_to_show_dozers_unlocked_dialog = true;
				MachineSelectionBadgeActive = new_machines_added;

				foreach (Activator activator in m_unlock_info.activate_these_when_unlocked)
				{
					activator.request();
				}

				// Stop at first event
				break;
			}
		}
	}

	/// <summary>
	/// Public so callers can retry once the screen allows it, since a level change may happen while
	/// a dialog is open or autodrop is on. Each early return leaves every pending flag set.
	/// </summary>
	public void try_to_show_dialogs()
	{
		if (!MachineProxy.HasCurrentMachine)
		{
			return;
		}

		if (m_unlock_info_list.Count == 0)
		{
			return;
		}
		
		if (!CasinoEnabled)
		{
			return;
		}

		if (MachineProxy.CurrentMachine.IsAutodropOn)
		{
			return;
		}

		// Only shows over the main screen, with no dialog open and no screen transition running.
		bool is_on_main_screen = Menus.CurrentScreen == ScreenType.Main
		                      && m_dialog_manager.NumDialogs == 0;
		if (!is_on_main_screen || Menus.IsScreenChanging)
		{						
			return;
		}
		
		// Opens at most one dialog per call, and the "added" dialog comes before any unlock
		// dialog.
		if (m_need_to_show_dozers_added_dialog)
		{
            m_dialog_manager.open_from_id(ResourceManager.ResourceId.NewMachinesAddedDialog);
			m_need_to_show_dozers_added_dialog = false;
			m_ever_shown_dozers_added_dialog = true;
			save();
		}
		else if (m_need_to_show_dozers_unlocked_dialog)
		{
			// Opens the first entry not yet shown, then clears the pending flag even if later
			// entries are still unshown. The next refresh_conditions sets it again for them.
			for (int i = 0; i < m_unlock_info_list.Count; ++i)
			{
				MachineUnlockInfo m_unlock_info = m_unlock_info_list[i];
				if (!m_unlock_info.DialogShown)
				{
					m_dialog_manager.open_from_id(m_unlock_info.dialog_resource_id);
					m_unlock_info.DialogShown = true;
					break;
				}
			}
			m_need_to_show_dozers_unlocked_dialog = false;
			save();
		}
	}

	/// <summary>
	/// Signature matches the callback registry delegate; both arguments are ignored.
	/// </summary>
	public void machine_selection_badge_pressed_receiver(int index_in, GameObject object_in)
	{
		MachineSelectionBadgeActive = false;
		save();
	}

	/// <summary>
	/// Called from init only when the casino is enabled and after m_progression is set, which the
	/// refresh_conditions call at the end relies on.
	/// </summary>
	void load()
	{
		m_ever_shown_dozers_added_dialog = PlayerPrefHelper.load_bool(EVER_SHOWN_DOZERS_ADDED_SAVE_KEY);
		m_need_to_show_dozers_added_dialog = PlayerPrefHelper.load_bool(NEED_TO_SHOW_DOZERS_ADDED_SAVE_KEY);
		// The badge state is restored straight into the shared named value, so other readers see
		// it as soon as load runs.
		MachineSelectionBadgeActive = PlayerPrefHelper.load_bool(SHOWING_MACHINE_SELECT_BADGE_SAVE_KEY);
		m_need_to_show_dozers_unlocked_dialog = PlayerPrefHelper.load_bool(NEED_TO_SHOW_DOZERS_UNLOCKED_SAVE_KEY);

		foreach (MachineUnlockInfo m_unlock_info in m_unlock_info_list)
		{
			m_unlock_info.DialogShown = PlayerPrefHelper.load_bool(m_unlock_info.save_key);
		}

		m_ever_fired_casino_ab_test_new_player_level_8_event = PlayerPrefHelper.load_bool(EVER_FIRED_CASINO_AB_TEST_NEW_PLAYER_LEVEL_8_EVENT_SAVE_KEY);

		refresh_conditions(m_progression.CurrentLevel);
	}

	void save()
	{
		PlayerPrefHelper.save_bool(EVER_SHOWN_DOZERS_ADDED_SAVE_KEY, m_ever_shown_dozers_added_dialog);
		PlayerPrefHelper.save_bool(NEED_TO_SHOW_DOZERS_ADDED_SAVE_KEY, m_need_to_show_dozers_added_dialog);
		PlayerPrefHelper.save_bool(SHOWING_MACHINE_SELECT_BADGE_SAVE_KEY, MachineSelectionBadgeActive);
		PlayerPrefHelper.save_bool(NEED_TO_SHOW_DOZERS_UNLOCKED_SAVE_KEY, m_need_to_show_dozers_unlocked_dialog);

		// Entries are saved by their own save_key, so adding or reordering entries in the list
		// does not move another entry's stored state.
		foreach (MachineUnlockInfo m_unlock_info in m_unlock_info_list)
		{
			PlayerPrefHelper.save_bool(m_unlock_info.save_key, m_unlock_info.DialogShown);
		}

		PlayerPrefHelper.save_bool(EVER_FIRED_CASINO_AB_TEST_NEW_PLAYER_LEVEL_8_EVENT_SAVE_KEY, m_ever_fired_casino_ab_test_new_player_level_8_event);
	}
}
