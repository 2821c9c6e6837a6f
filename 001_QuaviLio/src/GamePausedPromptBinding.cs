using UnityEngine;

/// <summary>
/// Simple script to disable the prompt and resume the game when tapped
/// </summary>
public class GamePausedPromptBinding : MonoBehaviour
{
	float m_pause_start = 0;
	float m_num_seconds_delay = 0.25f;

	public void activate( float pause_start, float num_seconds_delay  )
	{
		m_pause_start = pause_start;
		m_num_seconds_delay = num_seconds_delay;
	}

	/// <summary>
	/// Reads the unscaled clock, so the delay still runs while the game is paused with timeScale at
	/// 0.
	/// </summary>
	private void OnClick()
	{
		// Taps within the delay are ignored. For example, with a pause at 10.0 and a delay of
		// 0.25, taps before 10.25 do nothing.
		if ( ( Time.realtimeSinceStartup - m_pause_start ) >= m_num_seconds_delay )
		{
			GameSpeed.resume_default_game_speed();
			this.gameObject.SetActive( false );
		}
	}
}
