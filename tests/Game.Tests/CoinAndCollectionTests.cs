using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Coins, prize lines and the values handed to the prediction models.
/// </summary>
public class CoinAndCollectionTests : EngineTestBase
{
	/// <summary>An update request lets the collectors fill their slots; a cleared slot is left out of the copy.</summary>
	[Fact]
	public void stats_update_request_returns_the_collected_values()
	{
		System.Action collector = () => { Stats.set_value(7, 42); Stats.set_value(8, null); };
		Stats.set_value(8, "stale");
		Stats.on_update_requested_event += collector;
		try
		{
			Dictionary<int, object> values = Stats.request_update();
			Assert.Equal(42, values[7]);
			Assert.False(values.ContainsKey(8));
		}
		finally { Stats.on_update_requested_event -= collector; Stats.set_value(7, null); }
	}
}
