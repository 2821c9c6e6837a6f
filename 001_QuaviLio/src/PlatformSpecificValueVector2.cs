/*
 * Pairs a Vector2 with the platform it applies to, for lookups by
 * PlatformValue.get_platform_vector2.
 */
using System;
using UnityEngine;

[Serializable]
public class PlatformSpecificValueVector2
{
	[SerializeField]
	public Platform m_Platform = Platform.ios;

	[SerializeField]
	public Vector2 m_value = MathHelper.VECTOR2_ZERO;
}
