/// <summary>
/// Base of the values of the older named-value API (ICDNamedValueRegistry), the SmartValues; they
/// are named values too, so a NamedValueRegistry holds them as well.
/// </summary>
public abstract class CDNamedValue : NamedValue
{
}
