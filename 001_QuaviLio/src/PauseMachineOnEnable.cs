using UnityEngine;

/// <summary>
/// Pauses machine when enabled and resumes execution when disabled.
/// </summary>
public class PauseMachineOnEnable : MonoBehaviour
{
	/// <summary>
	/// Pauses the machine.
	/// </summary>
	public void OnEnable()
	{
		// CurrentMachine must exist when this component is enabled or disabled.
		MachineProxy.CurrentMachine.pause(true);
	}

	/// <summary>
	/// Resumes the machine.
	/// </summary>
	public void OnDisable()
	{
		MachineProxy.CurrentMachine.pause(false);
	}
}
