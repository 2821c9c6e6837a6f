/*
 * Replaces the shader on the target renderer's material when activated.
 */
using UnityEngine;

public class ActivatorShaderSwap : Activator
{
	[SerializeField]private Shader m_new_shader;
	[SerializeField]private Renderer m_target_renderer;

	protected override void validity_checks()
	{
		if (m_new_shader == null)
		{

		}

		if (m_target_renderer == null)
		{

		}
	}

	protected override void activate()
	{
		// Reading material gives this renderer its own material instance, so other renderers that
		// share the original keep their shader.
		m_target_renderer.material.shader = m_new_shader;
	}
}
