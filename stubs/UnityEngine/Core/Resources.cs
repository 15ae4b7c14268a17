// Stand-in for Unity's engine: Resources, TextAsset, AssetBundle. Assets are what the host registered under a path,
// else a file shipped in the Resources folder at the repository root: <path>.txt (and .bytes/.json/.csv/.xml) is a
// TextAsset, <path>.view is a view built into a GameObject tree (format in ViewBuilder.cs), <path>.png and <path>.mat blank
// art (a texture, a material), <path>.anim a blank animation clip; else null, as for a missing asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] data = new byte[0];
		public TextAsset() { }
		internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
		public byte[] bytes { get { return data; } }
		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
		public Object[] allAssets { get { return asset != null ? new[] { asset } : new Object[0]; } }
	}

	// A downloaded bundle: its assets are what the host registered under their names (EngineHost.RegisterResource), found as
	// Resources finds them. It holds the asset of its own file name (Bgm01.bgm holds Bgm01), or the assets in a folder of that name.
	public sealed class AssetBundle : Object
	{
		internal byte[] data;
		internal static AssetBundle FromBytes(string url, byte[] data) { return new AssetBundle { name = url, data = data }; }
		public Object mainAsset { get { return null; } }
		public bool Contains(string name) { return Load(name) != null; }
		public Object Load(string name) { return Resources.Load(name); }
		public Object Load(string name, Type type) { return Resources.Load(name, type); }
		public Object[] LoadAll() { return LoadAll(typeof(Object)); }
		public Object[] LoadAll(Type type)
		{
			string own = Path.GetFileNameWithoutExtension(name);
			Object o = Load(own, type);
			return o != null ? new[] { o } : Resources.LoadAll(own, type);
		}
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { asset = Load(name, type) }; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly string[] textExtensions = { ".txt", ".bytes", ".json", ".csv", ".xml" };
		static string folder;

		// The Resources folder beside src/, found upward from the program's folder or the working directory unless the host sets it.
		internal static string Folder
		{
			get
			{
				if (folder != null) return folder;
				foreach (var start in new[] { AppDomain.CurrentDomain.BaseDirectory, Environment.CurrentDirectory })
					for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
						if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && Directory.Exists(Path.Combine(d.FullName, "src")))
							return folder = Path.Combine(d.FullName, "Resources");
				return folder = "";
			}
			set { folder = value; loaded.Clear(); }
		}

		internal static void Reset() { registered.Clear(); loaded.Clear(); }

		internal static void Register(string path, Object asset)
		{
			var go = asset as GameObject;
			if (go != null && !go.isAsset) EngineLoop.MarkAsset(go, true);
			registered[path] = asset;
		}

		static Object Find(string path)
		{
			Object o;
			if (registered.TryGetValue(path, out o) && o) return o;
			if (loaded.TryGetValue(path, out o)) return o;
			o = null;
			if (Folder.Length > 0)
			{
				string file = Path.Combine(Folder, path.Replace('/', Path.DirectorySeparatorChar));
				if (File.Exists(file + ".view")) o = ViewBuilder.Build(Path.GetFileName(path), File.ReadAllLines(file + ".view", Encoding.UTF8));
				else if (File.Exists(file + ".asset")) o = ViewBuilder.BuildAsset(Path.GetFileName(path), File.ReadAllLines(file + ".asset", Encoding.UTF8));
				// Art ships as a blank placeholder: <path>.png a texture of that name (no pixels are read), <path>.mat a
				// material whose main texture is the blank one the file names.
				else if (File.Exists(file + ".png")) o = new Texture2D(1, 1) { name = Path.GetFileName(path) };
				else if (File.Exists(file + ".mat"))
					o = new Material((Shader)null) { name = Path.GetFileName(path), mainTexture = new Texture2D(1, 1) { name = File.ReadAllText(file + ".mat").Trim() } };
				// <path>.anim: a blank animation clip of that name, its length in seconds the file's text.
				else if (File.Exists(file + ".anim"))
					o = new AnimationClip { name = Path.GetFileName(path), length = float.Parse(File.ReadAllText(file + ".anim").Trim(), System.Globalization.CultureInfo.InvariantCulture) };
				else
					foreach (var ext in textExtensions)
						if (File.Exists(file + ext)) { o = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file + ext)); break; }
			}
			if (o != null) loaded[path] = o;
			return o;
		}

		// A GameObject asked for as a component type answers that component, as Unity's typed load does.
		static Object As(Object o, Type type)
		{
			if (o == null || type.IsInstanceOfType(o)) return o;
			var go = o as GameObject;
			return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
		}

		public static Object Load(string path) { return Find(path); }
		public static Object Load(string path, Type systemTypeInstance) { return As(Find(path), systemTypeInstance); }
		public static T Load<T>(string path) where T : Object { return (T)As(Find(path), typeof(T)); }

		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path) }; }
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string prefix = path.Length > 0 ? path.TrimEnd('/') + "/" : "";
			var names = new List<string>();
			foreach (var k in registered.Keys) if (k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && k.IndexOf('/', prefix.Length) < 0) names.Add(k);
			string dir = Folder.Length > 0 ? Path.Combine(Folder, prefix.Replace('/', Path.DirectorySeparatorChar)) : null;
			if (dir != null && Directory.Exists(dir))
				foreach (var f in Directory.GetFiles(dir))
				{
					string n = prefix + Path.GetFileNameWithoutExtension(f);
					if (!names.Contains(n)) names.Add(n);
				}
			var all = new List<Object>();
			foreach (var n in names) { var o = As(Find(n), systemTypeInstance); if (o != null) all.Add(o); }
			return all.ToArray();
		}
		public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }

		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}
}
