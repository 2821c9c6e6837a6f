// Stand-in for NData's NguiBooleanBinding and NguiVisibilityBinding (not in the repo): bindings that turn the
// value at Path into a bool (a bool as it is; a number is true when not 0, or when equal to Reference once one
// is set; a string when not empty, or equal to Reference; no property gives DefaultValue; Invert turns it
// round) and apply it; the visibility binding shows or hides its object's widgets, renderers and colliders.
using System;
using System.Collections.Generic;
using EZData;
using UnityEngine;

public class NguiBooleanBinding : NguiBinding
{
    /// The value applied while there is no property at Path.
    public bool DefaultValue;
    /// Turns the value round.
    public bool Invert;
    /// Whether numbers and strings are compared with Reference (set by assigning Reference).
    public bool UseReference;
    [SerializeField] private int m_reference;

    private readonly List<Property> m_properties = new List<Property>();
    private Func<bool> m_read;

    /// The value that a bound number (or string) must equal to count as true; assigning it turns UseReference on.
    public int Reference { get { return m_reference; } set { m_reference = value; UseReference = true; } }
    /// The bool last applied.
    public bool Value { get; private set; }

    public override void UpdateBinding()
    {
        Unsubscribe();
        m_read = null;
        Context ctx = GetContext(Path);
        if (ctx != null)
        {
            Property<bool> b = ctx.FindProperty<bool>(Path, this);
            Property<int> i = ctx.FindProperty<int>(Path, this);
            Property<float> f = ctx.FindProperty<float>(Path, this);
            Property<double> d = ctx.FindProperty<double>(Path, this);
            Property<string> s = ctx.FindProperty<string>(Path, this);
            if (b != null) { m_properties.Add(b); m_read = () => b.GetValue(); }
            else if (i != null) { m_properties.Add(i); m_read = () => UseReference ? i.GetValue() == m_reference : i.GetValue() != 0; }
            else if (f != null) { m_properties.Add(f); m_read = () => UseReference ? f.GetValue() == m_reference : f.GetValue() != 0f; }
            else if (d != null) { m_properties.Add(d); m_read = () => UseReference ? d.GetValue() == m_reference : d.GetValue() != 0d; }
            else if (s != null) { m_properties.Add(s); m_read = () => UseReference ? s.GetValue() == m_reference.ToString() : !string.IsNullOrEmpty(s.GetValue()); }
            foreach (Property p in m_properties) p.OnChange += OnChange;
        }
        OnChange();
    }

    private void OnChange()
    {
        bool value = (m_read != null ? m_read() : DefaultValue) != Invert;
        Value = value;
        ApplyNewValue(value);
    }
    /// Applies the bool; subclasses do the work.
    protected virtual void ApplyNewValue(bool newValue) { }

    private void Unsubscribe()
    {
        foreach (Property p in m_properties) p.OnChange -= OnChange;
        m_properties.Clear();
    }
    private void OnDestroy() { Unsubscribe(); }
}

public class NguiVisibilityBinding : NguiBooleanBinding
{
    /// Whether the object's widgets, renderers and colliders show (and those below it, unless a visibility
    /// binding below hides its own part).
    public bool IsVisible { get { return Value; } }

    protected override void ApplyNewValue(bool newValue)
    {
        bool visible = newValue;
        for (Transform t = transform.parent; t != null && visible; t = t.parent)
            foreach (NguiVisibilityBinding above in t.GetComponents<NguiVisibilityBinding>())
                if (above.HasStarted && !above.Value) visible = false;
        Apply(transform, visible);
    }
    private void Apply(Transform t, bool visible)
    {
        if (t != transform)
            foreach (NguiVisibilityBinding below in t.GetComponents<NguiVisibilityBinding>())
                if (below.HasStarted && !below.Value) visible = false;
        foreach (UIWidget w in t.GetComponents<UIWidget>()) w.enabled = visible;
        foreach (Renderer r in t.GetComponents<Renderer>()) r.enabled = visible;
        foreach (Collider c in t.GetComponents<Collider>()) c.enabled = visible;
        foreach (Transform child in t) Apply(child, visible);
    }
}
