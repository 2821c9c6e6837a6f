/*
 * Destroys its own GameObject on wake when AdSystem reports PlayHaven unsupported.
 */
using UnityEngine;

public class PlayHavenRemover : MonoBehaviour
{
	void Awake()
	{
		if(AdSystem.is_play_haven_supported() == false)
			Object.Destroy(gameObject);
	}
}
