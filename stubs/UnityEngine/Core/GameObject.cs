// Stand-in for Unity's engine: GameObject (components, active flags, find, messages through reflection).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isActive = true;
		internal bool isAsset;              // a prefab or loaded view: no lifecycle, not found in the scene
		internal bool dontDestroyOnLoad;
		Transform tr;
		string objTag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			tr = new Transform();
			tr.go = this;
			this.components.Add(tr);
			EngineLoop.Register(this);
			if (components != null) foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool asset) : this(name) { if (asset) EngineLoop.MarkAsset(this, true); }

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any layer value is accepted in this stub. Unity rejects a layer outside 0 to 31 with an
		/// error.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string can be set as a tag in this stub. Unity throws when the tag is not defined in
		/// the tag manager.
		/// </summary>
		public string tag { get { return objTag; } set { objTag = value; } }
		/// <summary>
		/// An undefined tag simply compares false in this stub. Unity logs an error for a tag that
		/// is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return objTag == tag; }

		public bool activeSelf { get { return isActive; } }
		public bool activeInHierarchy
		{
			get { for (Transform t = tr; t != null; t = t.parent) if (!t.gameObject.isActive) return false; return true; }
		}
		public void SetActive(bool value)
		{
			if (isActive == value) return;
			bool was = activeInHierarchy;
			isActive = value;
			EngineLoop.ActiveChanged(this, was);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		// ---- components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			Type t = EngineLoop.FindType(className);
			if (t == null) { Debug.LogError("Can't add component because class '" + className + "' doesn't exist!"); return null; }
			return AddComponent(t);
		}
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return null;
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			EngineLoop.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components) if (c is T && !c.destroyed) return (T)(object)c;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (var c in components) if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}
		public T[] GetComponents<T>() { var l = new List<T>(); Collect(l, false, false); return l.ToArray(); }
		public Component[] GetComponents(Type type) { return Filter(GetComponents<Component>(), type); }

		public T GetComponentInChildren<T>()
		{
			var l = new List<T>(); Collect(l, true, false);
			return l.Count > 0 ? l[0] : default(T);
		}
		public Component GetComponentInChildren(Type type)
		{
			var a = Filter(GetComponentsInChildren<Component>(false), type);
			return a.Length > 0 ? a[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, true, includeInactive); return l.ToArray(); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Filter(GetComponentsInChildren<Component>(includeInactive), type); }

		public T GetComponentInParent<T>()
		{
			for (Transform t = tr; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = tr; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent(type); if (c != null) return c; }
			return null;
		}

		void Collect<T>(List<T> into, bool children, bool includeInactive)
		{
			if (children && !includeInactive && !activeInHierarchy) return;
			foreach (var c in components) if (c is T && !c.destroyed) into.Add((T)(object)c);
			if (children) foreach (Transform ch in tr.ChildList()) if (includeInactive || ch.gameObject.isActive) ch.gameObject.Collect(into, true, includeInactive);
		}
		static Component[] Filter(Component[] all, Type type) { return Array.FindAll(all, c => type.IsInstanceOfType(c)); }

		// ---- messages
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string methodName, object value)
		{
			if (!activeInHierarchy) return false;
			bool any = Deliver(methodName, value);
			foreach (Transform ch in tr.ChildList()) any |= ch.gameObject.Broadcast(methodName, value);
			return any;
		}
		// Calls the named method on every script of this (active) object; a coroutine method is started as one.
		internal bool Deliver(string methodName, object value)
		{
			if (destroyed || !activeInHierarchy) return false;
			bool any = false;
			foreach (var c in components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				var m = EngineLoop.FindMethod(c.GetType(), methodName);
				if (m == null) continue;
				any = true;
				EngineLoop.Call(mb, m, value);
			}
			return any;
		}

		// ---- find
		public static GameObject Find(string name) { return EngineLoop.FindByPath(name); }
	}
}
