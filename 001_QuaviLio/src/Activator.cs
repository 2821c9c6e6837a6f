/*
 * Base for components that run a subclass action (activate) and an optional undo (deactivate) when
 * a configured event happens. Each instance has one trigger type for activation and one for
 * deactivation. Unity messages (Awake, OnEnable, OnDisable, OnDestroy), OnClick and public
 * notifiers such as object_landed or request compare their event against both types and route into
 * delay_and_activate or delay_and_deactivate. Those run the action at once when the delay is zero
 * or less, and otherwise hand it to GameHelper.wait_to_call. Activation can also be gated by a
 * boolean A/B variable that Awake looks up by name.
 */
using UnityEngine;
using System.Diagnostics;

public abstract class Activator : MonoBehaviour
{
	/// <summary>
	/// OnSavedFromGutter, OnTransform, OnRevert and OnDisplay have no dedicated method in this
	/// class and are reached only through activate_all_activators.
	/// </summary>
	public enum TriggerType
	{
		OnEnable,
		OnAwake,
		OnRequest,
		OnDisable,
		OnDestroy,
		OnSpawn,
		OnLanding,
		OnCollection,
		OnGutter,
		OnClick,
		OnSavedFromGutter,
		OnTransform,
		OnRevert,
		OnDisplay
	};
	
	/// <summary>
	/// Trigger and untrigger may name the same event; the per-event methods then activate and
	/// deactivate in that order, each with its own delay.
	/// </summary>
	[SerializeField]private TriggerType m_trigger_type = TriggerType.OnRequest;
	[SerializeField]private TriggerType m_untrigger_type = TriggerType.OnRequest;
	[SerializeField]private float m_activation_delay;
	[SerializeField]private float m_deactivation_delay;
	[SerializeField]private string m_enabled_leanplum_variable_name;
	[SerializeField]private bool m_invert_leanplum_variable_value;

	/// <summary>
	/// Stays null when the variable name is empty or when find returns something that is not an
	/// ABVariableBool, because of the as cast; activation is then never gated.
	/// </summary>
	private ABVariableBool ab_bool;

	protected void Awake()
	{
		// Because of the Conditional attribute below, this call is compiled out unless
		// UNITY_EDITOR is defined, so overrides run only in the editor.
		validity_checks();

		if (!string.IsNullOrEmpty(m_enabled_leanplum_variable_name))
		{
			ab_bool = ABVariableBase.find(m_enabled_leanplum_variable_name) as ABVariableBool;
		}

		// Only the activation delay is clamped; delay_and_deactivate already treats zero or less
		// as immediate.
		if (m_activation_delay < 0.0f)
		{
			m_activation_delay = 0.0f;
		}
		
		// It's too late to start a coroutine from Awake, but we can make sure dependencies 
		// are resolved in the GameObject we just loaded.
		if (m_trigger_type == TriggerType.OnAwake)
		{
			delay_and_activate();
		}
		
		// So is this but we can get well ahead of the deactivation event by calling in awake.
		if (m_untrigger_type == TriggerType.OnAwake)
		{
			delay_and_deactivate();
		}
	}
	
	protected void OnEnable()
	{
		if (m_trigger_type == TriggerType.OnEnable)
		{
			delay_and_activate();
		}
		if (m_untrigger_type == TriggerType.OnEnable)
		{
			delay_and_deactivate();
		}
	}
	
	protected void OnDisable()
	{
		if (m_trigger_type == TriggerType.OnDisable)
		{
			delay_and_activate();
		}
		if (m_untrigger_type == TriggerType.OnDisable)
		{
			delay_and_deactivate();
		}
	}
	
	protected void OnDestroy()
	{
		if (m_trigger_type == TriggerType.OnDestroy)
		{
			delay_and_activate();
		}
		if (m_untrigger_type == TriggerType.OnDestroy)
		{
			delay_and_deactivate();
		}
	}
	
	protected void OnClick()
	{
		if (m_trigger_type == TriggerType.OnClick)
		{
			delay_and_activate();
		}
		if (m_untrigger_type == TriggerType.OnClick)
		{
			delay_and_deactivate();
		}
	}

	public void object_spawned()
	{
		if (m_trigger_type == TriggerType.OnSpawn)
		{
			delay_and_activate();
		}
		if (m_untrigger_type == TriggerType.OnSpawn)
		{
			delay_and_deactivate();
		}
	}
	
	public void object_landed()
	{
		if (m_trigger_type == TriggerType.OnLanding)
		{
			delay_and_activate();
		}
		if (m_untrigger_type == TriggerType.OnLanding)
		{
			delay_and_deactivate();
		}
	}
	
	public void object_collected()
	{
		if (m_trigger_type == TriggerType.OnCollection)
		{
			delay_and_activate();
		}
		if (m_untrigger_type == TriggerType.OnCollection)
		{
			delay_and_deactivate();
		}
	}
	
	public void object_guttered()
	{
		if (m_trigger_type == TriggerType.OnGutter)
		{
			delay_and_activate();
		}
		if (m_untrigger_type == TriggerType.OnGutter)
		{
			delay_and_deactivate();
		}
	}

	public void request()
	{
		if (m_trigger_type == TriggerType.OnRequest)
		{
			delay_and_activate();
		}
		if (m_untrigger_type == TriggerType.OnRequest)
		{
			delay_and_deactivate();
		}
	}

	/// <summary>
	/// Unlike the per-event methods, this uses else-if, so a component whose trigger and untrigger
	/// both match the type only activates.
	/// </summary>
	public static void activate_all_activators(Component component, TriggerType trigger_type)
	{
		Activator[] activators = component.GetComponents<Activator>();
		foreach (Activator activator in activators)
		{
			if (activator.m_trigger_type == trigger_type)
			{
				activator.delay_and_activate();
			}
			else if (activator.m_untrigger_type == trigger_type)
			{
				activator.delay_and_deactivate();
			}
		}
	}

	/// <summary>
	/// Same as the Component overload, starting from a GameObject.
	/// </summary>
	public static void activate_all_activators(GameObject game_object, TriggerType trigger_type)
	{
		Activator[] activators = game_object.GetComponents<Activator>();
		foreach (Activator activator in activators)
		{
			if (activator.m_trigger_type == trigger_type)
			{
				activator.delay_and_activate();
			}
			else if (activator.m_untrigger_type == trigger_type)
			{
				activator.delay_and_deactivate();
			}
		}
	}

	private void delay_and_activate()
	{
		// Activation proceeds only when the variable's value differs from the invert flag, that is
		// true with invert off or false with invert on; deactivation has no such gate.
		if (ab_bool != null)
		{
			if ((!ab_bool.Value && !m_invert_leanplum_variable_value) || (ab_bool.Value && m_invert_leanplum_variable_value))
			{
				return;
			}
		}

		if (m_activation_delay <= 0.0f)
		{
			activate();
		}
		else
		{
			GameHelper.wait_to_call(this, activate, m_activation_delay);
		}
	}

	private void delay_and_deactivate()
	{
		if (m_deactivation_delay <= 0.0f)
		{
			deactivate();
		}
		else
		{
			GameHelper.wait_to_call(this, deactivate, m_deactivation_delay);
		}
	}

	[Conditional("UNITY_EDITOR")]
	protected virtual void validity_checks()
	{

	}

	/// <summary>
	/// Optional undo; subclasses without one do nothing on deactivation.
	/// </summary>
	protected virtual void deactivate()
	{
		// empty implementation to optional virtual
	}

	protected abstract void activate();
}
