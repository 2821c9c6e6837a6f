/*
 * Machines a quest applies to, as combinable bit flags; Vanilla | Haunted is 9.
 */
using System;

	[Flags]
	public enum QuestPlatform {
		Vanilla = 1 << 0,
		Jackpot = 1 << 1,
		Pirates = 1 << 2,
		Haunted = 1 << 3,
	}
