/*
 * Runs the sweepstakes results screen. begin_sequence stores the result, queues the tier results
 * to reveal, resets the named values the UI reads by key, and starts the machine animation after
 * one second. count_down_entries flies the user's entries into the machine and, three seconds
 * later, starts coroutine_show_winner_sequence. That coroutine reveals one queued tier per run: a
 * losing tier chains straight to the next, while a winning tier waits for the claim button. The
 * claim button opens an affidavit dialog, and its destruction resumes the sequence. When the queue
 * is empty the result is acknowledged and the end-cap dialog opens.
 */
using UnityEngine;
using CyleBex.Sweepstakes;
using System.Collections.Generic;
using System;
using System.Collections;

public class DialogScreenRewardMachine : MonoBehaviour, INamedValueProvider, ICallbackProvider, IDialogCallbacks
{
    /// <summary>
    /// Shared by all instances. It is set in on_shown and cleared in on_hidden.
    /// </summary>
    public static bool IsDisplayed
    {
        get;
        private set;
    }

    [SerializeField] private Animation m_machine;
    [SerializeField] private Animation m_ticket;
    /// <summary>
    /// These delays are in seconds. Awake copies them into cached WaitForSeconds objects, so
    /// changing these fields after Awake has no effect on the waits.
    /// </summary>
    [SerializeField] private float m_ticket_shuffle_delay = 2.0f;
    [SerializeField] private float m_ticket_slide_in_delay = 1.5f;
    [SerializeField] private float m_time_for_win_ticket_slide_in = 1.5f;

    [SerializeField] private ResourceID m_fly_off_daily_entry_count;
    [SerializeField] private ResourceID m_fly_off_weekly_entry_count;

    [SerializeField] private Transform m_fly_off_daily_start_position;
    [SerializeField] private Transform m_fly_off_weekly_start_position;
    [SerializeField] private Transform m_fly_off_end_position;

    [SerializeField] private UITweener m_darken_machine_tween;
    [SerializeField] private ResourceID m_winner_affidavit_dialog;

    //named values
    private NamedValueString m_drawing_date;
    /// <summary>
    /// Handles returned by the registry in register_named_values. Other code reads these values by
    /// their string keys, and this class writes them with set_value.
    /// </summary>
    private NamedValueInt m_user_entry_count;
    private NamedValueInt m_prize_amount;
    private NamedValueString m_winner_name;
    private NamedValueString m_winner_id;
    private NamedValueInt m_current_tier_type;
    private NamedValueString m_current_tier_sprite;
    private NamedValueInt m_ui_type;
    private NamedValueBool m_add_entries;
    private NamedValueBool m_impact_fx;
    private NamedValueBool m_reward_explosion_fx;
    private NamedValueBool m_show_ticket_shine;
    private NamedValueBool m_show_you_won_ui;
    private NamedValueBool m_fireworks_fx;
    private NamedValueString m_lights_sprite_name;
    private NamedValueString m_reward_tier_name;

    public SweepstakesResultInfo Result { get; private set; }

    //yield waits
    private YieldInstruction m_wait_ticket_winner_animation_duration;
    private YieldInstruction m_wait_ticket_winner_animation_middle;
    private YieldInstruction m_wait_for_ticket_shuffle;
    private YieldInstruction m_wait_for_ticket_slide_in;

    //buffer to display each results screen one at a time
    private Queue<KeyValuePair<RewardTierInfo, bool>> m_result_queue;

    //life_effect_flickering lights
    private string[] m_lights_sprite_names = new string[] { "SideLights00", "SideLights01" };
    /// <summary>
    /// Toggles between 0 and 1 in coroutine_alternate_lights to pick an entry of
    /// m_lights_sprite_names.
    /// </summary>
    private int m_light_sprite_index;

    private const string SWEEPSTAKSE_HIGHEST_PREMIUM_CURRENCY_REWARD_SAVE_KEY = "Sweepstakes.HighestPremiumCurrencyRewardAmount";
    /// <summary>
    /// Persisted through SaveSystem under the key above; it reads as 0 when nothing has been saved.
    /// </summary>
    private static int HighestPremiumCurrencyRewardAmount
    {
        get
        {
            return SaveSystem.get_int(SWEEPSTAKSE_HIGHEST_PREMIUM_CURRENCY_REWARD_SAVE_KEY, 0);
        }
        set
        {
            SaveSystem.set_int(SWEEPSTAKSE_HIGHEST_PREMIUM_CURRENCY_REWARD_SAVE_KEY, value);
        }
    }
    private const string SWEEPSTAKES_PREMIUM_CURRENCY_WINNER_ATTRIBUTE = "Sweepstakes.PremiumCurrencyWinner";
    private int m_skip_counter = 0;
    /// <summary>
    /// After the third skip click, shuffle waits are skipped, losing tiers get no results screen,
    /// and the pause after a losing ticket is dropped. begin_sequence resets the counter.
    /// </summary>
    private bool HasSkipped { get { return m_skip_counter >= 3; } }

    void IDialogCallbacks.on_shown()
    {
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

    //-------------------------------------------------------------------------
    public void register_named_values()
    {
        // The keys mix the prefixes "SweepstakesResult." and "SweepstakesResults.". Bindings must
        // use each key exactly as written here.
        m_drawing_date = NamedValueRegistry.Root.set_string("SweepstakesResult.DrawingDate", string.Empty);
        m_user_entry_count = NamedValueRegistry.Root.set_int("SweepstakesResult.UserEntryCount", 0);
        m_prize_amount = NamedValueRegistry.Root.set_int("SweepstakesResult.PrizeAmount", 0);
        m_winner_name = NamedValueRegistry.Root.set_string("SweepstakesResults.WinnerName", string.Empty);
        m_winner_id = NamedValueRegistry.Root.set_string("SweepstakesResults.WinnerID", string.Empty);
        m_current_tier_type = NamedValueRegistry.Root.set_int("SweepstakesResults.CurrentTier", 0);
        m_current_tier_sprite = NamedValueRegistry.Root.set_string("SweepstakesResults.CurrentTierSprite", string.Empty);
        m_ui_type = NamedValueRegistry.Root.set_int("SweepstakesResults.Type", 0);
        m_add_entries = NamedValueRegistry.Root.set_bool("SweepstakesResults.AddEntries", false);
        m_impact_fx = NamedValueRegistry.Root.set_bool("SweepstakesResults.ShowImpactFX", false);
        m_reward_explosion_fx = NamedValueRegistry.Root.set_bool("SweepstakesResults.ShowRewardExplosionFX", false);
        m_show_ticket_shine = NamedValueRegistry.Root.set_bool("SweepstakesResults.ShowTicketShine", false);
        m_show_you_won_ui = NamedValueRegistry.Root.set_bool("SweepstakesResults.ShowYouWonUI", false);
        m_fireworks_fx = NamedValueRegistry.Root.set_bool("SweepstakesResults.ShowFireworksFX", false);
        m_lights_sprite_name = NamedValueRegistry.Root.set_string("SweepstakesResults.LightsSpriteName", string.Empty);
        m_reward_tier_name = NamedValueRegistry.Root.set_string("SweepstakesResults.RewardTierName", string.Empty);
    }

    //-------------------------------------------------------------------------
    public void register_callbacks(bool for_validation = false)
    {
        // Buttons reach these handlers through the string ids registered here.
        DefaultCallbackRegistry.Instance.register_callback("SweepstakesResults.OnSkipAnimationClick", on_skip_animation_click);
        DefaultCallbackRegistry.Instance.register_callback("SweepstakesResults.OnClaimPrizeClick", on_claim_prize_click);
    }

    void Awake()
    {
        register_named_values();
        register_callbacks();

        // Reads the ticket Animation's default clip length, so m_ticket must have a clip assigned
        // before Awake runs.
        m_wait_ticket_winner_animation_duration = new WaitForSeconds(m_ticket.clip.length);
        m_wait_ticket_winner_animation_middle = new WaitForSeconds(m_time_for_win_ticket_slide_in);
        m_wait_for_ticket_shuffle = new WaitForSeconds(m_ticket_shuffle_delay);
        m_wait_for_ticket_slide_in = new WaitForSeconds(m_ticket_slide_in_delay);
        m_result_queue = new Queue<KeyValuePair<RewardTierInfo, bool>>();
    }

    //-------------------------------------------------------------------------
    private void enqueue_win_sequence()
    {
        // Clearing first means calling begin_sequence again replaces the queue instead of
        // appending to the previous result's tiers.
        m_result_queue.Clear();
        bool is_winner;
        // Enqueue order sets the reveal order: third place, second place, grand prize, then
        // honorable mention and consolation. A tier is skipped when its info is not valid.
        RewardTierInfo info_3rd = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.is_user_winner(Result, "3rd Place", out is_winner);
        if (info_3rd.IsValidObject)
            m_result_queue.Enqueue(new KeyValuePair<RewardTierInfo, bool>(info_3rd, is_winner));

        RewardTierInfo info_2nd = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.is_user_winner(Result, "2nd Place", out is_winner);
        if (info_2nd.IsValidObject)
            m_result_queue.Enqueue(new KeyValuePair<RewardTierInfo, bool>(info_2nd, is_winner));

        RewardTierInfo info_1st = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.is_user_winner(Result, "Grand Prize", out is_winner);
        if (info_1st.IsValidObject)
            m_result_queue.Enqueue(new KeyValuePair<RewardTierInfo, bool>(info_1st, is_winner));

        RewardTierInfo info_HM = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.is_user_winner(Result, "Honorable Mention", out is_winner);
        // Unlike the three placing tiers, honorable mention and consolation are queued only when
        // the user won them.
        if (info_HM.IsValidObject && is_winner)
            m_result_queue.Enqueue(new KeyValuePair<RewardTierInfo, bool>(info_HM, is_winner));

        RewardTierInfo info_C = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.is_user_winner(Result, "Consolation", out is_winner);
        if (info_C.IsValidObject && is_winner)
            m_result_queue.Enqueue(new KeyValuePair<RewardTierInfo, bool>(info_C, is_winner));
    }

    //-------------------------------------------------------------------------

    public void begin_sequence(SweepstakesResultInfo result)
    {
        // A fresh sequence starts with no skips, so shuffles and losing screens play again.
        m_skip_counter = 0;
        m_lights_sprite_name.set_value("SideLightsOff");
        this.Result = result;

        //enqueue mid results
        enqueue_win_sequence();

        //impulse populate named values, used to reduce bindings
        if (this.Result.IsValidObject)
        {
            // Enum.Parse needs Result.Type to match a SweepstakesUIType name exactly; any other
            // string throws here.
            SweepstakesUIType ui_type = (SweepstakesUIType)Enum.Parse(typeof(SweepstakesUIType), this.Result.Type);
            m_ui_type.set_value((int)ui_type);
            // The "d" format is the short date pattern of the current culture.
            m_drawing_date.set_value(this.Result.EndDate.ToString("d"));
            m_user_entry_count.set_value(this.Result.UserEntryCount);
        }
        else
        {
            m_ui_type.set_value(0);
            m_drawing_date.set_value(string.Empty);
            m_user_entry_count.set_value(0);
        }

        // Entries are shown as being added until play_entry_fly_off clears this flag at its
        // three-second step.
        m_add_entries.set_value(true);
        m_impact_fx.set_value(false);

        m_current_tier_type.set_value(0);
        m_current_tier_sprite.set_value(string.Empty);

        // Stop followed by Rewind returns each animation to its first frame, so the next Play
        // starts from the beginning.
        m_machine.Stop();
        m_machine.Rewind();

        m_ticket.Stop();
        m_ticket.Rewind();

        GameHelper.wait_to_call(this, () =>
        {
            m_machine.Play();
        }, 1.0f);
    }

    //-------------------------------------------------------------------------
    public void count_down_entries()
    {
        // With zero entries this method returns before any fly-off, so it also never starts
        // coroutine_show_winner_sequence.
        if (m_user_entry_count.get_value() == 0)
            return; //early out when user has no entries

        // Only the daily and weekly types play a fly-off. For any other type nothing here starts
        // the winner sequence, but the count is still zeroed and the machine darkened.
        SweepstakesUIType ui_type = (SweepstakesUIType)Enum.Parse(typeof(SweepstakesUIType), this.Result.Type);
        switch (ui_type)
        {
            case SweepstakesUIType.daily:
                play_entry_fly_off(m_fly_off_daily_entry_count, m_fly_off_daily_start_position, m_fly_off_end_position);
                break;
            case SweepstakesUIType.weekly:
                play_entry_fly_off(m_fly_off_weekly_entry_count, m_fly_off_weekly_start_position, m_fly_off_end_position);
                break;
            default:
                break;
        }
        // This must come after the switch, because play_entry_fly_off reads m_user_entry_count to
        // size the fly-off.
        m_user_entry_count.set_value(0);

        m_darken_machine_tween.PlayForward();
    }

    //-------------------------------------------------------------------------
    private void play_entry_fly_off(ResourceID fly_off_resource_id, Transform start_pos, Transform end_pos)
    {
        Choreography.Options options_a = new Choreography.Options()
        {
            BezierOptions = new BezierPath.Options()
            {
                Start = start_pos,
                End = end_pos
            }
        };

        // This restores the flicker pair before starting the endless light loop. The loop runs
        // until StopAllCoroutines in show_mid_or_end_cap_dialog.
        m_lights_sprite_names[0] = "SideLights00";
        m_lights_sprite_names[1] = "SideLights01";
        StartCoroutine(coroutine_alternate_lights());

        int num_flyoffs = m_user_entry_count.get_value();
        // Worked cap: 120 entries with GlobalMax 30 shows 30 fly-offs.
        if (num_flyoffs > FlyoffManager.Instance.GlobalMax)
            num_flyoffs = FlyoffManager.Instance.GlobalMax;

        FlyoffManager.Instance.show_flyoffs(fly_off_resource_id, options_a, num_flyoffs, 0f);

        // Timeline from the fly-off start: impact effects turn on at 0.75 s and off at 2.75 s. At
        // 3.0 s the entries flag is cleared, the machine brightens, and the first tier reveal
        // starts.
        GameHelper.wait_to_call(this, () =>
        {
            m_impact_fx.set_value(true);
        }, 0.75f);

        GameHelper.wait_to_call(this, () =>
        {
            m_impact_fx.set_value(false);
        }, 2.75f);

        GameHelper.wait_to_call(this, () =>
        {
            m_add_entries.set_value(false);
            m_darken_machine_tween.PlayReverse();
            StartCoroutine(coroutine_show_winner_sequence(false));
        }, 3.0f);
    }

    //-----------------------------------------------
    private IEnumerator coroutine_alternate_lights()
    {
        while (true)
        {
            // A new WaitForSeconds is created on every tick, unlike the cached waits built in
            // Awake.
            yield return new WaitForSeconds(0.3f);

            // Reads the array on every tick, so other methods change the flicker just by
            // overwriting m_lights_sprite_names.
            m_light_sprite_index = (m_light_sprite_index == 0 ? 1 : 0);
            m_lights_sprite_name.set_value(m_lights_sprite_names[m_light_sprite_index]);
        }
    }
    //-----------------------------------------------

    private IEnumerator coroutine_show_winner_sequence(bool show_immedately)
    {
        // A tier type of -1 with an empty sprite marks the state between reveals while the tickets
        // shuffle.
        m_current_tier_type.set_value(-1);
        m_current_tier_sprite.set_value(string.Empty);
        m_show_you_won_ui.set_value(false);

        if (!HasSkipped)
        {
            m_lights_sprite_names[0] = "SideLights00";
            m_lights_sprite_names[1] = "SideLights01";

            MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.SweepstakesTicketsTumbling);

            yield return m_wait_for_ticket_shuffle;
        }

        // With an empty queue this run only resets the values above and ends; nothing here opens
        // the end-cap dialog in that case.
        if (m_result_queue.Count > 0)
        {
            m_darken_machine_tween.PlayForward();

            KeyValuePair<RewardTierInfo, bool> result = m_result_queue.Dequeue();
            bool user_is_winner = result.Value;
            //when skipping, a loser results screen is not shown
            if (!HasSkipped || user_is_winner)
            {
                // The shine follows the win flag, so only the user's own winning ticket shines.
                m_show_ticket_shine.set_value(user_is_winner);
                m_current_tier_type.set_value(result.Key.Tier);
                m_current_tier_sprite.set_value(get_reward_sprite_name(result.Key.Rewards));

                // The flicker pair switches only after this wait, which lines up with the ticket
                // sliding in.
                yield return m_wait_for_ticket_slide_in;

                m_lights_sprite_names[0] = "SideLightsOff";
                m_lights_sprite_names[1] = "SideLightsAll";

                // This can return early without animating when the tier has no premium currency
                // reward.
                slide_in_winner_ticket(result.Key, user_is_winner);
            }

            // A losing tier waits one full ticket clip and brightens the machine, unless skipped.
            // It then starts a new coroutine for the next tier, or opens the end cap when none
            // remain.
            if (!user_is_winner)
            {
                if (!HasSkipped)
                {
                    yield return m_wait_ticket_winner_animation_duration;
                    m_darken_machine_tween.PlayReverse();
                }

                if (m_result_queue.Count > 0)
                {
                    StartCoroutine(coroutine_show_winner_sequence(false));
                }
                else
                {
                    show_mid_or_end_cap_dialog();
                }
            }
            else
            {

                // A winning tier stops the chain here. The sequence continues only after the claim
                // button leads through the affidavit dialog to resume_sequence.
                yield return m_wait_ticket_winner_animation_middle;

                m_show_you_won_ui.set_value(true);
                m_reward_tier_name.set_value(result.Key.TierIdentifier);
                m_fireworks_fx.set_value(true);

                // The ticket Animation stays disabled while the winner UI is up; resume_sequence
                // enables it again.
                m_ticket.enabled = false;
            }
        }
    }

    /// <summary>
    /// Only the first reward is considered, and a sprite name comes back only for the gift-card
    /// reward type. Every other case returns an empty string.
    /// </summary>
    private string get_reward_sprite_name(List<CyleBex.Sweepstakes.RewardInfo> rewards)
    {
        string sprite_name = string.Empty;
        if (!rewards.is_null_or_empty())
        {
            CyleBex.Sweepstakes.RewardInfo reward = rewards[0];

            if (reward.RewardType == "AmazonGiftCard")
            {
                sprite_name = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_gift_card_sprite_name(reward.RewardAmount);
            }
        }
        return sprite_name;
    }

    private void slide_in_winner_ticket(RewardTierInfo tier, bool user_is_winner)
    {
        m_reward_explosion_fx.set_value(false);

        if (tier.Rewards != null && tier.Rewards.Count > 0)
        {
            // Picks the first reward whose type string equals the premium currency enum name. Its
            // amount becomes the displayed prize.
            CyleBex.Sweepstakes.RewardInfo reward = tier.Rewards.Find(x => x.RewardType == PlayerResourceType.PremiumCurrency.ToString());

            if (reward.IsValidObject)
            {
                m_prize_amount.set_value(reward.RewardAmount);
            }
            else
            {
                // When no premium currency reward exists, the ticket is not animated, no name is
                // set and no sound plays, so the reveal shows nothing for this tier.
                return;
            }
        }
        else
        {
            return;
        }

        //mark winner name and ID
        string winner_name = tier.Winners[0];
        if (user_is_winner)
            winner_name = AccountsManager.Instance.GCDisplayName;
        // Worked split: "Name#1234" sets the name to "Name" and the id to "1234". A name without
        // '#' sets only the name, and the id keeps whatever value it had before.
        string[] name_data = winner_name.Split(new char[] { '#' });
        m_winner_name.set_value(name_data[0]);
        if (name_data.Length > 1)
        {
            m_winner_id.set_value(name_data[1]);
        }

        m_ticket.Stop();
        m_ticket.Rewind();
        m_ticket.Play();
        m_reward_explosion_fx.set_value(true);

        if (user_is_winner)
        {
            MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.SweepstakesRevealWinnerPlayer);
        }

        else
        {
            MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.SweepstakesRevealWinner);
        }
    }

    //-------------------------------------------------------------------------

    //invoked from UI to connect button to this controller
    private void on_skip_animation_click(int index, GameObject button)
    {
        // Each click counts once, so three clicks are needed before HasSkipped turns true.
        m_skip_counter++;
    }

    //invoked from UI to connect button to this controller
    private void on_claim_prize_click(int index, GameObject button)
    {
        // The result is acknowledged at claim time; show_mid_or_end_cap_dialog acknowledges the
        // same GUID again when the sequence ends.
        MonoBehaviourSingleton<SweepstakesClientManager>.Instance.acknowledge_result(this.Result.SweepstakeGUID);
        m_show_you_won_ui.set_value(false);
        open_winner_affidavit_dialog();
    }

    public void open_winner_affidavit_dialog()
    {
        GameObject dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_winner_affidavit_dialog);
        if (dialog != null)
        {
            DialogSweepstakesWinnerAffidavit dialog_component = dialog.GetComponent<DialogSweepstakesWinnerAffidavit>();
            if (dialog_component != null)
            {
                // The sequence resumes once the affidavit closes. If the affidavit is missing, the
                // sequence does not resume.
                dialog.GetComponent<DialogBase>().on_destroy_event += on_winner_affidavit_dialog_closed_listener;
                dialog_component.populate(this.Result);
            }
        }
    }

    private void on_winner_affidavit_dialog_closed_listener(DialogBase dialog)
    {
        // Unsubscribing before resuming keeps this listener from staying attached to the destroyed
        // dialog.
        dialog.on_destroy_event -= on_winner_affidavit_dialog_closed_listener;
        resume_sequence();
    }

    private void resume_sequence()
    {
        // Re-enables the ticket Animation turned off when the winner UI appeared. It then reveals
        // the next queued tier, or ends the sequence when the queue is empty.
        m_ticket.enabled = true;

        if (m_result_queue.Count > 0)
        {
            StartCoroutine(coroutine_show_winner_sequence(false));
        }
        else
        {
            show_mid_or_end_cap_dialog();
        }

        m_fireworks_fx.set_value(false);
    }

    private void show_mid_or_end_cap_dialog()
    {
        // Stops every coroutine on this component, including the endless light loop started in
        // play_entry_fly_off.
        StopAllCoroutines();

        m_lights_sprite_name.set_value("SpriteLightsOff");

        MonoBehaviourSingleton<SweepstakesClientManager>.Instance.acknowledge_result(Result.SweepstakeGUID);
        MonoBehaviourSingleton<SweepstakesClientManager>.Instance.show_results_end_cap_dialog(Result);
    }
}
