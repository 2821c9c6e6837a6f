using System.Collections.Generic;
using CyleBex;

/// <summary>
/// Keeps the game's achievements and their progress. The game registers each achievement with its
/// progress once per run and then updates or completes it by id; progress never goes past the target,
/// and every change is told through Achievement.on_achievement_updated_event. The platform achievement
/// services (adapters such as "GooglePlayGamesAchievementsAdapter") are reached through the maker's
/// plug-ins, which are not part of this build: no player is signed in to them, so nothing is sent to
/// them and no achievements screen opens.
/// </summary>
public class AchievementsManager : Singleton<AchievementsManager>
{
	private const string GOOGLE_PLAY_GAMES_ADAPTER = "GooglePlayGamesAchievementsAdapter";

	private Dictionary<string, Achievement> m_achievements = new Dictionary<string, Achievement>();
	private bool m_initialized = false;

	/// <summary>
	/// Makes the manager ready for add_achievement; achievements added before are refused.
	/// </summary>
	public void initialize()
	{
		m_initialized = true;
	}

	/// <summary>
	/// Registers an achievement with its target and the progress already made (at most the target).
	/// A hidden one stays out of the player's list until it is revealed. Adding an id again replaces
	/// its target, texts and progress.
	/// </summary>
	public void add_achievement(string id, float target_amount, float initial_amount, string display_name = "", bool hidden = false)
	{
		if (!m_initialized)
		{
			DebugManager.log(LogLevel.LogError, "AchievementsManager: add_achievement(" + id + ") before initialize");
			return;
		}
		if (string.IsNullOrEmpty(id))
		{
			DebugManager.log(LogLevel.LogError, "AchievementsManager: add_achievement with no id");
			return;
		}

		Achievement added = new Achievement(id, target_amount, System.Math.Min(initial_amount, target_amount), display_name, string.Empty, hidden);
		Achievement existing;
		if (m_achievements.TryGetValue(id, out existing))
		{
			existing.update_from_achievement(added);
		}
		else
		{
			m_achievements[id] = added;
		}
	}

	/// <summary>
	/// Sets an achievement's progress, which reveals it if hidden; progress past the target stops at
	/// the target. An id that was never added is ignored.
	/// </summary>
	public void update_progress(string id, float amount)
	{
		Achievement achievement = find(id);
		if (achievement == null)
		{
			return;
		}
		achievement.reveal_achievement();
		achievement.update_current_amount(amount);
	}

	/// <summary>
	/// Sets an achievement's progress to its target; reveal also reveals a hidden one. An id that was
	/// never added is ignored.
	/// </summary>
	public void complete_achievement(string id, bool reveal = false)
	{
		Achievement achievement = find(id);
		if (achievement == null)
		{
			return;
		}
		if (reveal)
		{
			achievement.reveal_achievement();
		}
		achievement.update_current_amount(achievement.TargetAmount);
	}

	/// <summary>
	/// Opens the achievements screen of the named platform adapter, when the player is signed in to it.
	/// </summary>
	public void show_achievements(string adapter_name)
	{
		if (!is_adapter_signed_in(adapter_name))
		{
			DebugManager.log(LogLevel.LogWarning, "AchievementsManager: " + adapter_name + " is not signed in, no achievements screen");
		}
	}

	/// <summary>
	/// The achievement with the id, or null (with a warning) when it was never added.
	/// </summary>
	private Achievement find(string id)
	{
		Achievement achievement = null;
		if (id == null || !m_achievements.TryGetValue(id, out achievement))
		{
			DebugManager.log(LogLevel.LogWarning, "AchievementsManager: no achievement " + id);
		}
		return achievement;
	}

	/// <summary>
	/// Whether the player is signed in to the service behind the named adapter.
	/// </summary>
	private static bool is_adapter_signed_in(string adapter_name)
	{
		return adapter_name == GOOGLE_PLAY_GAMES_ADAPTER && GCGooglePlayGamesManager.Instance.IsLoggedIn;
	}
}
