/*
 * Maps numeric resource IDs to asset paths and file extensions from a single ResourceRecords asset
 * loaded lazily from Resources. In play mode, ID-to-path lookups go through a dictionary built
 * once when the instance is first loaded. Outside play mode, and for extensions in all cases, the
 * serialized list is searched directly.
 */
using System.Collections.Generic;

using UnityEngine;

using System.Linq;

public class ResourceRecords : ScriptableObject 
{
	const string ASSET_FILE_NAME = "ResourceRecords";
	private static ResourceRecords s_instance = null;

	[SerializeField]
	List<ResourceMetaData> m_resources;

	Dictionary<int,string> m_resource_dictionary = new Dictionary<int,string>();

	public static ResourceRecords Instance
	{
		get 
		{
			if (s_instance == null)
			{
				// runtime
				s_instance = Resources.Load(ASSET_FILE_NAME) as ResourceRecords;				
				
				if (s_instance == null) 
				{
					// A missing asset is logged and null is returned; the next access tries to
					// load it again.
					Debug.LogError("ResourceRecords.asset does not exists!");
				}else if(Application.isPlaying) {

					s_instance.init();
				}
			}
			
			return s_instance;
		}
	}

	public string get_path(ResourceID resource_id)
	{
		if (resource_id == null) {
			return null;
		}

		return get_path(resource_id.ID);
	}

	public string get_path(int id) 
	{
		if (Application.isPlaying)
		{
			string path = null;

			if(m_resource_dictionary.TryGetValue(id, out path))
			{
				return path;
			}
		} else {

			var resource = m_resources.FirstOrDefault(r => r.ID == id);
			
			if (resource != null)
			{
				return resource.Path;
			}
		}

		return null;
	}

	public string get_extension(int id) 
	{
		var resource = m_resources.FirstOrDefault(r => r.ID == id);
		
		if(resource != null)
		{
			return resource.FileExtension;
		}

		return null;
	}

	private void init()
	{
		foreach (var resource in m_resources)
		{
			// With duplicate IDs the later entry wins here, while the list search outside play
			// mode returns the first.
			m_resource_dictionary[resource.ID] = resource.Path;
		}	
	}

	[System.Serializable]
	class ResourceMetaData
	{
		public ResourceMetaData(int id, string path, string file_extension)
		{
			ID = id;
			Path = path;
			FileExtension = file_extension;
		}

		[SerializeField]
		string m_path;
		
		[SerializeField]
		string m_file_extension;

		[SerializeField]
		int m_id;

		public string Path{get{return m_path;} set{m_path = value;}}
		public string FileExtension{get{return m_file_extension;} set{m_file_extension = value;}}
		public int ID {get {return m_id; } private set{m_id = value;}}
	}
}
