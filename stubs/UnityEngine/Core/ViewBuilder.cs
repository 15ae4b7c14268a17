// Stand-in for Unity's engine: builds a view file (a prefab in plain text) into a GameObject tree, as Unity builds a prefab.
// One line an object; deeper indentation makes a child of the line above. Blank lines and lines starting with # are skipped.
//   Name [Type field=value ...] [Type2 ...]
// A group adds that component (or fills the one already there, e.g. [Transform localPosition=0,10,0]);
// [GameObject active=false layer=GUI tag=Player] sets the object itself (layer by number or by name). Values: numbers, true/false, enum names,
// "quoted text", x,y[,z[,w]] for vectors, colors and rects, @path for an object of this view (@ is the root,
// @A/B a descendant; a component-typed field takes that object's component, @A:Type the one of that type), $path for Resources.Load(path),
// null, a;b;c for arrays and lists, {field=value field=value} for a plain serializable object written inline (as Unity
// serializes one inside a component; its values as above). A TextAsset field given plain text gets an empty TextAsset of that name
// (as a script reference held as a TextAsset is known by its class name).
// An asset file (.asset) is a ScriptableObject in the same form: its one line "[Type field=value ...]".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	internal static class ViewBuilder
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static GameObject Build(string name, string[] lines)
		{
			var stack = new List<KeyValuePair<int, GameObject>>();
			var refs = new List<Action>();
			GameObject root = null;
			foreach (var raw in lines)
			{
				string line = raw.TrimEnd();
				string body = line.TrimStart();
				if (body.Length == 0 || body.StartsWith("#")) continue;
				int indent = line.Length - body.Length;
				int br = body.IndexOf('[');
				var go = new GameObject((br < 0 ? body : body.Substring(0, br)).Trim().Trim('"'), true);
				while (stack.Count > 0 && stack[stack.Count - 1].Key >= indent) stack.RemoveAt(stack.Count - 1);
				if (stack.Count > 0) go.transform.SetParent(stack[stack.Count - 1].Value.transform, false);
				else if (root == null) root = go;
				else throw new FormatException("view '" + name + "' has more than one root: " + body);
				stack.Add(new KeyValuePair<int, GameObject>(indent, go));
				if (br >= 0) foreach (var group in Groups(body.Substring(br))) Apply(go, group, () => root, refs);
			}
			foreach (var r in refs) r();
			return root;
		}

		internal static Object BuildAsset(string name, string[] lines)
		{
			foreach (var raw in lines)
			{
				string body = raw.Trim();
				if (body.Length == 0 || body.StartsWith("#")) continue;
				var group = new List<List<string>>(Groups(body))[0];
				Type t = EngineLoop.FindType(group[0], typeof(ScriptableObject));
				if (t == null) throw new FormatException("asset: unknown type " + group[0]);
				var asset = ScriptableObject.CreateInstance(t);
				asset.name = name;
				Apply(null, group, () => null, new List<Action>(), asset);
				return asset;
			}
			return null;
		}

		static void Apply(GameObject go, List<string> group, Func<GameObject> root, List<Action> refs, object asset = null)
		{
			object target;
			if (asset != null) target = asset;
			else if (group[0] == "GameObject") target = go;
			else
			{
				Type t = EngineLoop.FindType(group[0]);
				if (t == null) throw new FormatException("view: unknown component type " + group[0]);
				target = go.GetComponent(t) ?? go.AddComponent(t);
			}
			for (int i = 1; i < group.Count; i++)
			{
				int eq = group[i].IndexOf('=');
				string key = group[i].Substring(0, eq), value = group[i].Substring(eq + 1);
				if (key == "active") { go.isActive = bool.Parse(value); continue; }
				int n;
				if (key == "layer" && target == go && !int.TryParse(value, out n)) value = LayerMask.NameToLayer(value).ToString();
				var f = FindField(target.GetType(), key);
				var p = f == null ? FindProperty(target.GetType(), key) : null;
				if (f == null && p == null) throw new FormatException("view: " + target.GetType().Name + " has no member " + key);
				Type type = f != null ? f.FieldType : p.PropertyType;
				Action set = () =>
				{
					object v = Convert(value, type, root());
					if (f != null) f.SetValue(target, v); else p.SetValue(target, v, null);
				};
				if (value.Contains("@")) refs.Add(set); else set();
			}
		}

		static FieldInfo FindField(Type t, string name)
		{
			for (; t != null; t = t.BaseType) { var f = t.GetField(name, Members | BindingFlags.DeclaredOnly); if (f != null) return f; }
			return null;
		}
		static PropertyInfo FindProperty(Type t, string name)
		{
			for (; t != null; t = t.BaseType) { var p = t.GetProperty(name, Members | BindingFlags.DeclaredOnly); if (p != null && p.CanWrite) return p; }
			return null;
		}

		static object Convert(string s, Type type, GameObject root)
		{
			if (type == typeof(string)) return s;
			if (s == "null") return null;
			if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var parts = s.Length == 0 ? new List<string>() : SplitOutside(s, ';');
				var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
				foreach (var part in parts) list.Add(Convert(part, et, root));
				if (!type.IsArray) return list;
				var a = Array.CreateInstance(et, list.Count);
				list.CopyTo(a, 0);
				return a;
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				Object o;
				if (s.StartsWith("@"))
				{
					int colon = s.IndexOf(':');
					string path = colon < 0 ? s.Substring(1) : s.Substring(1, colon - 1);
					Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
					if (t == null) throw new FormatException("view: no object " + s);
					o = t.gameObject;
					if (colon >= 0) type = EngineLoop.FindType(s.Substring(colon + 1)) ?? throw new FormatException("view: unknown component type in " + s);
				}
				else if (s.StartsWith("$")) o = Resources.Load(s.Substring(1));
				else if (type == typeof(TextAsset)) o = new TextAsset(s, new byte[0]);
				else throw new FormatException("view: an object reference is @path or $path, not " + s);
				var go = o as GameObject;
				return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : o;
			}
			if (s.StartsWith("{") && s.EndsWith("}") && type.IsClass)
			{
				object o = Activator.CreateInstance(type);
				foreach (var pair in SplitOutside(s.Substring(1, s.Length - 2), ' '))
				{
					if (pair.Length == 0) continue;
					int eq = pair.IndexOf('=');
					var f = FindField(type, pair.Substring(0, eq));
					if (f == null) throw new FormatException("view: " + type.Name + " has no member " + pair.Substring(0, eq));
					f.SetValue(o, Convert(pair.Substring(eq + 1), f.FieldType, root));
				}
				return o;
			}
			if (type.IsEnum) return Enum.Parse(type, s.Replace('|', ','), true);
			if (type == typeof(Quaternion)) return Quaternion.Euler((Vector3)Convert(s, typeof(Vector3), root));
			if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
			if (type.IsValueType && s.Contains(",") || type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color))
			{
				string[] parts = s.Split(',');
				var args = new object[parts.Length];
				for (int i = 0; i < parts.Length; i++) args[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
				return Activator.CreateInstance(type, args);
			}
			throw new FormatException("view: can't set a " + type.Name + " from " + s);
		}

		// Splits s at each sep that is not inside braces.
		static List<string> SplitOutside(string s, char sep)
		{
			var parts = new List<string>();
			int depth = 0, start = 0;
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '{') depth++;
				else if (s[i] == '}') depth--;
				else if (s[i] == sep && depth == 0) { parts.Add(s.Substring(start, i - start)); start = i + 1; }
			}
			parts.Add(s.Substring(start));
			return parts;
		}

		// Splits "[A x=1 y="a b"] [B]" into token lists, honouring quotes and braces.
		static IEnumerable<List<string>> Groups(string s)
		{
			List<string> cur = null;
			var tok = new StringBuilder();
			bool quoted = false, any = false;
			int braces = 0;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (quoted)
				{
					if (c == '\\' && i + 1 < s.Length) tok.Append(s[++i]);
					else if (c == '"') quoted = false;
					else tok.Append(c);
					continue;
				}
				if (c == '"') { quoted = true; any = true; continue; }
				if (c == '{') braces++;
				else if (c == '}') braces--;
				else if (braces > 0) { tok.Append(c); continue; }
				if (c == '[') { cur = new List<string>(); continue; }
				if (c == ']' || char.IsWhiteSpace(c))
				{
					if (any || tok.Length > 0) { cur.Add(tok.ToString()); tok.Length = 0; any = false; }
					if (c == ']') { yield return cur; cur = null; }
					continue;
				}
				tok.Append(c);
			}
		}
	}
}
