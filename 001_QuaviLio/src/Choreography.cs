using UnityEngine;

/// <summary>
/// Describes how a flyoff plays: where it appears, what it shows and how it travels.
/// </summary>
public static class Choreography
{
	/// <summary>
	/// Settings for one flyoff. A struct, so a caller can pass the same options again after
	/// changing a field (for example a growing ShowDelay) without touching earlier flyoffs.
	/// </summary>
	[System.Serializable]
	public struct Options
	{
		/// <summary>
		/// Where the flyoff appears; none keeps the position it was created at.
		/// </summary>
		public Transform ChoreographyOrigin;

		/// <summary>
		/// Added to the origin's position.
		/// </summary>
		public Vector3 ChoreographyOriginOffset;

		/// <summary>
		/// Text for the flyoff's label; null or empty keeps the prefab's text.
		/// </summary>
		public string Text;

		/// <summary>
		/// Sprite for the flyoff's sprite; null or empty keeps the prefab's sprite.
		/// </summary>
		public string SpriteName;

		/// <summary>
		/// Atlas of the sprite; none keeps the prefab's atlas.
		/// </summary>
		public UIAtlas Atlas;

		/// <summary>
		/// Seconds to wait before the flyoff shows.
		/// </summary>
		public float ShowDelay;

		/// <summary>
		/// Path the flyoff travels, when its prefab has a path.
		/// </summary>
		public BezierPath.Options BezierOptions;
	}
}
