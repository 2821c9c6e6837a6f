using UnityEngine;

/// Generic script for a callback to be invoked...
public abstract class GenericCallback : MonoBehaviour
{
	/// <summary>
	/// Subclasses supply the action, so callers can hold the base type and invoke call().
	/// </summary>
	public abstract void call();
}
