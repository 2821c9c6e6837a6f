using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Puts a Texture parameter on a UITexture, or on a private material made for a 3D renderer.
/// </summary>
public class DialogParamTextureBinding : MonoBehaviour,
										 IDialogCallbacks
{
	// INTERNAL

	[SerializeField] DialogParamType m_parameter;
	Renderer m_cached_renderer;
	UITexture m_cached_ui_texture;
	Material m_material;

	// LIFECYCLE

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void		validity_checks()
	{
		if (m_cached_ui_texture == null &&
			m_material == null)
		{
			Debug.LogError("Failed to create m_material!", this);
		}
	}

	void		Awake()
	{
		// Detect which version we are
		m_cached_renderer = GetComponent<Renderer>();
		m_cached_ui_texture = GetComponent<UITexture>();
		
		// Cache the material 3D renderer so it can be destroyed
		if (m_cached_renderer != null)
		{
			// Create a new material to avoid overwriting material references
			m_material = new Material(Shader.Find("Unlit/Transparent"));
			m_cached_renderer.material = m_material;
		}
	}

	// IDialogCallbacks

	void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list)
	{
		object parameter_value = null;
		if (param_list.TryGetValue(m_parameter, out parameter_value))
		{
			if (parameter_value is Texture)
			{
				// When both components exist, the UITexture is the one that gets the texture.
				if (m_cached_ui_texture != null)
				{
					m_cached_ui_texture.mainTexture = parameter_value as Texture;
				}
				else
				{
					// Reached with no UITexture; m_material is null if there was no Renderer
					// either.
					m_material.mainTexture = parameter_value as Texture;
				}
			}
		}
	}

	void IDialogCallbacks.on_disable()
	{
		if (m_material != null)
		{
			// The material was made at runtime, so it is destroyed here; the renderer keeps no
			// working texture after the dialog closes.
			Destroy(m_material);
			m_material = null;
		}
	}
	void IDialogCallbacks.on_enable()
	{
		// on_disable destroyed the material; a cached dialog that opens again needs a new one.
		if (m_material == null && m_cached_renderer != null)
		{
			m_material = new Material(Shader.Find("Unlit/Transparent"));
			m_cached_renderer.material = m_material;
		}
	}

	void IDialogCallbacks.on_create()
	{}
	
	void IDialogCallbacks.on_destroy()
	{}
	
	void IDialogCallbacks.on_showing()
	{}
	void IDialogCallbacks.on_shown()
	{}
	
	void IDialogCallbacks.on_covering()
	{}
	void IDialogCallbacks.on_covered()
	{}
	
	void IDialogCallbacks.on_uncovering()
	{}
	void IDialogCallbacks.on_uncovered()
	{}
	
	void IDialogCallbacks.on_hiding()
	{}
	void IDialogCallbacks.on_hidden()
	{}
}
