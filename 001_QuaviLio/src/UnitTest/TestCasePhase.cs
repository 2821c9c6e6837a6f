namespace UnitTest
{
	/// <summary>
	/// What a test (or one of its phases) returns to go on later: UnitTestManager waits the given seconds (unscaled,
	/// frames keep running meanwhile), then calls the named parameterless method of the same test class, which may
	/// return the next phase. A null method name just waits before the test ends and the next one starts.
	/// </summary>
	public class TestCasePhase
	{
		/// <summary>
		/// The phase that runs after the delay; null when the test ends after it.
		/// </summary>
		public TestCasePhase(string next_phase_method, float delay_seconds)
		{
			NextPhaseMethod = next_phase_method;
			DelaySeconds = delay_seconds;
		}

		/// <summary>
		/// Name of the method of the test class that runs next; null when the test ends.
		/// </summary>
		public string NextPhaseMethod { get; private set; }

		/// <summary>
		/// Seconds to wait before that.
		/// </summary>
		public float DelaySeconds { get; private set; }
	}
}
