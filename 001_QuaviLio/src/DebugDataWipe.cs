using System.Collections;
using UnityEngine;

/// <summary>
/// Destroys all the game objects in the current scene, then logs the user out of all logged-in services, then deletes
/// all locally saved data (including game objects), then quits the app.
/// </summary>
public class DebugDataWipe : MonoBehaviour
{
	
	/// <summary>
	/// The object must survive for the whole coroutine, and the app quits when it ends.
	/// </summary>
	private void Awake()
	{
		// Don't let this object be destroyed on load.
		DontDestroyOnLoad(this.gameObject);
		// Run the data wipe.
		StartCoroutine(data_wipe_coroutine());
	}

	/// <summary>
	/// Wait a few frames for good measure, in case there are objects in the scene that need to do something before being
	/// destroyed.
	/// </summary>
	private IEnumerator data_wipe_coroutine()
	{
		// The other objects are only deactivated here, not destroyed, so they stop updating before
		// the saves are deleted.
		GameObject[] all_objects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
		foreach (GameObject game_object in all_objects)
		{
			if (game_object != this.gameObject)
			{
				game_object.SetActive(false);
			}
		}
		
		yield return new WaitForEndOfFrame();

		// Logout of all cloud/local save and  messaging services.
		if (NetworkStateManager.isConnected)
		{
			// Logout only happens when a network is connected. Offline wipes skip it.
			GCGooglePlayGamesManager.Instance.logout();
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();

		// Delete key/val settings
		PlayerPrefs.DeleteAll();

		// Delete specifically what can be deleted.
		SaveSystem.delete_all("CoinDozerSave");
		// A frame passes before quitting so the deletions can complete.
		yield return new WaitForEndOfFrame();

		// Quit the app, which will also quit the editor, if in the editor.
		Application.Quit();
	}
}
