using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Raises the post-init event at the end of the frame.
/// </summary>
public class CoinDozerSessionManager : Singleton<CoinDozerSessionManager>
{
	public static event System.Action on_post_init_event;

	public static void send_post_init_event()
	{
		// Runs on the singleton under a fixed name, so a second call may reuse the coroutine that
		// is already registered.
		CoroutineManager.Instance.start_coroutine(Singleton<CoinDozerSessionManager>.Instance, "post_init_delay_coroutine", Singleton<CoinDozerSessionManager>.Instance.post_init_delay_coroutine());
	}

	private IEnumerator post_init_delay_coroutine()
	{
		// Wait until late in the frame
		yield return new WaitForEndOfFrame();

		if (on_post_init_event != null)
		{
			on_post_init_event();
		}
	}
}
