/*
 * Holds a sweepstake result and, from its see-all-winners button, opens the client manager's
 * results dialog with it. Showing sets IsDisplayed and blocks popups. Hiding clears both and
 * recomputes the client manager's Enabled flag from its active sweepstakes and results.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogSweepstakesRewardEndCap : MonoBehaviour, ICallbackProvider, IDialogCallbacks
{
    // private information
    private CyleBex.Sweepstakes.SweepstakesResultInfo m_result = default(CyleBex.Sweepstakes.SweepstakesResultInfo);

    /// <summary>
    /// Only stores the result and displays nothing; a button press before this call passes the
    /// default value.
    /// </summary>
    public void populate_results(CyleBex.Sweepstakes.SweepstakesResultInfo result)
    {
        m_result = result;
    }

    #region ICallbackProvider

    public void register_callbacks(bool for_validation = false)
    {
        DefaultCallbackRegistry.Instance.register_callback(
            "Sweepstakes.RewardEndCap.OnSeeAllWinnersClick",
            on_see_all_winners_click_listener
        );
    }

    /// <summary>
    /// Public, but reached through the callback id registered in Awake.
    /// </summary>
    public void on_see_all_winners_click_listener(int index, GameObject button)
    {
        MonoBehaviourSingleton<SweepstakesClientManager>.Instance.show_results_dialog(m_result);
    }

    #endregion

    #region MonoBehaviour
    // Use this for initialization
    void Awake()
    {
        register_callbacks();
    }

    #endregion

    #region Static Members
    public static bool IsDisplayed { get; private set; }
    #endregion

    void IDialogCallbacks.on_shown()
    {
        IsDisplayed = true;

        // block popups
        MonoBehaviourSingleton<PopupManager>.Instance.disable_popups();
    }

    /// <summary>
    /// Enabled becomes true when either ActiveSweepstakes or ActiveResults is non-null with at
    /// least one entry. For example, no active sweepstakes and one result still gives true, while
    /// both null or both empty gives false.
    /// </summary>
    void IDialogCallbacks.on_hidden()
    {
        IsDisplayed = false;

        // allow popups with the note that we *didn't* get the _popups_enabled_event fired
        MonoBehaviourSingleton<PopupManager>.Instance.enable_popups(false);

        // update sweepstakes status
        MonoBehaviourSingleton<SweepstakesClientManager>.Instance.Enabled = (
            (MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveSweepstakes != null && MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveSweepstakes.Count > 0) ||
            (MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveResults != null && MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ActiveResults.Count > 0)
        ) ? true : false;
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

}
