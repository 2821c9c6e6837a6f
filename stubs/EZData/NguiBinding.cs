// Stand-in for NData's NguiBinding (not in the repo): the base of the bindings. A binding is a script with a
// Path; on Start it calls UpdateBinding, where subclasses look their Property up in the nearest context
// (GetContext: the nearest NguiDataContext up the tree, else the scene's NguiRootContext) and subscribe to it.
using UnityEngine;

public class NguiBinding : MonoBehaviour
{
    /// Dotted path of the bound value in the context, e.g. "ViewModel.State.CoinCount".
    public string Path = "";

    /// True once Start has bound the binding.
    public bool HasStarted { get; private set; }

    public virtual void Awake() { }
    public virtual void Start()
    {
        HasStarted = true;
        UpdateBinding();
    }
    /// Looks the bound value up again and shows it; subclasses do the work.
    public virtual void UpdateBinding() { }

    /// The nearest NguiDataContext at or above this object (inactive ones too), else the scene's first
    /// NguiRootContext, or null.
    public NguiDataContext FindDataContext()
    {
        for (Transform t = transform; t != null; t = t.parent)
        {
            NguiDataContext c = t.GetComponent<NguiDataContext>();
            if (c != null) return c;
        }
        return FindObjectOfType<NguiRootContext>();
    }
    /// The context that the path is resolved in, or null when there is none yet.
    public EZData.Context GetContext(string path)
    {
        NguiDataContext c = FindDataContext();
        return c != null ? c.GetContext(path) : null;
    }
}
