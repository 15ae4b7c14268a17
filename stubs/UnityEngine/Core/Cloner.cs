// Stand-in for Unity's engine: what Object.Instantiate does (clone a GameObject tree and its components' serialized field values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (srcGo == null)
			{
				var copy = (Object)CopyPlain(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			EngineLoop.BeginBatch();
			try
			{
				GameObject root = CloneTree(srcGo, map);
				root.name = srcGo.name + "(Clone)";
				if (parent != null) root.transform.SetParent(parent, false);
				if (position.HasValue) root.transform.position = position.Value;
				if (rotation.HasValue) root.transform.rotation = rotation.Value;
				foreach (var pair in map)
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			}
			finally { EngineLoop.EndBatch(); }
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name);
			go.isActive = src.isActive;
			go.layer = src.layer;
			go.tag = src.tag;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.go = go;
				var b = c as Behaviour;
				if (b != null) ((Behaviour)nc).enabledRaw = b.enabledRaw;
				go.components.Add(nc);
				map[c] = nc;
				EngineLoop.ComponentAdded(nc);
			}
			foreach (Transform ch in src.transform.ChildList())
			{
				var cg = CloneTree(ch.gameObject, map);
				cg.transform.SetParent(go.transform, false);
			}
			return go;
		}

		// Engine types copy all their own fields; scripts copy what Unity serializes (public or [SerializeField], not [NonSerialized]).
		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
		}
		static bool Serialized(FieldInfo f)
		{
			if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
					if (Serialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			var o = v as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || v is string || depth > 7) return v;
			if (t.IsArray)
			{
				var a = (Array)v;
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
				return nl;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(Object).Assembly && !(v is Delegate))
			{
				object n = FormatterServices.GetUninitializedObject(t);
				for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
					foreach (var f in b.GetFields(Fields))
						if (!f.IsStatic) f.SetValue(n, Serialized(f) ? CopyValue(f.GetValue(v), map, depth + 1) : f.GetValue(v));
				return n;
			}
			// Any other reference, such as a public Dictionary, ends up shared by the original and
			// the clone; Unity does not serialize such a field, so its clone keeps the value its
			// constructor gave.
			return v;
		}

		// A plain engine object (material, texture, scriptable object...): a field-by-field copy.
		static object CopyPlain(Object src)
		{
			var n = (Object)FormatterServices.GetUninitializedObject(src.GetType());
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
					f.SetValue(n, f.GetValue(src));
			n.instanceId = Object.NewId();
			n.destroyed = false;
			n.destroyQueued = false;
			return n;
		}
	}
}
