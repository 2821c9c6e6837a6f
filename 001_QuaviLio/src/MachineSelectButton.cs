/*
 * Handles a machine menu button: a click plays its animation, then loads the named machine and
 * shows the main screen when it is not coming soon and the player's level reaches the unlock
 * level. Clicks arrive through the callback registry that Awake fills, and the static event
 * reports the chosen name afterwards.
 */
using UnityEngine;
using System;

public class MachineSelectButton : MonoBehaviour, ICallbackRegistry
{
	/// <summary>
	/// Hashed once, so each click skips hashing the trigger name again.
	/// </summary>
	private static readonly int ON_CLICKED_TRIGGER = Animator.StringToHash("OnClick");

	public static event Action<string> on_machine_select_event = null;

	[SerializeField]
	private bool m_coming_soon = false;
	[SerializeField]
	private string m_machine_name = string.Empty;
	[SerializeField]
	private int m_unlock_level = 1;

	public string MachineName 	{ get { return m_machine_name; } }
	public int UnlockLevel 		{ get { return m_unlock_level; } }

	public static bool ForceUnlockedMachines { get; set; }

	private void Awake()
	{
		m_callbacks.register_callback("OnButtonClicked", on_machine_click);  
	}

	private void on_machine_click(int param, GameObject obj)
	{
		Animator animator = gameObject.GetComponent<Animator>();
		
		// Temporary safety check
		if(animator != null)
			animator.SetTrigger(ON_CLICKED_TRIGGER);
		
		if (m_coming_soon == true)
		{
			return;
		}

		// A level equal to the unlock level passes; for example, unlock level 1 opens at level 1.
		if(MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= m_unlock_level)
			switch_machine();
	}

	private void switch_machine()
	{
		MonoBehaviourSingleton<MachineProxy>.Instance.load_machine(m_machine_name, "MSS");
		Menus.set_screen(ScreenType.Main, false);
		// This is null when nothing has subscribed, so the check avoids invoking a null delegate.
		if (on_machine_select_event != null)
		{
			on_machine_select_event(m_machine_name);
		}
	}

	private CallbackRegistry m_callbacks = new CallbackRegistry();
	bool ICallbackRegistry.call(string name, int index, GameObject game_object)	{ return m_callbacks.call(name, index, game_object); }
	void ICallbackRegistry.register_callback(string name, CallbackRegistryDelegate callback) { m_callbacks.register_callback(name, callback); }
	System.Collections.Generic.IEnumerable<string> ICallbackRegistry.get_callbacks() { return m_callbacks.get_callbacks(); }
}
