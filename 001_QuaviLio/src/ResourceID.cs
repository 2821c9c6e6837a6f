using UnityEngine;

/// <summary>
/// Serializable handle for a numbered asset; equality and hashing use only the ID, so two handles
/// with different preload counts or bundle types compare equal.
/// </summary>
[System.Serializable]
public class ResourceID
{
	// members
	[SerializeField]
	private int m_id;
	[SerializeField]
	private int m_preload_count;
	[SerializeField]
	private string m_backup_recovery_path;
	[SerializeField]
	private string m_backup_recovery_extension;
	[SerializeField]
	private AssetBundleType m_asset_bundle_type = AssetBundleType.Invalid;

	public ResourceID() { }

	/// <summary>
	/// A new unset handle (ID 0) each time, so no one shares or changes it.
	/// </summary>
	public static ResourceID NONE { get { return new ResourceID(); } }

	public ResourceID(ResourceID resource_id)
	{
		copy(resource_id);
	}

	public AssetBundleType AssetBundleType
	{
		get 
		{
			return m_asset_bundle_type;
		}
	}

	public int ID { get { return m_id; } }
	public int PreloadCount { get { return m_preload_count; } }
	/// <summary>
	/// Zero or negative IDs mark an unset handle; create() refuses them.
	/// </summary>
	public bool IsValid { get { return m_id > 0 ? true : false; } }
	public string BackupRecoveryPath { get { return m_backup_recovery_path; } }
	public string BackupRecoveryExtension { get { return m_backup_recovery_extension; } }

	/// <summary>
	/// Copies every field, including the asset bundle type, so the copy loads through the same path.
	/// </summary>
	public void copy(ResourceID resource_id)
	{
		this.m_id = resource_id.m_id;
		this.m_preload_count = resource_id.m_preload_count;
		this.m_backup_recovery_path = resource_id.m_backup_recovery_path;
		this.m_backup_recovery_extension = resource_id.m_backup_recovery_extension;
		this.m_asset_bundle_type = resource_id.m_asset_bundle_type;
	}

	public override bool Equals(object obj) 
	{   
		// This could occur when a child class of a class that inherits ResourceID is cast as a ResourceID.
		ResourceID resource = obj as ResourceID;
		if (resource == null)
		{
			return false;
		}

		return this.ID == resource.ID;
	}

	/// <summary>
	/// Casting to object avoids recursing into this operator when checking for null.
	/// </summary>
	public static bool operator == (ResourceID id1, ResourceID id2) 
	{
		if (System.Object.ReferenceEquals (id1, id2)) {
			return true;
		}

		if (((object)id1 == null) || ((object)id2 == null)) {
			return false;
		}

		return id1.ID == id2.ID;
	}

	public static bool operator != (ResourceID obj1, ResourceID obj2)
	{
		return !(obj1 == obj2);
	}

	/// <summary>
	/// Matches Equals, which compares only the ID.
	/// </summary>
	public override int GetHashCode() 
	{
		return this.ID;
	}
}
