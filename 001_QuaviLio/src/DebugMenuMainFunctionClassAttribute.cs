using System;

/// <summary>
/// Marks a (static) class that provides top-level debug menu entries: DebugMenuDisplay looks only in classes with
/// this attribute for [DebugMenuMainFunction] methods.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class DebugMenuMainFunctionClassAttribute : Attribute
{
}
