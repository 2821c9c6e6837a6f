/*
 * Plays ticket fly-off animations for daily and weekly claims and tracks whether this dialog is on
 * screen. Both public methods go through play_fly_off, which builds a Bezier path between the
 * world positions of two transforms and asks the fly-off manager for that many fly-offs, capped at
 * its global maximum. The dialog disables popups while it is shown and enables them again when it
 * is hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogClaimEntries : MonoBehaviour, IDialogCallbacks
{
    public static bool IsDisplayed
    {
        get;
        private set;
    }

    [SerializeField] private ResourceID m_fly_off_daily_ticket;
    [SerializeField] private ResourceID m_fly_off_weekly_ticket;

    [SerializeField] private Transform m_fly_off_daily_start_position;
    [SerializeField] private Transform m_fly_off_daily_end_position1;
    [SerializeField] private Transform m_fly_off_daily_end_position2;

    [SerializeField] private Transform m_fly_off_weekly_start_position;
    [SerializeField] private Transform m_fly_off_weekly_end_position;

    /// <summary>
    /// Each of the two bursts gets the full daily_count and is capped separately. With a count of
    /// 5, up to 10 fly-offs play in total, 5 toward each end position.
    /// </summary>
    public void play_daily_fly_offs(int daily_count)
    {
        //play daily fly off 1
        play_fly_off(m_fly_off_daily_ticket, m_fly_off_daily_start_position, m_fly_off_daily_end_position1, daily_count);

        //play daily fly off 2
        play_fly_off(m_fly_off_daily_ticket, m_fly_off_daily_start_position, m_fly_off_daily_end_position2, daily_count);
    }

    public void play_weekly_fly_offs(int weekly_count)
    {
        //play weekly fly off
        play_fly_off(m_fly_off_weekly_ticket, m_fly_off_weekly_start_position, m_fly_off_weekly_end_position, weekly_count);
    }

    private void play_fly_off(ResourceID fly_off_resource_id, Transform start_pos, Transform end_pos, int count)
    {
        // The path is built from the transforms' positions at call time, so moving the transforms
        // later does not move fly-offs already started.
        Choreography.Options options_a = new Choreography.Options()
        {
            BezierOptions = new BezierPath.Options()
            {
                Start = start_pos.position,
                End = end_pos.position
            }
        };

        int num_flyoffs = count;
        // Worked cap: a count of 40 with GlobalMax 25 shows 25. Counts at or below the maximum
        // pass through unchanged.
        if (num_flyoffs > FlyoffManager.Instance.GlobalMax)
            num_flyoffs = FlyoffManager.Instance.GlobalMax;

        FlyoffManager.Instance.show_flyoffs(fly_off_resource_id, options_a, num_flyoffs, 0f);
    }

    //-------------------------------------------------------------------------
    void IDialogCallbacks.on_shown()
    {
        // IsDisplayed is static, so every instance of this dialog shares it; on_hidden clears it
        // and re-enables popups to pair with this call.
        IsDisplayed = true;
        PopupManager.Instance.disable_popups();
    }

    //-------------------------------------------------------------------------
    void IDialogCallbacks.on_hidden()
    {
        IsDisplayed = false;
        PopupManager.Instance.enable_popups();
    }

    /*************************************************************************/
    void IDialogCallbacks.on_create() { }
    void IDialogCallbacks.on_enable() { }
    void IDialogCallbacks.on_disable() { }
    void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list) { }
    void IDialogCallbacks.on_destroy() { }
    void IDialogCallbacks.on_showing() { }
    void IDialogCallbacks.on_covering() { }
    void IDialogCallbacks.on_covered() { }
    void IDialogCallbacks.on_uncovering() { }
    void IDialogCallbacks.on_uncovered() { }
    void IDialogCallbacks.on_hiding() { }
    /*************************************************************************/
}
