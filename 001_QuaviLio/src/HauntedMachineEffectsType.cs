/// <summary>
/// Lighting, shake and scratch-off effects for the haunted machine; zero is Invalid.
/// </summary>
public enum HauntedMachineEffectsType {
		Invalid = 0,
		StandardLighting = 1,
		FullMoonLighting = 2,
		StandardShake = 3,
		FullMoonShake = 4,
		ScratchOffRewardSequence = 5
	}
