// Stand-in for Unity's engine (UnityEngine): Material and Shader, holders of named properties (what Set stores, Get returns) that shade nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		// The property store belongs to one material: a copy made by Instantiate (field by field) gets its own on first use.
		sealed class Props
		{
			internal Material owner;
			internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
			internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
			internal readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
			internal readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
			internal readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
			internal readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
			internal int queue = -1;
		}
		Props props;
		Props P
		{
			get
			{
				if (props != null && ReferenceEquals(props.owner, this)) return props;
				Props old = props;
				props = new Props { owner = this };
				if (old != null) CopyFrom(old);
				return props;
			}
		}

		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; name = source.name; }

		public void CopyPropertiesFromMaterial(Material mat) { CopyFrom(mat.P); }
		void CopyFrom(Props from)
		{
			Props to = P;
			Copy(from.floats, to.floats); Copy(from.colors, to.colors); Copy(from.vectors, to.vectors);
			Copy(from.textures, to.textures); Copy(from.offsets, to.offsets); Copy(from.scales, to.scales);
			to.queue = from.queue;
		}
		static void Copy<T>(Dictionary<string, T> from, Dictionary<string, T> to) { foreach (var kv in from) to[kv.Key] = kv.Value; }

		// The shader's queue (Geometry, 2000) unless one is set.
		public int renderQueue { get { return P.queue >= 0 ? P.queue : shader != null ? shader.renderQueue : 2000; } set { P.queue = value; } }

		public bool HasProperty(string propertyName)
		{
			// Only values set on this material count here, and offsets and scales are not checked.
			// Unity answers from the properties its shader declares, whether set or not.
			return P.floats.ContainsKey(propertyName) || P.colors.ContainsKey(propertyName) || P.vectors.ContainsKey(propertyName) || P.textures.ContainsKey(propertyName);
		}

		public void SetFloat(string propertyName, float value) { P.floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float v; return P.floats.TryGetValue(propertyName, out v) ? v : 0f; }
		public void SetInt(string propertyName, int value) { SetFloat(propertyName, value); }
		public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
		public void SetColor(string propertyName, Color value) { P.colors[propertyName] = value; }
		public Color GetColor(string propertyName) { Color v; return P.colors.TryGetValue(propertyName, out v) ? v : new Color(0f, 0f, 0f, 0f); }
		public void SetVector(string propertyName, Vector4 value) { P.vectors[propertyName] = value; }
		public Vector4 GetVector(string propertyName) { Vector4 v; return P.vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero; }
		public void SetTexture(string propertyName, Texture value) { P.textures[propertyName] = value; }
		public Texture GetTexture(string propertyName) { Texture v; return P.textures.TryGetValue(propertyName, out v) ? v : null; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { P.offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return P.offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureScale(string propertyName, Vector2 scale) { P.scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return P.scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }

		public Color color { get { return P.colors.ContainsKey("_Color") ? P.colors["_Color"] : Color.white; } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
		static readonly Dictionary<string, Color> globalColors = new Dictionary<string, Color>();

		public static int globalMaximumLOD { get; set; } = int.MaxValue;
		/// <summary>
		/// A plain field that callers may set; Unity's Shader.renderQueue can only be read.
		/// </summary>
		public int renderQueue = 2000;

		// Every name finds a shader of that name: the art is not here, the name is what callers keep.
		public static Shader Find(string name)
		{
			Shader s;
			// Unity gives null for a name that no shader has.
			if (!byName.TryGetValue(name, out s)) { s = new Shader(); s.name = name; byName[name] = s; }
			return s;
		}
		/// <summary>
		/// Stored only, and nothing here reads it back; Unity sets the value for every shader that
		/// uses that property name.
		/// </summary>
		public static void SetGlobalColor(string propertyName, Color color) { globalColors[propertyName] = color; }
	}
}
