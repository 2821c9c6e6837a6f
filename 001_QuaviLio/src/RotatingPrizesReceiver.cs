/*
 * Makes each enabled object copy the shared rotation every frame, keeping the manager's count of
 * enabled receivers current.
 */
using UnityEngine;

public class RotatingPrizesReceiver : MonoBehaviour {

	void Update () {
        transform.rotation = Quaternion.Euler(RotatingObjectsManager.CurrentRotation);
	}

    void OnEnable() {
        RotatingObjectsManager.RotationCount++;
    }

    void OnDisable() {
        RotatingObjectsManager.RotationCount--;
    }
}
