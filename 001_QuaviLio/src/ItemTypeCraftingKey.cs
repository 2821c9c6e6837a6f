/*
 * Collectable key: a special-event key shows the current crafting event's key name when event
 * content exists; every other case, and every set, uses the base DisplayName.
 */
using UnityEngine;

public class ItemTypeCraftingKey : ItemCollectable
{
	[SerializeField] private KeySpawnManager.KeyType m_key_type;

	public override string DisplayName
	{
		get
		{
			if(m_key_type == KeySpawnManager.KeyType.SpecialEvent && CraftingEventManager.Instance.CurrentCraftingEventContent != null)
			{
				return CraftingEventManager.Instance.CurrentCraftingEventContent.CraftingEventKeyName;
			}
			return base.DisplayName;
		}
		set
		{
			base.DisplayName = value;
		}
	}

}
