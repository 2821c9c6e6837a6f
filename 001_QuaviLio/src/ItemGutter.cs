/// <summary>
/// An item whose touch sends it to the gutter (debug gutter of all items of a system).
/// </summary>
public class ItemGutter : ItemCollectable
{
	/// <summary>
	/// Queues the item as if it had fallen into the gutter.
	/// </summary>
	public override void respond_to_touch()
	{
		Singleton<ItemHandler>.Instance.on_gutter_listener(this);
	}
}
