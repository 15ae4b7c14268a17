// Stand-in for the Unity player's part of the start: the objects of the Boot scene, the "_Network" scene that BootMain loads
// additively and the prefabs "Scene/Scene" + SceneType that GarbezaSceneManager instantiates (none of them is in the repository),
// then frames, printing each scene, state and screen change and tapping the named objects as NGUI's camera delivers a touch.
// The scenes name the game's classes as strings, as a scene file names its scripts.
//   Player.exe [--frames N] [--until ScreenName] [--data DIR] [--tap Name ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	// The Boot scene: an object a manager, each setting its Toolbox field in Awake or Start (the ones BootSystem.Start waits for,
	// and those the way to the home screen reads); BootSystem's object is "GameSystem" and the debug one
	// "DebugManager", names that the code finds them by.
	static readonly string[] BootScene =
	{
		"GameSystem: BootSystem DailyTimeManager",
		"BootMain: BootMain",
		"_QualityManager: QualityManager",
		"_SystemConfigure: SystemConfigure",
		"_ObjectManager: ObjectManager",
		"DebugManager: DebugManager",
		"_StopWatch: GarbezaStopWatch",
		"_SceneManager: GarbezaSceneManager",
		"_NowLoadingManager: NowLoadingManager",
		"_AssetManager: AssetManager",
		"_NetworkManager: NetworkManager",
		"_BlueToothConnector: BlueToothConnector",
		"_AudioManager: AudioManager",
		"AudioController: AudioController",
		"_ItemRewardManager: ItemRewardManager",
		"_ScreenSlideManager: MirabexScreenSlideManager",
		"_PhotonConnector: PhotonConnector",
		"_SystemText: GarbezaSystemText",
		"_CryptManager: CryptManager",
		"_SaveLoadManager: SaveLoadManager",
		"_TapEffectManager: TapEffectManager",
		"_TaskSuspendWatcher: TaskSuspendWatcher",
		"_NoahStateManager: NoahStateManager",
		"_UICKeyChainStoreManager: UICKeyChainStoreManager",
		"_LocationFinder: LocationFinder",
	};

	// Each scene's state machine: its state components, the first being the state it enters.
	static readonly string[][] SceneStates =
	{
		new[] { "Entry", "StateEntryInitialize", "StateEntryLogo", "StateEntryTitle" },
		new[] { "Main", "StateMainInitialize" },
		new[] { "Battle", "StateBattleInitialize", "StateBattleMain", "StateBattleMultiMain", "StateBattleNtMultiMain", "StateBattleResult" },
	};

	// The project's UI layers (Unity's tag manager settings), from 8 up, as GarbezaUILayerData names them.
	static readonly string[] Layers = { "BackGUI", "GUI", "FrontGUI", "TopGUI", "FadeGUI", "SystemGUI", "DebugGUI", "3DGUI" };

	public static int Main(string[] args)
	{
		int frames = 3000;
		string until = null, data = null;
		var taps = new List<string>();
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--frames") frames = int.Parse(args[++i]);
			else if (args[i] == "--until") until = args[++i];
			else if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--tap") while (i + 1 < args.Length && !args[i + 1].StartsWith("--")) taps.Add(args[++i]);
			else { System.Console.Error.WriteLine("usage: Player.exe [--frames N] [--until ScreenName] [--data DIR] [--tap Name ...]"); return 2; }
		}
		Application.persistentDataPath = data ?? Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
		for (int i = 0; i < Layers.Length; i++) EngineHost.DefineLayer(8 + i, Layers[i]);

		EngineHost.RegisterScene("Boot", () =>
		{
			foreach (string line in BootScene)
			{
				string[] parts = line.Split(':');
				var go = new GameObject(parts[0]);
				foreach (string type in parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) go.AddComponent(type);
			}
			// The system texts shipped with the game; nothing to download at the start.
			var text = GameObject.Find("_SystemText").GetComponent<GarbezaSystemText>();
			text.PreInTexts = Resources.LoadAll<TextAsset>("SystemText");
			text.DownloadTexts = new string[0];
		});
		EngineHost.RegisterScene("_Network", () => new GameObject("_Network").AddComponent("BootNetwork"));
		foreach (string[] scene in SceneStates)
		{
			GameObject prefab = EngineHost.NewPrefab("Scene" + scene[0]);
			var machine = new GameObject("StateMachine");
			machine.transform.SetParent(prefab.transform, false);
			for (int i = 1; i < scene.Length; i++) machine.AddComponent(scene[i]);
			var sm = machine.AddComponent<GarbezaStateMachine>();
			sm.StateTypes = new List<string>(scene).GetRange(1, scene.Length - 1).ToArray();
			sm.ActiveState = scene[1];
			EngineHost.RegisterResource("Scene/Scene" + scene[0], prefab);
		}

		string scenePrinted = null, statePrinted = null, screenPrinted = null;
		EngineHost.LoadScene("Boot", false);
		for (int frame = 1; frame <= frames; frame++)
		{
			EngineHost.RunFrame();
			// WWW works in real time: the frame clock waits for the server, so runs repeat.
			for (int waited = 0; EngineHost.PendingRequests > 0 && waited < 30000; waited += 5) Thread.Sleep(5);

			GameObject machine = GameObject.Find("StateMachine");
			string scene = Toolbox.SceneManager != null ? Toolbox.SceneManager.ActiveSceneType.ToString() : null;
			string state = machine != null ? machine.GetComponent<GarbezaStateMachine>().ActiveState : null;
			string screen = Toolbox.UIManager != null ? Toolbox.UIManager.ScreenName : null;
			if (scene != scenePrinted && scene != null) System.Console.WriteLine("[Player] frame " + frame + ": scene " + (scenePrinted = scene));
			if (state != statePrinted && state != null) System.Console.WriteLine("[Player] frame " + frame + ": state " + (statePrinted = state));
			if (screen != screenPrinted && !string.IsNullOrEmpty(screen)) System.Console.WriteLine("[Player] frame " + frame + ": screen " + (screenPrinted = screen));
			if (until != null && screen == until)
			{
				System.Console.WriteLine("[Player] reached " + until + " at frame " + frame);
				return 0;
			}
			if (taps.Count > 0)
			{
				GameObject target = Touchable(taps[0]);
				if (target != null)
				{
					System.Console.WriteLine("[Player] frame " + frame + ": tap " + taps[0]);
					taps.RemoveAt(0);
					EngineHost.Tap(target);
				}
			}
		}
		System.Console.WriteLine("[Player] stopped after " + frames + " frames on " + (screenPrinted ?? "no screen"));
		return until == null ? 0 : 1;
	}

	// An active object of that name that NGUI's camera would hit: it has a collider, on a layer the camera takes events from.
	static GameObject Touchable(string name)
	{
		GameObject camera = GameObject.Find("Camera2D");
		UICamera uiCamera = camera != null ? camera.GetComponent<UICamera>() : null;
		foreach (GameObject go in EngineHost.ActiveObjects())
			if (go.name == name && go.GetComponent<Collider>() != null && (uiCamera == null || (uiCamera.eventReceiverMask & (1 << go.layer)) != 0))
				return go;
		return null;
	}
}
