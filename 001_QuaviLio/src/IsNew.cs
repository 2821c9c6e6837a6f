using UnityEngine;
/// Arbitrary script to mark a game object as new.
public class IsNew : MonoBehaviour
{
	// =========================================================================================
	// Constants...
	// =========================================================================================
	private const float NEW_ATTRIBUTE_DURATION = 5.0f;
	
	// =========================================================================================
	// System Overrides...
	// =========================================================================================
	private void Awake()
	{
		// Removes only this component, five seconds after Awake. Having IsNew therefore marks a
		// recently created object.
		Destroy(this, NEW_ATTRIBUTE_DURATION);
	}
}
