using UnityEngine;

/// <summary>
/// The tutorial prompt that highlights the coin counter, to draw a new player to the coinage area.
/// It stays hidden until activate is called.
/// </summary>
public class CoinCountPromptBinding : MonoBehaviour
{
	/// <summary>
	/// Shows the prompt.
	/// </summary>
	public void activate()
	{
		gameObject.SetActive(true);
	}
}
