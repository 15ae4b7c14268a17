// Stand-in for Unity's engine: the player loop (lifecycle calls, coroutines, Invoke, destroy queue, scene object registry).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class EngineLoop
	{
		internal class InvokeEntry { public string method; public float due; public float rate; }
		class TimedDestroy { public Object obj; public float due; }

		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> invokers = new List<MonoBehaviour>();
		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<TimedDestroy> timedDestroys = new List<TimedDestroy>();
		static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
		static int batchDepth;

		// Engine objects compare equal to null once destroyed, so lists drop them by reference.
		internal static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0) list.RemoveAt(i);
		}

		// ---- registry
		internal static void Register(GameObject go) { scene.Add(go); }
		internal static List<GameObject> SceneObjects() { return scene.FindAll(g => !g.destroyed); }

		internal static void MarkAsset(GameObject go, bool asset)
		{
			go.isAsset = asset;
			if (asset) RemoveRef(scene, go); else if (scene.FindIndex(x => ReferenceEquals(x, go)) < 0) scene.Add(go);
			foreach (Transform c in go.transform.ChildList()) MarkAsset(c.gameObject, asset);
		}

		internal static GameObject FindByPath(string path)
		{
			if (path == null) return null;
			bool rooted = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			foreach (var g in scene)
			{
				if (g.destroyed || g.name != parts[0] || ((rooted || parts.Length > 1) && g.transform.parent != null)) continue;
				Transform t = parts.Length > 1 ? g.transform.Find(string.Join("/", parts, 1, parts.Length - 1)) : g.transform;
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		internal static List<Object> FindAll(Type type, bool includeInactive)
		{
			var l = new List<Object>();
			foreach (var g in scene)
			{
				if (g.destroyed || !(includeInactive || g.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(g)) l.Add(g);
				foreach (var c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) l.Add(c);
			}
			return l;
		}

		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		static bool scriptAssembliesLoaded;

		// Unity loads every script assembly at start; here those that the loaded scripts reference are loaded on first need.
		static void LoadScriptAssemblies()
		{
			if (scriptAssembliesLoaded) return;
			scriptAssembliesLoaded = true;
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
				if (Array.Exists(asm.GetReferencedAssemblies(), r => r.Name == "UnityEngine"))
					foreach (var reference in asm.GetReferencedAssemblies())
						try { System.Reflection.Assembly.Load(reference); } catch (System.IO.IOException) { }
		}

		internal static Type FindType(string name) { return FindType(name, typeof(Component)); }
		internal static Type FindType(string name, Type baseType)
		{
			Type t;
			string key = baseType.Name + ":" + name;
			if (typeCache.TryGetValue(key, out t)) return t;
			LoadScriptAssemblies();
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (var x in types)
					if (x != null && (x.FullName == name || x.Name == name) && baseType.IsAssignableFrom(x)) { t = x; break; }
				if (t != null) break;
			}
			return typeCache[key] = t;
		}

		// ---- reflection on scripts
		// Looked up five times a frame for each script: keyed by the type and the name, with no string built for a lookup.
		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name)
		{
			var key = (type, name);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && found == null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { found = m; break; }
			return methodCache[key] = found;
		}
		static MethodInfo Lifecycle(Type type, string name)
		{
			var m = FindMethod(type, name);
			return m != null && m.GetParameters().Length == 0 ? m : null;
		}

		// Calls a script method; one returning IEnumerator is started as a coroutine. Exceptions are logged, as Unity does.
		internal static void Call(MonoBehaviour mb, MethodInfo m, object arg)
		{
			try
			{
				var ps = m.GetParameters();
				// A number sent to a receiver taking another number type arrives converted (the game sends a float damage to Damage(int)).
				if (arg != null && ps.Length == 1 && arg.GetType().IsPrimitive && ps[0].ParameterType.IsPrimitive && arg.GetType() != ps[0].ParameterType)
					arg = Convert.ChangeType(arg, ps[0].ParameterType);
				object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
				object r = m.Invoke(mb, args);
				var e = r as IEnumerator;
				if (e != null && mb.go != null && mb.go.activeInHierarchy) StartCoroutine(mb, e, null);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
		}
		internal static void CallLifecycle(MonoBehaviour mb, string name)
		{
			var m = Lifecycle(mb.GetType(), name);
			if (m != null) Call(mb, m, null);
		}
		internal static void Message(MonoBehaviour mb, string name, object arg)
		{
			var m = FindMethod(mb.GetType(), name);
			if (m != null) Call(mb, m, arg);
		}

		// ---- lifecycle
		internal static bool IsLive(Behaviour b)
		{
			var mb = b as MonoBehaviour;
			return b.enabledRaw && !b.destroyed && b.go != null && !b.go.isAsset && b.go.activeInHierarchy && (mb == null || mb.awoken);
		}

		internal static void BeginBatch() { batchDepth++; }
		internal static void EndBatch()
		{
			if (--batchDepth > 0) return;
			var list = new List<MonoBehaviour>();
			var seen = new HashSet<MonoBehaviour>();
			foreach (var mb in pending) if (seen.Add(mb)) list.Add(mb);
			pending.Clear();
			foreach (var mb in list) Activate(mb);
		}

		internal static void ComponentAdded(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null || c.go.isAsset) return;
			Track(mb, true);
			if (batchDepth > 0) pending.Add(mb); else Activate(mb);
		}

		static void Track(MonoBehaviour mb, bool on)
		{
			if (mb.tracked == on) return;
			mb.tracked = on;
			if (on) behaviours.Add(mb); else RemoveRef(behaviours, mb);
		}

		static void Activate(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.go == null || mb.go.isAsset || !mb.go.activeInHierarchy) return;
			Track(mb, true);
			if (!mb.awoken) { mb.awoken = true; CallLifecycle(mb, "Awake"); }
			if (mb.enabledRaw && !mb.destroyed && mb.go.activeInHierarchy) NotifyEnable(mb);
		}
		static void Deactivate(MonoBehaviour mb)
		{
			StopAll(mb);
			NotifyDisable(mb);
		}
		// OnEnable and OnDisable alternate, whatever path led here.
		static void NotifyEnable(MonoBehaviour mb) { if (!mb.enableNotified) { mb.enableNotified = true; CallLifecycle(mb, "OnEnable"); } }
		static void NotifyDisable(MonoBehaviour mb) { if (mb.enableNotified) { mb.enableNotified = false; CallLifecycle(mb, "OnDisable"); } }

		internal static void EnabledChanged(Behaviour b, bool was)
		{
			var mb = b as MonoBehaviour;
			if (mb == null) return;
			if (IsLive(b)) NotifyEnable(mb); else NotifyDisable(mb);
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			if (go.isAsset) return;
			bool now = go.activeInHierarchy;
			if (was == now) return;
			BeginBatch();
			Walk(go, now);
			EndBatch();
		}
		static void Walk(GameObject go, bool nowActive)
		{
			foreach (var c in go.components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				if (nowActive) pending.Add(mb); else Deactivate(mb);
			}
			foreach (Transform ch in go.transform.ChildList()) if (ch.gameObject.isActive) Walk(ch.gameObject, nowActive);
		}

		internal static void ParentChanged(GameObject go, bool was)
		{
			Transform p = go.transform.parent;
			bool asset = p != null && p.gameObject.isAsset;
			if (asset != go.isAsset)
			{
				MarkAsset(go, asset);
				if (!asset && go.activeInHierarchy) { BeginBatch(); Walk(go, true); EndBatch(); }
				return;
			}
			ActiveChanged(go, was);
		}

		// ---- destroy
		internal static void QueueDestroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (t > 0f) { timedDestroys.Add(new TimedDestroy { obj = obj, due = Time.time + t }); return; }
			if (obj.destroyQueued) return;
			obj.destroyQueued = true;
			destroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			var go = obj as GameObject;
			var c = obj as Component;
			if (go != null)
			{
				if (go.activeInHierarchy && !go.isAsset) { BeginBatch(); Walk(go, false); EndBatch(); }
				DestroyTree(go);
				if (go.transform.parent != null) go.transform.parent.RemoveChild(go.transform);
			}
			else if (c is Transform) DestroyNow(c.go);
			else if (c != null)
			{
				var mb = c as MonoBehaviour;
				if (mb != null) DestroyScript(mb);
				c.destroyed = true;
				if (c.go != null) RemoveRef(c.go.components, c);
			}
			else obj.destroyed = true;
		}
		static void DestroyTree(GameObject go)
		{
			foreach (Transform ch in go.transform.ChildList()) DestroyTree(ch.gameObject);
			foreach (var c in go.components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb != null) DestroyScript(mb);
				c.destroyed = true;
			}
			go.destroyed = true;
			RemoveRef(scene, go);
		}
		static void DestroyScript(MonoBehaviour mb)
		{
			StopAll(mb);
			mb.invokes.Clear();
			NotifyDisable(mb);
			if (mb.awoken) CallLifecycle(mb, "OnDestroy");
			mb.destroyed = true;
			Track(mb, false);
		}

		// ---- coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			owner.coroutines.Add(co);
			running.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(Coroutine co)
		{
			if (co.done) return;
			co.done = true;
			co.owner.coroutines.Remove(co);
			running.Remove(co);
		}
		static void StopAll(MonoBehaviour mb) { foreach (var co in mb.coroutines.ToArray()) Stop(co); }

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				co.wait = Coroutine.Wait.None;
				bool more;
				try { more = co.routine.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); more = false; }
				if (co.done) return;
				if (!more) { Finish(co); return; }
				object y = co.routine.Current;
				co.resumeFrame = Time.frameCount + 1;
				if (y is Coroutine || y is IEnumerator)
				{
					var child = y as Coroutine ?? StartCoroutine(co.owner, (IEnumerator)y, null);
					if (child.done) continue;
					child.waiters.Add(co); co.wait = Coroutine.Wait.Child; return;
				}
				co.wait = Coroutine.Wait.Poll;
				if (y is WaitForSeconds) { float due = Time.time + ((WaitForSeconds)y).seconds; co.poll = () => Time.time >= due; }
				else if (y is WaitForEndOfFrame) co.wait = Coroutine.Wait.EndOfFrame;
				else if (y is WWW) { var w = (WWW)y; co.poll = () => w.isDone; }
				else if (y is AsyncOperation) { var a = (AsyncOperation)y; co.poll = () => a.isDone; }
				else co.poll = () => true;
				return;
			}
		}
		static void Finish(Coroutine co)
		{
			Stop(co);
			var ws = co.waiters.ToArray();
			co.waiters.Clear();
			foreach (var w in ws) if (!w.done && w.wait == Coroutine.Wait.Child) Step(w);
		}
		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in running.ToArray())
			{
				if (co.done) continue;
				bool go;
				switch (co.wait)
				{
					case Coroutine.Wait.Poll: go = !endOfFrame && Time.frameCount >= co.resumeFrame && co.poll(); break;
					case Coroutine.Wait.EndOfFrame: go = endOfFrame; break;
					default: go = false; break;
				}
				if (go) Step(co);
			}
		}

		internal static void Track(MonoBehaviour mb) { if (invokers.FindIndex(x => ReferenceEquals(x, mb)) < 0) invokers.Add(mb); }
		static void RunInvokes()
		{
			foreach (var mb in invokers.ToArray())
			{
				if (mb.destroyed) { RemoveRef(invokers, mb); continue; }
				foreach (var e in mb.invokes.ToArray())
				{
					if (Time.time < e.due || !mb.invokes.Contains(e)) continue;
					if (e.rate > 0f) e.due += e.rate; else mb.invokes.Remove(e);
					if (mb.go != null && mb.go.activeInHierarchy) Message(mb, e.method, null);
				}
			}
		}

		// ---- one frame
		internal static void RunFrame()
		{
			Time.Advance();
			// As in Unity, a script added by another's Start is started too before any Update of the frame.
			for (bool more = true; more; )
			{
				more = false;
				foreach (var mb in behaviours.ToArray()) if (IsLive(mb) && !mb.started) { mb.started = more = true; CallLifecycle(mb, "Start"); }
			}
			var list = behaviours.ToArray();
			// FixedUpdate runs exactly once for each frame in this stub, after every pending
			// Start. Unity instead runs it zero or more times a frame, as the fixed timestep
			// needs, so code that depends on how many physics steps happen per frame behaves
			// differently here.
			foreach (var mb in list) if (IsLive(mb) && mb.started) CallLifecycle(mb, "FixedUpdate");
			foreach (var mb in behaviours.ToArray())
			{
				if (!IsLive(mb)) continue;
				if (!mb.started) { mb.started = true; CallLifecycle(mb, "Start"); }
				if (IsLive(mb)) CallLifecycle(mb, "Update");
			}
			foreach (var mb in behaviours.ToArray()) if (IsLive(mb) && mb.started) CallLifecycle(mb, "LateUpdate");
			RunInvokes();
			RunCoroutines(false);
			// The immediate-mode GUI: one OnGUI pass a frame, before the end of the frame.
			GUI.BeginPass();
			// Each frame gets a single OnGUI pass in this stub. Unity calls OnGUI several times a
			// frame, once for each GUI event such as layout, repaint and input, so Event.current
			// types other than a single pass are never seen here.
			foreach (var mb in behaviours.ToArray()) if (IsLive(mb) && mb.started) CallLifecycle(mb, "OnGUI");
			GUI.EndPass();
			RunCoroutines(true);
			foreach (var td in timedDestroys.ToArray()) if (Time.time >= td.due) { timedDestroys.Remove(td); QueueDestroy(td.obj, 0f); }
			while (destroyQueue.Count > 0)
			{
				var o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			SceneLoader.RunPending();
			Input.EndFrame();
		}

		// Destroys every object (kept ones too) and forgets queued work: a fresh player for the next run.
		internal static void Reset()
		{
			foreach (var g in SceneObjects()) if (g.transform.parent == null) DestroyNow(g);
			scene.Clear(); behaviours.Clear(); invokers.Clear(); running.Clear();
			destroyQueue.Clear(); timedDestroys.Clear(); pending.Clear();
			batchDepth = 0;
		}

		// Sends a message to every live script of every active object (OnApplicationPause, OnApplicationQuit, OnLevelWasLoaded).
		internal static void MessageAll(string name, object arg)
		{
			foreach (var mb in behaviours.ToArray()) if (!mb.destroyed && mb.go.activeInHierarchy) Message(mb, name, arg);
		}
	}
}
