// The start: plays the engine's part and no more. It creates the objects that a scene must hold, loads the next
// scene when the game asks, and runs the frame loop until Application.Quit() or the frames / seconds given.
//   host [--frames N] [--seconds S] [--scene NAME] [--accept-terms] [--unit-tests]
// --accept-terms: the player accepts the terms-of-service (GDPR) prompt that the device shows at loading; without it
// the game waits at the Loading scene, as it does on a device until the player answers.
// --unit-tests runs the batch-mode start instead (Unity's -batchmode -executeMethod): a UnitTestRunner object.
// Exit code: 0, or 1 when the game logged an exception.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
		{ "Main", new[] { "Main", SINGLETONS } },
		{ "UnitTests", new[] { "UnitTestRunner" } },
		// The automation options screen, which then loads Loading (AutomationStartGameButton).
		{ "Automation", new[] { "AutomationSetup" } },
	};

	/// <summary>
	/// Stands for every scene manager of the game (each MonoBehaviourSingleton), which the code finds with
	/// FindObjectOfType, but those that the table names itself (a manager of another scene stays out of Main).
	/// </summary>
	private const string SINGLETONS = "*MonoBehaviourSingleton";

	public static int Main(string[] args)
	{
		int frames = int.MaxValue;
		float seconds = float.MaxValue;
		string scene = "Loading";
		bool accept_terms = false;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--frames": frames = int.Parse(args[++i]); break;
				case "--seconds": seconds = float.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture); break;
				case "--scene": scene = args[++i]; break;
				case "--unit-tests": scene = "UnitTests"; break;
				case "--accept-terms": accept_terms = true; break;
				default: Console.Error.WriteLine("unknown argument " + args[i]); return 2;
			}
		}
		if (frames == int.MaxValue && seconds == float.MaxValue && scene != "UnitTests") frames = 600;
		Engine.SceneNames.AddRange(s_scenes.Keys);
		Engine.SceneLoader = load_scene;
		Engine.LoadSceneNow(scene);
		if (accept_terms)
		{
			// The device's prompt reports the player's answer to the game.
			Type terms = Type.GetType("CyleBex.NativeUtilities.TermsOfServiceManager, Game");
			terms?.GetMethod("on_gdpr_prompt_result")?.Invoke(null, new object[] { true });
		}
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
		// As Unity loads a scene, every object is in it and active before the first Awake: the holders are made
		// under an inactive root, which is then activated once (Awake and OnEnable run object by object, and
		// FindObjectOfType finds the objects not awoken yet), and then leaves them at the scene's top level.
		var loading = new GameObject(name);
		loading.SetActive(false);
		var holders = new List<GameObject>();
		foreach (string script in scripts.SelectMany(expand))
		{
			Type type = Type.GetType(script + ", Game");
			if (type == null) { Debug.Log("host: " + script + " is not in the build yet"); continue; }
			var holder = new GameObject(script);
			holder.transform.SetParent(loading.transform, false);
			wire(holder.AddComponent(type), 2);
			holders.Add(holder);
		}
		loading.SetActive(true);
		foreach (GameObject holder in holders) holder.transform.SetParent(null, false);
		UnityEngine.Object.DestroyImmediate(loading);
		return true;
	}

	private static IEnumerable<string> expand(string script)
	{
		if (script != SINGLETONS) return new[] { script };
		Assembly game = Assembly.Load("Game");
		var elsewhere = new HashSet<string>(s_scenes.Values.SelectMany(s => s));
		return game.GetTypes().Where(t => !t.IsAbstract && !t.IsGenericType && is_scene_singleton(t) && FindAny(t) == null && !elsewhere.Contains(t.FullName))
			.Select(t => t.FullName).OrderBy(n => n, StringComparer.Ordinal);
	}

	private static bool is_scene_singleton(Type type)
	{
		for (Type t = type.BaseType; t != null; t = t.BaseType)
			if (t.IsGenericType && t.GetGenericTypeDefinition().Name.StartsWith("MonoBehaviourSingleton")) return true;
		return false;
	}

	private static UnityEngine.Object FindAny(Type type) { return UnityEngine.Object.FindObjectOfType(type); }

	/// <summary>
	/// What the engine does when it loads a scene object: serialized fields get their values before Awake. The
	/// scenes are not in the repo, so a reference the scene would set is a blank placeholder of its type (a child
	/// object holding that component, as missing art is blank), and arrays, lists, strings and serializable classes
	/// are empty, never null, as Unity's deserialization leaves them.
	/// </summary>
	private static void wire(Component script, int depth)
	{
		for (Type t = script.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (field.IsInitOnly || field.IsNotSerialized || !(field.IsPublic || field.IsDefined(typeof(SerializeField), true))) continue;
				object value = field.GetValue(script);
				if (value != null && !(value is UnityEngine.Object o && o == null)) continue;
				object placeholder = make_placeholder(field.FieldType, field.Name, script, depth);
				if (placeholder != null) field.SetValue(script, placeholder);
			}
		}
	}

	private static object make_placeholder(Type type, string name, Component owner, int depth)
	{
		if (type == typeof(string)) return string.Empty;
		if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return System.Activator.CreateInstance(type);
		if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
		{
			if (depth <= 0 || type.IsAbstract || type.IsInterface) return null;
			var child = new GameObject(name);
			child.transform.SetParent(owner.transform, false);
			if (type == typeof(GameObject)) return child;
			if (type == typeof(Transform)) return child.transform;
			Component component = child.AddComponent(type);
			if (component is MonoBehaviour) wire(component, depth - 1);
			return component;
		}
		if (typeof(UnityEngine.Object).IsAssignableFrom(type))
			return type.IsAbstract ? null : System.Activator.CreateInstance(type, true);
		if (type.IsClass && type.IsSerializable && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) return System.Activator.CreateInstance(type);
		return null;
	}
}
