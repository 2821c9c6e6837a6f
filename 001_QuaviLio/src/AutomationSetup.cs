/*
 * Runs the automation setup screen: it loads case-study choices from PlayerPrefs into bindable
 * lists, finds recorded input-loop files and holds the option flags that the start button and
 * InputLogger read. Awake registers the singleton, builds the lists, clears settings, starts a
 * fresh metrics file and keeps the object across scene loads. Update then drives recorded input
 * playback in the Main scene and polls the on-screen keyboard. Case choices live in CaseStudyData
 * objects shared with CaseStudyItem and CaseItem, which edit chosen_case, and
 * apply_player_pref_changes writes them back. Most option flags are static EZData properties, so
 * their values outlive scene changes.
 */
using UnityEngine;
using System.IO;
using System;

/// <summary>
/// One configurable study: a display name, the PlayerPrefs key that stores its choice, and the
/// names of its selectable cases.
/// </summary>
[System.Serializable]
public class CaseStudyData
{
	public string 	name		= string.Empty;
	public string 	player_pref	= string.Empty;
	public string[] cases		= { string.Empty };

	/// <summary>
	/// Index into cases of the chosen case; -1 means no choice, and such studies are skipped when
	/// saving.
	/// </summary>
	[HideInInspector]
	public int		chosen_case	= -1;
}

public class AutomationSetup : MonoBehaviourSingleton<AutomationSetup>
{
	/// <summary>
	/// Index in CaseStudiesList of the study last opened through change_case_study.
	/// </summary>
	private		int									m_current_case_study			= 0;
	private		bool								m_in_main_scene					= false;
	private		int									m_previous_playhaven_request_id;

	/// <summary>
	/// Its length bounds the indexes change_panel accepts.
	/// </summary>
	[SerializeField] private	UIPanel[]			m_option_panels_in_the_scene= null;
	[SerializeField] private	CaseStudyData[]		m_case_studies				= null;

	// STUFF FOR AUTOMATION ENHANCEMENTS
	private	bool									m_force_case				= false;
	private	bool									m_force_input				= false;	// If true, ForceCase must also be true.

	public	bool ForceCase { get { return m_force_case; } set { m_force_case = value; } }
	public	bool ForceInput { get { return m_force_input; } set { m_force_input = value; } }
	// END ENHANCEMENT STUFF

	// Metrics
	private readonly	EZData.Property<bool>						_privateSaveScreenshotsProperty = new EZData.Property<bool>();			// Capture Screenshots.
	/// <summary>
	/// Set in Awake to MetricsData.txt under the persistent data path.
	/// </summary>
	private static		string										m_metrics_file_name				= string.Empty;

	/// <summary>
	/// Static bindable values, shared by every instance and kept across scene loads.
	/// </summary>
	private static readonly	EZData.Property<int>					_privateNumCasesInStudyProperty = new EZData.Property<int>();
	private static readonly	EZData.Property<int>					_privatePanelIndexProperty = new EZData.Property<int>();
	private static readonly	EZData.Property<bool>					_privateInputDataFoundProperty = new EZData.Property<bool>();
	private static readonly	EZData.Property<bool>					_privateExitWhenFinishedProperty = new EZData.Property<bool>();
	private static readonly	EZData.Property<bool>					_privateShouldResetUIBetweenLoopsProperty = new EZData.Property<bool>();
	private static readonly	EZData.Property<bool>					_privateAutoCloseInterstitialProperty = new EZData.Property<bool>();
	private static readonly	EZData.Collection<InputLoopOption>		_privateInputLoopListProperty = new EZData.Collection<InputLoopOption>(false);
	private static readonly	EZData.Property<int>					_privateTimesToRepeatProperty = new EZData.Property<int>();

	public static		string										MetricsFileName { get { return m_metrics_file_name; } private set { m_metrics_file_name = value; } }
	public				CaseStudyData[]								CaseStudies { get { return m_case_studies; } }
	public				EZData.Collection<CaseStudyItem>			CaseStudiesList { get { return _privateCaseStudiesList; } }
	private readonly	EZData.Collection<CaseStudyItem>			_privateCaseStudiesList = new EZData.Collection<CaseStudyItem>(false);
	public static		EZData.Property<int>						NumCasesInStudyProperty { get { return _privateNumCasesInStudyProperty; } }
	public static		int											NumCasesInStudy { get { return NumCasesInStudyProperty.GetValue(); } private set { NumCasesInStudyProperty.SetValue(value); } }
	public static		EZData.Property<int>						PanelIndexProperty { get { return _privatePanelIndexProperty; } }
	public static		int											PanelIndex { get { return PanelIndexProperty.GetValue(); } private set { PanelIndexProperty.SetValue(value); } }
	public				EZData.Property<bool>						SaveScreenshotsProperty { get { return _privateSaveScreenshotsProperty; } }
	public				bool										SaveScreenshots { get { return SaveScreenshotsProperty.GetValue(); } private set { SaveScreenshotsProperty.SetValue(value); } }
	private readonly	EZData.Property<int>						_privateStudySelectedProperty = new EZData.Property<int>();
	public				EZData.Property<int>						StudySelectedProperty { get { return _privateStudySelectedProperty; } }
	public				int											StudySelected { get { return StudySelectedProperty.GetValue(); } set { StudySelectedProperty.SetValue(value); } }
	/// <summary>
	/// Non-null only while an on-screen keyboard opened through open_keyboard is active; Update
	/// clears it when input is done.
	/// </summary>
	public static		TouchScreenKeyboard							s_keyboard_input = null;

																	// Input Automation
	public static		EZData.Property<bool>						InputDataFoundProperty { get { return _privateInputDataFoundProperty; } }
	public static		bool										InputDataFound { get { return InputDataFoundProperty.GetValue(); } private set { InputDataFoundProperty.SetValue(value); } }
	public static		EZData.Property<bool>						ExitWhenFinishedProperty { get { return _privateExitWhenFinishedProperty; } }
	public static		bool										ExitWhenFinished { get { return ExitWhenFinishedProperty.GetValue(); } set { ExitWhenFinishedProperty.SetValue(value); } }
	public static		EZData.Property<bool>						ShouldResetUIBetweenLoopsProperty { get { return _privateShouldResetUIBetweenLoopsProperty; } }
	public static		bool										ShouldResetUIBetweenLoops { get { return ShouldResetUIBetweenLoopsProperty.GetValue(); } private set { ShouldResetUIBetweenLoopsProperty.SetValue(value); } }
	public static		EZData.Property<bool>						AutoCloseInterstitialProperty { get { return _privateAutoCloseInterstitialProperty; } }
	public static		bool										AutoCloseInterstitial { get { return AutoCloseInterstitialProperty.GetValue(); } set { AutoCloseInterstitialProperty.SetValue(value); } }
	public static		EZData.Collection<InputLoopOption>			InputLoopListProperty { get { return _privateInputLoopListProperty; } }
	public static		EZData.Property<int>						TimesToRepeatProperty { get { return _privateTimesToRepeatProperty; } }
	public static		int											TimesToRepeat { get { return TimesToRepeatProperty.GetValue(); } set { TimesToRepeatProperty.SetValue(value); } }

	/// <summary>
	/// Listeners for the current keyboard; Update calls them once with the typed text and then
	/// drops them all.
	/// </summary>
	public static event  Action<string> keyboard_input_complete_event = null;

	private void Awake()
	{
		DebugManager.LogLevel = LogLevel.Log;

		// If this has been set, it means we're about to quit the app, and have re-run Awake and don't want that to happen
		if (PlayerPrefHelper.load_bool(GameSaveKeys.get_save_key(GameSaveKeys.Ids.QuitInterstitialDisplayed), false))
		{
			// The flag is cleared before quitting, so the next launch runs the normal setup.
			PlayerPrefHelper.save_bool(GameSaveKeys.get_save_key(GameSaveKeys.Ids.QuitInterstitialDisplayed), false);
			Application.Quit();
			return;
		}

		// Set before the setup calls, since the helpers and buttons reach this object through the
		// singleton.
		MonoBehaviourSingleton<AutomationSetup>.Instance = this;
		setup_case_studies();
		// Starts on panel 2, subject to change_panel's range and same-index checks.
		change_panel(2);
		load_input_loops_file_info();
		// Resets every option flag, including static ones kept from an earlier run.
		clear_all_settings();
		MetricsFileName = Application.persistentDataPath + "/MetricsData.txt";
		initialize_metrics_file(MetricsFileName);

		// Update only drives input playback while this is true; OnLevelWasLoaded refreshes it
		// after each scene change.
		m_in_main_scene = (Application.loadedLevelName == "Main");

		// Keeps the object alive across scene changes so the flags and the input playback in
		// Update carry into the game scenes.
		DontDestroyOnLoad(this);

		Debug.Log("----- AutomationSetup.Awake() finished -----");
	}

	private void OnLevelWasLoaded(int level)
	{
		m_in_main_scene = (Application.loadedLevelName == "Main");
		if (m_in_main_scene && AutoCloseInterstitial)
		{ add_playhaven_listener(); }
	}

	private void add_playhaven_listener()
	{
	}

	/// <summary>
	/// Sets every option flag to false and TimesToRepeat to 0; the start button calls this when it
	/// starts without the automation settings.
	/// </summary>
	public void clear_all_settings()
	{
		ExitWhenFinished = false;
		SaveScreenshots = false;
		AutoCloseInterstitial = false;
		ForceCase = false;
		ForceInput = false;
		SaveScreenshots = false;

		TimesToRepeat = 0;
	}

	public void change_case_study(CaseStudyItem case_study)
	{
		// Choosing the already selected study again deselects it, toggling the study open or
		// closed.
		if (CaseStudiesList.SelectedItem == case_study)
		{ CaseStudiesList.SelectItem(-1); }
		else
		{ 
			// Deselecting item above also unselects the selected one, need to refind and select it.
			for(int i = 0; i < CaseStudiesList.Count; i++)
			{
				if(CaseStudiesList.GetItem(i) == case_study)
				{
					CaseStudiesList.SelectItem(i);
					m_current_case_study = i;
					break;
				}
			}	 
		}
	}

	/// <summary>
	/// Writes the chosen case index of each study under its own player_pref key.
	/// </summary>
	public void apply_player_pref_changes()
	{
		foreach (CaseStudyData study in m_case_studies)
		{
			if (study.chosen_case != -1)
			{ PlayerPrefs.SetInt(study.player_pref, study.chosen_case); }
		}
	}

	public void change_panel(int panel_index)
	{
		// Negative indexes, the current index and indexes above the panel count are ignored; for
		// example, with 3 panels an index of 4 is rejected.
		if (panel_index < 0 || panel_index == PanelIndex || panel_index > m_option_panels_in_the_scene.Length)
		{ return; }
		PanelIndex = panel_index;
	}

	/// <summary>
	/// Adds one InputLoopOption per matching file; it runs once from Awake, so files created later
	/// are not listed.
	/// </summary>
	private void load_input_loops_file_info()
	{
		DirectoryInfo directory_info = new DirectoryInfo(Application.persistentDataPath);
		FileInfo[] info = directory_info.GetFiles();
		foreach (FileInfo file in info)
		{
			// Matching is by substring, so both InputLoop_a.txt and MyInputLoop_a match.
			if (file.Name.Contains("InputLoop_"))
			{
				InputLoopOption option = new InputLoopOption();
				option.FileName = file.Name;
				InputLoopListProperty.Add(option);
			}
		}
	}

	public void toggle_auto_exit()
	{ ExitWhenFinished = !ExitWhenFinished; }

	public void toggle_screenshots()
	{ SaveScreenshots = !SaveScreenshots; }

	public void toggle_auto_close_interstitials()
	{ AutoCloseInterstitial = !AutoCloseInterstitial; }

	/// <summary>
	/// Builds one CaseStudyItem per non-null study, after reading each saved choice so the item can
	/// show its current case name.
	/// </summary>
	private void setup_case_studies()
	{
		foreach (CaseStudyData study in CaseStudies)
		{
			if (study != null)
			{
				// A study with no saved value gets index 0, the first case.
				study.chosen_case = PlayerPrefs.GetInt(study.player_pref);
				CaseStudyItem data = new CaseStudyItem(study);
				CaseStudiesList.Add(data);
			}
		}
		// Reads the saved choice again for the current study, and only when its key exists.
		if (PlayerPrefs.HasKey(m_case_studies[m_current_case_study].player_pref))
		{ m_case_studies[m_current_case_study].chosen_case = PlayerPrefs.GetInt(m_case_studies[m_current_case_study].player_pref); }
	}

	/// <summary>
	/// Rebuilds the list from PlayerPrefs, dropping choices not yet written by
	/// apply_player_pref_changes.
	/// </summary>
	public void reset_unsaved_case_selections()
	{
		CaseStudiesList.Clear();
		setup_case_studies();
	}

	/// <summary>
	/// Called when an input-loop file is picked: InputDataFound records whether InputLogger loaded
	/// it.
	/// </summary>
	public void setup_input_automation_options(string file_name)
	{
		InputDataFound = InputLogger.load_input_data(file_name);
		// Ensures at least one run, so 0 becomes 1 and 3 stays 3.
		if (TimesToRepeat < 1)
		{
			TimesToRepeat = 1;
		}
		// Turns on playback, which Update drives once the Main scene is loaded.
		ForceInput = true;
	}

	private void Update()
	{
		// Only process this when in the main scene.
		if (ForceInput && m_in_main_scene)
		{
			InputLogger.update(Time.deltaTime, SaveScreenshots);
		}

		// Polls the keyboard each frame, because completion is read from the done flag rather than
		// raised as an event.
		if ((s_keyboard_input != null) && s_keyboard_input.done)
		{
			if (keyboard_input_complete_event != null)
			{ keyboard_input_complete_event(s_keyboard_input.text); }

			// Clearing both makes each listener one-shot and lets open_keyboard open a new
			// keyboard.
			keyboard_input_complete_event = null;
			s_keyboard_input = null;
		}
	}

	private void initialize_metrics_file(string file_name)
	{
		// File.CreateText overwrites any existing file, so each Awake starts a new metrics file
		// holding only this header.
		StreamWriter writer = File.CreateText(file_name);
		if (writer == null)
		{ return; }

		string new_run = string.Empty;
		// The header uses the local time in the current culture's format.
		new_run += ("-------------------------- New Run " + DateTime.Now.ToString() + " --------------------------");
		writer.WriteLine(new_run);
		writer.Close();
	}

	// -------------------- PLAYHAVEN STUFF -----------------------
	private void playhaven_did_display_content_listener(int request_id)
	{
		if (m_previous_playhaven_request_id != request_id)
		{
			m_previous_playhaven_request_id = request_id;
		}
	}

	/// <summary>
	/// Opens a keyboard and adds the listener only when no keyboard is already open; otherwise the
	/// call and its listener are ignored.
	/// </summary>
	public static void open_keyboard(Action<string> keyboard_listener, string text, TouchScreenKeyboardType type, bool auto_correct = false, bool multiline = false,
			bool secure = false, bool alert = false, string placeholder = null)
	{
		if (s_keyboard_input == null)
		{
			s_keyboard_input = TouchScreenKeyboard.Open(text, type, auto_correct, multiline, secure, alert, placeholder);
			keyboard_input_complete_event += keyboard_listener;
		}
	}

	/// <summary>
	/// True from open_keyboard until Update sees the keyboard done.
	/// </summary>
	public static bool is_keyboard_open()
	{ return !(s_keyboard_input == null); }

	/// <summary>
	/// Uses the typed text as the name of the input-loop file and starts recording input.
	/// </summary>
	public void keyboard_input_listener(string text)
	{
		InputLogger.InputLoopFileName = text;
		InputLogger.begin_logging();
	}

	/// <summary>
	/// Opens an empty default keyboard; the typed name reaches keyboard_input_listener once Update
	/// sees the input done.
	/// </summary>
	public void start_input_logging()
	{ open_keyboard(keyboard_input_listener, string.Empty, TouchScreenKeyboardType.Default); }

	/// <summary>
	/// A bindable entry for one found input-loop file.
	/// </summary>
	public class InputLoopOption : EZData.Context
	{
		private readonly EZData.Property<string> _privateFileNameProperty = new EZData.Property<string>();
		public EZData.Property<string> FileNameProperty { get { return _privateFileNameProperty; } }
		public string FileName { get { return FileNameProperty.GetValue(); } set { FileNameProperty.SetValue(value); } }

		/// <summary>
		/// Makes the setup object load this file and turn on input playback.
		/// </summary>
		public void on_click()
		{
			AutomationSetup automation_setup = MonoBehaviourSingleton<AutomationSetup>.Instance;
			if (automation_setup != null)
			{ automation_setup.setup_input_automation_options(FileName); }
		}
	}
}
