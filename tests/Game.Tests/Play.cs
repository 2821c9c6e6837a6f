using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// What a test body does in a fresh start (FreshStart): the start as the player runs it (Loading, the terms prompt
/// answered, Main, the machine), then the frame loop until the game reaches a state.
/// </summary>
public static class Play
{
	/// <summary>A new player's data folder.</summary>
	public static string new_data()
	{
		return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	}

	/// <summary>The start (of the scene given), with the player's data in the folder given.</summary>
	public static void start(string data_path, string scene = "Loading")
	{
		Debug.WriteToConsole = false;
		Application.persistentDataPath = data_path;
		Program.start(scene, true);
	}

	/// <summary>
	/// Runs frames until the condition holds; fails once the given seconds have passed both in game time and in real
	/// time (a server's answers come in real time).
	/// </summary>
	public static void until(Func<bool> condition, float seconds, string what)
	{
		float end = Time.unscaledTime + seconds;
		DateTime real_end = DateTime.UtcNow.AddSeconds(seconds);
		while (!condition())
		{
			Assert.True(Time.unscaledTime < end || DateTime.UtcNow < real_end, "not reached in " + seconds + " s: " + what);
			Engine.RunFrame();
		}
	}

	public static void frames(int count)
	{
		for (int i = 0; i < count; i++) Engine.RunFrame();
	}

	/// <summary>
	/// The start up to a loaded machine with every deferred initialization done; a new player then closes the first
	/// tutorial prompt, which pauses the game, a returning player the welcome-back dialog once it has loaded, and the
	/// tutorial prompts and screens that come then.
	/// </summary>
	public static void start_to_machine(string data_path)
	{
		start(data_path);
		to_machine();
	}

	/// <summary>The game, once started, up to a loaded machine, as start_to_machine.</summary>
	public static void to_machine()
	{
		until_initialized();
		frames(2);
		if (DialogWelcomeBack.IsDisplayed)
		{
			until(() => !DialogWelcomeBack.DisableBackButton, 10f, "welcome back loaded");
			UICamera.Click(GameObject.Find("DialogWelcomeBack").transform.Find("CloseButton").gameObject);
			frames(30);
		}
		// The prompts that the player's level brings, one after the other, and the screens they open.
		DialogManager dialogs = MonoBehaviourSingleton<DialogManager>.Instance;
		for (int i = 0; i < 10 && (MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing || dialogs.NumDialogs > 0); i++)
		{
			if (MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing) close_tutorial();
			else UICamera.Click(dialogs.get_dialog(dialogs.NumDialogs - 1).transform.Find("CloseButton").gameObject);
			frames(90);
		}
	}

	/// <summary>Runs the start until Main has done every initialization, the deferred ones too.</summary>
	public static void until_initialized(float seconds = 60f)
	{
		until(() => MonoBehaviourSingleton<Main>.Instance != null && MonoBehaviourSingleton<Main>.Instance.IsDoneInitializing, seconds, "Main done initializing");
	}

	/// <summary>The player taps away the tutorial prompts that show, one after the other.</summary>
	public static void close_tutorials()
	{
		frames(90);
		for (int i = 0; i < 10 && MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing; i++)
		{
			close_tutorial();
			frames(90);
		}
	}

	/// <summary>The player taps the showing tutorial prompt's button.</summary>
	public static void close_tutorial()
	{
		UICamera.Click(MonoBehaviourSingleton<TutorialManager>.Instance.GetComponentInChildren<OnClickUseCallbackRegistry>().gameObject);
		frames(1);
	}

	/// <summary>
	/// The player's finger on an object of the scene, as the device reports it: a touch that begins (and, a frame
	/// later, ends) at the object's place on the screen (moved sideways by x in the world); the input manager finds
	/// what lies under it.
	/// </summary>
	public static void touch(GameObject target, float x = 0f)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(target.GetComponent<Collider>().bounds.center + new Vector3(x, 0f, 0f));
		Input.SetTouches(new Touch { position = new Vector2(screen.x, screen.y), phase = TouchPhase.Began });
		Engine.RunFrame();
		Input.SetTouches(new Touch { position = new Vector2(screen.x, screen.y), phase = TouchPhase.Ended });
		Engine.RunFrame();
		Input.SetTouches();
	}

	/// <summary>What the physics engine reports when an item's collider enters a detector's trigger.</summary>
	public static void enter_trigger(Component detector, ItemCollectable item)
	{
		detector.SendMessage("OnTriggerEnter", item.GetComponent<Collider>());
	}

	/// <summary>The player earns the XP of the levels up to the one given, as XP rewards give it.</summary>
	public static void reach_level(int level)
	{
		Progression progression = MonoBehaviourSingleton<Progression>.Instance;
		while (progression.CurrentLevel < level) progression.add_xp(progression.NextLevelXPRequirement - progression.CurrentXP);
	}

	/// <summary>The player opens the rewarded chest screen that comes, then claims what it shows.</summary>
	public static void open_and_claim_chest(string what)
	{
		until(() => GameObject.Find("RewardedChestScreen") != null, 10f, what);
		Transform chest = GameObject.Find("RewardedChestScreen").transform;
		UICamera.Click(chest.Find("OpenButton").gameObject);
		frames(10);
		UICamera.Click(chest.Find("ClaimButton").gameObject);
	}

	/// <summary>
	/// The tester gives three quest tokens (debug menu); the player opens the quest screen and finishes the day's three
	/// quests with them. The screen, still open, is returned.
	/// </summary>
	public static Transform finish_quests_with_tokens()
	{
		debug_menu("[Game Systems]", "[Daily Quests]", "+3 Tokens");
		UICamera.Click(hud_button("DailyQuestButton"));
		frames(2);
		Transform screen = GameObject.Find("DailyQuestScreen").transform;
		for (int i = 0; i < 3; i++) UICamera.Click(screen.Find("FinishNowButton" + i).gameObject);
		return screen;
	}

	/// <summary>The player taps a bonus item's button (the HUD's, a toast), then the button of the confirmation dialog that it opens.</summary>
	public static void buy(GameObject button)
	{
		UICamera.Click(button);
		frames(2);
		UICamera.Click(MonoBehaviourSingleton<DialogManager>.Instance.get_dialog("BonusItemConfirmation").GetComponentInChildren<BonusItemButton>().gameObject);
		frames(2);
	}

	/// <summary>The player taps a button that buys from the store, the store answering paid (the test's own call on its stand-in).</summary>
	public static void click_paid(GameObject button)
	{
		IAPPlatformEditor.StandInPurchaseSucceeds = true;
		try { UICamera.Click(button); }
		finally { IAPPlatformEditor.StandInPurchaseSucceeds = false; }
	}

	/// <summary>The player opens the debug menu, follows its lines and closes it.</summary>
	public static void debug_menu(params string[] lines)
	{
		DebugMenuDisplay menu = MonoBehaviourSingleton<DebugMenuDisplay>.Instance;
		GCPopupList list = menu.GetComponentInChildren<GCPopupList>();
		UICamera.Click(menu.transform.Find("DebugButton").gameObject);
		foreach (string line in lines) click_menu_line(list, line);
		UICamera.Click(menu.transform.Find("DebugButton").gameObject);
	}

	/// <summary>A line of the debug menu's open page, clicked.</summary>
	public static void click_menu_line(GCPopupList list, string line)
	{
		UICamera.Click(list.DropDownList.transform.Cast<Transform>().First(t => t.GetComponent<UILabel>().text == line).gameObject);
	}

	/// <summary>The machine's basic coins on the field.</summary>
	public static int basic_coins_on_field()
	{
		return MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count(item => item is Coin coin && coin.GroupId == "Basic");
	}

	/// <summary>The object of that name (or its instance's) under the root, inactive ones too.</summary>
	public static GameObject child(GameObject root, string name)
	{
		GameObject found = root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).FirstOrDefault(go => go.name == name || go.name == name + "(Clone)");
		Assert.True(found != null, name + " not under " + root.name);
		return found;
	}

	/// <summary>The HUD's button of that name.</summary>
	public static GameObject hud_button(string name)
	{
		return MonoBehaviourSingleton<HUDManager>.Instance.CurrentHUDTop.transform.Find(name).gameObject;
	}

	public static int amount(PlayerResourceType type)
	{
		return MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(type);
	}

	/// <summary>The player closes the offer pack's dialog (or its group dialog) with its miss-out button, which takes taps after its wait.</summary>
	public static void close_pack_dialog(string dialog = "StarterPack")
	{
		frames(6 * 60);
		UICamera.Click(MonoBehaviourSingleton<DialogManager>.Instance.get_dialog(dialog).transform.Find("CloseButton").gameObject);
		frames(30);
	}
}
