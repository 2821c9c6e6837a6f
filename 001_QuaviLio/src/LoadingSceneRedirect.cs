using UnityEngine;
using UnityEngine.SceneManagement;

/**
* Helper class to redirect us back to the loading screen on 
* an actual device.  When we reload the game we normally want to
* only use this behavior in the editor 
*/
public class LoadingSceneRedirect : MonoBehaviour
{
	private void Awake()
	{
		// The redirect only runs in the editor when a scene is played without passing through the
		// loading scene first.
		if (Loading.LoadingSceneShown || !Application.isEditor)
		{
			GameHelper.destroy_component(this);
			return;
		}

		// destroy everything
		GameObject[] all_objects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
		for (int i = 0; i < all_objects.Length; i++)
		{
			if (all_objects[i] == this.gameObject)
			{
				continue;
			}

			// Objects are destroyed immediately so they are gone before scene 0 loads.
			DestroyImmediate(all_objects[i]);
		}

		// reload
		SceneManager.LoadScene(0);

	}
}
