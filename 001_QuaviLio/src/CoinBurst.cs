using System.Collections;
using System.Collections.Generic;
using System.Linq;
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

		CoroutineManager.Instance.start_coroutine(this, coroutine_name, internal_burst_spawn_coroutine(effect, coroutine_name));
	}

	private IEnumerator internal_burst_spawn_coroutine(ICoinBurstEffect effect, string coroutine_name)
	{
		IEnumerator effect_routine = effect.burst_spawn_coroutine();
		while (effect_routine.MoveNext())
		{
			yield return effect_routine.Current;
		}
		// The burst's own name leaves the queue once it has finished, so the bursts still running
		// are stopped on machine close.
		m_coroutine_queue = new Queue<string>(m_coroutine_queue.Where(n => n != coroutine_name));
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
