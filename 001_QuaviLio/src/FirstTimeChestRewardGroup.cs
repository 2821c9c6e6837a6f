/*
 * Fixed rewards for one early collection of a chest; Chest uses the group at its collected count,
 * with six coins of each kind by default.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

using Debug = UnityEngine.Debug;

[Serializable]
public class FirstTimeChestRewardGroup
{
	[SerializeField]
	public List<FirstTimeChestReward> FTUERewards = new List<FirstTimeChestReward>();

	[SerializeField]
	public int FTUECoins = 6;

	[SerializeField]
	public int FTUESeasonalCoins = 6;
}
