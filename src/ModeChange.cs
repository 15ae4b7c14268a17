/*
 * Swaps textures or materials on a model's mesh children to show weapon mode changes. Create
 * records the model's current texture as slot 0. SetupModeChangeTexture and SetupFinalFormMaterial
 * fill the other slots from loaded bundles. Change applies the slot for a mode type, falling back
 * to slot 0. All state is static, so one set of textures and one final-form model are shared
 * program-wide. Base names ending in 9000 count as LOD models, which have one mesh path and their
 * own texture table.
 */
using UnityEngine;

public class ModeChange
{
	public enum ModelType
	{
		Normal,
		LOD
	}

	/// <summary>
	/// One slot per WeaponModeChangeType value, indexed by the enum's integer value; slot 0 is the
	/// fallback captured by Create.
	/// </summary>
	private static Texture[] changeTexture = new Texture[System.Enum.GetValues(typeof(ResourceTable.WeaponModeChangeType)).Length];
	private static Texture[] lodChangeTexture = new Texture[System.Enum.GetValues(typeof(ResourceTable.WeaponModeChangeType)).Length];
	private static readonly int meshMax = 5;
	private static Material[] originalMaterial = new Material[meshMax];
	private static Material[] finalFormMaterial = new Material[meshMax];
	/// <summary>
	/// The model currently wearing the final-form materials, if any; Change compares against it to
	/// decide whether originalMaterial holds that model's materials.
	/// </summary>
	private static GameObject finalFormObject;
	private static readonly string lodMeshName = "reference/root/hips";

	private static bool IsLODModel(string name)
	{
		return name.EndsWith("9000");
	}

	private static string GetMeshBaseName(GameObject go)
	{
		return go.name.Replace("(Clone)", string.Empty);
	}

	private static GameObject GetChangeMeshObject(GameObject go, string meshName)
	{
		Transform trans = go.transform.Find(meshName);
		if (trans == null)
		{
			return null;
		}

		return trans.gameObject;
	}

	/// <summary>
	/// Builds mesh_&lt;base&gt;_0N with N = index + 1, so indexes 0 to 4 map to _01 to _05; base
	/// foo with index 2 gives mesh_foo_03.
	/// </summary>
	private static GameObject GetChangeMeshObject(GameObject go, int index)
	{
		string model = GetMeshBaseName(go);
		string meshName = "mesh_" + model + "_0" + (char)('1' + index);
		return GetChangeMeshObject(go, meshName);
	}

	private static void SetTexture(GameObject meshObject, Texture texture)
	{
		Debug.Log(meshObject);
		if (meshObject == null)
		{
			return ;
		}
		Debug.Log(meshObject.renderer);
		if (meshObject.renderer == null)
		{
			return ;
		}
		Debug.Log(meshObject.renderer.material);
		if (meshObject.renderer.material == null)
		{
			return ;
		}
		Debug.Log("original = " + meshObject.renderer.material.mainTexture);
		meshObject.renderer.material.mainTexture = texture;
	}

	/// <summary>
	/// Returns the replaced material, or null without changing anything when the material, object,
	/// renderer or current material is missing.
	/// </summary>
	private static Material SetMaterial(GameObject meshObject, Material material)
	{
		if (material == null)
		{
			return null;
		}
		if (meshObject == null)
		{
			return null;
		}
		if (meshObject.renderer == null)
		{
			return null;
		}
		if (meshObject.renderer.material == null)
		{
			return null;
		}

		Material old = meshObject.renderer.material;
		meshObject.renderer.material = material;

		return old;
	}

	public static void Change(GameObject go, ResourceTable.WeaponModeChangeType type)
	{
		if (go == null)
		{
			return ;
		}

		string model = GetMeshBaseName(go);
		Texture[] tex;
		if (IsLODModel(model))
		{
			tex = lodChangeTexture;
		}
		else
		{
			tex = changeTexture;
		}

		// A type with no loaded texture falls back to slot 0; if that slot is empty too, Change
		// returns without touching the model.
		Texture texture = tex[(int)type];
		if (texture == null)
		{
			texture = tex[0];
		}

		Debug.Log("mode change texture = " + texture);
		for (int i = 0; i < tex.Length; i++)
		{
			Debug.Log(tex[i]);
		}

		if (texture == null)
		{
			return ;
		}

		if (IsLODModel(model))
		{
			GameObject go1 = GetChangeMeshObject(go, lodMeshName);
			SetTexture(go1, texture);
		}
		else
		{
			for (int i = 0; i < meshMax; i++)
			{
				GameObject go1 = GetChangeMeshObject(go, i);
				if (type == ResourceTable.WeaponModeChangeType.FinalForm)
				{
					// The stored originals are kept while this model is already in final form.
					Material old = SetMaterial(go1, finalFormMaterial[i]);
					if (finalFormObject != go)
					{
						originalMaterial[i] = old;
					}
				}
				else
				{
					// Leaving final form puts the saved materials back first, so the texture below
					// lands on the original material rather than the final-form one.
					if (finalFormObject == go)
					{
						SetMaterial(go1, originalMaterial[i]);
					}
					SetTexture(go1, texture);
				}
			}
			if (type == ResourceTable.WeaponModeChangeType.FinalForm)
			{
				finalFormObject = go;
			}
			else if (finalFormObject == go)
			{
				finalFormObject = null;
			}
		}
	}

	public static void Default(GameObject go)
	{
		Change(go, ResourceTable.WeaponModeChangeType.Default);
	}

	public static void Create(GameObject go)
	{
		if (go == null)
		{
			return ;
		}

		string model = GetMeshBaseName(go);
		if (IsLODModel(model))
		{
			GameObject meshObject = GetChangeMeshObject(go, lodMeshName);
			if (meshObject != null)
			{
				lodChangeTexture[0] = meshObject.renderer.material.mainTexture;
			}
		}
		else
		{
			GameObject meshObject = GetChangeMeshObject(go, 0);
			if (meshObject != null)
			{
				changeTexture[0] = meshObject.renderer.material.mainTexture;
			}
		}
	}

	public static void Delete(GameObject go)
	{
		if (go == null)
		{
			return ;
		}
		Default(go);
	}

	/// <summary>
	/// Index i matches names ending in an underscore plus the (i-1)th letter from A, so index 1
	/// matches _A and index 3 matches _C; the first match wins.
	/// </summary>
	private static Texture FindModeChangeTexture(Object[] textures, int index)
	{
		string key = "_" + (char)('A' + (index - 1));
		for (int i = 0; i < textures.Length; i++)
		{
			if (textures[i].name.EndsWith(key))
			{
				return textures[i] as Texture;
			}
		}
		return null;
	}

	/// <summary>
	/// Same scheme with a _df prefix, so index 2 matches _dfB.
	/// </summary>
	private static Texture FindLODModeChangeTexture(Object[] textures, int index)
	{
		string key = "_df" + (char)('A' + (index - 1));
		for (int i = 0; i < textures.Length; i++)
		{
			if (textures[i].name.EndsWith(key))
			{
				return textures[i] as Texture;
			}
		}
		return null;
	}

	public static void SetupModeChangeTexture(AssetBundleHandle handle, ModelType type)
	{
		if (handle == null)
		{
			return ;
		}
		
		if (handle.AssetBundle == null)
		{
			return ;
		}
		
		Object[] textures = handle.AssetBundle.LoadAll(typeof(Texture2D));
		if (textures == null)
		{
			return ;
		}
		
		Texture[] changeTex;
		if (type == ModelType.Normal)
		{
			changeTex = changeTexture;
		}
		else
		{
			changeTex = lodChangeTexture;
		}

		// Starts at 1 so Create's captured texture in slot 0 survives; unmatched slots become
		// null, and Change then falls back to slot 0.
		for (int i = 1; i < System.Enum.GetValues(typeof(ResourceTable.WeaponModeChangeType)).Length; i++)
		{
			if (type == ModelType.Normal)
			{
				changeTex[i] = FindModeChangeTexture(textures, i);
			}
			else
			{
				changeTex[i] = FindLODModeChangeTexture(textures, i);
			}
		}
	}

	/// <summary>
	/// Indexes 0 to 4 match names ending _01 to _05, the same suffixes as the mesh objects, so each
	/// mesh gets the material with its own number.
	/// </summary>
	private static Material FindFinalFormMaterial(Object[] materials, int index)
	{
		string key = "_0" + (char)('1' + index);
		for (int i = 0; i < materials.Length; i++)
		{
			if (materials[i].name.EndsWith(key))
			{
				return materials[i] as Material;
			}
		}
		return null;
	}

	public static void SetupFinalFormMaterial(AssetBundleHandle handle)
	{
		if (handle == null)
		{
			return ;
		}
		
		if (handle.AssetBundle == null)
		{
			return ;
		}
		
		Object[] materials = handle.AssetBundle.LoadAll(typeof(Material));
		if (materials == null)
		{
			return ;
		}

		for (int i = 0; i < meshMax; i++)
		{
			finalFormMaterial[i] = FindFinalFormMaterial(materials, i);
		}
	}
}
