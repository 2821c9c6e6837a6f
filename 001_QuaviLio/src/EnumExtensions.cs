using System;
using System.Linq;
using System.Text;

/// <summary>
/// Helpers for enum values: stepping to the next declared value and a readable name.
/// </summary>
public static class EnumExtensions
{
	/// <summary>
	/// The next greater value that the enum declares (gaps in the numbers are skipped, and names that
	/// share a value count once). After the greatest value: the least when wrap, else the greatest again.
	/// </summary>
	public static T get_next<T>(this T value, bool wrap = true) where T : struct, Enum
	{
		T[] values = ((T[])Enum.GetValues(typeof(T))).Distinct().ToArray();
		int index = Array.IndexOf(values, value);

		if (index < 0)
		{
			return values.Length > 0 ? values[0] : value;
		}

		if (index + 1 < values.Length)
		{
			return values[index + 1];
		}

		return wrap ? values[0] : values[index];
	}

	/// <summary>
	/// The value's name split into words at its capitals, digits and underscores ("SkipWelcomeBack"
	/// gives "Skip Welcome Back").
	/// </summary>
	public static string to_formatted_string(this Enum value)
	{
		string name = value.ToString();
		StringBuilder builder = new StringBuilder(name.Length + 8);

		for (int i = 0; i < name.Length; ++i)
		{
			char c = name[i];
			if (c == '_')
			{
				if (builder.Length > 0 && builder[builder.Length - 1] != ' ')
				{
					builder.Append(' ');
				}
				continue;
			}

			bool starts_word = i > 0 && builder.Length > 0 && builder[builder.Length - 1] != ' '
				&& ((char.IsUpper(c) && (char.IsLower(name[i - 1]) || char.IsDigit(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1]))))
					|| (char.IsDigit(c) && !char.IsDigit(name[i - 1])));
			if (starts_word)
			{
				builder.Append(' ');
			}

			builder.Append(c);
		}

		return builder.ToString();
	}
}
