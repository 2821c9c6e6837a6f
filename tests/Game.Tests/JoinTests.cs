using UnityEngine;
using Xunit;

/// <summary>
/// B18: joins from their start: the load-time ping.
/// </summary>
public class JoinTests
{
	[Fact]
	public void the_load_time_ping_reaches_this_machine_and_no_other()
	{
		// An address that is not loopback is not used: the ping goes to 127.0.0.1, which answers.
		System.Environment.SetEnvironmentVariable("UNITY_PING_ADDRESS", "192.0.2.1");
		try { Assert.Equal("finished", (string)FreshStart.run(typeof(JoinTests), nameof(ping_at_load), Play.new_data())); }
		finally { System.Environment.SetEnvironmentVariable("UNITY_PING_ADDRESS", null); }
	}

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
