using UnityEngine;
using UnityEngine.Scripting;

///Utility functions for converting from pixel coords to Normalized Screen coords. 

public class NormalizedScreenCoordinates
{
	///The following functions convert a pixel coordinate to and from normalized screen coordinates.
    public static Vector2 from_pixel(Vector2 pixel_pos_in)
	{
		// Both axes are divided by the larger screen side, so aspect ratio is kept. On 1920x1080,
		// (960,540) becomes (0.5,0.28125).
		return pixel_pos_in / Mathf.Max(Screen.width, Screen.height);
	}

	public static Vector2 to_pixel(Vector2 normalized_screen_pos_in)
	{
	    float max_value_pixel = Mathf.Max(Screen.width, Screen.height);
	    // Floored to whole pixels, so a round trip can lose up to one pixel.
	    normalized_screen_pos_in.x = Mathf.Floor(normalized_screen_pos_in.x * max_value_pixel);
	    normalized_screen_pos_in.y = Mathf.Floor(normalized_screen_pos_in.y * max_value_pixel);
	    return normalized_screen_pos_in;
	}
}
