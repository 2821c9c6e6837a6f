/// <summary>
/// Slot machine zoom-in style, default or anticipation; zero is Invalid.
/// </summary>
public enum SlotMachineZoomInType {
		Invalid = 0,
		Default = 1,
		Anticipation = 2
	}
