/*
 * Scrolls a child object by touch drag, with momentum after release, a spring back from
 * overscroll, and eased seeking to named marker positions. The touch listener moves the panel
 * directly while dragging and leaves momentum behind. Update then bleeds that momentum, pulls an
 * out-of-range panel back, or eases toward m_target chosen by set_target. update_boundaries turns
 * enabled full-stop markers into the allowed range, using a view size worked out on the first
 * Update. The dialog's enable and disable callbacks start and stop listening and save the position
 * to registry floats.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollingPanel : MonoBehaviour, IDialogCallbacks
{
	/// <summary>
	/// Where a named marker lands in the view when seeking or jumping: centre uses the marker
	/// position as is, while top and bottom shift it by half the view height.
	/// </summary>
	public enum SeekMode
	{
		center = 0,
		top = 1,
		bottom = 2
	}

	/// <summary>
	/// Drag momentum is the per-event normalized delta, divided by the frame time and multiplied by
	/// this factor; Update adds it to the panel position each frame until it is bled away.
	/// </summary>
	private const float SCROLL_DELTA_TO_MOMENTUM_FACTOR = 20.0f;
	private const float MOMENTUM_BLEED_STRENGTH = 50.0f;
	private const float MAX_MOMENTUM_SPEED = 300.0f;
	/// <summary>
	/// Floor for seek and spring-back speed in units per second; this value times the frame time is
	/// also the distance at which a move snaps to its end.
	/// </summary>
	private const float SEEK_SPEED_MIN = 15.0f;

	[SerializeField] private bool m_x_scrolling_enabled = false;
	[SerializeField] private bool m_y_scrolling_enabled = true;
	[SerializeField] private GameObject m_object_to_scroll = null;
	/// <summary>
	/// Measured in normalized screen units on either axis from the touch-down point; a touch that
	/// moves no further than this stays a click and does not start a drag.
	/// </summary>
	[SerializeField] private float m_button_click_max_distance = 0.025f;
	[SerializeField] private float m_seek_speed = 200.0f;
	[SerializeField] private List<ScrollingPanelMarker> m_markers;
	[SerializeField] private int m_base_height = 1024;
	[SerializeField] private float m_base_aspect_ratio = 1.65f;
	[SerializeField] private float m_overscroll_limit_y = 50.0f;
	[SerializeField] private float m_overscroll_limit_x = 0f;
	[SerializeField] private bool m_start_at_max = true;
	[SerializeField] private string m_cached_position_registry_name = null;
	[SerializeField] private float m_banner_height = 99.0f;
	[SerializeField] private float m_menu_height = 59.0f;

	private Vector2 m_start_position = MathHelper.VECTOR2_ZERO;
	private Vector2 m_last_position = MathHelper.VECTOR2_ZERO;
	private Vector2 m_current_position = MathHelper.VECTOR2_ZERO;
	/// <summary>
	/// World units per normalized screen unit of drag on each axis; it is zero on a disabled axis,
	/// so drags never move that axis.
	/// </summary>
	private Vector2 m_nsc_to_world_space_multiplier = MathHelper.VECTOR2_ONE;
	private Vector2 m_panel_position = MathHelper.VECTOR2_ZERO;

	private bool m_is_dragging = false;
	private float m_original_distance_to_target = 1.0f;

	/// <summary>
	/// Range limits in marker space; a valid panel position runs from -m_max_pos to -m_min_pos, and
	/// the overscroll limits allow extra travel while dragging or coasting.
	/// </summary>
	private Vector2 m_min_pos = MathHelper.VECTOR2_ZERO;
	private Vector2 m_max_pos = MathHelper.VECTOR2_ONE;
	private Vector2 m_overscroll = MathHelper.VECTOR2_ZERO;
	private Vector2 m_momentum = MathHelper.VECTOR2_ZERO;
	private Vector2 m_target = MathHelper.VECTOR2_ZERO;

	private float m_manual_height = 0.0f;
	private float m_manual_width = 0.0f;

	private bool m_is_seeking_target = false;

	private NamedValueFloat m_cached_position_value_x = null;
	private NamedValueFloat m_cached_position_value_y = null;

	private Transform m_transform_to_scroll = null;
	private bool m_scrolling_ranges_initialized = false;

	/// <summary>
	/// Shared by every ScrollingPanel, and touch events are ignored while it is true. Any panel's
	/// Awake sets it back to false.
	/// </summary>
	public static bool IsScrollingDisabled { private get; set; }

	private void Awake()
	{
		ScrollingPanel.IsScrollingDisabled = false; 
	}
	
	/// <summary>
	/// Editor-only sanity checks on the serialized settings; the Conditional attribute strips calls
	/// to this method from other builds.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if ( m_object_to_scroll == null )
		{
			Debug.LogError( "m_object_to_scroll is null.", this );
		}
		
		if ( Mathf.Approximately( m_base_aspect_ratio, 0.0f ) )
		{
			Debug.LogError( "m_base_aspect_ratio cannot be 0.", this );
		}
		
		if ( m_button_click_max_distance < 0.0f )
		{
			Debug.LogError( "m_button_click_max_distance cannot be below 0.", this );
		}

		if ( m_base_height <= 1 )
		{
			Debug.LogError( "m_base_height is invalid.", this );
		}
	}

	
	private void Update()
	{
		// Initialization has to happen at update so everyone's awake methods have been called (so all the markers are in the list already)
		initialize_scrolling_ranges();

		if ( m_is_dragging )
		{
			return;
		}

		// Coasting after release: bleed, add, then clamp to the range widened by the overscroll
		// limits. It is skipped while seeking, so a seek overrides leftover momentum.
		if ( m_momentum != MathHelper.VECTOR2_ZERO && !m_is_seeking_target )
		{
			bleed_momentum();
		
			m_panel_position += m_momentum;
			
			m_panel_position.x = Mathf.Clamp( m_panel_position.x,
											 -m_max_pos.x - m_overscroll_limit_x,
											 -m_min_pos.x + m_overscroll_limit_x );
			m_panel_position.y = Mathf.Clamp( m_panel_position.y,
											 -m_max_pos.y - m_overscroll_limit_y,
											 -m_min_pos.y + m_overscroll_limit_y );
		}
		
		// Each sum is how far the panel lies outside [-m_max_pos, -m_min_pos] on that axis, and
		// zero inside. Example: max y 500, min y -300, panel y -560 gives -60 + 0 = -60, so the
		// panel sits 60 below its lowest limit.
		float position_delta_x = Mathf.Min( m_max_pos.x + m_panel_position.x, 0.0f );
		float position_delta_y = Mathf.Min( m_max_pos.y + m_panel_position.y, 0.0f );
		position_delta_x += Mathf.Max( m_min_pos.x + m_panel_position.x, 0.0f );
		position_delta_y += Mathf.Max( m_min_pos.y + m_panel_position.y, 0.0f );
		
		Vector2 delta = MathHelper.VECTOR2_ZERO;
		Vector2 target = MathHelper.VECTOR2_ZERO;

		// A seek wins over the spring back. Otherwise an out-of-range panel is pulled back toward
		// its limit at full m_seek_speed and loses its momentum, and an in-range, non-seeking
		// panel only has its position applied.
		if ( m_is_seeking_target )
		{
			delta = m_target - m_panel_position;
			target = m_target;
		}
		else if ( position_delta_x != 0 || position_delta_y != 0 )
		{
			delta.Set( -position_delta_x, -position_delta_y );
			target.Set( m_panel_position.x + position_delta_x, m_panel_position.y + position_delta_y );
			m_momentum = MathHelper.VECTOR2_ZERO;
		}
		else
		{
			update_position();
			return;
		}

		float magnitude = delta.magnitude;
		// Seeking eases out because speed scales with the remaining fraction of the original
		// distance. Example: m_seek_speed 200, original distance 400 and remaining 100 give 50
		// units per second, floored at SEEK_SPEED_MIN.
		float speed_ratio = m_is_seeking_target ? magnitude / m_original_distance_to_target : 1.0f;
		float move_amount = m_seek_speed * speed_ratio;

		// Close enough to finish this frame, so land on the target and end both the seek and the
		// momentum.
		if ( magnitude <= SEEK_SPEED_MIN * Time.deltaTime )
		{
			m_panel_position = target;
			m_is_seeking_target = false;
			m_momentum = MathHelper.VECTOR2_ZERO;
			update_position();
			return;
		}

		move_amount = Mathf.Max( move_amount, SEEK_SPEED_MIN );
		move_amount *= Time.deltaTime;
		move_amount = Mathf.Min( move_amount, magnitude );

		delta.Normalize();
		delta *= move_amount;
		m_panel_position += delta;

		update_position();
	}

	/// <summary>
	/// Writes the panel position into the scrolled object's local x and y and keeps its z; the
	/// transform is cached on first use, and NaN values are not written.
	/// </summary>
	private void update_position()
	{
		if ( m_transform_to_scroll == null )
		{
			m_transform_to_scroll = m_object_to_scroll.transform;
		}

		if ( float.IsNaN ( m_panel_position.x ) || float.IsNaN ( m_panel_position.y ) || float.IsNaN ( m_transform_to_scroll.localPosition.z ) )
		{
			return;
		}

		m_transform_to_scroll.localPosition = new Vector3( m_panel_position.x, m_panel_position.y, m_transform_to_scroll.localPosition.z );
	}

	/// <summary>
	/// Drives dragging from the first touch of each event. Touch-down records the start point and
	/// recomputes the limits. Moving past m_button_click_max_distance turns the touch into a drag.
	/// Release ends the drag but leaves the last momentum for Update to coast on.
	/// </summary>
	public void on_game_object_touched_listener( List<TouchResult> touch_results )
	{
		if ( ScrollingPanel.IsScrollingDisabled == true )
		{
			return;
		}

		bool is_down = false;
		bool is_up = false;

		// Any touch event that reaches this point cancels a seek in progress, including events
		// that are then ignored below.
		m_is_seeking_target = false;

		// Touches on objects outside this panel's hierarchy are ignored, while touches with no
		// object are handled.
		if ( touch_results[0].TouchedObject != null && !GameHelper.is_in_hierarchy( gameObject.transform, touch_results[0].TouchedObject.transform ) )
		{
			return;
		}
		
		if ( touch_results[0].Phase == TouchPhase.Began )
		{
			m_current_position = NormalizedScreenCoordinates.from_pixel( touch_results[0].ScreenTouchPosition );
			is_down = true;
		}
		else if ( touch_results[0].Phase == TouchPhase.Ended )
		{
			is_up = true;
			m_is_dragging = false;
		}
		else if ( touch_results[0].Phase == TouchPhase.Stationary || touch_results[0].Phase == TouchPhase.Moved )
		{
			m_current_position = NormalizedScreenCoordinates.from_pixel( touch_results[0].ScreenTouchPosition );
		}
		
		if ( is_down )
		{
			m_start_position = m_current_position;
			m_last_position = m_current_position;
			m_momentum = MathHelper.VECTOR2_ZERO;
			update_boundaries();
		}
		
		Vector2 delta_position = m_current_position - m_last_position;
		m_last_position = m_current_position;

		if ( !m_is_dragging && !is_up )
		{
			Vector2 distance_from_mouse_down = m_current_position - m_start_position;
			if ( Mathf.Abs( distance_from_mouse_down.x ) > m_button_click_max_distance ||
				Mathf.Abs( distance_from_mouse_down.y ) > m_button_click_max_distance )
			{
				m_is_dragging = true;
			}
		}

		// Example: with a view height of 1379, a drag of 0.01 normalized units on y moves the
		// panel 13.79 units.
		if ( m_is_dragging )
		{
			Vector2 scaled_delta = delta_position;			
			scaled_delta.x *= m_nsc_to_world_space_multiplier.x;
			scaled_delta.y *= m_nsc_to_world_space_multiplier.y;
			
			m_panel_position += scaled_delta;

			// Only events that moved refresh the momentum, so a stationary event keeps the earlier
			// value.
			if ( Mathf.Abs( delta_position.x ) + Mathf.Abs( delta_position.y ) > 0.0f )
			{
				m_momentum = delta_position / Time.deltaTime * SCROLL_DELTA_TO_MOMENTUM_FACTOR;
				m_momentum.x = Mathf.Min( m_momentum.x, MAX_MOMENTUM_SPEED );
				m_momentum.y = Mathf.Min( m_momentum.y, MAX_MOMENTUM_SPEED );
			}
			
			m_panel_position.x = Mathf.Clamp( m_panel_position.x,
											 -m_max_pos.x - m_overscroll_limit_x,
											 -m_min_pos.x + m_overscroll_limit_x );
			m_panel_position.y = Mathf.Clamp( m_panel_position.y,
											 -m_max_pos.y - m_overscroll_limit_y,
											 -m_min_pos.y + m_overscroll_limit_y );

			update_position();
		}
	}

	/// <summary>
	/// Lerps toward 80 percent of the momentum with a weight of frame time times 50, which
	/// Vector2.Lerp clamps to 1; at 60 fps this keeps about 83 percent per frame. Components that
	/// MathHelper.within places between -0.001 and 0.001 become zero, so coasting can end.
	/// </summary>
	private void bleed_momentum()
	{
		m_momentum = Vector2.Lerp( m_momentum, m_momentum * 0.8f, Time.deltaTime * MOMENTUM_BLEED_STRENGTH );
		
		m_momentum.x = MathHelper.within( m_momentum.x, 0.001f, -0.001f ) ? 0.0f : m_momentum.x;
		m_momentum.y = MathHelper.within( m_momentum.y, 0.001f, -0.001f ) ? 0.0f : m_momentum.y;
	}


	/// <summary>
	/// Builds the scroll range from enabled full-stop markers. The innermost marker of each kind
	/// wins, an enabled axis without markers stays unbounded, and a disabled axis starts at zero.
	/// It runs on the first Update and at every touch-down, so markers added later count from the
	/// next touch.
	/// </summary>
	private void update_boundaries()
	{
		if ( m_markers == null )
		{
			return;
		}

		Vector2 min_boundary = new Vector2( m_x_scrolling_enabled ? float.MinValue : 0.0f, m_y_scrolling_enabled ? float.MinValue : 0.0f );
		Vector2 max_boundary = new Vector2( m_x_scrolling_enabled ? float.MaxValue : 0.0f, m_y_scrolling_enabled ? float.MaxValue : 0.0f );
		
		for ( int i = 0; i < m_markers.Count; ++i )
		{
			if ( m_markers[i] == null )
			{
				continue;
			}

			if ( !m_markers[i].enabled )
			{
				continue;
			}

			if ( m_markers[i].Type != ScrollingPanelMarker.MarkerType.FullStopTop &&
				 m_markers[i].Type != ScrollingPanelMarker.MarkerType.FullStopBottom &&
				 m_markers[i].Type != ScrollingPanelMarker.MarkerType.FullStopLeft &&
				 m_markers[i].Type != ScrollingPanelMarker.MarkerType.FullStopRight )
			{
				continue;
			}
			
			if ( m_markers[i].Type == ScrollingPanelMarker.MarkerType.FullStopLeft )
			{
				min_boundary.x = Mathf.Max( min_boundary.x, m_markers[i].Position.x );
			}
			if ( m_markers[i].Type == ScrollingPanelMarker.MarkerType.FullStopRight )
			{
				max_boundary.x = Mathf.Min( max_boundary.x, m_markers[i].Position.x );
			}			
			if ( m_markers[i].Type == ScrollingPanelMarker.MarkerType.FullStopTop )
			{
				max_boundary.y = Mathf.Min( max_boundary.y, m_markers[i].Position.y );
			}
			if ( m_markers[i].Type == ScrollingPanelMarker.MarkerType.FullStopBottom )
			{
				min_boundary.y = Mathf.Max( min_boundary.y, m_markers[i].Position.y );
			}			
		}
		
		// Pull each enabled limit in by half the view size, then extend y by the menu and banner
		// heights. Example: top marker y 2000, view height 1024 and menu 59 give a max y of 2000 -
		// 512 + 59 = 1547.
		float x_factor = m_x_scrolling_enabled ? 1.0f : 0.0f;
		float y_factor = m_y_scrolling_enabled ? 1.0f : 0.0f;

		m_max_pos.Set( max_boundary.x - x_factor * ( m_manual_width * 0.5f ),
					  max_boundary.y - y_factor * ( m_manual_height * 0.5f ) + m_menu_height );

		m_min_pos.Set( min_boundary.x + x_factor * ( m_manual_width * 0.5f ),
					  min_boundary.y + y_factor * ( m_manual_height * 0.5f ) - m_banner_height );

		m_overscroll.Set( max_boundary.x - min_boundary.x > 0.0f ? m_overscroll_limit_x : 0.0f,
						 max_boundary.y - min_boundary.y > 0.0f ? m_overscroll_limit_y : 0.0f );
	}

	public void add_marker( ScrollingPanelMarker marker )
	{
		if ( marker != null && !m_markers.Contains( marker ) )
		{
			m_markers.Add( marker );
		}
	}

	/// <summary>
	/// Starts an eased scroll to the NamedPosition marker with this name. Every enabled match calls
	/// set_target, so the last match wins, and an unknown name changes nothing. Top subtracts half
	/// the view height from the marker y; bottom adds it and subtracts the banner height.
	/// </summary>
	public void seek_to_target( string target_name, SeekMode mode = SeekMode.center )
	{
		for ( int i = 0; i < m_markers.Count; ++i )
		{
			if ( m_markers[i] == null )
			{
				continue;
			}
			
			if ( !m_markers[i].enabled )
			{
				continue;
			}
			
			if ( m_markers[i].Type != ScrollingPanelMarker.MarkerType.NamedPosition )
			{
				continue;
			}

			if ( !string.IsNullOrEmpty( m_markers[i].TargetName ) && m_markers[i].TargetName == target_name )
			{
				Vector2 position = new Vector2( m_markers[i].Position.x, m_markers[i].Position.y );
				if ( mode == SeekMode.top )
				{
					position.Set( position.x, position.y - m_manual_height * 0.5f );
				}
				else if ( mode == SeekMode.bottom )
				{
					position.Set( position.x, position.y + m_manual_height * 0.5f - m_banner_height );
				}

				set_target( position );
			}
		}
	}

	/// <summary>
	/// Like seek_to_target, but it applies the first match at once and ends the seek; it does
	/// nothing while dragging.
	/// </summary>
	public void jump_to_target( string target_name, SeekMode mode = SeekMode.center )
	{
		if ( m_is_dragging )
		{
			return;
		}

		for ( int i = 0; i < m_markers.Count; ++i )
		{
			if ( m_markers[i] == null )
			{
				continue;
			}
			
			if ( !m_markers[i].enabled )
			{
				continue;
			}
			
			if ( m_markers[i].Type != ScrollingPanelMarker.MarkerType.NamedPosition )
			{
				continue;
			}
			
			if ( !string.IsNullOrEmpty( m_markers[i].TargetName ) && m_markers[i].TargetName == target_name )
			{
				Vector2 position = new Vector2( m_markers[i].Position.x, m_markers[i].Position.y );
				if ( mode == SeekMode.top )
				{
					position.Set( position.x, position.y - m_manual_height * 0.5f );
				}
				else if ( mode == SeekMode.bottom )
				{
					position.Set( position.x, position.y + m_manual_height * 0.5f - m_banner_height );
				}

				set_target( position );
				m_panel_position = m_target;
				m_is_seeking_target = false;
				update_position();
				return;
			}
		}
	}

	/// <summary>
	/// Seeks and then teleports to m_target. The seek flag stays set, so the next Update finds zero
	/// distance and clears it.
	/// </summary>
	public void move_to_target( string target_name )
	{
		seek_to_target( target_name, SeekMode.center );
		m_panel_position = m_target;
		update_position();
	}

	/// <summary>
	/// Negates a marker-space position to get the panel target, clamps it to the range without
	/// overscroll, and records the starting distance used for easing.
	/// </summary>
	private void set_target( Vector2 position_in_marker_space )
	{
		m_target = -position_in_marker_space;
		m_target.x = Mathf.Clamp( m_target.x, -m_max_pos.x, -m_min_pos.x );
		m_target.y = Mathf.Clamp( m_target.y, -m_max_pos.y, -m_min_pos.y );

		Vector2 delta = m_panel_position - m_target;
		m_original_distance_to_target = Mathf.Abs( delta.magnitude );

		m_is_seeking_target = true;
	}
	
	void IDialogCallbacks.on_parameters( Dictionary<DialogParamType, object> param_list )
	{
	}

	void IDialogCallbacks.on_enable()
	{
		InputManager.OnTouchResultEvent += on_game_object_touched_listener;
	}

	/// <summary>
	/// Runs once. It derives the view size from the screen, computes the limits, places the panel
	/// at the max or min end, then restores or creates the cached registry position. Example: base
	/// height 1024, base ratio 1.65 and a 2400x1080 screen give ratio 2.222, compensation 1.347,
	/// view height 1379 and view width 621.
	/// </summary>
	private void initialize_scrolling_ranges()
	{
		if ( m_scrolling_ranges_initialized )
		{
			return;
		}
		m_scrolling_ranges_initialized = true;

		// In case when the screen size is taller than it could be for a 9:16 layout, add in extra height.
		float current_aspect_ratio = (float)Screen.height / (float)Screen.width;
		float compensation = current_aspect_ratio / m_base_aspect_ratio;

		m_manual_height = Mathf.RoundToInt( (float)m_base_height * compensation );
		m_manual_width = Mathf.RoundToInt( (float)m_base_height / m_base_aspect_ratio );
		m_nsc_to_world_space_multiplier.Set( m_x_scrolling_enabled ? m_manual_height : 0.0f, m_y_scrolling_enabled ? m_manual_height : 0.0f );

		update_boundaries();

		if ( m_start_at_max )
		{
			set_target( m_max_pos );
		}
		else
		{
			set_target( m_min_pos );
		}

		m_panel_position = m_target;

		if ( m_cached_position_value_x == null )
		{
			string name_x = m_cached_position_registry_name + "_x";
			string name_y = m_cached_position_registry_name + "_y";

			NamedValueBase named_value_x = NamedValueRegistry.Root.get_named_value( name_x );
			
			if ( named_value_x != null )
			{
				m_cached_position_value_x = named_value_x as NamedValueFloat;
			}
			else
			{
				m_cached_position_value_x = NamedValueRegistry.Root.set_float( name_x, m_panel_position.x );
			}

			NamedValueBase named_value_y = NamedValueRegistry.Root.get_named_value( name_y );
			
			if ( named_value_y != null )
			{
				m_cached_position_value_y = named_value_y as NamedValueFloat;
			}
			else
			{
				m_cached_position_value_y = NamedValueRegistry.Root.set_float( name_y, m_panel_position.y );
			}
		}

		if ( m_cached_position_value_x != null )
		{
			m_panel_position.x = m_cached_position_value_x.get_value();
		}

		if ( m_cached_position_value_y != null )
		{
			m_panel_position.y = m_cached_position_value_y.get_value();
		}

		// Seeks to the restored position instead of setting it, so the clamp in set_target eases a
		// cached value outside the current limits back in.
		set_target( -m_panel_position );
		update_position();
	}

	void IDialogCallbacks.on_disable()
	{
		InputManager.OnTouchResultEvent -= on_game_object_touched_listener;

		if ( m_cached_position_value_x != null )
		{
			m_cached_position_value_x.set_value( m_panel_position.x );
		}

		if ( m_cached_position_value_y != null )
		{
			m_cached_position_value_y.set_value( m_panel_position.y );
		}
	}

	void IDialogCallbacks.on_showing() {}
	void IDialogCallbacks.on_shown() {}
	void IDialogCallbacks.on_create() {}
	void IDialogCallbacks.on_destroy() {}
	void IDialogCallbacks.on_covering() {}
	void IDialogCallbacks.on_covered() {}
	void IDialogCallbacks.on_uncovering() {}
	void IDialogCallbacks.on_uncovered() {}
	void IDialogCallbacks.on_hiding() {}
	void IDialogCallbacks.on_hidden() {}

}
