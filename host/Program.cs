// The start: plays the engine's part and no more. It creates the objects that a scene must hold, loads the next
// scene when the game asks, and runs the frame loop until Application.Quit() or the frames / seconds given.
//   host [--frames N] [--seconds S] [--scene NAME] [--unit-tests]
// --unit-tests runs the batch-mode start instead (Unity's -batchmode -executeMethod): a UnitTestRunner object.
// Exit code: 0, or 1 when the game logged an exception.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// What each scene holds: the scripts that the code finds with FindObjectOfType or that start it, each on an
	/// object of its own name. The scenes themselves are not in the repo; a script that is not in the build yet is
	/// left out.
	/// </summary>
	private static readonly Dictionary<string, string[]> s_scenes = new Dictionary<string, string[]>
	{
		{ "Loading", new[] { "Loading" } },
		{ "Main", new[] { "Main" } },
		{ "UnitTests", new[] { "UnitTestRunner" } },
	};

	public static int Main(string[] args)
	{
		int frames = int.MaxValue;
		float seconds = float.MaxValue;
		string scene = "Loading";
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--frames": frames = int.Parse(args[++i]); break;
				case "--seconds": seconds = float.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture); break;
				case "--scene": scene = args[++i]; break;
				case "--unit-tests": scene = "UnitTests"; break;
				default: Console.Error.WriteLine("unknown argument " + args[i]); return 2;
			}
		}
		if (frames == int.MaxValue && seconds == float.MaxValue && scene != "UnitTests") frames = 600;
		Engine.SceneNames.AddRange(s_scenes.Keys);
		Engine.SceneLoader = load_scene;
		Engine.LoadSceneNow(scene);
		if (scene == "UnitTests" && UnityEngine.Object.FindObjectOfType(typeof(MonoBehaviour)) == null)
		{
			Debug.LogError("host: the in-game unit tests are not in the build yet");
			return 1;
		}
		Engine.Run(frames, seconds);
		Debug.Log("host: ran " + Time.frameCount + " frames, " + Debug.ErrorCount + " errors, " + Debug.ExceptionCount + " exceptions");
		return Debug.ExceptionCount > 0 ? 1 : 0;
	}

	private static bool load_scene(string name)
	{
		if (!s_scenes.TryGetValue(name, out string[] scripts)) return false;
		foreach (string script in scripts)
		{
			Type type = Type.GetType(script + ", Game");
			if (type == null) { Debug.Log("host: " + script + " is not in the build yet"); continue; }
			new GameObject(script).AddComponent(type);
		}
		return true;
	}
}
