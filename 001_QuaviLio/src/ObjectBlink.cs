/*
 * Turns a set of objects on and off in a loop, using one of three timing patterns. Awake records
 * each object's starting active state, and stop_blinking restores those states. Enabling the
 * component starts the loop when m_begin_on_enable is set, and disabling it stops the loop.
 */
using UnityEngine;
using System.Collections;

public class ObjectBlink : MonoBehaviour 
{
	private enum BlinkTypes
	{
		FirstInFirstOut,
		LastInAllOut,
		OneAtATime
	}
	
	[SerializeField] private GameObject[] m_blinking_objects;
	/// <summary>
	/// Picks the pattern: each object on its own offset cycle, objects switched on in turn and then
	/// all off, or one object lit at a time.
	/// </summary>
	[SerializeField] private BlinkTypes m_disable_all_together;
	
	[SerializeField] private float m_time_between_cycles = 1.5f;
	[SerializeField] private float m_time_between_enables = 1.5f;
	[SerializeField] private float m_time_enabled = 3.0f;
	
	[SerializeField] private bool m_begin_on_enable = true;
	
	private bool[] m_objects_starting_phase;
	
	void Awake()
	{
		m_objects_starting_phase = new bool[m_blinking_objects.Length];
		for (int i = 0; i < m_blinking_objects.Length; i++)
		{
			// The starting states are saved once, so stop_blinking always restores the states the
			// objects had at Awake.
			m_objects_starting_phase[i] = m_blinking_objects[i].activeSelf;
		}
	}

	public void start_blinking()
	{
		if (m_disable_all_together == BlinkTypes.LastInAllOut)
		{
			StartCoroutine(blink_all_disabled());
		}
		else if (m_disable_all_together == BlinkTypes.FirstInFirstOut)
		{
			for (int i = 0; i < m_blinking_objects.Length; i++)
			{
				// Example with the defaults: object 0 lights at 0s, object 1 at 1.5s, object 2 at
				// 3s. Each stays on for 3s and then off for 1.5s, so each repeats every 4.5s.
				StartCoroutine(blink_individual_disabling(m_blinking_objects[i],  m_time_between_enables * i, m_time_enabled));
			}
		}
		else if (m_disable_all_together == BlinkTypes.OneAtATime)
		{
			StartCoroutine(blink_one_at_a_time());
		}
	}

	public void stop_blinking()
	{
		// StopAllCoroutines also ends the nested blink coroutines, which could otherwise leave an
		// object switched on.
		StopAllCoroutines();
		for (int i = 0; i < m_blinking_objects.Length; i++)
		{
			m_blinking_objects[i].SetActive(m_objects_starting_phase[i]);
		}
	}
	
	void OnEnable()
	{
		if (m_begin_on_enable)
		{
			start_blinking();
		}
	}

	void OnDisable()
	{
		stop_blinking();
	}
	
	IEnumerator blink(GameObject target, float time_enabled)
	{
		target.SetActive(true);
		yield return new WaitForSeconds(time_enabled);
		target.SetActive(false);
	}

	IEnumerator blink_one_at_a_time()
	{
		int counter = 0;
		while (true)
		{
			// Waiting on the nested blink means the next object lights only after this one has
			// turned off. m_time_between_cycles is not used in this pattern.
			yield return StartCoroutine(blink(m_blinking_objects[counter], m_time_enabled));
			
			counter++;
			if (counter >= m_blinking_objects.Length)
			{
				counter = 0;
			}
		}	
	}

	IEnumerator blink_individual_disabling(GameObject target, float delayed_start, float time_enabled)
	{
		yield return new WaitForSeconds(delayed_start);
		while (true)
		{
			yield return StartCoroutine(blink(target, time_enabled));
			yield return new WaitForSeconds(m_time_between_cycles);
		}
	}

	IEnumerator blink_all_disabled()
	{
		while (true)
		{
			for (int i = 0; i < m_blinking_objects.Length; i++)
			{
				m_blinking_objects[i].SetActive(true);
				// There is also a wait after the last object, so all objects are on together for
				// one m_time_between_enables before they go off.
				yield return new WaitForSeconds(m_time_between_enables);
			}
			
			for (int i = 0; i < m_blinking_objects.Length; i++)
			{
				m_blinking_objects[i].SetActive(false);
			}
			
			yield return new WaitForSeconds(m_time_between_cycles);
		}
	}
}
