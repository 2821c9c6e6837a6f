/// <summary>
/// Helpers for strings written as calls on the string itself.
/// </summary>
public static class StringExtensions
{
	/// <summary>
	/// True if there is no string or it holds only white space.
	/// </summary>
	public static bool is_null_or_white_space(this string value)
	{
		return string.IsNullOrWhiteSpace(value);
	}

	/// <summary>
	/// The string as a format with the arguments put in its {0}, {1}, … places (string.Format).
	/// </summary>
	public static string FormatString(this string format, params object[] args)
	{
		return string.Format(format, args);
	}
}
