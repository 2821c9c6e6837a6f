using UnityEngine;
using System.Diagnostics;

// GamblersBoxSlot represents a faux "slot" in a reel, that contains information about a reward (sprite).
// These slots are moved left to simulate a reel spin, and when they leave the boundary of the box, they are reinserted
// to the back of the queue.
public class GamblersBoxSlot : MonoBehaviour 
{
	//------------------------------------------------------------------------//
	// INSPECTOR PROPERTIES
	//------------------------------------------------------------------------//
	[SerializeField] UISprite  m_sprite = null;
	[SerializeField] UILabel   m_label = null;

	//------------------------------------------------------------------------//
	// PROPERTIES
	//------------------------------------------------------------------------//
	public string Description
	{
		get; set;
	}
	public string RewardIdentifier
	{
		get; set;
	}
	public Transform CachedTransform
	{
		get; private set;
	}
	public UISprite Sprite
	{
		get
		{
			return m_sprite;
		}
	}
	public UILabel RewardAmountLabel
	{
		get
		{
			return m_label;
		}
	}
	/// <summary>
	/// The bounds are recentred on each read because slots move every frame; their size is fixed in
	/// Awake.
	/// </summary>
	public Bounds Bounds
	{
		get
		{
			// Update the center from the box slot's position
			m_bounds.center = CachedTransform.localPosition;
			return m_bounds;
		}
	}

	//------------------------------------------------------------------------//
	// MEMBERS
	//------------------------------------------------------------------------//
	Vector3 m_default_position;
	Vector3 m_default_scale;
	Bounds  m_bounds;

	//------------------------------------------------------------------------//
	// Initialization
	//------------------------------------------------------------------------//
	void Awake()
	{
		CachedTransform = transform;
		m_default_position = CachedTransform.localPosition;
		m_default_scale = CachedTransform.localScale;

		Vector3 sprite_position = m_sprite.cachedTransform.localPosition;
		float sprite_width = m_sprite.cachedTransform.localScale.x;
		float sprite_height = m_sprite.cachedTransform.localScale.y;

		// The sprite's local scale serves as its size in pixels, which is how NGUI widgets are
		// sized here.
		m_bounds = new Bounds(sprite_position, new Vector3(sprite_width, sprite_height, 1));
	}

	//------------------------------------------------------------------------//
	// Tests for validity
	//------------------------------------------------------------------------//
	[ConditionalAttribute("UNITY_EDITOR")]
	void validity_checks()
	{
		Utility.serialized_field_null_check(this);
	}

	//------------------------------------------------------------------------//
	// PUBLIC METHODS
	//------------------------------------------------------------------------//
	public void set_sprite_data(UISprite sprite)
	{
		if (sprite != null)
		{
			// Update the sprite data from shop element
			m_sprite.atlas = sprite.atlas;
			m_sprite.spriteName = sprite.spriteName;
		}
	}

	/// <summary>
	/// Restores the position and scale captured in Awake; only the sprite's alpha is reset, so the
	/// label alpha stays as the last cycle left it.
	/// </summary>
	public void reset()
	{
		CachedTransform.localPosition = m_default_position;
		CachedTransform.localScale = m_default_scale;
		m_sprite.alpha = 1.0f;
	}
}
