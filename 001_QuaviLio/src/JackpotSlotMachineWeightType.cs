/// <summary>
/// Weight set for jackpot slot spins: default or the free-spins sequence.
/// </summary>
public enum JackpotSlotMachineWeightType {
		Default = 0,
		FreeSpinsSequence = 1
	}
