/*
 * Pairs a float with the platform it applies to, for lookups by PlatformValue.get_platform_float.
 */
using System;

[Serializable]
public class PlatformSpecificValueFloat
{
	[UnityEngine.SerializeField]
	public float m_value;

	[UnityEngine.SerializeField]
	public Platform m_Platform = Platform.ios;
}
