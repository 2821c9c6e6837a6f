/// <summary>
/// The device family the game runs on. The code base grew over several ports, so one family goes by several
/// spellings (ios / iPhone / IOS_IPHONE …); those are aliases of the same value, so any spelling compares equal to
/// what Platforms.platform reports. Values without an alias (Kindle, MiPlay, OSX, CoinDozerOriginal) are families of
/// their own.
/// </summary>
public enum Platform
{
	/// <summary>An iPhone (or iPod touch).</summary>
	ios = 0,
	/// <summary>Alias of ios.</summary>
	iphone = ios,
	/// <summary>Alias of ios.</summary>
	iPhone = ios,
	/// <summary>Alias of ios.</summary>
	iOS = ios,
	/// <summary>Alias of ios.</summary>
	IOS_IPHONE = ios,
	/// <summary>Alias of ios.</summary>
	iOS_iphone = ios,

	/// <summary>An iPad.</summary>
	ipad = 1,
	/// <summary>Alias of ipad.</summary>
	iPad = ipad,
	/// <summary>Alias of ipad.</summary>
	IPAD = ipad,
	/// <summary>Alias of ipad.</summary>
	iPadOS = ipad,
	/// <summary>Alias of ipad.</summary>
	IPAD_IOS = ipad,
	/// <summary>Alias of ipad.</summary>
	IOS_IPAD = ipad,
	/// <summary>Alias of ipad.</summary>
	iOS_ipad = ipad,
	/// <summary>Alias of ipad (the high-resolution iOS tablet layout).</summary>
	ios_tablet_hd = ipad,

	/// <summary>An Android device, whichever store the build is for (Platforms.IsAmazon tells the store).</summary>
	android = 2,
	/// <summary>Alias of android.</summary>
	Android = android,
	/// <summary>Alias of android.</summary>
	ANDROID = android,
	/// <summary>Alias of android (the Google Play package is the Android package).</summary>
	GOOGLEPLAY = android,

	/// <summary>An Amazon Kindle Fire tablet.</summary>
	Kindle = 3,
	/// <summary>Alias of Kindle (the Amazon tablet, laid out like an iPad).</summary>
	IPAD_AMAZON = Kindle,

	/// <summary>A Mac (standalone player).</summary>
	OSX = 4,

	/// <summary>The MiPlay arcade cabinet.</summary>
	MiPlay = 5,

	/// <summary>The original build; the default of a CoinDozerPlatform setting.</summary>
	CoinDozerOriginal = 6,
}
