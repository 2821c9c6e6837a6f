    /// <summary>
    /// Serializable pairing of a chest reward with how many to spawn.
    /// </summary>
    [System.Serializable]
	public struct FirstTimeChestReward {
		public ChestReward Reward;
		public int NumToSpawn;
	}
