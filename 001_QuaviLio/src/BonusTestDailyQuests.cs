using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Bonus Test Daily Quests.
/// Extends BonusTest with the show conditions for the Daily Quests toasts.
/// </summary>
public class BonusTestDailyQuests : BonusTest
{
	/// <summary>
	/// Static, so shared by every daily-quest toast instance; the two identifiers below use it to
	/// hand off.
	/// </summary>
	public static int PriorQuestsCompleted { get; set; }
	/// <summary>
	/// Static and shared: a quest completion clears it, and the reward toast sets it again.
	/// </summary>
	static bool s_check_cooldown = true;

	protected override void Awake()
	{
		Duration = ABVariables.TOAST_DAILY_QUESTS_DURATION.Value;
		DisplayCooldown = ABVariables.TOAST_DAILY_QUESTS_DISPLAY_COOLDOWN.Value;
		Priority = ABVariables.TOAST_DAILY_QUESTS_PRIORITY.Value;
		LastDisplayCountValue = -DisplayCooldown;
		m_show_conditionals = this.generate_show_conditionals();
	}

	public override List<ShowConditionalInfo> generate_show_conditionals()
	{
		List<ShowConditionalInfo> toast_conditionals = new List<ShowConditionalInfo>();

		// Toasts with any other identifier get an empty list and always pass conditions_are_met.
		if (Identifier == "DailyQuestsRewardUnlockedNewQuest")
		{
			toast_conditionals.Add(
				new ShowConditionalInfo
				(
					"Cooldown Enabled and Expired",
					"s_check_cooldown == false OR (IsCooldownExpired)",
					() =>
					{
						// With s_check_cooldown false, the cooldown is ignored so the final-quest
						// toast is not held back.
						return s_check_cooldown && !IsCooldownExpired ? (bool?)false : null;
					}
				)
			);
			toast_conditionals.Add(
				new ShowConditionalInfo
				(
					"Reward Pending or New Quests Available",
					"If all quests are completed but reward is uncollected OR New quests are available",
					() =>
					{
						if ((DailyQuestManager.Instance.AreQuestsCompleted && !DailyQuestManager.Instance.AreRewardsClaimed) || DailyQuestManager.Instance.IsNewQuestAvailable)
						{
							// Runs on every check while the condition holds, so the reward toast
							// keeps the completed-quest counter reset.
							PriorQuestsCompleted = 0; // They can see the toast after completing quest, unlocking daily quests screen, and whenever next daily quest is available
							// Restores cooldown checking for later displays once this toast's
							// conditions hold.
							s_check_cooldown = true; // Disable checking cooldown when the toast conditions are first met to prevent the toast from skipping when daily quest completed immediately after purchase
						}
						else
						{
							return (bool?)false;
						}
						return null;
					}
				)
			);
		}
		if (Identifier == "ADailyQuestCompleted")
		{
			toast_conditionals.Add(
				new ShowConditionalInfo
				(
					"Quest Completed",
					"If a new quest has been completed and is not the final quest for the day.",
					() =>
					{
						// Example: prior 1, now 2 completed: counter becomes 2 and the toast may
						// show unless all quests are done.
						if (PriorQuestsCompleted < DailyQuestManager.Instance.NumQuestsCompleted)
						{
							PriorQuestsCompleted = DailyQuestManager.Instance.NumQuestsCompleted;
							s_check_cooldown = false; // Prevent the final quest from otherwise respecting the cooldown, after any quest is completed
							if (DailyQuestManager.Instance.AreQuestsCompleted) // If the quests are all completed (This is the final quest), don't show the toast; they can see the final daily quest toast instead
							{
								return (bool?)false;
							}
						}
						else
						{
							// Resyncs when the count drops, so a reset quest list does not trigger
							// a false completion.
							PriorQuestsCompleted = DailyQuestManager.Instance.NumQuestsCompleted;
							return (bool?)false;
						}
						return null;
					}
				)
			);
		}

		return toast_conditionals;
	}
}
