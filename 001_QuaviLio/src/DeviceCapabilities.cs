/*
 * Decides once, then caches, whether vertex-lit shaders are supported: true everywhere except
 * Android devices whose model string contains Desire or X10i.
 */
using UnityEngine;

public class DeviceCapabilities
{
	private static bool? s_can_support_vertex_lit_shaders;

	public static bool CanSupportVertexLitShaders
	{
		get
		{
			if (!s_can_support_vertex_lit_shaders.HasValue)
			{
				s_can_support_vertex_lit_shaders = true;
				if (Platforms.platform == Platform.Android)
				{
					bool isDesire = SystemInfo.deviceModel.Contains("Desire");
					bool isX10i = SystemInfo.deviceModel.Contains("X10i");
					if (isDesire || isX10i)
					{
						s_can_support_vertex_lit_shaders = false;
					}
				}
			}
			return s_can_support_vertex_lit_shaders.Value;
		}
	}
}
