public enum MachineType
	{
		/// <summary>
		/// Invalid is 0, so First and Second start at 1.
		/// </summary>
		Invalid = 0,
		None = Invalid, // Another name for no machine.
		First = 1,
		Second = 2
	}
