using UnityEngine;

/// <summary>
/// Which device and store this build runs on, and which flavour of the game it is (vanilla, pirates, haunted,
/// jackpot).
/// </summary>
public static class Platforms
{
	/// <summary>
	/// The device family. On a device it is the device's own (an iPad running the iPhone build is an ipad; iPads tell
	/// themselves by their model name); in the editor and other players, the one of Config's distribution build
	/// (iPad builds ipad, other iOS builds ios, Google and Amazon android). A Mac player is OSX.
	/// </summary>
	public static Platform platform
	{
		get
		{
			switch (Application.platform)
			{
			case RuntimePlatform.IPhonePlayer:
				return SystemInfo.deviceModel.StartsWith("iPad") ? Platform.ipad : Platform.ios;
			case RuntimePlatform.Android:
				return Platform.android;
			case RuntimePlatform.OSXPlayer:
				return Platform.OSX;
			}

			if (Config.does_distribution_contain_bits(Config.DistributionType.iPad | Config.DistributionType.iPadPro))
			{
				return Platform.ipad;
			}
			if (Config.does_distribution_contain_bits(Config.DistributionType.iOS))
			{
				return Platform.ios;
			}
			return Platform.android;
		}
	}

	/// <summary>
	/// True on iPhones and iPads.
	/// </summary>
	public static bool IsiOS
	{
		get
		{
			Platform current = platform;
			return current == Platform.ios || current == Platform.ipad;
		}
	}

	/// <summary>
	/// True for the Amazon Appstore build.
	/// </summary>
	public static bool IsAmazon
	{
		get { return Config.does_distribution_contain_bits(Config.DistributionType.Amazon); }
	}

	/// <summary>
	/// True for an Amazon build whose purchases come unlocked (Amazon's "Underground" store). Config has no such
	/// distribution, so no build of this code base is one.
	/// </summary>
	public static bool IsAmazonUnlocked
	{
		get { return false; }
	}

	/// <summary>
	/// Which flavour of the game this build is, from the build's AppInfo (vanilla when it has none).
	/// </summary>
	public static AppType AppType
	{
		get
		{
			AppInfo app_info = AppInfo.Instance;
			return app_info == null ? AppType.CoinDozer : app_info.AppType;
		}
	}

	/// <summary>The vanilla edition of the game.</summary>
	public static bool IsVanilla { get { return AppType == AppType.CoinDozer; } }

	/// <summary>The Pirates edition.</summary>
	public static bool IsPirates { get { return AppType == AppType.CoinDozerPirates; } }

	/// <summary>The Haunted edition.</summary>
	public static bool IsHaunted { get { return AppType == AppType.CoinDozerHaunted; } }

	/// <summary>The Jackpot edition.</summary>
	public static bool IsJackpot { get { return AppType == AppType.CoinDozerJackpot; } }
}
