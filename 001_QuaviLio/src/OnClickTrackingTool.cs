/*
 * Holds one inspector flag, m_sorted_by_type, and has no behaviour.
 */
using UnityEngine;

public class OnClickTrackingTool : MonoBehaviour
{
	[SerializeField]
	public bool m_sorted_by_type = false;
}
