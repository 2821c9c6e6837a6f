using UnityEngine;

// This class is a data object that contains information needed by a Collection to create a tier line.
public class CollectionDisplayInfo : MonoBehaviour
{
	public GameObject[] display_prefabs;

	public string collection_name = string.Empty;

	public string legacy_prize_name = string.Empty;

	public string base_bonus_text = string.Empty;

	public string higher_tier_bonus_text = string.Empty;
}
