using UnityEngine;

/// <summary>
/// The player's Game Center switch in the options, and the report of the Game Center coin achievements.
/// The switch is kept in the player prefs and is on until the player turns it off; turning it on signs
/// in to Game Center, turning it off signs out. Lives in the scene.
/// </summary>
public class GameCenterScript : MonoBehaviourSingleton<GameCenterScript>
{
	private const string GAME_CENTER_ENABLED_SAVE_KEY = "GameCenterScript::GameCenterEnabled";

	/// <summary>
	/// The achievement ids of the Game Center coin achievements, one for each count of collected Game
	/// Center coins that earns one (the counts of GameCenterItemHandler).
	/// </summary>
	private const string COIN_ACHIEVEMENT_ID_FORMAT = "game_center_coins_{0}";
	private static readonly int[] COIN_ACHIEVEMENT_COUNTS = new int[] { 5, 10, 50, 100, 200, 300, 400, 500 };

	/// <summary>
	/// Whether the player has Game Center turned on; true until turned off.
	/// </summary>
	public static bool GameCenterEnabled
	{
		get { return PlayerPrefs.GetInt(GAME_CENTER_ENABLED_SAVE_KEY, 1) == 1; }
	}

	/// <summary>
	/// Saves the switch; on signs in to Game Center when not signed in, off signs out of it.
	/// </summary>
	public void set_game_center_enabled_state(bool enabled)
	{
		PlayerPrefs.SetInt(GAME_CENTER_ENABLED_SAVE_KEY, enabled ? 1 : 0);
		PlayerPrefs.Save();

		if (!enabled)
		{
			AccountsManager.Instance.logout(AccountServiceType.GAME_CENTER);
		}
		else if (!GCGameCenterManager.IsLoggedIn)
		{
			AccountsManager.Instance.login(AccountServiceType.GAME_CENTER, true);
		}
	}

	/// <summary>
	/// Flips the switch.
	/// </summary>
	public void toggle_game_center_enabled_state()
	{
		set_game_center_enabled_state(!GameCenterEnabled);
	}

	/// <summary>
	/// Reports the number of Game Center coins collected as the progress of each coin achievement, while
	/// Game Center is on and signed in.
	/// </summary>
	public void updateCoinAchievements(int coins_collected)
	{
		if (!GameCenterEnabled || !GCGameCenterManager.IsLoggedIn)
		{
			return;
		}
		foreach (int count in COIN_ACHIEVEMENT_COUNTS)
		{
			AchievementsManager.Instance.update_progress(string.Format(COIN_ACHIEVEMENT_ID_FORMAT, count), coins_collected);
		}
	}

	/// <summary>
	/// Registers this object as the instance.
	/// </summary>
	private void Awake()
	{
		MonoBehaviourSingleton<GameCenterScript>.Instance = this;
	}
}
