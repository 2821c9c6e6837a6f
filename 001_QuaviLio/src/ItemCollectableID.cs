using UnityEngine;

[System.Serializable]
public class ItemCollectableID
{
	/// <summary>
	/// Equality compares all three fields, so two ids with the same strings are equal even as
	/// different objects.
	/// </summary>
	public string SystemID;
	public string GroupID;
	public string ItemID;

	public ItemCollectableID(ItemCollectableID id)
	{
		SystemID = id.SystemID;
		GroupID = id.GroupID;
		ItemID = id.ItemID;
	}

	public ItemCollectableID(string system_id, string group_id, string item_id)
	{
		SystemID = system_id;
		GroupID = group_id;
		ItemID = item_id;
	}

	public bool IsEmpty
	{
		// True only when all three parts are null or empty.
		get { return string.IsNullOrEmpty(SystemID) && string.IsNullOrEmpty(GroupID) && string.IsNullOrEmpty(ItemID); }
	}

	#region Equality
	public static bool operator ==(ItemCollectableID id1, ItemCollectableID id2)
	{
		// If both are null, or both are same instance, return true.
		if (System.Object.ReferenceEquals(id1, id2)) { return true; }

		// If one is null, but not both, return false.
		if (((object)id1 == null) || ((object)id2 == null)) { return false; }

		// Return true if the fields match
		return (id1.SystemID == id2.SystemID) && (id1.GroupID == id2.GroupID) && (id1.ItemID == id2.ItemID);
	}

	public static bool operator !=(ItemCollectableID obj1, ItemCollectableID obj2)
	{
		return !(obj1 == obj2);
	}

	public override bool Equals(System.Object obj)
	{
		// If parameter is null return false.
		ItemCollectableID id = obj as ItemCollectableID;
		if (id == (ItemCollectableID)null) { return false; }

		// Return true if the fields match
		return (SystemID == id.SystemID) && (GroupID == id.GroupID) && (ItemID == id.ItemID);
	}

	public override int GetHashCode()
	{
		// A null part counts as 1 so it does not zero the product; the parts are multiplied, so
		// swapping them gives the same hash.
		int hash_code = (this.SystemID == null ? 1 : this.SystemID.GetHashCode());
		hash_code *= (this.GroupID == null ? 1 : this.GroupID.GetHashCode());
		hash_code *= (this.ItemID == null ? 1 : this.ItemID.GetHashCode());
		return hash_code;
	}
	#endregion

	public override string ToString()
	{
		return SystemID + "." + GroupID + "." + ItemID;
	}
}
