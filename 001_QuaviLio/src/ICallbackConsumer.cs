/*
 * Declares which named callbacks a component uses, and from which registry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public interface ICallbackConsumer
    {
        IEnumerable<string> CallbackNames { get; }
        bool UseDefaultRegistry { get; }
    }
