using UnityEngine;

/// <summary>
/// Lets the automation harness press the Android hardware keys, through the system's instrumentation, so that the
/// key reaches the game as a real press would (HardwareButtonInputManager reads it as Escape or Menu). Off Android
/// there is no such key to press: a warning is logged and nothing happens.
/// </summary>
public static class GCAutomationUtilitiesAndroid
{
	/// <summary>
	/// android.view.KeyEvent.KEYCODE_BACK.
	/// </summary>
	private const int KEYCODE_BACK = 4;

	/// <summary>
	/// android.view.KeyEvent.KEYCODE_MENU.
	/// </summary>
	private const int KEYCODE_MENU = 82;

	/// <summary>
	/// Presses the back key.
	/// </summary>
	public static void press_hardware_back()
	{
		press_key(KEYCODE_BACK);
	}

	/// <summary>
	/// Presses the menu key.
	/// </summary>
	public static void press_hardware_menu()
	{
		press_key(KEYCODE_MENU);
	}

	private static void press_key(int key_code)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			Debug.LogWarning("GCAutomationUtilitiesAndroid: no hardware key " + key_code + " to press on " + Application.platform);
			return;
		}
		using (AndroidJavaObject instrumentation = new AndroidJavaObject("android.app.Instrumentation"))
		{
			instrumentation.Call("sendKeyDownUpSync", key_code);
		}
	}
}
