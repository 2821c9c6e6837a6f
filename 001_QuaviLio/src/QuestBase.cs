/*
 * Holds the progress of one daily quest against a target count set by its difficulty. The
 * constructor copies the easy, medium and hard counts into an array indexed by QuestDifficulty,
 * then calls connect. Because connect runs from the base constructor, subclasses subscribe to
 * their game events before their own constructor bodies execute. Subclass listeners change
 * CurrentValue, whose setter notifies DailyQuestManager with this quest's index and calls
 * disconnect once the target is reached. Create maps each QuestType to its subclass.
 */
using UnityEngine;

/// <summary>
/// Base class for Daily Quests
/// </summary>
public abstract class QuestBase
{
	protected QuestBase(QuestData data, QuestDifficulty difficulty, int index, int current_value)
	{
		m_quest_data = data;
		m_difficulty = difficulty;
		m_index = index;
		m_current_value = current_value;

		// The array has three slots, so each difficulty cast must land within 0 to 2.
		m_difficulty_count_values[(int)QuestDifficulty.Easy] = data.EasyCount;
		m_difficulty_count_values[(int)QuestDifficulty.Medium] = data.MediumCount;
		m_difficulty_count_values[(int)QuestDifficulty.Hard] = data.HardCount;

		connect();
	}

	public int CurrentValue
	{
		get { return m_current_value; }
		set
		{
			// Values above the target are dropped rather than clamped. With a target of 10,
			// setting 11 leaves the value unchanged, while setting 0 still works and resets
			// progress.
			if (value <= CompleteValue)
			{
				m_current_value = value;
				MonoBehaviourSingleton<DailyQuestManager>.Instance.update_quest_values(m_index);

				if (IsComplete)
				{
					// Unsubscribing here stops further events from counting once the quest is
					// done.
					disconnect();
				}
			}
		}
	}

	public bool IsComplete { get { return CurrentValue >= m_difficulty_count_values[(int)m_difficulty]; } }
	/// <summary>
	/// Charges the unfinished fraction of the configured cost, rounded up. With a cost of 100 and
	/// progress 1/3, 100 × 0.667 = 66.7 becomes 67.
	/// </summary>
	public int FinishCost { get { return (int)Mathf.Ceil(ABVariables.DAILY_QUEST_FINISH_COST.Value * (1.0f - FillValue)); } }
	/// <summary>
	/// Both operands are cast to float so the result is fractional rather than integer-truncated,
	/// for example 3/10 gives 0.3.
	/// </summary>
	public float FillValue { get { return (float)m_current_value / (float)CompleteValue; } }
	public int CompleteValue { get { return m_difficulty_count_values[(int)m_difficulty]; } }

	public string Description { get { return m_quest_data.Description; } }
	public QuestDifficulty Difficulty { get { return m_difficulty; } }
	public QuestType QuestType { get { return m_quest_data.QuestType; } }
	public string SpriteName { get { return m_quest_data.SpriteName; } }

	public string FillString { get { return m_current_value + "/" + CompleteValue; } }

	public void force_completion()
	{
		// Going through the setter means the manager is notified and the listeners are
		// disconnected just as with normal progress.
		CurrentValue = m_difficulty_count_values[(int)m_difficulty];
	}

	public static QuestBase Create(QuestData data, QuestDifficulty difficulty, int index, int current_value)
	{
		switch (data.QuestType)
		{
			case QuestType.Shake:
			// Shake and Roll quests share QuestShake.
			case QuestType.Roll:
			{
				return new QuestShake(data, difficulty, index, current_value);
			}

			case QuestType.MysteryBoxCollect:
			{
				return new QuestMysteryBox(data, difficulty, index, current_value);
			}

			case QuestType.PrizeCollect:
			{
				return new QuestPrizeCollect(data, difficulty, index, current_value);
			}

			case QuestType.Boost:
			{
				return new QuestBoost(data, difficulty, index, current_value);
			}

			case QuestType.FortuneWheel:
			{
				return new QuestFortuneWheel(data, difficulty, index, current_value);
			}

			case QuestType.CoinDrop:
			{
				return new QuestCoinDrop(data, difficulty, index, current_value);
			}

			case QuestType.CoinCollect:
			{
				return new QuestCoinCollect(data, difficulty, index, current_value);
			}

			case QuestType.PrizeCollectNoGutters:
			{
				return new QuestPrizeCollectNoGutters(data, difficulty, index, current_value);
			}

			case QuestType.PuzzleCollect:
			{
				return new QuestPuzzleCollect(data, difficulty, index, current_value);
			}

			case QuestType.SpinSlotMachine:
			{
				return new QuestSlotMachine(data, difficulty, index, current_value);
			}

			case QuestType.CollectChipStacks:
			{
				return new QuestCollectChipStacks(data, difficulty, index, current_value);
			}

			case QuestType.CollectGhostCoins:
			{
				return new QuestCollectGhostCoins(data, difficulty, index, current_value);
			}

			case QuestType.CollectScratchOffCoins:
			{
				return new QuestCollectScratchOffCoins(data, difficulty, index, current_value);
			}

			case QuestType.CollectCraftingKeys:
			{
				return new QuestCollectCraftingKeys(data, difficulty, index, current_value);
			}

			case QuestType.OpenRewardedChests:
			{
				return new QuestOpenRewardedChests(data, difficulty, index, current_value);
			}

			default:
			{
				// Unmapped types, including QuestType.Invalid, yield null, so callers must check
				// the result.
				return null;
			}
		}
	}

	/// <summary>
	/// Subclasses subscribe in connect and must remove the same handlers in disconnect, because
	/// disconnect is the only place completion detaches them.
	/// </summary>
	protected abstract void connect();
	protected abstract void disconnect();

	QuestData m_quest_data;
	QuestDifficulty m_difficulty;
	int m_index;
	int m_current_value;
	int[] m_difficulty_count_values = new int[3];
}
