/*
 * Keeps one clone of a data-bound GameObject as a child of this object. UpdateBinding subscribes
 * OnChange to the GameObject property at Path, and each change destroys the previous clone,
 * instantiates the new value under this transform, scales it and applies the ObjectVisible flag to
 * its components. OnDestroy removes the subscription so the property no longer calls into a
 * destroyed component.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using EZData;

/// <summary>
/// Binds a datastream of game objects to this game object.
/// The bound object is instantiated as a child of this game object.
/// </summary>
[Serializable]
[AddComponentMenu("NGUI/NData/Object Binding (DalraTec)")]
public class NguiObjectBindingGC : NguiBinding
{
    /// <summary>
    /// Multiplies the clone's own local scale; 0 is skipped, e.g. 2 turns a local scale of (1,1,1)
    /// into (2,2,2).
    /// </summary>
    [SerializeField]
    float m_scale_multiplier = 1.0f;

    GameObject m_current_game_object;

    readonly Dictionary<Type, Property> _properties = new Dictionary<Type, Property>();

    /// <summary>
    /// Only stored here; it reaches the clone's components the next time OnChange runs.
    /// </summary>
    public bool ObjectVisible
    {
        get
        {
            return m_visibility_enabled;
        }

        set
        {
            m_visibility_enabled = value;
        }
    }

    private bool m_visibility_enabled = true;


    public override void Awake()
    {
        base.Awake();
        // Seeded with null so OnChange and SetValue can index the key before any binding is found.
        _properties.Add(typeof(GameObject), null);
    }

    public override void UpdateBinding()
    {
        // Remove the binding to the current value (if applicable)
        foreach (var property in _properties)
        {
            if (property.Value!=null)
            {
                property.Value.OnChange -= OnChange;
                _properties[property.Key]=null;
                break;
            }
        }

            var ctxt = GetContext(Path);
        if (ctxt == null)
        {
            UnityEngine.Debug.LogWarning("NguiObjectBinding.UpdateBinding - context is null");
            return;
        }

        _properties[typeof(GameObject)] = ctxt.FindProperty<GameObject>(Path, this);

        foreach (var property in _properties)
        {
            if (property.Value != null)
            {
                property.Value.OnChange += OnChange;
            }
        }

        OnChange();
    }

    public void SetValue(GameObject newValue)
    {
        if (_properties[typeof(GameObject)] != null)
        {
            ((Property<GameObject>)_properties[typeof(GameObject)]).SetValue(newValue);
        }
    }

    public void OnChange()
    {
        Property<GameObject> bound_property = (Property<GameObject>)_properties[typeof(GameObject)];
        GameObject valueFromDataBinding = bound_property != null ? bound_property.GetValue() : null;

        if (m_current_game_object != null)
        {
            // Destroy is deferred to the end of the frame, so the old clone may briefly coexist
            // with the new one.
            Destroy(m_current_game_object);
        }

        // A null value leaves this object with no live clone.
        if (valueFromDataBinding == null)
        {
            return;
        }

        GameObject obj_instance = Instantiate(valueFromDataBinding) as GameObject;

        if (obj_instance != null)
        {
            // Copies only the root's layer; the clone's children keep the layers they were
            // instantiated with.
            obj_instance.layer = gameObject.layer;

            // The clone's local position is read before parenting because assigning
            // transform.parent keeps the world position, which would change the local one;
            // restoring it places the clone at its prefab offset relative to this object.
            Vector3 local_pos = obj_instance.transform.localPosition;
            obj_instance.transform.parent = gameObject.transform;
            obj_instance.transform.localPosition = local_pos;

            if (m_scale_multiplier != 0)
            {
                obj_instance.transform.localScale *= m_scale_multiplier;
            }

            m_current_game_object = obj_instance;
        }

        set_object_visibility();
    }

    private void set_object_visibility()
    {
        // GetComponents looks at the clone's root only, so components on its children are not
        // toggled.
        Collider[] colliders = m_current_game_object.GetComponents<Collider>();

        foreach (Collider current_collider in colliders)
        {
            current_collider.enabled = ObjectVisible;
        }

        UIWidget[] uiWidgets = m_current_game_object.GetComponents<UIWidget>();

        foreach (UIWidget current_widget in uiWidgets)
        {
            current_widget.enabled = ObjectVisible;
        }

        Renderer[] renderers = m_current_game_object.GetComponents<Renderer>();

        foreach (Renderer current_renderer in renderers)
        {
            current_renderer.enabled = ObjectVisible;
        }

        // Nested object bindings get the flag so their own clones follow it when they next change.
        NguiObjectBindingGC[] bindings = m_current_game_object.GetComponents<NguiObjectBindingGC>();

        foreach (NguiObjectBindingGC current_binding in bindings)
        {
            current_binding.ObjectVisible = ObjectVisible;
        }
    }

    void OnDestroy()
    {
        foreach (var property in _properties)
        {
            if (property.Value != null)
            {
                property.Value.OnChange -= OnChange;
                _properties[property.Key] = null;
                break;
            }
        }
    }
}
