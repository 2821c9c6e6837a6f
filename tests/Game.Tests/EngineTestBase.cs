using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts from an empty scene at time zero, with player prefs in a folder of its own.
/// </summary>
public abstract class EngineTestBase : IDisposable
{
	protected readonly string m_data_path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected EngineTestBase()
	{
		Debug.WriteToConsole = false;
		Engine.Reset();
		Debug.ResetCounts();
		Application.persistentDataPath = m_data_path;
	}

	/// <summary>Runs the frame loop for the given number of frames.</summary>
	protected static void run_frames(int count)
	{
		for (int i = 0; i < count; i++) Engine.RunFrame();
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(m_data_path, true); } catch (IOException) { }
	}
}
