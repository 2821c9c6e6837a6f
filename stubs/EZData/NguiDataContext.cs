// Stand-in for NData's NguiDataContext and NguiRootContext (not in the repo): scripts that hold the
// EZData.Context that the bindings on their object and below it resolve their paths against.
using UnityEngine;

public class NguiDataContext : MonoBehaviour
{
    private EZData.Context m_context;

    /// The context held (null until SetContext).
    public EZData.Context Context { get { return m_context; } }

    /// Holds the context and binds again the bindings below that have already bound.
    public virtual void SetContext(EZData.Context context)
    {
        m_context = context;
        foreach (NguiBinding b in GetComponentsInChildren<NguiBinding>(true))
            if (b.HasStarted && b.FindDataContext() == this) b.UpdateBinding();
    }
    /// The context that serves the path.
    public virtual EZData.Context GetContext(string path) { return m_context; }
}

/// The context at the root of a view; view models hand it their root context with SetContext.
public class NguiRootContext : NguiDataContext { }
