// Stand-in for Unity's engine: Application (scene loading from host-registered scenes, paths, platform, log callback).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage { English = 10, Japanese = 22, Unknown = 42 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		static LogCallback logCallback;
		public static event LogCallback logMessageReceived;
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			if (logCallback != null) logCallback(condition, stackTrace, type);
			if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
		}

		static string root = Path.Combine(Path.GetTempPath(), "unity-standin");
		static string persistent, cache, data, streaming;
		// The folders default to ones under the temp dir; the host may set them.
		public static string persistentDataPath { get { return Dir(ref persistent, "persistent"); } set { persistent = value; } }
		public static string temporaryCachePath { get { return Dir(ref cache, "cache"); } set { cache = value; } }
		public static string dataPath { get { return Dir(ref data, "data"); } set { data = value; } }
		public static string streamingAssetsPath { get { return Dir(ref streaming, "streaming"); } set { streaming = value; } }
		static string Dir(ref string field, string name)
		{
			if (field == null) field = Path.Combine(root, name);
			Directory.CreateDirectory(field);
			return field;
		}

		/// <summary>
		/// The host can set the platform, and also reachability, language and version below; in
		/// Unity these are read-only.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static int targetFrameRate { get; set; } = 30;
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
		public static string version { get; set; } = "1.0";

		/// <summary>
		/// Only writes the URL to standard output; Unity hands it to the device, which opens a
		/// browser or the app that owns the scheme.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("[Application.OpenURL] " + url); }
		internal static bool quitRequested;
		public static void Quit()
		{
			Console.Out.WriteLine("[Application.Quit]");
			// Nothing closes and the process goes on running; only the first call sends
			// OnApplicationQuit to every object, where a Unity player would shut down.
			if (!quitRequested) { quitRequested = true; EngineLoop.MessageAll("OnApplicationQuit", null); }
		}

		// ---- levels
		public static string loadedLevelName { get { return SceneLoader.loadedName; } }
		public static bool isLoadingLevel { get { return SceneLoader.Loading; } }
		public static void LoadLevel(string name) { SceneLoader.Queue(name, false); }
		public static void LoadLevelAdditive(string name) { SceneLoader.Queue(name, true); }
		public static AsyncOperation LoadLevelAsync(string name) { return SceneLoader.Queue(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return SceneLoader.Queue(name, true); }
	}

	// Scenes are builders registered by the host (EngineHost.RegisterScene); a load runs at the end of the frame, as Unity's does.
	internal static class SceneLoader
	{
		class Load { public string name; public bool additive; public bool done; }
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<Load> queue = new List<Load>();
		internal static string loadedName = "";

		internal static bool Loading { get { return queue.Count > 0; } }

		internal static void Register(string name, Action build) { scenes[name] = build; }

		internal static AsyncOperation Queue(string name, bool additive)
		{
			var op = new AsyncOperation();
			if (name == null || !scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return op;
			}
			var l = new Load { name = name, additive = additive };
			queue.Add(l);
			op.doneWhen = () => l.done;
			return op;
		}

		internal static void Reset() { scenes.Clear(); queue.Clear(); loadedName = ""; }

		internal static void RunPending()
		{
			while (queue.Count > 0)
			{
				var l = queue[0];
				queue.RemoveAt(0);
				LoadNow(l.name, l.additive);
				l.done = true;
			}
		}

		internal static void LoadNow(string name, bool additive)
		{
			if (!additive)
			{
				foreach (var g in EngineLoop.SceneObjects())
					if (g.transform.parent == null && !g.dontDestroyOnLoad) Object.DestroyImmediate(g);
				loadedName = name;
			}
			Console.Out.WriteLine("[Scene] " + (additive ? "added " : "loaded ") + name);
			EngineLoop.BeginBatch();
			try { scenes[name](); }
			finally { EngineLoop.EndBatch(); }
		}
	}
}
