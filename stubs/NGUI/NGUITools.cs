// Stand-in for NGUI's NGUITools (not in the repo): helpers for the UI tree: activate objects with their
// children, set layers, add children and widgets, find scripts up the tree, and a clipboard string.
using UnityEngine;

public static class NGUITools
{
    private static string s_clipboard = "";

    /// The system clipboard (the stand-in keeps the text in memory).
    public static string clipboard { get { return s_clipboard; } set { s_clipboard = value ?? ""; } }

    /// Activates or deactivates the object. Activating also activates its children (NGUI's
    /// "SetActive"); deactivating only the object itself.
    public static void SetActive(GameObject go, bool state) { SetActive(go, state, true); }
    public static void SetActive(GameObject go, bool state, bool compatibilityMode)
    {
        if (go == null) return;
        if (state)
        {
            foreach (Transform child in go.transform) SetActiveChildren(child.gameObject);
            go.SetActive(true);
        }
        else go.SetActive(false);
    }
    /// SetActive on the component's object.
    public static void SetActive(Component c, bool state) { if (c != null) SetActive(c.gameObject, state); }
    /// SetActive on the object of each component of the array (null entries are skipped).
    public static void SetActive<T>(T[] components, bool state) where T : Component
    {
        if (components == null) return;
        foreach (T c in components) SetActive(c, state);
    }
    private static void SetActiveChildren(GameObject go)
    {
        foreach (Transform child in go.transform) SetActiveChildren(child.gameObject);
        go.SetActive(true);
    }
    /// Activates or deactivates the object's children, not the object.
    public static void SetActiveChildren(GameObject go, bool state)
    {
        if (go == null) return;
        foreach (Transform child in go.transform) SetActive(child.gameObject, state);
    }
    /// Whether the object is active (null counts as inactive).
    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
    public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }

    /// Puts the object and all objects below it on the layer.
    public static void SetLayer(GameObject go, int layer)
    {
        if (go == null) return;
        go.layer = layer;
        foreach (Transform child in go.transform) SetLayer(child.gameObject, layer);
    }
    /// Puts all objects below the transform (not the transform itself) on the layer.
    public static void SetChildLayer(Transform t, int layer)
    {
        if (t == null) return;
        foreach (Transform child in t)
        {
            child.gameObject.layer = layer;
            SetChildLayer(child, layer);
        }
    }

    /// Adds a new empty child on the parent's layer, at the origin of the parent.
    public static GameObject AddChild(GameObject parent) { return AddChild(parent, true); }
    public static GameObject AddChild(GameObject parent, bool undo)
    {
        var go = new GameObject();
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
            go.layer = parent.layer;
        }
        return go;
    }
    /// Adds a copy of the prefab as a child of the parent, on the parent's layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        if (prefab == null) return AddChild(parent);
        GameObject go = Object.Instantiate(prefab, parent != null ? parent.transform : null, false);
        if (parent != null) go.layer = parent.layer;
        return go;
    }
    /// Adds a new child that carries a T.
    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        go.name = typeof(T).Name;
        return go.AddComponent<T>();
    }
    /// Adds a new child with a widget of type T, drawn above the parent's other widgets.
    public static T AddWidget<T>(GameObject go) where T : UIWidget { return AddWidget<T>(go, CalculateNextDepth(go)); }
    public static T AddWidget<T>(GameObject go, int depth) where T : UIWidget
    {
        T w = AddChild<T>(go);
        w.depth = depth;
        return w;
    }
    /// One more than the highest widget depth below the object.
    public static int CalculateNextDepth(GameObject go)
    {
        if (go == null) return 0;
        int depth = -1;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) if (w.depth > depth) depth = w.depth;
        return depth + 1;
    }
    /// The topmost object above the given one.
    public static GameObject GetRoot(GameObject go) { return go != null ? go.transform.root.gameObject : null; }
    /// The first T at or above the object.
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }
    public static T FindInParents<T>(Transform trans) where T : Component { return trans != null ? FindInParents<T>(trans.gameObject) : null; }
    /// The object's path in the tree, e.g. "Root/Panel/Button".
    public static string GetHierarchy(GameObject obj)
    {
        if (obj == null) return "";
        string path = obj.name;
        for (Transform t = obj.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }
    /// Destroys the object (or, for a component, the component).
    public static void Destroy(Object obj) { if (obj != null) Object.Destroy(obj); }
    public static void DestroyImmediate(Object obj) { if (obj != null) Object.DestroyImmediate(obj); }
    /// Sends the message to the object and all objects below it.
    public static void Broadcast(string funcName) { foreach (GameObject root in Engine.RootObjects()) root.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver); }
    public static void Broadcast(string funcName, object param) { foreach (GameObject root in Engine.RootObjects()) root.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver); }
}
