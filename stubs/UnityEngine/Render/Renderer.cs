// Stand-in for Unity's engine (UnityEngine): Renderer and its kin (MeshRenderer, SkinnedMeshRenderer, ParticleSystemRenderer), data holders that draw nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		// World-space box around the mesh of this object's MeshFilter (or a point at the object).
		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				if (mf == null || mf.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds local = mf.sharedMesh.bounds;
				Vector3 min = Vector3.zero, max = Vector3.zero;
				for (int i = 0; i < 8; i++)
				{
					Vector3 c = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f));
					Vector3 w = transform.TransformPoint(c);
					min = i == 0 ? w : Vector3.Min(min, w); max = i == 0 ? w : Vector3.Max(max, w);
				}
				var b = new Bounds(); b.SetMinMax(min, max);
				return b;
			}
		}
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		Material[] shared = new Material[0];
		// The id of the renderer that made its own copies: a clone by Instantiate shares the copies until it reads material itself.
		int instancedBy;
		bool instanced { get { return instancedBy == GetInstanceID(); } set { instancedBy = value ? GetInstanceID() : 0; } }

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { shared = new Material[] { value }; instanced = false; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = value != null ? (Material[])value.Clone() : new Material[0]; instanced = false; }
		}

		// As in Unity, reading material(s) gives this renderer its own copies the first time; with no art a blank material stands in.
		public Material material
		{
			get { Instance(); return shared[0]; }
			set { sharedMaterial = value; instanced = true; }
		}
		public Material[] materials
		{
			get { Instance(); return (Material[])shared.Clone(); }
			set { sharedMaterials = value; instanced = true; }
		}
		void Instance()
		{
			if (shared.Length == 0) { shared = new Material[] { new Material((Shader)null) }; instanced = true; }
			if (instanced) return;
			for (int i = 0; i < shared.Length; i++)
				if (shared[i] != null) { shared[i] = new Material(shared[i]); shared[i].name += " (Instance)"; }
			instanced = true;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public bool updateWhenOffscreen;
		public Mesh sharedMesh;
	}

	public class ParticleSystemRenderer : Renderer { }
}
