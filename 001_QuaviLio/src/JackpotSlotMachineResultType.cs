/// <summary>
/// Outcome kinds of a jackpot slot spin; zero is Invalid.
/// </summary>
public enum JackpotSlotMachineResultType {
		Invalid = 0,
		Spin = 1,
		DoubleOrNothing = 2,
		FreeSpins = 3
	}
