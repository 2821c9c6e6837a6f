/*
 * Runs a boost effect on the current machine as a coroutine and queues extra triggers as pending
 * counts keyed by machine identifier. trigger activates at once when idle, or else adds one to the
 * current machine's count. When the effect coroutine ends, try_start_pending_boost uses up one
 * pending entry and runs the effect again, or deactivates when none are left. On a machine change
 * the listener stops running coroutines and, through GameHelper.wait_to_call, resumes the queue
 * for the new machine. init must run before load and save, because it builds the save keys and
 * subscribes to the event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;

// These boosts are activated once and do not require some initial ingredients to run their effect. 
// Right now they have a timer attached to its activation.
// Can have multiple pending ok.
public abstract class InstantBoostBase : BoostBase
{
	protected const char DELIMITER_LIST = '|';
	protected const char DELIMITER_KEY_VALUE = ':';
	protected static readonly char[] SPLIT_DELIMITER_LIST = new char[] { DELIMITER_LIST }; 
	protected static readonly StringBuilder s_string_builder = new StringBuilder(64);

	/// <summary>
	/// A single flag for the whole component, not one per machine. trigger uses it to choose
	/// between activating now and queuing.
	/// </summary>
	private bool m_is_active = false;

	/// <summary>
	/// Saved by save_dict as "id:count" entries joined by '|'.
	/// </summary>
	protected Dictionary<string, int> m_machine_id_to_pending_boosts = new Dictionary<string, int>(2);
	private string m_save_key_machine_id_to_pending_boosts;

	/// <summary>
	/// The strongest multiplier requested since the last deactivation. deactivate resets it to 1.
	/// </summary>
	protected float m_current_factor_multiplier = 1f;
	private string m_save_key_machine_id_current_factor_multiplier;

	protected virtual void on_activate(Machine machine)   { }
	protected abstract IEnumerator on_activate_coroutine(Machine machine);
	protected virtual void on_deactivate(Machine machine)      { }

	protected virtual void on_post_machine_set_listener(Machine machine, string load_type)
	{
		// Stopping here means the previous machine's effect never reaches its own
		// try_start_pending_boost call. The delayed call below then settles m_is_active for the
		// new machine.
		StopAllCoroutines();
		GameHelper.wait_to_call(this, () =>
		{
			try_start_pending_boost(machine);
		});
	}

	protected void try_start_pending_boost(Machine machine)
	{
		int num_pending;
		// With a count of 2, the count drops to 1 and the effect runs again. With a count of 0 or
		// a missing entry, deactivate runs and the multiplier goes back to 1.
		if(m_machine_id_to_pending_boosts.TryGetValue(machine.Identifier, out num_pending))
		{
			if(num_pending > 0)
			{
				m_machine_id_to_pending_boosts[machine.Identifier]--;
				activate(machine);
				return;
			}
		}

		deactivate(machine);
	}

	protected void activate(Machine machine)
	{
		m_is_active = true;
		on_activate(machine);
		// on_activate runs at once, before the coroutine starts, so subclasses set up their effect
		// before the timed part begins.
		StartCoroutine(activate_coroutine(machine));
	}

	private void deactivate(Machine machine)
	{
		m_is_active = false;
		m_current_factor_multiplier = 1f;
		on_deactivate(machine);
	}

	IEnumerator activate_coroutine(Machine machine)
	{
		// Chaining through try_start_pending_boost runs a queue of n pending triggers as n more
		// back-to-back runs, then deactivates.
		yield return on_activate_coroutine(machine);
		try_start_pending_boost(machine);
	}

	public override void trigger(float factor_multiplier)
	{
		Machine machine = MachineProxy.CurrentMachine;
		if(machine == null) { return; }

		// Keeps the strongest request. With a current value of 1.5, trigger(1.2) leaves it at 1.5,
		// and it stays there through queued runs until deactivate.
		m_current_factor_multiplier = Mathf.Max(m_current_factor_multiplier, factor_multiplier);

		if(!m_is_active)
		{
			activate(machine);	// Should be active immediately.
		}
		else
		{
			if(m_machine_id_to_pending_boosts.ContainsKey(machine.Identifier))
			{
				m_machine_id_to_pending_boosts[machine.Identifier]++;
			}
			else
			{
				m_machine_id_to_pending_boosts.Add(machine.Identifier, 1);
			}
		}
	}
		
	public override void init()
	{
		MachineProxy.on_post_machine_set_event += on_post_machine_set_listener;
		// Keys come from Type's string form, so each boost type saves under its own keys.
		m_save_key_machine_id_to_pending_boosts = Type + DOT + "MachineIDToPendingBoosts";
		m_save_key_machine_id_current_factor_multiplier = Type + DOT + "MachineIDToCurrentFactorMultiplier";
	}

	public override void load()
	{
		load_dict(m_save_key_machine_id_to_pending_boosts, m_machine_id_to_pending_boosts);
		m_current_factor_multiplier = SaveSystemHelper.get_float(m_save_key_machine_id_current_factor_multiplier, 1f);
	}

	public override void save()
	{
		save_dict(m_save_key_machine_id_to_pending_boosts, m_machine_id_to_pending_boosts);
		SaveSystemHelper.set_float(m_save_key_machine_id_current_factor_multiplier, m_current_factor_multiplier);
	}

	protected static void load_dict<T>(string save_key, Dictionary<string, T> dict)
	{
		string saved_text = SaveSystemHelper.get_string(save_key, string.Empty);
		// Empty saved text gives no entries. Pairs without exactly one ':' are skipped.
		string[] machine_id_key_pair_texts = saved_text.Split(SPLIT_DELIMITER_LIST, StringSplitOptions.RemoveEmptyEntries);
		for(int i = 0; i < machine_id_key_pair_texts.Length; i++)
		{
			string[] pair = machine_id_key_pair_texts[i].Split(DELIMITER_KEY_VALUE);
			if(pair.Length != 2) { continue; }

			string key = pair[0];
			T val;

			try
			{
				// Values that cannot be converted are stored as default(T), so "abc" read as an
				// int gives 0.
				val = (T) Convert.ChangeType(pair[1], typeof(T));
			}
			catch(Exception)
			{
				val = default(T);
			}

			// Add throws if the key is already present, so load expects the dictionary not to hold
			// the saved keys yet.
			dict.Add(key, val);
		}
	}

	protected static void save_dict<T>(string save_key, Dictionary<string, T> dict)
	{
		// The shared static builder is cleared before reuse. For example, {"A":2,"B":0} is saved
		// as "A:2|B:0", in dictionary enumeration order.
		s_string_builder.Length = 0;
		bool is_first = true;
		foreach(KeyValuePair<string, T> pair in dict)
		{
			if(is_first)
			{
				s_string_builder.Append(pair.Key).Append(DELIMITER_KEY_VALUE).Append(pair.Value);
				is_first = false;
			}
			else
			{
				s_string_builder.Append(DELIMITER_LIST).Append(pair.Key).Append(DELIMITER_KEY_VALUE).Append(pair.Value);
			}
		}

		SaveSystemHelper.set_string(save_key, s_string_builder.ToString());
	}

	public int get_pending_boosts_for_machine_id(string machine_id)
	{
		int num_pending_boosts;
		// An unknown id leaves the default, so the method returns 0.
		m_machine_id_to_pending_boosts.TryGetValue(machine_id, out num_pending_boosts);
		return num_pending_boosts;
	}

	// For debug purposes only!
	[System.Diagnostics.Conditional("DEBUG")]
	public void clear_all_pending()
	{
		MachineInfo info = MonoBehaviourSingleton<MachineInfo>.Instance;
		for(int i = 0; i < info.MachineInfoData.Length; i++)
		{
			// Sets each known machine's count to 0 instead of removing the entry, so those entries
			// are still saved as "id:0". Because of the Conditional attribute, calls to this
			// method are compiled only when DEBUG is defined.
			m_machine_id_to_pending_boosts[info.MachineInfoData[i].MachineID] = 0;
		}
	}

	protected virtual void OnDestroy()
	{
		// Unsubscribes from the static event so it no longer calls into a destroyed component.
		MachineProxy.on_post_machine_set_event -= on_post_machine_set_listener;
	}
}
