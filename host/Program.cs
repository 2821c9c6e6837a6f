// The start: plays the engine's part and no more. It creates the objects that a scene must hold, loads the next
// scene when the game asks, and runs the frame loop until Application.Quit() or the frames / seconds given.
//   host [--frames N] [--seconds S] [--scene NAME] [--accept-terms] [--unit-tests]
// --accept-terms: the player accepts the terms-of-service (GDPR) prompt that the device shows at loading; without it
// the game waits at the Loading scene, as it does on a device until the player answers.
// --unit-tests runs the batch-mode start instead (Unity's -batchmode -executeMethod): a UnitTestRunner object.
// The game's servers: the start runs their loopback stand-in (stubs/server/GameServer) for the run, its data in the
// folder GAME_SERVER_DATA (default: a folder under the system temp dir), unless the setting GAME_SERVER names one; and
// the time server's (stubs/server/NtpResponder) on a free port, unless NTP_SERVER or NTP_PORT is set; and the feedback
// mail server's (stubs/server/SmtpResponder) where the A/B values name it, unless FEEDBACK_MAIL_SERVER is set.
// Exit code: 0, or 1 when the game logged an exception (or, with --unit-tests, an in-game unit test failed).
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
		{ "Loading", new[] { "Loading", "RenleRiaStarter" } },
		{ "Main", new[] { "Main", SINGLETONS } },
		// The test scene also holds Progression: the game's tests init and destroy MonoBehaviourSingleton<Progression>.Instance
		// without making one (BonusSystem, Collection*, CraftingEvent, ItemStorage, Offerwall, SeasonalEvent tests), and the
		// prize lines' CollectionsManagerUI, which CollectionRefactorUnitTests activates, inits and destroys; the
		// ResourceManager that loads the test machine (CraftingEvent, ItemStorage, SeasonalEvent tests), the seasonal prizes
		// that SeasonalContentManager.init inits (SeasonalEventUnitTests) and the ad system that a shown tutorial turns the
		// banner off with (TutorialManagerUnitTests); the managers that the event managers reach as their phases change
		// (CraftingEvent, SeasonalEvent tests): the tutorials (not set up, so no tutorial shows), the field's items, the
		// player's resources, the offer packs, the rewarded chests and the keys (the event's reward tiers ask keys).
		{ "UnitTests", new[] { "UnitTestRunner", "Progression", "CollectionsManagerUI", "ResourceManager", "SeasonalPrizeManager", "AdSystemCoinDozer", "TutorialManager", "ItemStorage", "PlayerResourceManager", "OfferPackManager", "RewardedChestManager", "KeySpawnManager" } },
		// The automation options screen, which then loads Loading (AutomationStartGameButton).
		{ "Automation", new[] { "AutomationSetup" } },
	};

	/// <summary>
	/// Stands for every scene manager of the game (each MonoBehaviourSingleton and the like), which the code finds
	/// with FindObjectOfType, but those that the table names itself (a manager of another scene stays out of Main).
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
		string server_data = Environment.GetEnvironmentVariable("GAME_SERVER_DATA") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin", "server");
		GameServer server = null;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER")))
		{
			server = new GameServer(server_data);
			server.Start(0);
			Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
		}
		// The time servers: the start answers the game's network date itself (the loopback NtpResponder) unless the
		// settings NTP_SERVER / NTP_PORT name one.
		NtpResponder time_server = null;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("NTP_SERVER")) && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("NTP_PORT")))
		{
			// The game asks 127.0.0.1 when NTP_SERVER is unset; only the port is the responder's own.
			time_server = new NtpResponder();
			Environment.SetEnvironmentVariable("NTP_PORT", time_server.Start(0).ToString());
		}
		// The feedback mail server that the dashboard's values name (localhost, its port and account): the loopback
		// SmtpResponder, its mail in the server data's mail/, unless the setting FEEDBACK_MAIL_SERVER says one runs there.
		SmtpResponder mail_server = null;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("FEEDBACK_MAIL_SERVER")))
		{
			try { mail_server = SmtpResponder.StartServed(System.IO.Path.Combine(server_data, "mail")); }
			catch (System.Net.Sockets.SocketException e) { Debug.Log("host: no feedback mail server: " + e.Message); }
		}
		start(scene, accept_terms);
		if (scene == "UnitTests" && UnityEngine.Object.FindObjectOfType(typeof(MonoBehaviour)) == null)
		{
			Debug.LogError("host: the in-game unit tests are not in the build yet");
			return 1;
		}
		Engine.Run(frames, seconds);
		server?.Stop();
		time_server?.Stop();
		mail_server?.Stop();
		Debug.Log("host: ran " + Time.frameCount + " frames, " + Debug.ErrorCount + " errors, " + Debug.ExceptionCount + " exceptions");
		// The in-game unit tests fail the run when one of them failed.
		object failed_tests = scene == "UnitTests" ? Type.GetType("UnitTest.UnitTestManager, Game")?.GetProperty("FailedTestCount")?.GetValue(null) : null;
		return Debug.ExceptionCount > 0 || (failed_tests is int failed && failed > 0) ? 1 : 0;
	}

	/// <summary>
	/// Loads the first scene, as the engine does when the program starts; the frame loop is the caller's.
	/// </summary>
	public static void start(string scene, bool accept_terms)
	{
		Engine.SceneNames.AddRange(s_scenes.Keys);
		Engine.SceneLoader = load_scene;
		SceneData.Blanks = (component, left_empty) => wire(component, component, 2, left_empty);
		// The batch-mode player runs the tests' frames in real time, so that their realtime waits and the event dates
		// they set on the system clock keep pace.
		Engine.RealTime = scene == "UnitTests";
		Engine.LoadSceneNow(scene);
		if (accept_terms)
		{
			// The device's prompt reports the player's answer to the game.
			Type terms = Type.GetType("CyleBex.NativeUtilities.TermsOfServiceManager, Game");
			terms?.GetMethod("on_gdpr_prompt_result")?.Invoke(null, new object[] { true });
		}
	}

	private static bool load_scene(string name)
	{
		if (!s_scenes.TryGetValue(name, out string[] scripts)) return false;
		// The values that the scene's objects hold (Scenes/<name>.json beside the program): the scene's own data, then
		// what the game's edition (AppInfo's app type) holds in its scene beside it (Scenes/<name>.<app type>.json).
		string edition = Type.GetType("Platforms, Game")?.GetProperty("AppType")?.GetValue(null)?.ToString();
		var data = new List<System.Text.Json.JsonDocument>();
		foreach (string file_name in new[] { name + ".json", name + "." + edition + ".json" })
		{
			string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Scenes", file_name);
			if (System.IO.File.Exists(file)) data.Add(System.Text.Json.JsonDocument.Parse(System.IO.File.ReadAllText(file)));
		}
		var elsewhere = new HashSet<string>();
		foreach (System.Text.Json.JsonDocument values in data)
			if (values.RootElement.TryGetProperty("held_elsewhere", out System.Text.Json.JsonElement held))
				foreach (System.Text.Json.JsonElement script in held.EnumerateArray()) elsewhere.Add(script.GetString());
		// The scene's scripts sit under one root object named after the scene, as a scene groups its managers.
		// As Unity loads a scene, every object is in it and active before the first Awake: the root is activated
		// once, when all are made and wired (Awake and OnEnable run object by object, and FindObjectOfType finds
		// the objects not awoken yet).
		var root = new GameObject(name);
		root.SetActive(false);
		foreach (string script in scripts.SelectMany(expand).Where(s => !elsewhere.Contains(s)))
		{
			Type type = Type.GetType(script + ", Game");
			if (type == null) { Debug.Log("host: " + script + " is not in the build yet"); continue; }
			var holder = new GameObject(script);
			holder.transform.SetParent(root.transform, false);
			holder.AddComponent(type);
		}
		foreach (System.Text.Json.JsonDocument values in data) SceneData.Apply(root, values.RootElement);
		SceneData.Fill(root);
		root.SetActive(true);
		foreach (System.Text.Json.JsonDocument values in data) values.Dispose();
		return true;
	}

	private static IEnumerable<string> expand(string script)
	{
		if (script != SINGLETONS) return new[] { script };
		Assembly game = Assembly.Load("Game");
		// The test scene is a start of its own, so the managers it holds stay in Main as well.
		var elsewhere = new HashSet<string>(s_scenes.Where(s => s.Key != "UnitTests").SelectMany(s => s.Value));
		return game.GetTypes().Where(t => !t.IsAbstract && !t.IsGenericType && is_scene_singleton(t) && FindAny(t) == null && !elsewhere.Contains(t.FullName))
			.Select(t => t.FullName).OrderBy(n => n, StringComparer.Ordinal);
	}

	/// <summary>
	/// A MonoBehaviourSingleton, or a script that finds its own instance the same way, through a static
	/// SingletonObject of its type (the event managers and coin effects that have a base class of their own).
	/// </summary>
	private static bool is_scene_singleton(Type type)
	{
		// A subclass of a scene manager (ShakeSystemCannon for ShakeSystem) stands in its place only where the scene's
		// data names it.
		for (Type t = type.BaseType; t != null; t = t.BaseType)
			if (t.IsGenericType && t.GetGenericTypeDefinition().Name.StartsWith("MonoBehaviourSingleton")) return t.GetGenericArguments()[0] == type;
		return typeof(MonoBehaviour).IsAssignableFrom(type) && type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
			.Any(f => f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition().Name.StartsWith("SingletonObject") && f.FieldType.GetGenericArguments()[0] == type);
	}

	private static UnityEngine.Object FindAny(Type type) { return UnityEngine.Object.FindObjectOfType(type); }

	/// <summary>
	/// What the engine does when it loads a scene object: serialized fields get their values before Awake. The
	/// scenes are not in the repo, so a reference the scene would set is a blank placeholder of its type (a child
	/// object holding that component, as missing art is blank), and arrays, lists, strings and serializable classes
	/// (with their own fields, in turn) are empty, never null, as Unity's deserialization leaves them.
	/// </summary>
	private static void wire(object target, Component owner, int depth, ISet<string> left_empty = null)
	{
		for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (field.IsInitOnly || field.IsNotSerialized || !(field.IsPublic || field.IsDefined(typeof(SerializeField), true))) continue;
				if (left_empty != null && left_empty.Contains(field.Name)) continue;
				object value = field.GetValue(target);
				if (value is Array sized && sized.Rank == 1)
				{
					// An array that the code sizes itself (a row of reels, say): the scene sets each of its slots.
					for (int i = 0; i < sized.Length; i++)
						if (sized.GetValue(i) == null) sized.SetValue(make_placeholder(sized.GetType().GetElementType(), field.Name + i, owner, depth), i);
				}
				// The values that the scene's data gives are filled in turn, as Unity leaves none of their fields null.
				if (value is System.Collections.IList items)
				{
					foreach (object item in items) fill_serializable(item, owner, depth);
					continue;
				}
				if (value != null && !(value is UnityEngine.Object o && o == null)) { fill_serializable(value, owner, depth); continue; }
				object placeholder = make_placeholder(field.FieldType, field.Name, owner, depth);
				if (placeholder != null) field.SetValue(target, placeholder);
			}
		}
	}

	private static void fill_serializable(object value, Component owner, int depth)
	{
		Type type = value?.GetType();
		if (type == null || value is UnityEngine.Object || value is string || !type.IsClass || !type.IsSerializable || !s_filling.Add(type)) return;
		wire(value, owner, depth);
		s_filling.Remove(type);
	}

	/// <summary>The serializable classes being filled, so that a class that holds its own type ends.</summary>
	private static readonly HashSet<Type> s_filling = new HashSet<Type>();

	/// <summary>
	/// A scene holds a concrete script where a field names an abstract one: the first concrete subclass (by name)
	/// of the game or of the abstract type's own library.
	/// </summary>
	private static Type concrete(Type type)
	{
		return new[] { Assembly.Load("Game"), type.Assembly }.Distinct().SelectMany(a => a.GetTypes())
			.Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition && type.IsAssignableFrom(t))
			.OrderBy(t => t.FullName, StringComparer.Ordinal).FirstOrDefault();
	}

	private static object make_placeholder(Type type, string name, Component owner, int depth)
	{
		if (type == typeof(string)) return string.Empty;
		if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return System.Activator.CreateInstance(type);
		if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
		{
			if (type.IsAbstract) type = concrete(type);
			if (depth <= 0 || type == null) return null;
			var child = new GameObject(name);
			child.transform.SetParent(owner.transform, false);
			if (type == typeof(GameObject)) return child;
			if (type == typeof(Transform)) return child.transform;
			Component component = child.AddComponent(type);
			if (component is MonoBehaviour) wire(component, component, depth - 1);
			return component;
		}
		if (typeof(UnityEngine.Object).IsAssignableFrom(type))
			return type.IsAbstract ? null : System.Activator.CreateInstance(type, true);
		if (!type.IsClass || !type.IsSerializable || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null || !s_filling.Add(type)) return null;
		object instance = System.Activator.CreateInstance(type);
		wire(instance, owner, depth);
		s_filling.Remove(type);
		return instance;
	}
}
