using UnityEngine;
using UnityEngine.Assertions;
using System;

// This class is the needle collision object and it handles trigger events for the slots passing by it
public class GamblersBoxNeedleCollision : MonoBehaviour
{
	//------------------------------------------------------------------------//
	// STATIC EVENTS
	//------------------------------------------------------------------------//
	public static event Action<GamblersBoxSlot> on_gamblers_box_slot_trigger_event;

	//------------------------------------------------------------------------//
	// MEMBERS
	//------------------------------------------------------------------------//
	GamblersBoxSlot m_last_slot_hit = null;

	//------------------------------------------------------------------------//
	// UNITY CALLBACKS
	// OnTriggerEnter is called when the object collides with a box slot
	//------------------------------------------------------------------------//
	void OnTriggerEnter(Collider other_collider)
	{
		GamblersBoxSlot box_slot = other_collider.GetComponent<GamblersBoxSlot>();
		if (box_slot == null) return;

		// Send event if this is a new one
		if (box_slot != m_last_slot_hit)
		{
			if (on_gamblers_box_slot_trigger_event != null)
			{
				on_gamblers_box_slot_trigger_event(box_slot);
			}
		}

		m_last_slot_hit = box_slot;
	}
}
