/// <summary>
/// The screen aspect ratios that layouts are tuned for, long side to short side (_3_2 is 3:2). The names start with
/// an underscore because a name cannot start with a digit; logs strip it.
/// </summary>
public enum MPTKAspectRatio
{
	/// <summary>4:3 (1.333…), iPad.</summary>
	_4_3 = 0,
	/// <summary>3:2 (1.5), the older iPhones; the default.</summary>
	_3_2 = 1,
	/// <summary>16:10 (1.6), many Android tablets.</summary>
	_16_10 = 2,
	/// <summary>16:9 (1.777…), most phones.</summary>
	_16_9 = 3,
}
