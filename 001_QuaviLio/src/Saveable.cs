using UnityEngine;

/// <summary>
/// The Saveable class can be added to any prefab that contains data specific to its instances, which needs to be persistent between game lives.
/// The Saveable class derives from MonoBehaviour, can have any code in its derived classes, and can have its own prefab.
/// For example, for our CollectableDecorationAchievement asset:
/// - The name of the asset will be its unique ID for persistency purpose
/// - It has exactly 1 instance per level
/// - It is part of the absolute path of its hierarchy. In order to thus have a higher-level, useful (and name-independant) unique ID for persistency, we grab its own hierarchy path which allows us to uniquely identify the instance of the Saveable object. This allows us to have a save location such as: world 5, map 7, building 0
/// </summary>
public abstract class Saveable : MonoBehaviour
{
	/// <summary>
	/// Derived classes set this through IsDataLoaded; this base class never sets it itself.
	/// </summary>
	bool m_is_data_loaded;

	// Should write load and store individual data items
	public abstract void save_instance_data(int index); // index: the item's place in ItemStorage, which calls it by that name

	// Should read each item of individual data by calling PlayerPrefsX. Should be able to deal with saved data that strings/lists with fewer items than expected.
	public abstract void load_instance_data(int index);

	public bool IsDataLoaded {get{return m_is_data_loaded;} set{m_is_data_loaded = value;}}
}
