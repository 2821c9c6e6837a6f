using UnityEngine;

/// <summary>
/// The trigger in the side gutters: an item falling into it is lost to the player and reported
/// through on_gutter_event (ItemHandler queues it and gutters it after the physics step).
/// </summary>
public class DetectorGutter : MonoBehaviour
{
	/// <summary>
	/// Raised for every item entering the gutter; the same item may be reported more than once.
	/// </summary>
	public static event System.Action<ItemCollectable> on_gutter_event;

	/// <summary>
	/// Colliders without an item (on the collider's object or a parent) are ignored.
	/// </summary>
	void OnTriggerEnter(Collider other_collider)
	{
		ItemCollectable item = other_collider.GetComponentInParent<ItemCollectable>();
		if (item == null) { return; }
		if (on_gutter_event != null) { on_gutter_event(item); }
	}
}
