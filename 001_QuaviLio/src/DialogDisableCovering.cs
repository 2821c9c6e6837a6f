/*
 * Sets HasCovering on the required sibling DialogBase, which then skips forwarding covered and
 * uncovered callbacks.
 */
using UnityEngine;

[RequireComponent(typeof(DialogBase))]
public class DialogDisableCovering : MonoBehaviour
{
	//Lifecycle Methods
    void Awake()
	{
		DialogBase dialog_base = GetComponent<DialogBase>();
    	dialog_base.HasCovering = true;
	}
}
