/*
 * A level up toast. Setup registers named values for the reward type and text. Show fills these
 * from the pending level bonus and plays the tweens after a delay. The reward event fires once per
 * showing, either a delay after the show tweens finish or on dismiss, whichever comes first.
 */
using System;
using UnityEngine;

public class ToastLevelUp : ToastBase {
    private const string BASE_REWARD_TEXT = "LEVEL UP!\n";

    [SerializeField] private float m_display_delay;
    [SerializeField] private float m_display_completed_delay = 1f;
    [SerializeField] private float m_dismiss_delay = 5f;

    private NamedValueString m_reward_text;
    private NamedValueInt m_reward_type_index;
    private bool m_has_fired_reward_event;

    public static event Action on_toast_reward_event;

    public override void setup() {
        base.setup();

        m_reward_type_index = NamedValueRegistry.Root.set_int("ToastLevelUp.RewardTypeIndex", 0);
        m_reward_text = NamedValueRegistry.Root.set_string("ToastLevelUp.RewardText", string.Empty);
    }

    public override void show(float wait_duration = -1f) {
        if (Side == ToastManager.Side.Bottom) {
            MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.disable_banner();
        }

        LevelBonus current_pending_bonus = MonoBehaviourSingleton<LevelBonusManager>.Instance.CurrentPendingBonus;
        m_reward_type_index.Value = (int)current_pending_bonus.RewardType;
        m_reward_text.Value = BASE_REWARD_TEXT + current_pending_bonus.RewardText;

        m_remaining_wait = m_dismiss_delay;

        // Cancels delayed calls left from an earlier showing, such as a pending play_tweens or
        // award.
        StopAllCoroutines();
        NGUITools.SetActive(gameObject, true);

        GameHelper.wait_to_call(this, play_tweens, m_display_delay, false);
    }

    public override bool is_relevant() {
        return MonoBehaviourSingleton<ToastManager>.Instance.IsToastLevelUpEnabled &&
            MonoBehaviourSingleton<LevelBonusManager>.Instance.CurrentPendingBonus != null;
    }

    protected override void on_show_tweens_finished() {
        base.on_show_tweens_finished();

        GameHelper.wait_to_call(this, () => {
            award();
        }, m_display_completed_delay, false);
    }

    public override void dismiss() {
        StopAllCoroutines();
        award();
        // Reset after awarding so the next showing can fire the event again; StopAllCoroutines
        // above keeps a pending delayed award from firing once more after this reset.
        m_has_fired_reward_event = false;

        base.dismiss();
    }

    private void award() {
        // The flag makes the event fire at most once between dismissals.
        if (!m_has_fired_reward_event) {
            m_has_fired_reward_event = true;
            if (on_toast_reward_event != null) {
                on_toast_reward_event();
            }
        }
    }
}
