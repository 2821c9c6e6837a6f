/*
 * Runs item burst effects as named coroutines through CoroutineManager and stops any still running
 * when the current machine closes; init must be called first to hook that event. apply names each
 * run from the effect type and an increasing counter, so a second Foo burst is Foo2, and queues
 * the name. The wrapper coroutine removes the name once the effect finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemBurst : Singleton<ItemBurst>
{
	private int m_coroutine_counter;
	private Queue<string> m_coroutine_queue = new Queue<string>();

	public void init()
	{
		StopwatchHelper.Start("");
		MachineProxy.on_machine_close_event += on_machine_close_listener;
		StopwatchHelper.Stop("");
	}

	public void apply(IItemBurstEffect effect)
	{
		// Bursts are dropped while no machine is current.
		if (!MachineProxy.HasCurrentMachine)
		{
			return;
		}

		if (effect == null)
		{
			return;
		}

		m_coroutine_counter++;
		string coroutine_name = string.Format("{0}{1}", effect.GetType().Name, m_coroutine_counter);
		m_coroutine_queue.Enqueue(coroutine_name);
		CoroutineManager.Instance.start_coroutine(this, coroutine_name, internal_burst_spawn_coroutine(effect, coroutine_name));
	}

	private IEnumerator internal_burst_spawn_coroutine(IItemBurstEffect effect, string coroutine_name)
	{
		// The burst's own name leaves the queue once it has finished, so the bursts still running
		// are stopped on machine close.
		yield return effect.burst_spawn_coroutine();
		m_coroutine_queue = new Queue<string>(m_coroutine_queue.Where(n => n != coroutine_name));
	}

	private void on_machine_close_listener()
	{
		while (m_coroutine_queue.Count > 0)
		{
			string coroutine_name = m_coroutine_queue.Dequeue();
			CoroutineManager.Instance.stop_coroutine(this, coroutine_name);
		}
	}
}
