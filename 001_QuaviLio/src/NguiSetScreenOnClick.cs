/*
 * Switches the menus to the serialized screen when this object receives NGUI's OnClick message.
 */
using UnityEngine;
using System.Diagnostics;

[System.Serializable]
public class NguiSetScreenOnClick : MonoBehaviour {
	
	#region public properties
	[SerializeField]
	private ScreenType m_screen;
	#endregion
	
	#region engine functions	
	void Awake()
	{
		
	}
	#endregion
	
	#region private function
	[Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_screen == ScreenType.Invalid) {

		}
	}

	/// <summary>
	/// Menus.set_screen is given m_screen as it is; nothing here checks it before the call.
	/// </summary>
	private void OnClick()
	{
		Menus.set_screen(m_screen);
	}
	#endregion
}
