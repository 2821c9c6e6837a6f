/*
 * Empty base class shared by the click-handler components.
 */
using UnityEngine;

public class OnClickBase : MonoBehaviour {
}
