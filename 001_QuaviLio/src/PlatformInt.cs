/*
 * A per-platform int that treats int.MaxValue as the unset marker in any slot.
 */
using System;

[Serializable]
public class PlatformInt : PlatformSpecificValue<int>
{
	public override int InvalidValue
	{
		get
		{
			return int.MaxValue;
		}
	}
}
