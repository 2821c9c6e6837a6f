using UnityEngine;
using System.Collections.Generic;


// This button handler does exactly what the NGUI button handler does minus all the inefficiencies.
public class SimpleButtonHandler : MonoBehaviour
{
	private		GameObject		m_down_button;
	private		bool			m_down_button_canceled;
	private		Vector2			m_down_button_hit_position_nsc = Utility.VECTOR2_ZERO;

	/// <summary>
	/// Measured in normalized screen coordinates, so 0.025 is 2.5% of the screen whatever the
	/// resolution.
	/// </summary>
	[SerializeField] private float	m_max_button_click_distance_nsc = 0.025f;

	void OnEnable()
	{
		InputManager.OnTouchResultEvent += on_input_manager_touched_event_listener;
	}

	void OnDisable()
	{
		InputManager.OnTouchResultEvent -= on_input_manager_touched_event_listener;
	}

	/// <summary>This function is a listener for the InputManager's OnTouchResultEvent.</summary>
	public void on_input_manager_touched_event_listener(List<TouchResult> touch_results)
	{
		// Only the first touch result is read; other touches are ignored.
		if (touch_results[0].Phase == TouchPhase.Began)
		{
			m_down_button = touch_results[0].TouchedObject;
			m_down_button_hit_position_nsc = NormalizedScreenCoordinates.from_pixel(touch_results[0].ScreenTouchPosition);
			m_down_button_canceled = false;

			button_down(touch_results[0].TouchedObject, true);
		}
		else if (touch_results[0].Phase == TouchPhase.Ended)
		{
			// make sure the old button get's a button-up, even if it's dragged
			button_down(touch_results[0].TouchedObject, false);

			// A click or button-up happens only when the touch ends on the same object it began
			// on; otherwise the pressed button is cancelled.
			if (touch_results[0].TouchedObject == m_down_button)
			{
				// this button must get the button-up message, too
				button_up(m_down_button);

				// Compute if the button has been dragged since the initial mouse down.
				Vector2 delta = NormalizedScreenCoordinates.from_pixel(touch_results[0].ScreenTouchPosition) - m_down_button_hit_position_nsc;
				// A move larger than the limit still sends OnClick, but not OnClickNoDrag.
				bool had_drag = (delta.magnitude > m_max_button_click_distance_nsc);

				button_click(m_down_button, had_drag);
			}
			else
			{ button_cancel(m_down_button); }

			m_down_button = null;
		}
		// If touched object has changed since phases began or moved (Touch Pad menus), cancel button up.
		else if (touch_results[0].TouchedObject != m_down_button)
		{
			m_down_button_canceled = true;
			button_cancel(m_down_button);
		}
		// The mouse was released over the button that was initially pressed.
		else if (m_down_button_canceled)
		{
			m_down_button_canceled = false;
			button_down(m_down_button, true);
		}

		return;
	}
	
	/// <summary>
	/// OnPress true is sent only on the first press, not on every repeat down.
	/// </summary>
	private void button_down(GameObject touched, bool first_down)
	{
		if (touched == null)
		{ return; }
		
		touched.SendMessage("OnButtonDown", null, SendMessageOptions.DontRequireReceiver);
		if (first_down)
		{ touched.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver); }
	}
	
	private void button_up(GameObject touched)
	{
		if (touched == null)
		{ return; }

		// NOTE - Used to send OnPress *then* OnButtonUp, might cause issues.
		touched.SendMessage("OnButtonUp", null, SendMessageOptions.DontRequireReceiver);
		touched.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
	}
	
	private void button_cancel(GameObject touched)
	{
		if (touched == null)
		{ return; }

		// NOTE - Was OnTouchCancel before. Assuming this was a mistake on the original NGUI developer's part.
		touched.SendMessage("OnButtonCancel", null, SendMessageOptions.DontRequireReceiver);
		touched.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
	}

	private void button_click(GameObject touched, bool drag_click)
	{
		if (touched == null) return;

		if (!drag_click)
		{ touched.SendMessage("OnClickNoDrag", null, SendMessageOptions.DontRequireReceiver); }

		touched.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
	}
}
