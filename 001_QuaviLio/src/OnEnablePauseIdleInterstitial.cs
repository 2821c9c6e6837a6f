/*
 * Keeps the idle interstitial counter paused while this component is enabled.
 */
using UnityEngine;

public class OnEnablePauseIdleInterstitial : MonoBehaviour 
{
	void OnEnable()
	{
		IdleInterstitial.pause_counter();
	}

	void OnDisable()
	{
		IdleInterstitial.unpause_counter();
	}
}
