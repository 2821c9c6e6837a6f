using System;
using UnityEngine;

/// <summary>
/// Class for containing all data defined for Daily Quests in data tables
/// </summary>
[System.Serializable]
public class QuestData
{
	/// <summary>
	/// Target counts per difficulty. QuestBase picks one of these by the quest's difficulty.
	/// </summary>
	[SerializeField] public int EasyCount = 0;
	[SerializeField] public int MediumCount = 0;
	[SerializeField] public int HardCount = 0;
	[SerializeField] public string Description = string.Empty;
	[SerializeField] public QuestType QuestType = QuestType.Invalid;
	[SerializeField] public string SpriteName = string.Empty;
	/// <summary>
	/// By default a quest applies to all four platforms. The field is a flags value, so several
	/// platforms can be combined.
	/// </summary>
	[SerializeField, EnumFlags] public QuestPlatform QuestPlatform = QuestPlatform.Vanilla | QuestPlatform.Pirates | QuestPlatform.Haunted | QuestPlatform.Jackpot;
}
