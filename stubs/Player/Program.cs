// Stand-in for the Unity player's part of the start: the objects of the Boot scene, the "_Network" scene that BootMain loads
// additively and the prefabs "Scene/Scene" + SceneType that GarbezaSceneManager instantiates (none of them is in the repository),
// then frames, printing each scene, state and screen change and tapping the named objects as NGUI's camera delivers a touch.
// The scenes name the game's classes as strings, as a scene file names its scripts.
//   Player.exe [--frames N] [--until ScreenName] [--data DIR] [--scene NAME] [--tap Name ...]
// A --tap item "X,Y:S" instead holds a finger on the screen at X,Y for S seconds (the debug menu opens on a long press in
// the top-left corner: "10,1130:1"); "X,Y>X2,Y2:S" waits S seconds, then puts a finger down at X,Y, slides it to X2,Y2 and
// lifts it, as a touch (the battle's pull and release). "Part/Name" taps the Name below an object named Part, where several
// parts hold a button of that name ("QuestBluetoothMultiTop/QuestButton1"). "Name:S" holds a finger on the named object for
// S seconds (OnPress(true), then OnPress(false): the home's deck button). "Name=text" types text into the UIInput on, under
// or above the named object and submits it (name entry, serial code, takeover input, friend search). "[Text]" presses the
// immediate-mode GUI button of that text (a line break read as a space), as the viewers draw them in OnGUI; "[Text]#N" the Nth
// button of that text, in the order drawn (the sound viewer's second "[Stop]", the music's: "[Stop]#2"). "pause:S" sends
// the app to the background for S seconds and back (EngineHost.Pause), once the screen has stood for a second. "labels"
// prints each active label of the open screens with its text, once the screen has stood for a second.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	// The Boot scene: an object a manager, each setting its Toolbox field in Awake or Start (the ones BootSystem.Start waits for,
	// and those the way to the home screen reads); BootSystem's object is "GameSystem" and the debug one
	// "DebugManager", names that the code finds them by. They stand under the root "_System", which BootSystem keeps
	// across scene loads and a software reset (MirabexSystem.SoftwareReset) destroys.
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

	// The debug menu's viewer scenes, which it loads by name (Application.LoadLevel): an object a line, as in the Boot scene.
	// The model and map viewers' "ObjectFactory" makes their parts from the prefabs of its list, found by name; the map viewer opens
	// only as a start scene (--scene MapViewer), as nothing in the game loads it.
	static readonly string[][] ViewerScenes =
	{
		new[] { "ModelViewer", "ModelViewer: ModelViewer", "InitializeSystem: ModelViewerInitializeSystem", "UIRoot:", "ModelTypeEvent: ModelViewerModelTypeEvent",
			"ModelViewerInput: ModelViewerInput", "ViewerCamera: Camera ModelViewerCamera", "ObjectFactory: ModelViewerObjectFctory" },
		new[] { "SoundViewer", "SoundViewer: SoundViewer" },
		new[] { "MapViewer", "InitializeSystem: MapViewerInitializeSystem", "ViewerCamera: Camera ModelViewerCamera", "ObjectFactory: ModelViewerObjectFctory" },
	};
	static readonly string[] ModelViewerParts =
	{
		"ModelViewerBundleLoader: ModelViewerBundleLoader", "ModelResourceManager: ModelResoueceManager", "ModelViewerFloor:", "ModelViewerMapManager: ModelViewerMapManager",
		"ModelViewerGUI: ModelViewerGUI", "LoadmodelInterface: LoadmodelInterface",
	};
	static readonly string[] MapViewerParts =
	{
		"MapViewerBundleLoader: MapViewerBundleLoader", "MapViewerResourceManager: MapViewerModelResoueceManager", "MapViewerEventManager: MapViewerEventManager",
		"MapViewerGUI: MapViewerGUI",
	};

	// The project's UI layers (Unity's tag manager settings), from 8 up, as GarbezaUILayerData names them.
	static readonly string[] Layers = { "BackGUI", "GUI", "FrontGUI", "TopGUI", "FadeGUI", "SystemGUI", "DebugGUI", "3DGUI" };

	public static int Main(string[] args)
	{
		int frames = 3000;
		string until = null, data = null, startScene = null;
		var taps = new List<string>();
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--frames") frames = int.Parse(args[++i]);
			else if (args[i] == "--until") until = args[++i];
			else if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--scene") startScene = args[++i];
			else if (args[i] == "--tap") while (i + 1 < args.Length && !args[i + 1].StartsWith("--")) taps.Add(args[++i]);
			else { System.Console.Error.WriteLine("usage: Player.exe [--frames N] [--until ScreenName] [--data DIR] [--scene NAME] [--tap Name ...]"); return 2; }
		}
		Application.persistentDataPath = data ?? Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
		for (int i = 0; i < Layers.Length; i++) EngineHost.DefineLayer(8 + i, Layers[i]);

		Action boot = () =>
		{
			// The managers stand under GameSystem, whose BootSystem keeps its root "_System" across scene loads, and which a
			// software reset (MirabexSystem.SoftwareReset) destroys; BootMain is not kept.
			var system = new GameObject("_System");
			// The UI root stands in the scene before the managers (BootSystem finds it and makes none), so that the loading
			// overlay's manager, starting, builds its part on the UI manager's panels.
			var uiRoot = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI_Root"));
			uiRoot.name = "UI_Root";
			uiRoot.transform.SetParent(system.transform, false);
			GameObject gameSystem = null, systemText = null;
			foreach (string line in BootScene)
			{
				if (line.StartsWith("BootMain")) { NewObject(line, false); continue; }
				GameObject go = NewObject(line, false, (gameSystem ?? system).transform);
				if (gameSystem == null) gameSystem = go;
				if (line.StartsWith("_SystemText")) systemText = go;
			}
			// The system texts shipped with the game, and the text asset of the bundle that the start downloads (group Common), set
			// on this scene's own object: the sound viewer's CLOSE loads the scene on top of the running game's.
			var text = systemText.GetComponent<GarbezaSystemText>();
			text.PreInTexts = Resources.LoadAll<TextAsset>("SystemText");
			text.DownloadTexts = new[] { "GameText" };
		};
		EngineHost.RegisterScene("Boot", boot);
		// A software reset (MirabexSystem.SoftwareReset) loads "SoftwareReset", whose component clears the game's state and
		// loads "_Mirabex", the start's scene again.
		EngineHost.RegisterScene("SoftwareReset", () => NewObject("SoftwareReset: SoftwareReset", false));
		EngineHost.RegisterScene("_Mirabex", boot);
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

		foreach (string[] scene in ViewerScenes)
		{
			string[] objects = scene;
			EngineHost.RegisterScene(scene[0], () =>
			{
				for (int i = 1; i < objects.Length; i++) NewObject(objects[i], false);
				var factory = GameObject.Find("ObjectFactory");
				if (factory == null) return;
				var parts = new List<GameObject>();
				if (objects[0] == "MapViewer")
				{
					foreach (string line in MapViewerParts) parts.Add(NewObject(line, true));
					factory.GetComponent<ModelViewerObjectFctory>().ObjectList = parts.ToArray();
					parts[2].GetComponent<MapViewerEventManager>().ModelObjectPrefab = NewObject("ModelForMapViewer: ModelForMapViewer", true);
					return;
				}
				foreach (string line in ModelViewerParts) parts.Add(NewObject(line, true));
				factory.GetComponent<ModelViewerObjectFctory>().ObjectList = parts.ToArray();
				// The prefabs the parts instantiate: the model, the map and the loaded resource.
				parts[1].GetComponent<ModelResoueceManager>().ModelInterfaceObject = "LoadmodelInterface";
				parts[1].GetComponent<ModelResoueceManager>().ModelResouecePrefab = NewObject("ModelResource: ModelResource", true);
				parts[3].GetComponent<ModelViewerMapManager>().MapModelPrefab = NewObject("ModelForMapViewer: ModelForMapViewer", true);
				parts[5].GetComponent<LoadmodelInterface>().ModelPrefab = NewObject("ModelForViewer: ModelForViewer", true);
				// The type picker in the UI root: its choice sets up the bundle loader for that type.
				var picker = NewObject("ModelTypeList: UIPopupList", false).GetComponent<UIPopupList>();
				picker.transform.SetParent(GameObject.Find("UIRoot").transform, false);
				picker.items = new List<string> { "Character", "Head", "Stage", "Other" };
				picker.onChange.Add(new EventDelegate(GameObject.Find("ModelTypeEvent").GetComponent<ModelViewerModelTypeEvent>(), "SetCurrentSelection"));
			});
		}

		string scenePrinted = null, statePrinted = null, screenPrinted = null;
		int pressFrames = 0, screenFrame = 0;
		var pull = new Queue<KeyValuePair<TouchPhase, Vector2>>();
		Vector2 pressAt = Vector2.zero, pullFrom = Vector2.zero;
		EngineHost.LoadScene("Boot", false);
		for (int frame = 1; frame <= frames; frame++)
		{
			EngineHost.RunFrame();
			// "--scene NAME": once the boot has opened the game's first scene, that scene of the build opens in its place.
			if (startScene != null && GameObject.Find("StateMachine") != null)
			{
				Application.LoadLevel(startScene);
				startScene = null;
			}
			// WWW works in real time: the frame clock waits for the server, so runs repeat.
			for (int waited = 0; EngineHost.PendingRequests > 0 && waited < 30000; waited += 5) Thread.Sleep(5);
			// Photon's cloud and the other players answer in real time: the clock waits for the cloud's welcome, and while
			// connected to it a frame lasts its own time.
			for (int waited = 0; PhotonNetwork.connecting && waited < 30000; waited += 5) Thread.Sleep(5);
			if (PhotonNetwork.connected) Thread.Sleep((int)(Time.deltaTime * 1000));

			GameObject machine = GameObject.Find("StateMachine");
			string scene = Toolbox.SceneManager != null ? Toolbox.SceneManager.ActiveSceneType.ToString() : null;
			string state = machine != null ? machine.GetComponent<GarbezaStateMachine>().ActiveState : null;
			string screen = Toolbox.UIManager != null ? Toolbox.UIManager.ScreenName : null;
			if (scene != scenePrinted && scene != null) System.Console.WriteLine("[Player] frame " + frame + ": scene " + (scenePrinted = scene));
			if (state != statePrinted && state != null) System.Console.WriteLine("[Player] frame " + frame + ": state " + (statePrinted = state));
			if (screen != screenPrinted && !string.IsNullOrEmpty(screen))
			{
				System.Console.WriteLine("[Player] frame " + frame + ": screen " + (screenPrinted = screen));
				screenFrame = frame;
			}
			if (until != null && screen == until)
			{
				System.Console.WriteLine("[Player] reached " + until + " at frame " + frame);
				return 0;
			}
			if (pressFrames > 0 && --pressFrames == 0)
			{
				EngineHost.SetMouse(0, false, pressAt);
				EngineHost.SetButton("Fire1", false);
				if (held) held.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				held = null;
			}
			else if (pressFrames > 0) { }
			else if (pull.Count > 0) { }
			else if (taps.Count > 0 && Pull(taps[0], pull))
			{
				System.Console.WriteLine("[Player] frame " + frame + ": pull " + taps[0]);
				taps.RemoveAt(0);
			}
			else if (taps.Count > 0 && Press(taps[0], out pressAt, out pressFrames))
			{
				System.Console.WriteLine("[Player] frame " + frame + ": press " + taps[0]);
				taps.RemoveAt(0);
				// A touch reaches Unity's input as the left mouse button, "Fire1".
				EngineHost.SetMouse(0, true, pressAt);
				EngineHost.SetButton("Fire1", true);
			}
			else if (taps.Count > 0 && taps[0].StartsWith("[") && (taps[0].EndsWith("]") || taps[0].Contains("]#")))
			{
				// "[Text]": presses the immediate-mode GUI button of that text (the developer tools' viewers), once it is drawn;
				// "[Text]#N" the Nth button of that text, in the order drawn.
				int close = taps[0].LastIndexOf(']');
				if (EngineHost.PressGUIButton(taps[0].Substring(1, close - 1), close == taps[0].Length - 1 ? 1 : int.Parse(taps[0].Substring(close + 2))))
				{
					System.Console.WriteLine("[Player] frame " + frame + ": press GUI " + taps[0]);
					taps.RemoveAt(0);
				}
			}
			else if (taps.Count > 0 && taps[0].Contains("="))
			{
				// "Name=text": types text into the UIInput on, under or above the named object (the game wraps a label in its
				// input) and submits it, as the keyboard's return does; on a UIPopupList, chooses that item.
				int eq = taps[0].IndexOf('=');
				GameObject field = Named(taps[0].Substring(0, eq));
				UIPopupList popup = field != null ? field.GetComponent<UIPopupList>() : null;
				if (popup != null && popup.items.Contains(taps[0].Substring(eq + 1)))
				{
					System.Console.WriteLine("[Player] frame " + frame + ": choose " + taps[0]);
					popup.value = taps[0].Substring(eq + 1);
					taps.RemoveAt(0);
				}
				UIInput input = field != null && popup == null ? field.GetComponentInChildren<UIInput>() ?? field.GetComponentInParent<UIInput>() : null;
				if (input != null)
				{
					System.Console.WriteLine("[Player] frame " + frame + ": type " + taps[0]);
					input.value = taps[0].Substring(eq + 1);
					input.Submit();
					taps.RemoveAt(0);
				}
			}
			else if (taps.Count > 0 && taps[0].StartsWith("pause:"))
			{
				// "pause:S": once the screen has stood for a second, the app goes to the background for S seconds (no frames
				// run; realtimeSinceStartup and the server's time go on) and comes back to the front, as OnApplicationPause tells the game.
				if (frame - screenFrame >= 30)
				{
					System.Console.WriteLine("[Player] frame " + frame + ": " + taps[0]);
					EngineHost.Pause(true);
					Thread.Sleep((int)(float.Parse(taps[0].Substring(6)) * 1000));
					EngineHost.Pause(false);
					taps.RemoveAt(0);
				}
			}
			else if (taps.Count > 0 && taps[0] == "labels")
			{
				// "labels": once the screen has stood for a second, prints each active label with its text ("Part/Name: text"), the
				// plainest look at what the open screens show.
				if (frame - screenFrame >= 30)
				{
					System.Console.WriteLine("[Player] frame " + frame + ": labels of " + screenPrinted);
					foreach (GameObject go in EngineHost.ActiveObjects())
					{
						UILabel label = go.GetComponent<UILabel>();
						if (label != null && label.enabled)
							System.Console.WriteLine("[Label] " + (go.transform.parent != null ? go.transform.parent.name + "/" : "") + go.name + ": " + label.text.Replace("\n", "\\n"));
					}
					taps.RemoveAt(0);
				}
			}
			else if (taps.Count > 0)
			{
				// A finger reaches a new screen's buttons once the screen has stood for a moment (a third of a second).
				GameObject target = frame - screenFrame >= 10 ? Touchable(taps[0]) : null;
				if (target != null)
				{
					System.Console.WriteLine("[Player] frame " + frame + ": tap " + taps[0]);
					taps.RemoveAt(0);
					EngineHost.Tap(target);
				}
			}
			// The pull's next touch, for the next frame (touches last one frame).
			if (pull.Count > 0 && pull.Peek().Key != TouchPhase.Canceled) EngineHost.FeedTouch(pull.Peek().Key, pull.Peek().Value);
			// The gesture plug-in sees a pull let go as a swipe from where it began, or as a tap where it did not move.
			if (pull.Count > 0 && pull.Peek().Key == TouchPhase.Ended && pull.Peek().Value != pullFrom) Gesture.Swipe(new SwipeInfo(SwipeAngle(pullFrom, pull.Peek().Value)));
			else if (pull.Count > 0 && pull.Peek().Key == TouchPhase.Ended) Gesture.MultiTap(new Tap(1, pullFrom));
			else if (pull.Count > 0 && pull.Peek().Key == TouchPhase.Began) pullFrom = pull.Peek().Value;
			if (pull.Count > 0) pull.Dequeue();
		}
		System.Console.WriteLine("[Player] stopped after " + frames + " frames on " + (screenPrinted ?? "no screen"));
		return until == null ? 0 : 1;
	}

	// "Name: Component ...": a scene object, or a prefab.
	static GameObject NewObject(string line, bool prefab, Transform parent = null)
	{
		string[] parts = line.Split(':');
		GameObject go = prefab ? EngineHost.NewPrefab(parts[0]) : new GameObject(parts[0]);
		// Placed before its components wake, as a scene's objects are.
		if (parent != null) go.transform.SetParent(parent, false);
		foreach (string type in parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) go.AddComponent(type);
		return go;
	}

	// A pull item "X,Y>X2,Y2:S": S seconds of no touch (Canceled stands for none), then down at X,Y, a slide in five steps to X2,Y2, up.
	static bool Pull(string item, Queue<KeyValuePair<TouchPhase, Vector2>> steps)
	{
		string[] parts = item.Split(',', '>', ':');
		float[] v = new float[5];
		if (parts.Length != 5 || item.IndexOf('>') < 0) return false;
		for (int i = 0; i < 5; i++) if (!float.TryParse(parts[i], out v[i])) return false;
		Vector2 from = new Vector2(v[0], v[1]), to = new Vector2(v[2], v[3]);
		for (int i = (int)Math.Ceiling(v[4] / Time.deltaTime); i > 0; i--) steps.Enqueue(new KeyValuePair<TouchPhase, Vector2>(TouchPhase.Canceled, from));
		steps.Enqueue(new KeyValuePair<TouchPhase, Vector2>(TouchPhase.Began, from));
		for (int i = 0; i <= 5; i++) steps.Enqueue(new KeyValuePair<TouchPhase, Vector2>(TouchPhase.Moved, from + (to - from) * (i / 5f)));
		steps.Enqueue(new KeyValuePair<TouchPhase, Vector2>(TouchPhase.Ended, to));
		return true;
	}

	// A swipe's direction in degrees, counter-clockwise from the screen's right (0 to 360).
	static float SwipeAngle(Vector2 from, Vector2 to)
	{
		float angle = (float)(Math.Atan2(to.y - from.y, to.x - from.x) * 180 / Math.PI);
		return angle < 0 ? angle + 360 : angle;
	}

	// A press item "X,Y:S": the screen point and the frames it lasts; "Name:S" presses the named object, which holds it.
	static GameObject held;
	static bool Press(string item, out Vector2 at, out int frames)
	{
		at = Vector2.zero;
		frames = 0;
		string[] parts = item.Split(',', ':');
		float x, y, s;
		if (parts.Length == 2 && float.TryParse(parts[1], out s) && (held = Touchable(parts[0])) != null)
		{
			held.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			frames = Math.Max(1, (int)Math.Ceiling(s / Time.deltaTime));
			return true;
		}
		if (parts.Length != 3 || !float.TryParse(parts[0], out x) || !float.TryParse(parts[1], out y) || !float.TryParse(parts[2], out s)) return false;
		at = new Vector2(x, y);
		frames = Math.Max(1, (int)Math.Ceiling(s / Time.deltaTime));
		return true;
	}

	// An active object of that name that NGUI's camera would hit: it has a collider, on a layer the camera takes events from.
	// "Part/Name" names one below an object named Part, where several parts hold a button of the same name.
	static GameObject Touchable(string name)
	{
		GameObject camera = GameObject.Find("Camera2D");
		UICamera uiCamera = camera != null ? camera.GetComponent<UICamera>() : null;
		return Named(name, go => go.GetComponent<Collider>() != null && (uiCamera == null || (uiCamera.eventReceiverMask & (1 << go.layer)) != 0));
	}

	// An active object of that name ("Part/Name": below an object named Part) that passes the check.
	static GameObject Named(string name, Predicate<GameObject> check = null)
	{
		int slash = name.LastIndexOf('/');
		foreach (GameObject go in EngineHost.ActiveObjects())
			if (go.name == name.Substring(slash + 1) && (slash < 0 || Below(go.transform, name.Substring(0, slash))) && (check == null || check(go)))
				return go;
		return null;
	}

	static bool Below(Transform t, string part)
	{
		for (t = t.parent; t != null; t = t.parent) if (t.name == part) return true;
		return false;
	}
}
