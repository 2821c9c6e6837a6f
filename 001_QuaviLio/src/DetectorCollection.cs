using UnityEngine;

/// <summary>
/// The trigger at the collection pit: an item falling into it is reported through
/// on_collection_event (ItemHandler queues it and collects it after the physics step).
/// </summary>
public class DetectorCollection : MonoBehaviour
{
	/// <summary>
	/// Raised for every item entering the pit; the same item may be reported more than once.
	/// </summary>
	public static event System.Action<ItemCollectable> on_collection_event;

	/// <summary>
	/// Colliders without an item (on the collider's object or a parent) are ignored.
	/// </summary>
	void OnTriggerEnter(Collider other_collider)
	{
		ItemCollectable item = other_collider.GetComponentInParent<ItemCollectable>();
		if (item == null) { return; }
		if (on_collection_event != null) { on_collection_event(item); }
	}
}
