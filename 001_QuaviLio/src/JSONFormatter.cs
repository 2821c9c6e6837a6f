using System.Text;

/// <summary>
/// Lays out a compact JSON text for reading (feedback mails, debug files): one member or element a line, nested
/// levels indented by the given indent string. Strings are copied untouched; the text is not validated.
/// </summary>
public static class JSONFormatter
{
	/// <summary>
	/// The JSON text with line breaks after '{', '[' and ',' and one indent a level; an empty object or array stays
	/// "{}" / "[]". Null or empty text gives an empty string.
	/// </summary>
	public static string format(string json, string indent)
	{
		if (string.IsNullOrEmpty(json))
		{
			return string.Empty;
		}

		indent = indent ?? string.Empty;
		StringBuilder result = new StringBuilder(json.Length * 2);
		int depth = 0;
		bool in_string = false;
		bool escaped = false;

		for (int i = 0; i < json.Length; i++)
		{
			char c = json[i];

			if (in_string)
			{
				result.Append(c);
				if (escaped)
				{
					escaped = false;
				}
				else if (c == '\\')
				{
					escaped = true;
				}
				else if (c == '"')
				{
					in_string = false;
				}
				continue;
			}

			switch (c)
			{
				case '"':
					in_string = true;
					result.Append(c);
					break;
				case '{':
				case '[':
					result.Append(c);
					int next = next_significant(json, i + 1);
					if (next < json.Length && json[next] == (c == '{' ? '}' : ']'))
					{
						result.Append(json[next]);
						i = next;
					}
					else
					{
						depth++;
						new_line(result, indent, depth);
					}
					break;
				case '}':
				case ']':
					depth = depth > 0 ? depth - 1 : 0;
					new_line(result, indent, depth);
					result.Append(c);
					break;
				case ',':
					result.Append(c);
					new_line(result, indent, depth);
					break;
				case ':':
					result.Append(": ");
					break;
				default:
					if (!char.IsWhiteSpace(c))
					{
						result.Append(c);
					}
					break;
			}
		}

		return result.ToString();
	}

	/// <summary>
	/// Index of the first character from start that is not white space (json.Length if none).
	/// </summary>
	private static int next_significant(string json, int start)
	{
		while (start < json.Length && char.IsWhiteSpace(json[start]))
		{
			start++;
		}
		return start;
	}

	/// <summary>
	/// Starts a new line indented to the given depth.
	/// </summary>
	private static void new_line(StringBuilder result, string indent, int depth)
	{
		result.Append('\n');
		for (int i = 0; i < depth; i++)
		{
			result.Append(indent);
		}
	}
}
