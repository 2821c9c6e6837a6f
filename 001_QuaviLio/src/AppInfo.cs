using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The settings asset that tells what this build is: product name, version and revision, which flavour of the game
/// (AppType) and the ids of the outside services. One file per product, Resources/AppInfo, loaded on first use.
/// </summary>
public class AppInfo : ScriptableObject
{
	/// <summary>
	/// Where the asset lives under Resources/.
	/// </summary>
	private const string RESOURCE_PATH = "AppInfo";

	private static AppInfo s_instance = null;

	[SerializeField] private string m_product_name = string.Empty;
	[SerializeField] private string m_product_name_suffix = string.Empty;
	[SerializeField] private float m_version = 0f;
	[SerializeField] private int m_revision = 0;
	[SerializeField] private AppType m_app_type = AppType.CoinDozer;
	[SerializeField] private List<AppID> m_app_ids = new List<AppID>();

	/// <summary>
	/// The build's asset, loaded from Resources/AppInfo on first use; null (and an error logged) if the build lacks it.
	/// </summary>
	public static AppInfo Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = Resources.Load(RESOURCE_PATH, typeof(AppInfo)) as AppInfo;
				if (s_instance == null)
				{
					Debug.LogError("AppInfo: no Resources/" + RESOURCE_PATH + " asset in this build");
				}
			}
			return s_instance;
		}
	}

	/// <summary>
	/// The product's name as the stores show it.
	/// </summary>
	public string ProductName { get { return m_product_name; } }

	/// <summary>
	/// What is put in front of the product name to tell this build apart (empty for the main build).
	/// </summary>
	public string ProductNameSuffix { get { return m_product_name_suffix; } }

	/// <summary>
	/// The version as a number, so saves can be compared with the build that wrote them.
	/// </summary>
	public float Version { get { return m_version; } }

	/// <summary>
	/// The version as shown to the player, with at least one decimal, whatever the culture ("1.0", "21.3").
	/// </summary>
	public string VersionString { get { return m_version.ToString("0.0##", CultureInfo.InvariantCulture); } }

	/// <summary>
	/// The build's revision (its number in source control).
	/// </summary>
	public int Revision { get { return m_revision; } }

	/// <summary>
	/// The revision as shown to the player.
	/// </summary>
	public string RevisionString { get { return m_revision.ToString(CultureInfo.InvariantCulture); } }

	/// <summary>
	/// Which flavour of the game this build is.
	/// </summary>
	public AppType AppType { get { return m_app_type; } }

	/// <summary>
	/// The ids of the outside services for this build (see AppIDs), by name; null when there is none of that name.
	/// </summary>
	public AppID find_app_id(string name)
	{
		return m_app_ids == null ? null : m_app_ids.Find(id => id != null && id.Name == name);
	}
}
