/*
 * Shows a finished sweepstake's results. populate_results publishes the sweepstake type and the
 * drawing date as named values. It then creates one reward tier widget per configured prefab under
 * the table and fills each widget from the result tier whose identifier matches the widget's own.
 * While the dialog is shown, it sets the static IsDisplayed flag and blocks popups, and it undoes
 * both when hidden.
 */
using System;
using System.Collections.Generic;
using CyleBex;
using UnityEngine;

public class DialogSweepstakesResults : MonoBehaviour, IDialogCallbacks
{
    // Script configured
    [SerializeField] UITable m_ui_table = null;
    /// <summary>
    /// One widget per entry is created on every populate_results call, in array order; each
    /// prefab's identifier picks its tier from the result.
    /// </summary>
    [SerializeField] ResourceID[] m_widget_reward_resources = null;

    // named values
    private NamedValueString m_drawing_date = null;
    private NamedValueInt m_ui_type = null;

    #region MonoBehaviour

    void Awake()
    {
        register_named_values();
    }

    #endregion

    #region INamedValueProvider

    public void register_named_values()
    {
        m_drawing_date = NamedValueRegistry.Root.set_string(
            "SweepstakesResult.DrawingDate",
            string.Empty
        );

        m_ui_type = NamedValueRegistry.Root.set_int(
            "SweepstakesResults.SweepstakeType",
            0
        );
    }

    #endregion

    public void populate_results(CyleBex.Sweepstakes.SweepstakesResultInfo result)
    {
        if(!result.IsValidObject)
        {
            return;
        }

        // Enum.Parse throws ArgumentException when Type is not a SweepstakesUIType name, so an
        // unexpected type stops populate_results before the date or any widget is set.
        SweepstakesUIType ui_type = (SweepstakesUIType)Enum.Parse(typeof(SweepstakesUIType), result.Type);
        m_ui_type.set_value((int)ui_type);

        // alter the drawing date to be the previous result drawing date
        m_drawing_date.set_value(result.EndDate.ToString("d"));

        for (int index = 0; index < m_widget_reward_resources.Length; ++index)
        {
            GameObject instantiatedjects = MonoBehaviourSingleton<ResourceManager>.Instance.create(m_widget_reward_resources[index], m_ui_table.transform);
            SweepstakesRewardTierWidget widget_component = instantiatedjects.GetComponent<SweepstakesRewardTierWidget>();

            CyleBex.Sweepstakes.RewardTierInfo matched_tier = result.RewardTiers.Find(
              delegate(CyleBex.Sweepstakes.RewardTierInfo x) { return x.TierIdentifier == widget_component.Identitifer; });

            // When the matched tier is not a valid object, the widget is still created but left
            // unpopulated.
            if(matched_tier.IsValidObject)
            {
                widget_component.populate(matched_tier, m_ui_table.transform);
            }
        }
    }

    #region Static Members
    public static bool IsDisplayed { get; private set; }
    #endregion

    #region IDialogCallbacks implementation

    /// <summary>
    /// Paired with on_hidden: each show disables popups and each hide enables them again.
    /// </summary>
    void IDialogCallbacks.on_shown()
    {
        IsDisplayed = true;

        // block popups
        MonoBehaviourSingleton<PopupManager>.Instance.disable_popups();
    }

    void IDialogCallbacks.on_hidden()
    {
        IsDisplayed = false;

        // allow popups with the note that we *didn't* get the _popups_enabled_event fired
        MonoBehaviourSingleton<PopupManager>.Instance.enable_popups(false);
    }

    void IDialogCallbacks.on_create()
    {
        // Throw away
    }

    void IDialogCallbacks.on_enable()
    {
        // Throw away
    }

    void IDialogCallbacks.on_disable()
    {
        // Throw away
    }

    void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list)
    {
        // Throw away
    }

    void IDialogCallbacks.on_destroy()
    {
        // Throw away
    }

    void IDialogCallbacks.on_showing()
    {
        // Throw away
    }

    void IDialogCallbacks.on_covering()
    {
        // Throw away
    }

    void IDialogCallbacks.on_covered()
    {
        // Throw away
    }

    void IDialogCallbacks.on_uncovering()
    {
        // Throw away
    }

    void IDialogCallbacks.on_uncovered()
    {
        // Throw away
    }

    void IDialogCallbacks.on_hiding()
    {
        // Throw away
    }
    
    #endregion
}
