using UnityEngine;
using Xunit;

/// <summary>
/// The ping that Main sends while loading, from the start.
/// </summary>
public class LoadTimePingTests
{
	[Fact]
	public void the_load_time_ping_finishes() { Assert.Equal("finished", (string)FreshStart.run(typeof(LoadTimePingTests), nameof(ping_at_load), Play.new_data())); }

	public static object ping_at_load(string data)
	{
		string result = null;
		Main.on_ping_finished_event += seconds => result = "finished";
		Main.on_ping_timed_out_event += seconds => result = "timed out";
		Play.start(data);
		Play.until(() => result != null, 15f, "the ping's end");
		return result;
	}
}
