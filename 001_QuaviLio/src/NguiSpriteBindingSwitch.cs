/*
 * Sets a UISprite's sprite from a list of names picked by a bound value: an int property is used
 * as the index, and a bool property, when found, maps false to 0 and true to 1. UpdateBinding
 * subscribes OnChange to whichever properties exist at Path and applies the current value at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EZData;

/// <summary>
/// Binds a datastream of bool values to a sprite on a game object.
/// The binded bool toggles between two sprites previously set by the caller. 
/// </summary>
[Serializable]
[AddComponentMenu("NGUI/NData/Sprite Binding Switch (GC)")]
public class NguiSpriteBindingSwitch : NguiBinding
{ 
    /// <summary>
    /// Sprite names indexed by the bound value; a bool binding needs at least two entries to show
    /// both states.
    /// </summary>
    [SerializeField] string[] m_sprite_names;
    UISprite _UiSpriteReceiver;

    public bool makePixelPerfect = true;

    private readonly Dictionary<Type, Property> _properties = new Dictionary<Type, Property>();

    public override void Awake()
    {
        base.Awake();
        _properties.Add(typeof(int), null);
        _properties.Add(typeof(bool), null);

        // Taken from this object only; without a UISprite, OnChange changes nothing.
        _UiSpriteReceiver = gameObject.GetComponent<UISprite>();
    }

    public override void Start()
    {
        base.Start();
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
            Debug.LogWarning("NguiSpriteBindingSwitch.UpdateBinding - context is null");
            return;
        }

        _properties[typeof(int)] = ctxt.FindProperty<int>(Path, this);
        _properties[typeof(bool)] = ctxt.FindProperty<bool>(Path, this);

            foreach (var property in _properties)
            {
                if (property.Value != null)
                {
                    property.Value.OnChange += OnChange;
                }
            }

        OnChange();
    }

    public void OnChange()
    {
        int sprite_index = 0;

        if (_properties[typeof(int)] != null)
        {
            sprite_index = ((Property<int>)_properties[typeof(int)]).GetValue();
        }

        // Checked after the int, so a found bool overrides any int index.
        if (_properties[typeof(bool)] != null)
        {
          
            bool data_value = ((Property<bool>)_properties[typeof(bool)]).GetValue();
            sprite_index = data_value ? 1 : 0;
        }

        // An index at or past the end of the list leaves the sprite unchanged, e.g. index 2 with
        // two names.
        if((_UiSpriteReceiver != null) && (sprite_index < m_sprite_names.Length))
        {
            _UiSpriteReceiver.spriteName = MakeSpriteName(m_sprite_names[sprite_index]);
        }
    }

    /// <summary>
    /// Hook for subclasses to rewrite the stored name before it is assigned; the base returns it
    /// unchanged.
    /// </summary>
    protected virtual string MakeSpriteName(string value)
    {
        return value;
    }
}
