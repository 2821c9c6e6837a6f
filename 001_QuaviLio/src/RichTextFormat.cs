using System;
using UnityEngine;

public class RichTextFormat : IFormatProvider, ICustomFormatter
{
	private const string COLOR_CODE = "C=";

	private const string BOLD_CODE = "B";

	private const string ITALICS_CODE = "I";

	public object GetFormat(Type service)
	{
		if (service == typeof(ICustomFormatter))
		{
			return this;
		}
		return null;
	}

	public string Format(string format, object arg, IFormatProvider provider)
	{
		// Acts only when the provider passed in is this formatter, as compared by Equals.
		// Otherwise it returns null.
		if (!Equals(provider))
		{
			return null;
		}
		if (string.IsNullOrEmpty(format))
		{
			return string.Format("{0}", arg);
		}
		if (format.StartsWith(COLOR_CODE))
		{
			format = format.Substring(COLOR_CODE.Length);
			// A leading # plus at most eight hex digits is at most nine characters long. For
			// example, {0:C=#FF0000} yields <color=#FF0000>arg</color>.
			if (format.StartsWith("#") && format.Length > 9)
			{
				throw new FormatException($"'{COLOR_CODE + format}' can have no more than 8 hex digits.");
			}
			return string.Format("<color={0}>{1}</color>", format, arg);
		}
		if (format == BOLD_CODE)
		{
			return string.Format("<b>{0}</b>", arg);
		}
		if (format == ITALICS_CODE)
		{
			return string.Format("<i>{0}</i>", arg);
		}
		IFormattable formattable = arg as IFormattable;
		if (formattable != null)
		{
			return formattable.ToString(format, provider);
		}
		if (arg != null)
		{
			return arg.ToString();
		}
		return string.Format("{0}", arg);
	}
}
