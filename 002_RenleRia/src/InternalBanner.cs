using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The game's own banner (ads for the maker's other apps) drawn at the bottom of the screen.
/// </summary>
public static class InternalBanner
{
	private const float PLACEHOLDER_DISPLAY_SECONDS = 5.0f;
	private const float BANNER_ASPECT = 80.0f / 512.0f;

	/// <summary>
	/// Raised with the promoted app when the player touches the banner.
	/// </summary>
	public static event Action<AppType> OnTouchedBannerEvent;

	/// <summary>
	/// Debug: a coroutine that draws the texture as a full-width banner along the bottom edge for five seconds.
	/// </summary>
	public static IEnumerator debug_display_placeholder_banner(Texture texture)
	{
		float end_time = Time.realtimeSinceStartup + PLACEHOLDER_DISPLAY_SECONDS;
		while (Time.realtimeSinceStartup < end_time)
		{
			if (texture != null)
			{
				float height = Screen.width * BANNER_ASPECT;
				Graphics.DrawTexture(new Rect(0, Screen.height - height, Screen.width, height), texture);
			}

			yield return new WaitForEndOfFrame();
		}
	}
}
