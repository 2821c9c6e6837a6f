using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs coin-burst effects only while a machine is open.
/// </summary>
public class CoinBurst : Singleton<CoinBurst>
{
	public void init()
	{
		StopwatchHelper.Start(string.Empty);
		MachineProxy.on_machine_close_event += new System.Action(on_machine_close_listener);
		StopwatchHelper.Stop(string.Empty);
	}

	public void apply(ICoinBurstEffect effect)
	{
		if (!MachineProxy.HasCurrentMachine)
		{
			return;
		}

		// Appending the counter makes each name unique, so a second burst of the same effect type
		// never reuses a running coroutine's name, e.g. "Effect3".
		m_coroutine_counter++;	// This will avoid multiple starts of the same coroutine, since for some reason the stop doesn't always
						// seem to work
		string coroutine_name = string.Format("{0}{1}", effect.GetType().Name, m_coroutine_counter);
		m_coroutine_queue.Enqueue(coroutine_name);

		CoroutineManager.Instance.start_coroutine(this, coroutine_name, internal_burst_spawn_coroutine(effect));
	}

	private IEnumerator internal_burst_spawn_coroutine(ICoinBurstEffect effect)
	{
		IEnumerator effect_routine = effect.burst_spawn_coroutine();
		// The name leaves the queue when the coroutine first runs, so a burst already started is
		// not stopped on machine close.
		m_coroutine_queue.Dequeue();
		return effect_routine;
	}

	/// <summary>
	/// Stops every queued burst coroutine by name and leaves the queue empty.
	/// </summary>
	private void on_machine_close_listener()
	{
		// Kill all coroutines
		while (m_coroutine_queue.Count > 0)
		{
			string coroutine_name = m_coroutine_queue.Dequeue();
			CoroutineManager.Instance.stop_coroutine(this, coroutine_name);
		}
	}

	private int m_coroutine_counter = 0;
	private Queue<string> m_coroutine_queue = new Queue<string>();
}
