/// <summary>
/// No explicit values, so Ignore is 0 and is the default.
/// </summary>
public enum ConversionCheck
	{
		Ignore,
		NotConverted,
		Converted
	}
