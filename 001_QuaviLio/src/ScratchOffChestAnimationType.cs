/// <summary>
/// Scratch-off chest animation steps, from spawn through claiming and opening; zero is Invalid.
/// </summary>
public enum ScratchOffChestAnimationType {
		Invalid = 0,
		Spawn = 1,
		IncreaseLevel = 2,
		DisplayReplayOptions = 3,
		ReplayToClaim = 4,
		MaxTierClaim = 5,
		ReturnClaim = 6,
		OpenChest = 7,
		ChestIdle = 8,
		ChestPulse = 9
	}
