using UnityEngine;

/// <summary>
/// This script extends the NguiCommandBinding component to bind onClick with no drag events.
/// </summary>
[System.Serializable]
[AddComponentMenu("NGUI/NData/OnClickNoDrag Binding (GC)")]
public class NguiOnClickNoDragBinding : NguiCommandBinding 
{
	/// <summary>
	/// Sent by SimpleButtonHandler only when the press moved less than the drag distance.
	/// </summary>
	public void OnClickNoDrag()
	{
		if(_command == null) return;
		_command.DynamicInvoke();      
	}
}
