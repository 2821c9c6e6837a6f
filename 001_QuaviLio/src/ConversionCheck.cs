/// <summary>
/// No explicit values, so Ignore is 0 and is the default.
/// </summary>
public enum ConversionCheck
	{
		Ignore,
		Any = Ignore, // Another name for skipping the check.
		NotConverted,
		Converted
	}
