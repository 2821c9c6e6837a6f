using UnityEngine;

/// <summary>
/// Tells which of the tuned aspect ratios the screen is closest to.
/// </summary>
public static class AspectRatios
{
	/// <summary>
	/// The tuned ratios (long side / short side), in the order of MPTKAspectRatio.
	/// </summary>
	private static readonly float[] s_ratios = new float[] { 4f / 3f, 3f / 2f, 16f / 10f, 16f / 9f };

	/// <summary>
	/// The tuned ratio nearest to the screen's long side over its short side, whatever the orientation; a screen of
	/// no size counts as the default, _3_2.
	/// </summary>
	public static MPTKAspectRatio GetAspectRatio()
	{
		float long_side = Mathf.Max(Screen.width, Screen.height);
		float short_side = Mathf.Min(Screen.width, Screen.height);
		if (short_side <= 0f)
		{
			return MPTKAspectRatio._3_2;
		}

		float ratio = long_side / short_side;
		int nearest = 0;
		for (int i = 1; i < s_ratios.Length; i++)
		{
			if (Mathf.Abs(s_ratios[i] - ratio) < Mathf.Abs(s_ratios[nearest] - ratio))
			{
				nearest = i;
			}
		}
		return (MPTKAspectRatio)nearest;
	}
}
