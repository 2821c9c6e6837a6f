/*
 * Spawns at most one platform-specific prefab in Awake, chosen by platform and by whether the
 * build is Pro, and then destroys its own GameObject so the check runs once. Null prefab fields
 * are skipped.
 */
using UnityEngine;

public class PerPlatformPluginStarter : MonoBehaviour 
{
	
	public GameObject iPhoneFree;
	public GameObject iPhonePro;
	public GameObject iPadFree;
	public GameObject iPadPro;
	public GameObject Android;
	private void Awake()
	{
		if (Platforms.platform == Platform.iOS && !CoinDozerPlatforms.IsPro)
		{
			if (iPhoneFree != null)
			{
				Instantiate(iPhoneFree);	
			}
		}
		else if (Platforms.platform == Platform.iPadOS && !CoinDozerPlatforms.IsPro)
		{
			if (iPadFree != null)
			{
				Instantiate(iPadFree);	
			}
		}
		else if (Platforms.platform == Platform.Android)
		{
			if (Android != null)
			{
				Instantiate(Android);
			}
		}
	
		Destroy(this.gameObject);	
	}
}
