/*
 * Shows a data-bound value as the game object's name. UpdateBinding looks up the bound path as
 * string, int, float, double, decimal and DateTime properties and subscribes OnChange to each one
 * found; OnChange then formats the value, raises OnValueChange and renames the object. SetValue
 * works the other way, writing a string back into each bound property that can parse it. Awake
 * must run before UpdateBinding, since both read and write the six dictionary keys it adds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EZData;

/// <summary>
/// Binds a datastream of values to the game object's name.
/// The value will be stored in the game object's name so it can be found later.
/// </summary>
[Serializable]
[AddComponentMenu("NGUI/NData/Name Binding(DalraTec)")]
public class NguiNameBindingGC : NguiBinding
{
    /// <summary>
    /// Composite format with the value as argument {0}; e.g. "Slot {0}" with int 3 gives "Slot 3".
    /// A placeholder index above 0 makes string.Format throw.
    /// </summary>
    public string Format = "{0}";

    private readonly Dictionary<Type, Property> _properties = new Dictionary<Type, Property>();
    private bool _ignoreChanges = false;

    [HideInInspector]
    public delegate void OnValueChangeDelegate(string newValue);

    [HideInInspector]
    public event OnValueChangeDelegate OnValueChange;

    /// <summary>
    /// Hook for subclasses to supply a different format string; the base returns Format unchanged.
    /// </summary>
    protected virtual string LocalizedFormat
    {
        get { return Format; }
    }

    public override void Awake()
    {
        base.Awake();
        // Keys start as null so the indexer reads in SetValue and OnChange find every key instead
        // of throwing KeyNotFoundException.
        _properties.Add(typeof(string), null);
        _properties.Add(typeof(int), null);
        _properties.Add(typeof(float), null);
        _properties.Add(typeof(double), null);
        _properties.Add(typeof(decimal), null);
        _properties.Add(typeof(DateTime), null);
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
            if (property.Value != null)
            {
                property.Value.OnChange -= OnChange;
                _properties[property.Key] = null;
                break;
            }
        }

            var ctxt = GetContext(Path);
        // A null context ends the update early, so no property is looked up or subscribed anew.
        if (ctxt == null)
        {
            Debug.LogWarning("NguiTextBinding.UpdateBinding - context is null");
            return;
        }

        // The same Path is tried for every supported type; entries whose lookup yields null stay
        // unsubscribed below and are skipped by OnChange and SetValue.
        _properties[typeof(string)] = ctxt.FindProperty<string>(Path, this);
        _properties[typeof(int)] = ctxt.FindProperty<int>(Path, this);
        _properties[typeof(float)] = ctxt.FindProperty<float>(Path, this);
        _properties[typeof(double)] = ctxt.FindProperty<double>(Path, this);
        _properties[typeof(decimal)] = ctxt.FindProperty<decimal>(Path, this);
        _properties[typeof(DateTime)] = ctxt.FindProperty<DateTime>(Path, this);

            foreach (var property in _properties)
            {
                if (property.Value != null)
                {
                    property.Value.OnChange += OnChange;
                }
            }

        // Pushes the current value at once instead of waiting for the first change notification.
        OnChange();
    }

    /// <summary>
    /// The string property takes the text as is; numeric ones are written only when TryParse, which
    /// follows the current culture, succeeds, e.g. "12.5" reaches float, double and decimal but not
    /// int. A bound DateTime is never written here.
    /// </summary>
    public void SetValue(string newValue)
    {
        if (_properties[typeof(string)] != null)
        {
            ((Property<string>)_properties[typeof(string)]).SetValue(newValue);
        }

        if (_properties[typeof(int)] != null)
        {
            int result = 0;
            if (int.TryParse(newValue, out result))
            {
                ((Property<int>)_properties[typeof(int)]).SetValue(result);
            }
        }

        if (_properties[typeof(float)] != null)
        {
            float result = 0f;
            if (float.TryParse(newValue, out result))
            {
                ((Property<float>)_properties[typeof(float)]).SetValue(result);
            }
        }

        if (_properties[typeof(double)] != null)
        {
            double result = 0d;
            if (double.TryParse(newValue, out result))
            {
                ((Property<double>)_properties[typeof(double)]).SetValue(result);
            }
        }

        if (_properties[typeof(decimal)] != null)
        {
            decimal result = 0M;
            if (decimal.TryParse(newValue, out result))
            {
                ((Property<decimal>)_properties[typeof(decimal)]).SetValue(result);
            }
        }
    }

    public void OnChange()
    {
        if (_ignoreChanges)
            return;

        string newLabelText = string.Empty;

        // Each later non-null type overwrites the text, so with several bound the last in the
        // order string, int, float, double, decimal, DateTime wins; with both string and int
        // bound, the int value is shown.
        if (_properties[typeof(string)] != null)
        {
            newLabelText = string.Format(LocalizedFormat, ((Property<string>)_properties[typeof(string)]).GetValue());
        }

        if (_properties[typeof(int)] != null)
        {
            newLabelText = string.Format(LocalizedFormat, ((Property<int>)_properties[typeof(int)]).GetValue());
        }

        if (_properties[typeof(float)] != null)
        {
            newLabelText = string.Format(LocalizedFormat, ((Property<float>)_properties[typeof(float)]).GetValue());
        }

        if (_properties[typeof(double)] != null)
        {
            newLabelText = string.Format(LocalizedFormat, ((Property<double>)_properties[typeof(double)]).GetValue());
        }

        if (_properties[typeof(decimal)] != null)
        {
            newLabelText = string.Format(LocalizedFormat, ((Property<decimal>)_properties[typeof(decimal)]).GetValue());
        }

        if (_properties[typeof(DateTime)] != null)
        {
            newLabelText = string.Format(LocalizedFormat, ((Property<DateTime>)_properties[typeof(DateTime)]).GetValue());
        }

        // Subscribers hear every update, including an empty text when no property is bound.
        if (OnValueChange != null)
        {
            OnValueChange(newLabelText);
        }

        ApplyNewValue(newLabelText);
    }

    protected virtual void ApplyNewValue(string newValue)
    {
        // Empty text leaves the current name in place, so an unbound path never blanks the
        // object's name.
        if (gameObject != null && !string.IsNullOrEmpty(newValue))
        {
            gameObject.name = newValue;
        }
    }
}
