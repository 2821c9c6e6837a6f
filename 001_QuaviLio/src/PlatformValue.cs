/*
 * Resolves a Vector2 or a float from optional override arrays. An entry for the running platform
 * wins first. Next, except on ios and ipad, comes an entry whose aspect ratio equals
 * AspectRatios.GetAspectRatio(). Otherwise the caller's default is returned. Either array may be
 * null.
 */
using UnityEngine;

public static class PlatformValue
{
	public static Vector2 get_platform_vector2(PlatformSpecificValueVector2[] platform_specific_array, AspectSpecificValueVector2[] aspect_specific_array, Vector2 default_value)
	{
		// Within each array the first matching entry is returned, so any later entries for the
		// same platform or ratio are ignored.
		if (platform_specific_array != null)
		{
			for (int i = 0; i < platform_specific_array.Length; i++)
			{
				if (platform_specific_array[i].m_Platform == Platforms.platform)
				{
					return platform_specific_array[i].m_value;
				}
			}
		}
		// On ios and ipad the aspect table is never used, so an ipad with no platform entry gets
		// default_value even when a ratio would match.
		if (aspect_specific_array != null && Platforms.platform != Platform.ipad && Platforms.platform != Platform.ios)
		{
			for (int j = 0; j < aspect_specific_array.Length; j++)
			{
				if (aspect_specific_array[j].m_aspect_ratio == AspectRatios.GetAspectRatio())
				{
					return aspect_specific_array[j].m_value;
				}
			}
		}
		return default_value;
	}

	public static float get_platform_float(PlatformSpecificValueFloat[] platform_specific_array, AspectSpecificValueFloat[] aspect_specific_array, float default_value)
	{
		if (platform_specific_array != null)
		{
			for (int i = 0; i < platform_specific_array.Length; i++)
			{
				if (platform_specific_array[i].m_Platform == Platforms.platform)
				{
					return platform_specific_array[i].m_value;
				}
			}
		}
		if (aspect_specific_array != null && Platforms.platform != Platform.ipad && Platforms.platform != Platform.ios)
		{
			for (int j = 0; j < aspect_specific_array.Length; j++)
			{
				if (aspect_specific_array[j].m_aspect_ratio == AspectRatios.GetAspectRatio())
				{
					return aspect_specific_array[j].m_value;
				}
			}
		}
		return default_value;
	}
}
