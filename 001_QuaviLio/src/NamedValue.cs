using UnityEngine;

/// <summary>
/// Base for registry entries: what an INamedValueRegistry stores and returns.
/// </summary>
public abstract class NamedValue : NamedValueBase
{
}
