using UnityEngine;

/// <summary>
/// Base for registry entries; Name starts empty and only subclasses can set it.
/// </summary>
public abstract class NamedValue
{
    private string m_name = string.Empty;

    public string Name
    {
        get
        {
            return m_name;
        }

        protected set
        {
            m_name = value;
        }
    }
}
