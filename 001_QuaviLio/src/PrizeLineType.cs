/*
 * Prize line flags at bits 10 and 11; Prize | Treasure is 3072.
 */
using System;

[Flags]
public enum PrizeLineType {
		Prize = 1 << 10,
		Treasure = 1 << 11,
	}
