/*
 * Stores CallbackRegistryDelegate handlers by name, invokes one through call, and lists the
 * registered names.
 */
using UnityEngine;
using System.Collections.Generic;

public interface ICallbackRegistry {
        void register_callback(string name, CallbackRegistryDelegate callback);
        bool call(string name, int index, GameObject game_object);
        IEnumerable<string> get_callbacks();
    }
