using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// Fills a sprite from a named float, with optional min and max taken from named floats or fixed
/// numbers, and animates the fill toward each new value.
/// </summary>
[RequireComponent(typeof(UISprite))]
public class ValueSpriteFillMultiBinding : ValueBindingBase
{
	[SerializeField]
	[HideInInspector]
	private string					m_named_value_min				= null;
	[SerializeField]
	[HideInInspector]
	private string					m_named_value_max				= null;

	[SerializeField]
	[HideInInspector]
	private float					m_float_min_value				= float.MinValue;
	[SerializeField]
	[HideInInspector]
	private float					m_float_max_value				= float.MaxValue;

	[SerializeField]
	private float					m_counting_timespan_in_seconds	= 3.0f;		// The amount of time it takes for the number to travel from own value to the new value, ignored if less than 0
	[SerializeField]
	private float					m_time_between_updates			= 0.04f;	// The amount of time to wait before updating current value to the next lerped value (controls number flickering speed)
	[SerializeField]
	private AnimationCurve			m_counting_curve				= null;	// Customize the curve of how to animate the counting of the number

	[SerializeField]
	private bool					m_enable_count_up				= true;
	[SerializeField]
	private bool					m_enable_count_down				= true;

	[SerializeField]
	private bool					m_prefill_initial_value			= false;

	[SerializeField]
	private UI2DSprite				m_filled_sprite_glow			= null;

	private NamedValueFloat			m_value_progress				= null;
	private NamedValueFloat			m_value_min						= null;
	private NamedValueFloat			m_value_max						= null;

	/// <summary>
	/// Keeps a second coroutine from starting while one is running; the running one reads the
	/// updated target on its next step.
	/// </summary>
	private bool					m_is_counting					= false;	// Flag to notify if script is currently counting, if so, do not create new count-routine

	public override IEnumerable<string> NamedValues
	{
		get
		{
			yield return m_named_value;
			yield return m_named_value_max;
			yield return m_named_value_min;
		}
	}	// end NamedValues property

	#region CORE_FUNCTIONALITY

	/// <summary>
	/// These stay at zero unless a fixed limit or a named min/max value supplies them.
	/// </summary>
	private float m_min;
	private float m_max;

	private float			m_starting_value		= 0;
	private float			m_target_value			= 0;
	private float			m_current_value			= 0;

	private float			m_counting_time_counter	= 0;		// Counter to tell total elapsed time of timer

	private UISprite		m_filled_sprite			= null;

	private bool m_prefill_applied = false;

	public float TargetValue
	{
		get
		{
			return m_target_value;
		}
		set
		{
			// Changes are ignored until every configured named min and max has been found, so no
			// fill is drawn against a partial range.
			if ( (!string.IsNullOrEmpty( m_named_value_min ) && m_value_min == null ) ||
				( !string.IsNullOrEmpty( m_named_value_max ) && m_value_max == null ) )
			{
				return;
			}

			// Coroutines cannot run on an inactive object, so the fill is applied at once.
			if ( !gameObject.activeInHierarchy )
			{
				instant_fill( value );
			}
			else
			{
				if ( m_prefill_initial_value && !m_prefill_applied )
				{
					m_prefill_applied = true;
					instant_fill( value );
				}
				else
				{
					// Counting restarts from the value shown now, so a target changed mid-count
					// carries on from where the bar is.
					m_starting_value = m_current_value;
					m_target_value   = value;
					apply_counting();
				}
			}
		}
	}	// end TargetValue property

	public void Awake()
	{
		// get our sprite components
		m_filled_sprite = gameObject.GetComponent<UISprite>();

		//class variables to store our min and max
		if (m_float_min_value != float.MinValue)
			m_min = m_float_min_value;
		if (m_float_max_value != float.MaxValue)
			m_max = m_float_max_value;
	}

	/// <summary>
	/// Instant fills the counter.
	/// </summary>
	private void instant_fill ( float amount )
	{
		m_target_value	= amount;
		m_current_value = amount;

		set_fill();
	}	// end instant_fill()

	/// <summary>
	/// Apply the new counting to an existing one.
	/// </summary>
	private void apply_counting()
	{
		// Reset the timer
		m_counting_time_counter = 0;

		// A disabled count direction jumps straight to the target; && binds tighter than ||, so
		// each direction is checked on its own.
		if ( !m_enable_count_up && m_current_value < m_target_value || !m_enable_count_down && m_current_value > m_target_value )
		{
			// don't do any up counting, go straight to the data, then update the numbers
			m_current_value = m_target_value;
			set_fill();
			return;
		}

		if ( m_counting_timespan_in_seconds > 0 )
		{
			//check to see if we're already in a coroutine
			if ( !m_is_counting )
			{
				StartCoroutine( update_number_coroutine() );
			}
		}
		else
		{
			// Timer is useless. Go straight to the data, then update the numbers
			m_current_value = m_target_value;
			set_fill();
		}
	}	// end apply_counting()

	/// <summary>
	/// Executes the update counting routine.
	/// </summary>
	private IEnumerator update_number_coroutine()
	{

		m_is_counting = true;

		if (m_filled_sprite_glow != null)
			m_filled_sprite_glow.gameObject.SetActive(true);

		// Percentage of time elapsed compared to total time
		float percentage_of_max_time = 0;
		// Value to make number travel using percentage
		while ( m_current_value != m_target_value)
		{
			if ( percentage_of_max_time < 1 )
			{	// Modify internal value by lerping data percentage
				// Value is lerped by sampling a percentage preference from a curve
				// Default: linear
				float percentage_toward_target;
				// We have a curve
				// Do not check for zero-slope, since it may have just 1 point
				if ( m_counting_curve != null && m_counting_curve.keys.Length > 0 )
				{
					// The curve maps elapsed time fraction to progress fraction, so it may
					// overshoot or ease; a curve with no keys falls back to linear.
					percentage_toward_target = m_counting_curve.Evaluate ( percentage_of_max_time );
				}
				else
				{	// Do normal linear lerping
					percentage_toward_target = percentage_of_max_time;
				}
				var score_to_add = Mathf.Lerp( m_starting_value, m_target_value, percentage_toward_target );

				// Fills only when the lerped value moved, to avoid redundant sprite updates.
				if ( score_to_add != m_current_value )
				{	// Update internal value to new lerped value
					m_current_value = score_to_add;

					set_fill();
				}
			}
			else
			{	// End of counting
				// Once the time is up the value snaps to the target, so the loop ends even if the
				// curve does not end at 1.
				m_current_value = m_target_value;
				set_fill();
				break;
			}
			// Each step waits m_time_between_updates; e.g. 3 s at 0.04 s takes about 75 steps.
			yield return new WaitForSeconds(m_time_between_updates);

			// Increment counter timer
			m_counting_time_counter += m_time_between_updates;
			// Compute percentage counter
			percentage_of_max_time = m_counting_time_counter / m_counting_timespan_in_seconds;
		}

		if (m_filled_sprite_glow != null)
			m_filled_sprite_glow.gameObject.SetActive(false);

		// The next count starts from the value reached here.
		m_starting_value		= m_current_value;
		m_counting_time_counter	= 0;

		m_is_counting = false;


		yield return null;
	}	// end update_number_coroutine()

	/// <summary>
	/// Updates the sprite component with our current value.
	/// </summary>
	private void set_fill()
	{
		// Set constraints
		if ( m_current_value < m_min )
		{
			// Clamping writes back to m_current_value, so the stored value also stays inside the
			// range.
			m_current_value = m_min;
		}
		if ( m_current_value > m_max )
		{
			m_current_value = m_max;
		}

		float filled_percentage = get_percentage_conversion( m_current_value );

		// Set component
		if ( m_filled_sprite != null )
		{
			m_filled_sprite.fillAmount = filled_percentage;
		}
		if (m_filled_sprite_glow != null)
		{
			m_filled_sprite_glow.fillAmount = filled_percentage;
		}
	}	// end set_fill()

	private float get_percentage_conversion ( float data )
	{
		// A zero range gives zero fill instead of dividing by zero.
		if ( Math.Abs( m_max - m_min ) < float.Epsilon )
		{
			return 0;
		}

		float conversion = (data - m_min) / (m_max - m_min);
		return conversion;
	}	// end get_percentage_conversion()

	void Update()
	{
		// don't check anything else until all our values are found
		if ( !cache_value_registry() )
		{
			return;
		}

		if ( m_value_progress == null )
		{
			m_value_progress = m_value_registry.get_named_value( m_named_value ) as NamedValueFloat;

			if ( m_value_progress != null )
			{
				// Assigning the target here also starts the first count or prefill.
				TargetValue = m_value_progress.Value;

				m_value_progress.on_changed_event    += on_value_changed_listener;
				m_value_progress.on_disconnect_event += on_value_disconnect_listener;
			}
		}

		if ( !string.IsNullOrEmpty( m_named_value_min ) && m_value_min == null && m_value_progress != null )
		{
			m_value_min = m_value_registry.get_named_value( m_named_value_min ) as NamedValueFloat;

			if ( m_value_min != null )
			{
				// cache our value here
				m_min = m_value_min.Value;
				// The min is looked up only after the progress value is found, since it is read here.
				TargetValue = m_value_progress.Value;

				m_value_min.on_changed_event    += on_value_changed_listener;
				m_value_min.on_disconnect_event += on_value_disconnect_listener;
			}
		}

		if ( !string.IsNullOrEmpty( m_named_value_max ) && m_value_max == null && m_value_progress != null )
		{
			m_value_max = m_value_registry.get_named_value( m_named_value_max ) as NamedValueFloat;

			if ( m_value_max != null )
			{
				// cache our value here
				m_max = m_value_max.Value;
				TargetValue = m_value_progress.Value;

				m_value_max.on_changed_event    += on_value_changed_listener;
				m_value_max.on_disconnect_event += on_value_disconnect_listener;
			}
		}
	}	// end Update()

	void OnDestroy()
	{
		if ( m_value_progress != null )
		{
			m_value_progress.on_changed_event    -= on_value_changed_listener;
			m_value_progress.on_disconnect_event -= on_value_disconnect_listener;
		}
		if ( m_value_min != null )
		{
			m_value_min.on_changed_event    -= on_value_changed_listener;
			m_value_min.on_disconnect_event -= on_value_disconnect_listener;
		}
		if ( m_value_max != null )
		{
			m_value_max.on_changed_event    -= on_value_changed_listener;
			m_value_max.on_disconnect_event -= on_value_disconnect_listener;
		}
	}

	void on_value_changed_listener( NamedValueBase value_in )
	{
		NamedValueFloat named_float_value = value_in as NamedValueFloat;
		// whenever one of our values changes, update the fill
		if ( named_float_value.Name == m_named_value )
		{
			TargetValue = named_float_value.Value;
		}
		else if ( named_float_value.Name == m_named_value_min )
		{
			m_min = named_float_value.Value;
			// A changed limit redraws the bar against the same progress value.
			TargetValue = m_value_progress.Value;
		}
		else if ( named_float_value.Name == m_named_value_max )
		{
			m_max = named_float_value.Value;
			TargetValue = m_value_progress.Value;
		}
	}	// end on_value_changed_listener()

	void on_value_disconnect_listener( NamedValueBase value_in )
	{
		// Only this value's handlers are removed; the cached field is left set, so Update does not
		// look it up again.
		value_in.on_changed_event    -= on_value_changed_listener;
		value_in.on_disconnect_event -= on_value_disconnect_listener;
	}

	void OnDisable()
	{
		// Stop up counting routine coroutine
		if ( m_is_counting )
		{
			// Unity stops coroutines on disable, so the flag is cleared and the bar snaps to its
			// target; otherwise a later count would never start.
			m_is_counting	= false;

			m_current_value = m_target_value;
			set_fill();
			if (m_filled_sprite_glow != null)
			{
				m_filled_sprite_glow.gameObject.SetActive(false);
			}
		}
	}

	#endregion  //CORE_FUNCTIONALITY

}	// end ValueSpriteFillMultiBinding
