namespace UnitTest
{
	/// <summary>
	/// Base of a class of in-game unit tests. UnitTestManager finds every concrete subclass in the game's assembly,
	/// makes one instance with its parameterless constructor and runs its [UnitTestMethod] methods in declaration
	/// order: class_setup once, then setup / the test (and its phases) / shutdown for each test, then class_shutdown.
	/// Each hook does nothing unless overridden.
	/// </summary>
	public abstract class TestCase
	{
		/// <summary>
		/// To declare inheritance.
		/// </summary>
		protected TestCase() { }

		/// <summary>
		/// Seconds (unscaled) to wait after class_setup before the first test, so objects made there can settle.
		/// </summary>
		public virtual float PostClassSetupWaitSeconds
		{
			get { return 0f; }
		}

		/// <summary>
		/// Seconds (unscaled) to wait after class_shutdown before the next class starts, so its destroys are done.
		/// </summary>
		public virtual float PostClassShutdownWaitSeconds
		{
			get { return 0f; }
		}

		/// <summary>
		/// Runs once before the first test of the class.
		/// </summary>
		public virtual void class_setup() { }

		/// <summary>
		/// Runs once after the last test of the class.
		/// </summary>
		public virtual void class_shutdown() { }

		/// <summary>
		/// Runs before each test.
		/// </summary>
		public virtual void setup() { }

		/// <summary>
		/// Runs after each test, once its last phase is done.
		/// </summary>
		public virtual void shutdown() { }
	}
}
