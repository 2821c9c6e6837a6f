/// <summary>
/// How a slot spin animation ends: default or one of two anticipation variants.
/// </summary>
public enum SlotMachineAnimationEndType {
		Invalid = 0,
		Default = 1,
		Anticipation01 = 2,
		Anticipation02 = 3
	}
