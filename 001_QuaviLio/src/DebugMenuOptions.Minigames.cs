/*
 * Builds the nested debug menus for minigames: the attributed entry method picks which submenus to
 * offer from the platform and the current machine's type, then opens them through
 * DebugMenuDisplay. Each menu method creates a fresh DebugMenuFunction named after itself, inserts
 * labelled actions and opens it as a submenu. Every action reaches the game through the
 * MiniGameManager singleton, addressing minigames by the name strings "SlotMachine" and
 * "ChanceChip". Forcing a prize is done in two calls: a forced reward is queued, then one
 * consumable is awarded.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Menu options for debugging Minigame features.
/// </summary>
[DebugMenuMainFunctionClass]
public static class DebugMenuOptionsMinigames
{
    [DebugMenuMainFunction(
        "[Minigames]",
        6,
        "Machine,RedBrick",
        "Machine,Casino",
        "Machine,Pirates")]
    private static void debug_menu_items()
    {
        DebugMenuFunction func = new DebugMenuFunction(debug_menu_items);

        // Show "Show/Hide Slot Machine" option only when applicable
        if ((Platforms.IsVanilla && MachineProxy.CurrentMachine != null && MachineProxy.CurrentMachine.MachineType == MachineType.Second) || Platforms.IsPirates)
        {
            // Slots appear for a Vanilla build whose current machine is of type Second, or on any
            // Pirates build; the null check comes before MachineType so that a missing machine
            // short-circuits instead of being dereferenced.
            func.insert("[Slots]", slots_menu);
        }
        // Chance Chip uses the same Vanilla condition without the Pirates case, so Pirates builds
        // get Slots but never Chance Chip.
        if (Platforms.IsVanilla && MachineProxy.CurrentMachine != null && MachineProxy.CurrentMachine.MachineType == MachineType.Second)
        {
            func.insert("[Chance Chip]", chance_chip_menu);
        }

        // Added unconditionally, so this entry is present even when neither submenu qualifies.
        func.insert("Hide Current Game", () => MonoBehaviourSingleton<MiniGameManager>.Instance.hide_game());

        DebugMenuDisplay.Instance.open_sub_menu(func);
    }

    #region SlotMachine menu and functions
    private static void slots_menu()
    {
        DebugMenuFunction func = new DebugMenuFunction(slots_menu);
        // The lambdas look the minigame up again each time they are chosen, not when the menu is
        // built.
        func.insert("Show", () => MonoBehaviourSingleton<MiniGameManager>.Instance.get_mini_game_by_name("SlotMachine").enable_game());
        func.insert("Hide", () => MonoBehaviourSingleton<MiniGameManager>.Instance.get_mini_game_by_name("SlotMachine").hide_game());
        func.insert("[Slot Winnings]", slots_winnings_menu);
        func.insert(
            "Force 0 Spins",
            () => { }
        );
        // These entries only add spins and queue no forced reward.
        func.insert("Award 1 Spin", () => MonoBehaviourSingleton<MiniGameManager>.Instance.award_mini_game_consumable("SlotMachine", 1));
        func.insert("Award 5 Spins", () => MonoBehaviourSingleton<MiniGameManager>.Instance.award_mini_game_consumable("SlotMachine", 5));
        func.insert("Award 10 Spins", () => MonoBehaviourSingleton<MiniGameManager>.Instance.award_mini_game_consumable("SlotMachine", 10));
        func.insert("Hide Current Game", () => MonoBehaviourSingleton<MiniGameManager>.Instance.hide_game());
        DebugMenuDisplay.Instance.open_sub_menu(func);
    }

    private static void slots_winnings_menu()
    {
        MiniGame slotMachine = MonoBehaviourSingleton<MiniGameManager>.Instance.get_mini_game_by_name("SlotMachine");
        // Without a registered SlotMachine no submenu is opened at all.
        if (slotMachine == null)
        {
            return;
        }

        // Rebuilt on every opening, so the entries follow the current AvailableRewards list.
        DebugMenuFunction func = new DebugMenuFunction(slots_winnings_menu);
        foreach (MiniGameReward value in slotMachine.AvailableRewards)
        {
            // Rewards with no Reward object are left off the menu.
            if (value.Reward != null)
            {
                // The identifier is read while the menu is built, and each entry captures its own
                // copy of it.
                string identifier = value.Reward.Identifier;
                func.insert("Award Slots " + identifier, () => award_slot_machine_prize(identifier));
            }
        }

        DebugMenuDisplay.Instance.open_sub_menu(func);
    }

    // Queue a prize then award a consumable to trigger it
    private static void award_slot_machine_prize(string reward)
    {
        MonoBehaviourSingleton<MiniGameManager>.Instance.enqueue_forced_reward(
            "SlotMachine",
            1,
            reward);
        MonoBehaviourSingleton<MiniGameManager>.Instance.award_mini_game_consumable(
            "SlotMachine",
            1);
    }
    #endregion

    #region ChanceChip menu and functions
    private static void chance_chip_menu()
    {
        DebugMenuFunction func = new DebugMenuFunction(chance_chip_menu);
        func.insert(
            "Force 0 Chips",
            () => { }
        );
        func.insert("Award 1 Chip", () => MonoBehaviourSingleton<MiniGameManager>.Instance.award_mini_game_consumable("ChanceChip", 1));
        func.insert("Award 5 Chips", () => MonoBehaviourSingleton<MiniGameManager>.Instance.award_mini_game_consumable("ChanceChip", 5));
        func.insert("Award 10 Chips", () => MonoBehaviourSingleton<MiniGameManager>.Instance.award_mini_game_consumable("ChanceChip", 10));
        // The jackpot uses one fixed identifier rather than an entry from a reward list.
        func.insert("Award Jackpot", () => award_chance_chip_reward("CoinShowerJackpot"));
        func.insert("Hide Current Game", () => MonoBehaviourSingleton<MiniGameManager>.Instance.hide_game());
        DebugMenuDisplay.Instance.open_sub_menu(func);
    }

    /// <summary>
    /// Uses the same order as award_slot_machine_prize, queueing the forced reward before awarding
    /// one chip.
    /// </summary>
    private static void award_chance_chip_reward(string reward)
    {
        MonoBehaviourSingleton<MiniGameManager>.Instance.enqueue_forced_reward(
            "ChanceChip",
            1,
            reward);
        MonoBehaviourSingleton<MiniGameManager>.Instance.award_mini_game_consumable(
            "ChanceChip",
            1);
    }

    #endregion
}
