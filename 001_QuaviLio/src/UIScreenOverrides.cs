/*
 * Only stores a serialized, inspector-hidden screen type string; has no behavior.
 */
using UnityEngine;

public class UIScreenOverrides : MonoBehaviour
{
	[SerializeField]
	[HideInInspector]
	private string m_target_screen_type = string.Empty;
} // UIScreenOverrides (class)
