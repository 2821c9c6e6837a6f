/*
 * In Awake, deletes a configured list of saved keys through SaveSystemHelper. It skips keys that
 * are null or empty, and keys that are not present.
 */
using UnityEngine;

public class PlayerPrefDeleter : MonoBehaviour
{
	[SerializeField]
	private string[] m_player_pref_keys_to_delete;

	private void Awake()
	{
		for (int i = 0; i < m_player_pref_keys_to_delete.Length; i++)
		{
			string text = m_player_pref_keys_to_delete[i];
			if (!string.IsNullOrEmpty(text) && SaveSystemHelper.has_key(text))
			{
				SaveSystemHelper.delete_key(text);
			}
		}
	}
}
