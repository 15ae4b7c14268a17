// Stand-in for Unity's engine: the host-facing side of the player (what Unity's player does around the scripts).
// The start program and the tests drive the engine only through this class: register scenes, prefabs and resources,
// run frames, feed input, tap named objects as NGUI's camera would.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		// ---- frames
		/// <summary>Runs one frame: Start, FixedUpdate, Update, LateUpdate, Invoke, coroutines, end of frame, destroy queue, pending scene loads.</summary>
		public static void RunFrame() { EngineLoop.RunFrame(); }
		public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }
		/// <summary>HTTP requests (WWW) still under way; a host may wait for them in real time between frames.</summary>
		public static int PendingRequests { get { return WWW.InFlight; } }

		/// <summary>Back to a fresh player: every object destroyed, scenes and resources unregistered, time and input at zero.</summary>
		public static void Reset()
		{
			EngineLoop.Reset();
			SceneLoader.Reset();
			Resources.Reset();
			Time.Reset();
			Input.touchList.Clear(); Array.Clear(Input.mouse, 0, 3); Input.keys.Clear(); Input.buttons.Clear(); Input.axes.Clear();
			Input.EndFrame();
			Application.quitRequested = false;
		}

		/// <summary>Presses the immediate-mode GUI button of that text (a line break read as a space), the nth of that text in the order drawn,
		/// if the last OnGUI pass drew it: the next pass answers true.</summary>
		public static bool PressGUIButton(string text, int nth = 1) { return GUI.Press(text, nth); }

		// ---- content
		/// <summary>A scene is a builder that creates its objects; Awake and OnEnable run once it has made them all.</summary>
		public static void RegisterScene(string name, Action build) { SceneLoader.Register(name, build); }
		/// <summary>Loads a registered scene now (LoadLevel or, additive, LoadLevelAdditive).</summary>
		public static void LoadScene(string name, bool additive)
		{
			SceneLoader.Queue(name, additive);
			SceneLoader.RunPending();
		}
		/// <summary>A prefab root: objects made under it, and components added to them, get no lifecycle until instantiated.</summary>
		public static GameObject NewPrefab(string name) { return new GameObject(name, true); }
		/// <summary>What Resources.Load(path) (and an asset bundle's Load(path)) answers; a GameObject becomes a prefab.</summary>
		public static void RegisterResource(string path, Object asset) { Resources.Register(path, asset); }
		/// <summary>The Resources folder holding .view and text files; found beside src/ by default.</summary>
		public static string ResourcesFolder { get { return Resources.Folder; } set { Resources.Folder = value; } }
		/// <summary>Names a project layer (Unity's tag manager settings), for LayerMask.NameToLayer.</summary>
		public static void DefineLayer(int layer, string name) { LayerMask.names[layer] = name; }

		// ---- input (lasts one frame)
		public static void FeedTouch(TouchPhase phase, Vector2 position) { FeedTouch(phase, position, 0); }
		public static void FeedTouch(TouchPhase phase, Vector2 position, int fingerId)
		{
			Input.touchList.Add(new Touch { fingerId = fingerId, phase = phase, position = position, tapCount = 1, deltaTime = Time.deltaTime });
			// On a device the mouse position follows the first finger while it is down.
			if (fingerId == 0) Input.mousePosition = new Vector3(position.x, position.y, 0f);
		}
		public static void SetMouse(int button, bool down, Vector2 position)
		{
			Input.mousePosition = new Vector3(position.x, position.y, 0f);
			if (down && !Input.mouse[button]) Input.mouseDown[button] = true;
			if (!down && Input.mouse[button]) Input.mouseUp[button] = true;
			Input.mouse[button] = down;
		}
		public static void SetKey(KeyCode key, bool down)
		{
			if (down && Input.keys.Add(key)) Input.keysDown.Add(key);
			if (!down && Input.keys.Remove(key)) Input.keysUp.Add(key);
		}
		public static void SetButton(string button, bool down)
		{
			if (down && Input.buttons.Add(button)) Input.buttonsDown.Add(button);
			if (!down && Input.buttons.Remove(button)) Input.buttonsUp.Add(button);
		}
		public static void SetAxis(string axis, float value) { Input.axes[axis] = value; }
		public static void SetAcceleration(Vector3 value) { Input.acceleration = value; }
		public static void SetLocation(bool enabledByUser, float latitude, float longitude)
		{
			Input.location.enabled = enabledByUser;
			Input.location.data = new LocationInfo { latitude = latitude, longitude = longitude };
		}

		// ---- taps
		/// <summary>Taps the active object found by name or path (GameObject.Find) as NGUI's camera delivers a tap:
		/// OnPress(true), OnPress(false), then OnClick. False if no such active object.</summary>
		public static bool Tap(string nameOrPath)
		{
			var go = GameObject.Find(nameOrPath);
			if (go == null) return false;
			Tap(go);
			return true;
		}
		public static void Tap(GameObject go)
		{
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			if (go) go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (go) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}

		// ---- application events and inspection
		/// <summary>True once the game called Application.Quit.</summary>
		public static bool QuitRequested { get { return Application.quitRequested; } }
		/// <summary>As in Unity, realtimeSinceStartup goes on in the background: the wall-clock time away is added on the return.</summary>
		public static void Pause(bool paused)
		{
			if (paused) pausedAt = DateTime.UtcNow;
			else if (pausedAt != null) { Time.AddRealtime((float)(DateTime.UtcNow - pausedAt.Value).TotalSeconds); pausedAt = null; }
			EngineLoop.MessageAll("OnApplicationPause", paused);
		}
		static DateTime? pausedAt;
		public static void Focus(bool focused) { EngineLoop.MessageAll("OnApplicationFocus", focused); }
		/// <summary>The live objects without a parent, in creation order.</summary>
		public static GameObject[] SceneRoots() { return EngineLoop.SceneObjects().FindAll(g => g.transform.parent == null).ToArray(); }
		/// <summary>Every live scene object that is active in the hierarchy.</summary>
		public static GameObject[] ActiveObjects() { return EngineLoop.SceneObjects().FindAll(g => g.activeInHierarchy).ToArray(); }
	}
}
