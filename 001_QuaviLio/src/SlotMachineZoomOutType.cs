/// <summary>
/// Slot machine zoom-out style, default or snap; zero is Invalid.
/// </summary>
public enum SlotMachineZoomOutType {
		Invalid = 0,
		Default = 1,
		Snap = 2
	}
