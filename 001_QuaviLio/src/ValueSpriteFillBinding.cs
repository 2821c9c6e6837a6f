/*
 * Maps a bound float onto a UISprite's fillAmount: the value is clamped to the set min and max,
 * then turned into a 0 to 1 fraction of that range, inverted if chosen.
 */
using System;

using UnityEngine;


public class ValueSpriteFillBinding : ValueFloatBinding
{
	[SerializeField]
	private bool		m_invert				= false;

	private UISprite	m_filled_sprite			= null;
	[SerializeField]
	private float		m_min_value				= int.MinValue;
	[SerializeField]
	private float		m_max_value				= int.MaxValue;


	#region UnityOverrides

	public override void Awake ()
	{
		base.Awake ();

		// get our sprite components
		m_filled_sprite = gameObject.GetComponent<UISprite>();
	}

	#endregion  //UnityOverrides

	private float get_percentage_conversion ( float data )
	{
		// Equal bounds would divide by zero, so the fill is 0.
		if ( Math.Abs( m_max_value - m_min_value ) < float.Epsilon )
		{
			return 0;
		}

		// For example, min 0, max 200 and data 50 give 0.25, or 0.75 when inverted.
		float conversion = (data - m_min_value) / (m_max_value - m_min_value);
		if ( m_invert )
		{
			conversion = 1.0f - conversion;
		}
		return conversion;
	}	// end get_percentage_conversion()

	/// <summary>
	/// Handles the message from the name value.
	/// </summary>
	protected override void trigger_binding ( GameObject game_object, float new_value )
	{
		// A bound left at int.MinValue or int.MaxValue means no clamp on that side.
		if (m_min_value != int.MinValue && new_value < m_min_value )
			new_value = m_min_value;

		if (m_max_value != int.MaxValue && new_value > m_max_value )
			new_value = m_max_value;

		if ( m_filled_sprite == null )
		{
			return;
		}
		m_filled_sprite.fillAmount = get_percentage_conversion( new_value );
	}	// end trigger_binding()
}	// end ValueSpriteFillBinding
