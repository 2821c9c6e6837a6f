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
		forget_scene_singletons();
		Debug.ResetCounts();
		Application.persistentDataPath = m_data_path;
	}

	/// <summary>
	/// The scene managers (MonoBehaviourSingleton) keep the instance they found, even once it is destroyed: as a new
	/// start of the program would, each test begins with none.
	/// </summary>
	private static void forget_scene_singletons()
	{
		foreach (System.Type type in typeof(MonoBehaviourSingleton<>).Assembly.GetTypes())
		{
			System.Type base_type = type.BaseType;
			if (type.IsAbstract || type.IsGenericType || base_type == null || !base_type.IsGenericType || base_type.GetGenericTypeDefinition() != typeof(MonoBehaviourSingleton<>)) continue;
			object holder = base_type.GetField("s_singleton_object", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
			holder.GetType().GetProperty("Instance").SetValue(holder, null);
		}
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
