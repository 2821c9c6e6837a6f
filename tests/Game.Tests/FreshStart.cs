using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

/// <summary>
/// Runs a test body in a fresh start of the program: the game, the stand-ins, the start (host) and this test assembly
/// are loaded anew in a load context of their own, so the game's statics begin as a new process's do, and the body
/// drives the start (Program.start, then the frame loop) as the engine would. The player's data folder is the only
/// thing that two starts share.
/// </summary>
public static class FreshStart
{
	private sealed class ProgramContext : AssemblyLoadContext
	{
		public ProgramContext() : base("fresh start") { }

		protected override Assembly Load(AssemblyName name)
		{
			// The test framework stays shared, so that a failed assert reaches the runner as it is.
			if (name.Name.StartsWith("xunit", StringComparison.Ordinal)) return null;
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
		}
	}

	/// <summary>
	/// Calls the public static method of the named class of this assembly in a fresh start, with the player's data
	/// folder, and returns what it returns.
	/// </summary>
	public static object run(Type type, string method, string data_path)
	{
		var context = new ProgramContext();
		Assembly tests = context.LoadFromAssemblyPath(typeof(FreshStart).Assembly.Location);
		using (context.EnterContextualReflection())
		{
			try
			{
				return tests.GetType(type.FullName).GetMethod(method).Invoke(null, new object[] { data_path });
			}
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}
}
