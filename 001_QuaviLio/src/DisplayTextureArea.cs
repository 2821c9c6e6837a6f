/*
 * Passes a texture to UnityHelper.set_texture for this GameObject.
 */
using UnityEngine;

public class DisplayTextureArea : MonoBehaviour
{
	public void create_display_texture(Texture2D texture)
	{
		UnityHelper.set_texture(gameObject, texture);
	}
}
