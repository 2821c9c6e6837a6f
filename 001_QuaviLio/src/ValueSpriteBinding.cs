/*
 * Sets a UISprite's sprite name from a bound string and, when a maximum width or height is set,
 * rescales the sprite to fit. A change of atlas re-applies the current name, so the resize runs
 * again.
 */
using System;

using UnityEngine;


public class ValueSpriteBinding : ValueStringBinding
{

	#region CLIPPING
	[SerializeField]
	private int			m_max_width				= 0;
	[SerializeField]
	private int			m_max_height			= 0;
	[SerializeField]
	private bool		m_clamp_scale			= false;
	#endregion	// CLIPPING

	private UISprite	m_sprite				= null;

	#region CORE_FUNCTIONALITY

	public override void Awake()
	{
		base.Awake ();

		m_sprite = gameObject.GetComponent<UISprite>();
		if ( m_sprite != null )
			m_sprite.on_atlas_changed_event += on_atlas_changed_listener;

		Update();
	}	// end Awake()

	void on_atlas_changed_listener()
	{
		if ( m_sprite != null )
			trigger_binding( null, m_sprite.spriteName );
	}

	/// <summary>
	/// Handles the message from the name value.
	/// </summary>
	protected override void trigger_binding ( GameObject game_object, string new_value )
	{
		if ( m_sprite == null )
		{
			return;
		}
		m_sprite.spriteName = new_value;

		// With both limits zero or less, the sprite keeps whatever size it already has.
		if ( m_max_width <= 0 && m_max_height <= 0 )
		{
			return;
		}

		m_sprite.type = UIBasicSprite.Type.Simple;
		m_sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		// MakePixelPerfect sets the native size, so the scale is worked out from that size and not
		// from a size scaled earlier.
		m_sprite.MakePixelPerfect();

		float scale = 1.0f;
		if ( m_max_width > 0 )
		{
			scale = (float) m_max_width / (float) m_sprite.width;
		}

		if ( m_max_height > 0 )
		{
			// The smaller ratio wins, so both limits hold; a native 200x100 sprite with limits of
			// 100x100 gives min(0.5, 1.0) = 0.5, or 100x50.
			scale = Mathf.Min( m_max_width > 0 ? scale : float.MaxValue, (float) m_max_height / (float) m_sprite.height );
		}

		if ( m_clamp_scale )
		{
			// This keeps sprites that are already inside the limits from being enlarged.
			scale = Mathf.Clamp01( scale );
		}

		m_sprite.width  = Mathf.FloorToInt( m_sprite.width * scale );
		m_sprite.height = Mathf.FloorToInt( m_sprite.height * scale );
	}	// end trigger_binding()

	#endregion  //CORE_FUNCTIONALITY

}	// end ValueSpriteBinding
