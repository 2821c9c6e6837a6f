/*
 * Lists a user's past sweepstake wins with this year's total and routes each row's buttons to
 * follow-up dialogs. populate_history publishes the year and the yearly total. It then creates one
 * history widget for each valid drawn sweepstake whose claim state has a widget prefab, parents it
 * under the table and keeps it for the timer. A repeating one-second timer, ticked from Update,
 * calls update_timer on each kept widget. Button callbacks find the enclosing widget and open
 * either the winner affidavit dialog or the claimed-prize dialog with that widget's PriorWin.
 */
using System;
using System.Collections.Generic;
using CyleBex;
using UnityEngine;

public class DialogSweepstakesLifetimeWinnings : MonoBehaviour, INamedValueProvider, ICallbackProvider
{
    // ui
    [SerializeField] UITable m_ui_table = null;
    /// <summary>
    /// Prefabs are chosen by claim state in populate_history: claim for the ready-to-claim states,
    /// processing for the claimed-but-pending states, and view for payment confirmation pending.
    /// </summary>
    [SerializeField] ResourceID m_widget_claim = null;
    [SerializeField] ResourceID m_widget_processing = null;
    [SerializeField] ResourceID m_widget_view = null;

    /// <summary>
    /// Dialog ids opened from the row buttons; the processing dialog is expected to hold
    /// DialogSweepstakesClaimedPrize and the affidavit dialog DialogSweepstakesWinnerAffidavit.
    /// </summary>
    [SerializeField] ResourceID m_claimed_prize_processing_dialog = null;
    [SerializeField] ResourceID m_winner_affidavit_dialog = null;
    
    /// <summary>
    /// The year starts as the current local year until populate_history replaces it with the
    /// server's CurrentYearWinnings year.
    /// </summary>
    private NamedValueInt m_displayed_year = null;
    private NamedValueInt m_yearly_winnings_amount = null;

    // widget management
    private List<SweepstakesHistoryWidget> m_widgets;

    // for refreshing widgets when end date expires
	private Timer m_seconds_timer;
	
    #region MonoBehaviour

    private void Awake()
    {
        // wire callbacks and register
        register_named_values();
        register_callbacks();

        // timer granularity 1 second
        m_seconds_timer = new Timer();
        // Calls on_timer_count_expired every 1.0 seconds, as long as update is called each frame
        // from Update.
        m_seconds_timer.init_repeating_timer(1.0f, on_timer_count_expired);
    }

    #endregion

    #region INamedValueProvider
    public void register_named_values()
    {
        m_displayed_year = NamedValueRegistry.Root.set_int(
            "Sweepstakes.LifetimeWinnings.Year",
            DateTime.Now.Year);

        // Held as an int, so populate_history casts the total with (int), which drops any
        // fractional part.
        m_yearly_winnings_amount = NamedValueRegistry.Root.set_int(
            "Sweepstakes.LifetimeWinnings.YearlyTotal",
            0);
    }
    #endregion

    #region ICallbackProvider

    public void register_callbacks(bool for_validation = false)
    {
        DefaultCallbackRegistry.Instance.register_callback(
            "Sweepstakes.LifetimeWinnings.OnOpenClaimPrizeDialog",
            on_open_claim_prize_dialog_listener
        );

        DefaultCallbackRegistry.Instance.register_callback(
            "Sweepstakes.LifetimeWinnings.OnOpenClaimedPrizeProcessingDialog",
            on_open_claimed_prize_processing_dialog_listener
        );

        DefaultCallbackRegistry.Instance.register_callback(
            "Sweepstakes.LifetimeWinnings.OnResendClaimedPrizeEmailClick",
            on_resend_claimed_prize_email_click_listener
        );

        DefaultCallbackRegistry.Instance.register_callback(
            "Sweepstakes.LifetimeWinnings.OnResendValidationEmailClick",
            on_resend_validation_email_click_listener
        );
    }

    #endregion
    
    /// <summary>
    /// An invalid history returns before anything changes, keeping the previous year, total and
    /// widgets.
    /// </summary>
    public void populate_history(CyleBex.Sweepstakes.UserHistoryInfo user_history)
    {
        if (!user_history.IsValidObject)
        {
            return;
        }

        // set the year
        m_displayed_year.set_value(user_history.CurrentYearWinnings.Year);

        // alter the yearly total
        m_yearly_winnings_amount.set_value((int)user_history.CurrentYearWinnings.CurrentWinnings);

        // start handling sweepstakes
        List<CyleBex.Sweepstakes.DrawnSweepstakeInfo> sweepstakes = user_history.Sweepstakes;
        // Replaces the kept list on every call, so the timer only ticks widgets created by the
        // latest call.
        m_widgets = new List<SweepstakesHistoryWidget>();
        for (int index = 0; index < sweepstakes.Count; ++index)
        {
            CyleBex.Sweepstakes.DrawnSweepstakeInfo info = sweepstakes[index];
            // Invalid entries are skipped and get no widget.
            if (!info.IsValidObject)
            {
                continue;
            }

            GameObject instantiated = null;
            // The switch only chooses a prefab. States that break leave instantiated null and so
            // add nothing, and Inactive or unlisted states continue to the next entry with the
            // same result.
            switch (info.CurrentState)
            {
                case CyleBex.Sweepstakes.ClaimState.ReadyToClaimSweepstakes:
                case CyleBex.Sweepstakes.ClaimState.NotValidatedButReadyToClaim:
                    // Both ready-to-claim states, validated or not, share the claim widget.
                    instantiated = MonoBehaviourSingleton<ResourceManager>.Instance.create(m_widget_claim, m_ui_table.transform);
                    break;
                case CyleBex.Sweepstakes.ClaimState.ClaimedAndValidatedPendingRewardChoice:
                case CyleBex.Sweepstakes.ClaimState.ClaimedButNotValidated:
                    instantiated = MonoBehaviourSingleton<ResourceManager>.Instance.create(m_widget_processing, m_ui_table.transform);
                    break;
                case CyleBex.Sweepstakes.ClaimState.PaymentConfirmationPending:
                    instantiated = MonoBehaviourSingleton<ResourceManager>.Instance.create(m_widget_view, m_ui_table.transform);
                    break;
                case CyleBex.Sweepstakes.ClaimState.NotATierOneWinner:
                case CyleBex.Sweepstakes.ClaimState.ShippingUnsuccessful:
                    // no new widgets yet
                    break;
                case CyleBex.Sweepstakes.ClaimState.ClaimedAndValidated:
                    // no new widgets yet
                    break;
                case CyleBex.Sweepstakes.ClaimState.Inactive:
                default:
                    continue;
            }

            // Each created widget is filled with its drawn info and kept so the timer can refresh
            // it; the component lookup expects every prefab to carry SweepstakesHistoryWidget.
            if(instantiated != null)
            {
                SweepstakesHistoryWidget widget_component = instantiated.GetComponent<SweepstakesHistoryWidget>();

                widget_component.populate(info);

                m_widgets.Add(widget_component);
            }
        }
    }

    #region Static Members
    public static bool IsDisplayed { get; private set; }
    #endregion

    #region Winner affidavit handling

    // open up the dialog and populate relevant information
    private void open_winner_affidavit_dialog(CyleBex.Sweepstakes.DrawnSweepstakeInfo prior_win)
    {
        // A null dialog or a missing component skips populate, so nothing else happens when the id
        // opens nothing.
        GameObject winner_affidavit_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_winner_affidavit_dialog);
        
        if (winner_affidavit_dialog != null)
        {
            DialogSweepstakesWinnerAffidavit dialog_component = winner_affidavit_dialog.GetComponent<DialogSweepstakesWinnerAffidavit>();
            if (dialog_component != null)
            {
                dialog_component.populate(prior_win);
            }
        }
    }

    #region Claimed Prize Dialog Processing

    /// <summary>
    /// Same pattern as the affidavit dialog, but the win goes to
    /// DialogSweepstakesClaimedPrize.populate, which keeps it for its resend buttons.
    /// </summary>
    private void open_claimed_prize_processing_dialog(CyleBex.Sweepstakes.DrawnSweepstakeInfo prior_win)
    {
        GameObject claimed_prize_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_claimed_prize_processing_dialog);
        if (claimed_prize_dialog != null)
        {
            DialogSweepstakesClaimedPrize dialog_component = claimed_prize_dialog.GetComponent<DialogSweepstakesClaimedPrize>();
            if (dialog_component != null)
            {
                dialog_component.populate(prior_win);
            }
        }
    }

    #endregion

    #endregion

    #region Callbacks

    private void on_open_claim_prize_dialog_listener(int index, GameObject button)
    {
        // Searches upward from the pressed button, so the button must sit inside a history
        // widget's hierarchy; otherwise the press is ignored.
        SweepstakesHistoryWidget widget_component = button.GetComponentInParent<SweepstakesHistoryWidget>();
        if(widget_component != null)
        {
            open_winner_affidavit_dialog(widget_component.PriorWin);
        }
    }

    private void on_open_claimed_prize_processing_dialog_listener(int index, GameObject button)
    {
        SweepstakesHistoryWidget widget_component = button.GetComponentInParent<SweepstakesHistoryWidget>();
        if (widget_component != null)
        {
            open_claimed_prize_processing_dialog(widget_component.PriorWin);
        }
    }

    private void on_resend_validation_email_click_listener(int index, GameObject button)
    {
        
    }

    private void on_resend_claimed_prize_email_click_listener(int index, GameObject button)
    {
        
    }

    #region Timer Logic

    // Update is called once per frame
    void Update()
    {
        m_seconds_timer.update();
    }

    void on_timer_count_expired()
    {
        // Null until the first valid populate_history call, so timer ticks before that do nothing.
        if(m_widgets != null)
        {
            for(int index = 0; index < m_widgets.Count; ++index)
            {
                m_widgets[index].update_timer();
            }
        }
    }

    #endregion

    #endregion
}
