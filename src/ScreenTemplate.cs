/*
 * A skeleton screen controller: it creates the prefab parts listed in PrefabName, registers the
 * parts attached in the scene, and hooks the global menu so a tap tears everything down. With
 * PrefabName and SetPrefabInitParams empty, only scene-attached parts are ever registered.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public partial class ScreenTemplate : ScreenControllerBase
{
	public enum AttachedPrefabName
	{
		HomeBg,
	}
	

	private const string SCREEN_NAME = "ScreenTemplate";


	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	/// <summary>
	/// A screen made from this template lists its part prefabs here; the template has none.
	/// </summary>
	public enum PrefabName
	{
	}

	/// <summary>
	/// Stays empty unless SetPrefabInitParams adds entries, so the creation loop below does nothing
	/// here.
	/// </summary>
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();


	public ScreenTemplate()
	{
	}
	

	/// <summary>
	/// A screen built from this template adds one entry per PrefabName value here, keyed by the
	/// enum and holding parameters such as depth.
	/// </summary>
	public void SetPrefabInitParams()
	{
	}


	/// <summary>
	/// Prefab creation runs before scene registration. Scene registration Adds into the same
	/// dictionary the prefab step was given, so keys from the two sources must not collide or Add
	/// throws.
	/// </summary>
	public override bool FuncInitialize()
	{
		this.CreateUIPrefabInstance();
		this.SetScreenAttachedPrefabsPartsRoot();
		this.SetGlobalMenuDelegate();

		return true;
	}


	public void CreateUIPrefabInstance()
	{
		this.SetPrefabInitParams();

		var initKeys = this.PartsRootInitInfo.Keys.ToArray();
		foreach (PrefabName key in initKeys)
		{
			string prefabName = key.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(prefabName, PartsRootInitInfo[key], this.PartsRootDictionary, false);
		}
	}


	/// <summary>
	/// Destroys every registered part and resets both dictionaries for a later initialize.
	/// </summary>
	public void DestroyUIPrefabInstance()
	{
		foreach (KeyValuePair<string, MirabexUIPartsRootManager> drp in this.PartsRootDictionary)
		{
			drp.Value.DestroyUIObject();
		}
		this.PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		this.PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	}


	public void SetScreenAttachedPrefabsPartsRoot()
	{
		GameObject targetScreen = GameObject.Find(SCREEN_NAME + "_screen");

		if (targetScreen != null)
		{
			GarbezaSceneConfig sceneConfig = targetScreen.GetComponent<GarbezaSceneConfig>();

			if (sceneConfig != null)
			{
				foreach (KeyValuePair<string, GameObject> screenObj in sceneConfig.objLists)
				{
					Transform partsRoot = screenObj.Value.transform.FindChildRecursively("PartsRoot");
					if (partsRoot != null)
					{
						MirabexUIPartsRootManager drpm = partsRoot.GetComponent<MirabexUIPartsRootManager>();
						if (drpm != null)
						{
							drpm.StartUpInit(true);
							this.PartsRootDictionary.Add(screenObj.Key, drpm);
						}
					}
				}
			}
		}
	}


	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory gmf = GlobalMenuFactory.instance;
		if (gmf != null)
		{
			gmf.ButtonTappedDelegate = this.DestroyUIPrefabInstance;
		}
	}
}
