/*
 * Gives out the current machine's level-up bonuses in a repeating order and tracks a saved regen
 * limit bonus. The index of the next bonus and its sprite name are refreshed whenever the machine
 * is set or the level changes. On a level change, the bonus at the stored index is given first and
 * only then does the index move on, so the sprite shown at a level is the bonus given on reaching
 * the next level. The given bonus waits in CurrentPendingBonus until the level-up toast rewards
 * it.
 */
using System;
using UnityEngine;

public class LevelBonusManager : MonoBehaviourSingleton<LevelBonusManager>
{
    public const string REGEN_LIMIT_BONUS_SAVE_KEY = "LevelBonusManager.RegenLimitBonus";

    public static event Action<int, int> on_regen_limit_bonus_increase_event;

    public int RegenLimitBonus { get; private set; }

    /// <summary>
    /// The bonus given at the last level-up, until the level-up toast that announces it has given its
    /// reward; null when there is none to announce.
    /// </summary>
    public LevelBonus CurrentPendingBonus { get; private set; }

    private int m_level_bonus_counter;
    private NamedValueString m_level_bonus_sprite_name;

    private void Awake() {
        MonoBehaviourSingleton<LevelBonusManager>.Instance = this;
        m_level_bonus_sprite_name = NamedValueRegistry.Root.set_string("LevelBonusManager.LevelBonusSpriteName", string.Empty);
    }

    public void init() {
        StopwatchHelper.Start();
        // Loads before subscribing, so the saved regen bonus is in place before any save event
        // writes it back.
        load();
        MachineProxy.on_post_machine_set_event += on_post_machine_set_listener;
        Progression.on_level_change_event += on_level_change_listener;
        Main.on_before_save_event += on_before_save_listener;
        ToastLevelUp.on_toast_reward_event += on_toast_reward_listener;
        StopwatchHelper.Stop();
    }

    private void load() {
        RegenLimitBonus = SaveSystemHelper.get_int(REGEN_LIMIT_BONUS_SAVE_KEY, 0);
    }

    private void save() {
        SaveSystemHelper.set_int(REGEN_LIMIT_BONUS_SAVE_KEY, RegenLimitBonus);
    }

    private void on_before_save_listener() {
        save();
    }

    private void on_level_change_listener(int current_level, int previous_level) {
        int level_diff = current_level - previous_level;
        
        // Example: going from level 3 to 6, the loop runs for 4, 5 and 6; only level 4's bonus is
        // given unconditionally, and the index is cycled after each. A change of one, a change of
        // zero or a drop takes the else branch.
        if (level_diff > 1) {
            var skipped_level_reference = (previous_level + 1);
            
            for (int level = skipped_level_reference; level <= current_level; level++) {
                if (level == skipped_level_reference) {
                    activate_level_bonus(true);
                }
                else {
                    activate_level_bonus(false);
                }

                cycle_level_bonus(level);
            }
        }
        else {
            activate_level_bonus(true);
            cycle_level_bonus(current_level);
        }
    }

    private void on_post_machine_set_listener(Machine machine, string load_type) {
        cycle_level_bonus(Progression.Instance.CurrentLevel);
    }

    private void cycle_level_bonus(int current_level) {
        var machine_level_up_bonuses = MachineProxy.CurrentMachine.OrderedLevelUpBonuses;
        // Wraps the level into the bonus list, so the list needs at least one entry. With 3
        // bonuses, level 3 gives index 2 and level 4 gives index 0; the index 2 bonus is the one
        // activated on reaching level 4.
        m_level_bonus_counter = (current_level - 1) % machine_level_up_bonuses.Count;
        
        m_level_bonus_sprite_name.set_value(machine_level_up_bonuses[m_level_bonus_counter].SpriteName);
    }

    private void activate_level_bonus(bool should_give_unconditionally) {
        var machine_level_up_bonuses = MachineProxy.CurrentMachine.OrderedLevelUpBonuses;
        
        // The stored index is bounds-checked against the current machine's list before use.
        if (!machine_level_up_bonuses.is_index_valid(m_level_bonus_counter)) {
            return;
        }

        machine_level_up_bonuses[m_level_bonus_counter].give_bonus(should_give_unconditionally);
        // Only the bonus of the first new level is announced, as it is the one always given.
        if (should_give_unconditionally) {
            CurrentPendingBonus = machine_level_up_bonuses[m_level_bonus_counter];
        }
    }

    private void on_toast_reward_listener() {
        CurrentPendingBonus = null;
    }

    public void increment_regen_limit_bonus(int amount) {
        // Zero or negative amounts are ignored; the event carries the new total first, then the
        // previous one.
        if (amount <= 0) {
            return;
        }

        int previous_bonus = RegenLimitBonus;
        RegenLimitBonus += amount;

        if (on_regen_limit_bonus_increase_event != null) {
            on_regen_limit_bonus_increase_event(RegenLimitBonus, previous_bonus);
        }
    }
}
