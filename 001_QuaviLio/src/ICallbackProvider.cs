/*
 * Implemented by components that register callbacks; for_validation defaults to false.
 */
using UnityEngine;

public interface ICallbackProvider
    {
        void register_callbacks(bool for_validation = false);
    }
