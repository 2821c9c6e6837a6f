using UnityEngine;

/// <summary>
/// The game's normal speed. Screens and tutorials pause the game by setting the time scale to 0;
/// they all go back to the normal speed through resume_default_game_speed.
/// </summary>
public class GameSpeed
{
	/// <summary>
	/// Time scale of normal play.
	/// </summary>
	public const float DEFAULT_GAME_SPEED = 1f;

	/// <summary>
	/// Starts the game at the normal speed.
	/// </summary>
	public static void init()
	{
		resume_default_game_speed();
	}

	/// <summary>
	/// Sets the time scale back to the normal speed (ends a pause).
	/// </summary>
	public static void resume_default_game_speed()
	{
		Time.timeScale = DEFAULT_GAME_SPEED;
	}
}
