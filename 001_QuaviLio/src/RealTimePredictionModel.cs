/*
 * Base class for one prediction model. init enables the model only when its identifier is both
 * among the configured available models and in the comma-separated A/B list of models to activate.
 * An enabled model listens for result and failure events, which subclasses handle by overriding
 * the two empty virtual methods. send_data asks the manager to report this model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RealTimePredictionModel : MonoBehaviour
{
    [SerializeField] private string m_identifier = null;
    public string Identifier { get { return m_identifier; } }

    public bool IsEnabled { get; set; }

    public virtual void init()
    {
        bool registered = false;

        foreach (var model_to_register in RealTimePredictionModelsConfig.Instance.AvailableModels)
        {
            if (model_to_register.Identifier == Identifier)
                registered = true;
        }

        // An unregistered model logs an error, while a registered model that is not listed stays
        // disabled without any log.
        if (registered)
        {
            bool active = false;

            // The split keeps spaces, so "a, b" yields "a" and " b", and only an exact match
            // enables the model.
            String[] models_to_activate = ABVariables.REAL_TIME_PREDICTION_MODELS_TO_ACTIVATE.Value.Split(',');
            for (int i = 0; i < models_to_activate.Length; i++)
            {
                if (models_to_activate[i] == Identifier)
                    active = true;
            }

            if (active)
            {
                IsEnabled = true;
                RealTimePredictionManager.on_model_result_received_event += on_model_result_received_listener;
                RealTimePredictionManager.on_model_result_failed_event += on_model_result_failed_listener;
            }
        }
        else
            Logger.logError("Missing model reference: " + Identifier);
    }

    protected void send_data()
    {
        RealTimePredictionManager.Instance.report_model(Identifier);
    }

    protected virtual void on_model_result_received_listener(string model_id, Dictionary<string, object> data)
    {

    }

    protected virtual void on_model_result_failed_listener(string model_id, RealTimePredictionApiRelay.ErrorCode error)
    {

    }
}
