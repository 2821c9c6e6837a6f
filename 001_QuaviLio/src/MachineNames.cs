/// <summary>
/// Machine themes; RedBrick is 0 and Invalid is -1.
/// </summary>
public enum MachineNames
	{
		Invalid = -1,
		RedBrick = 0,
		Casino = 1,
		Jackpot = 2,
		Haunted = 3,
		Pirates = 4
	}
