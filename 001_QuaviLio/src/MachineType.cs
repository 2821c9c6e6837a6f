public enum MachineType
	{
		/// <summary>
		/// Invalid is 0, so First and Second start at 1.
		/// </summary>
		Invalid = 0,
		First = 1,
		Second = 2
	}
