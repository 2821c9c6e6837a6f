/*
 * Reads the operating system version from Unity's SystemInfo and compares it with a requested
 * version one dotted part at a time; it also reads the Android device id through JNI calls.
 */
using System;
using System.Linq;


using UnityEngine;


public static class SystemInfoHelper
{
	public static string get_os_version_number()
	{
		string os = SystemInfo.operatingSystem;
		// On Android the prefix is removed and everything from the first space on is dropped, e.g.
		// "Android OS 10 / API-29" becomes "10".
		if (Platforms.platform == Platform.Android)
		{
			os = os.Replace("Android OS ", string.Empty);
			os = os.Substring(0, os.IndexOf(' '));
		}

		string tmp = string.Empty;
		char[] test = new char[os.Length];
		// Keeps the last space-separated token by walking backwards and then reversing it; e.g.
		// "Mac OS X 10.15.7" yields "10.15.7".
		for (int i = os.Length - 1; i >= 0; --i)
		{
			if (os[i] == ' ')
				break;
			tmp += os[i];
		}

		test = tmp.ToCharArray();
		Array.Reverse(test);
		return new string(test);
	}

	public static int get_os_version_subset(int set)
	{
		string os = get_os_version_number();
		string[] subsets = os.Split('.');

		// An out-of-range index returns -1; a non-numeric part returns 0 from the failed TryParse.
		if (set >= subsets.Length || set < 0)
			return -1;

		int result = 0;
		int.TryParse(subsets[set], out result);

		return result;
	}

	public static int get_number_of_os_version_sets()
	{
		string os = get_os_version_number();
		string[] temp = os.Split('.');

		return temp.Length;
	}

	public static bool is_os_version_greater_or_equal_to_this_version(string ver)
	{
		if (string.IsNullOrEmpty(ver))
		{
			return false;
		}

		string[] str_splits = ver.Split('.');
		int[] splits = new int[str_splits.Length];

		// Parts are compared left to right and the first difference decides; e.g. OS 10.15 against
		// "10.14.2" returns true at 15 > 14, while OS 10 against "10.0" compares the missing part
		// -1 with 0 and returns false. Equal in every part returns true.
		for (int i = 0; i < str_splits.Length; ++i)
		{
			splits[i] = get_os_version_subset(i);
		}

		for (int i = 0; i < str_splits.Length; ++i)
		{
			int val = 0;
			int.TryParse(str_splits[i], out val);

			if (splits[i] < val)
				return false;
			else if (splits[i] > val)
				return true;
		}

		return true;
	}

	/// <summary>
	/// The device's Android id (Settings.Secure.ANDROID_ID); empty off Android or when it cannot be read.
	/// </summary>
	public static string get_android_id()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return string.Empty;
		}

		// Gets the current activity from UnityPlayer, then its ContentResolver, and passes it to
		// Settings.Secure.getString; the using blocks dispose each JNI reference.
		using (AndroidJavaClass unity_player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject activity = unity_player.GetStatic<AndroidJavaObject>("currentActivity"))
		{
			if (activity == null)
			{
				return string.Empty;
			}

			using (AndroidJavaObject resolver = activity.Call<AndroidJavaObject>("getContentResolver"))
			using (AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure"))
			{
				return secure.CallStatic<string>("getString", resolver, "android_id") ?? string.Empty;
			}
		}
	}
}
