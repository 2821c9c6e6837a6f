/*
 * A per-platform float that treats positive infinity as the unset marker in any slot.
 */
using System;

[Serializable]
public class PlatformFloat : PlatformSpecificValue<float>
{
	public override float InvalidValue
	{
		get
		{
			return float.PositiveInfinity;
		}
	}
}
