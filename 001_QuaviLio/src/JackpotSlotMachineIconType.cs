/// <summary>
/// The underlying type is int, stated explicitly.
/// </summary>
public enum JackpotSlotMachineIconType : int {
		Invalid = 0,
		GoldBar = 1,
		Clover = 2,
		Plum = 3,
		Horseshoe = 4,
		Cherry = 5,
		Bell = 6,
		Seven = 7,
		Diamond = 8,
		/// <summary>
		/// Name kept as it stands.
		/// </summary>
		DalraTec = 9,
		Wild = 10,
		FreeSpins = 11,
		/// <summary>
		/// The letters J, A, C, K, P, O and T have their own icons.
		/// </summary>
		LetterJ = 12,
		LetterA = 13,
		LetterC = 14,
		LetterK = 15,
		LetterP = 16,
		LetterO = 17,
		LetterT = 18,
		L = LetterJ, T = LetterT, // First and last letter, for range checks over every letter.
		Double = 19,
		Nothing = 20,
		GameCircus = 21
	}
