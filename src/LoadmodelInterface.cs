/*
 * Drives a model viewer through a per-frame state machine. After Start or Reset, Update spawns the
 * next model, waits about 0.1 seconds, and downloads the head bundle for the current head index.
 * Once the download finishes, it instantiates the weapon from that bundle and attaches it to the
 * model. Attached objects are kept in attachHead so DeleteHead can destroy them before the next
 * attach. headBundle is owned here and unloaded whenever it is replaced or the weapon is cleared.
 * IsLoading stays true until the machine reaches Idle.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadmodelInterface : MonoBehaviour
{
	public GameObject ModelPrefab = null;
	public GameObject WeaponModelPrefab = null;

	private SkinnedMeshRenderer headRenderer = null;
	/// <summary>
	/// A negative value tells the Start phase that no model has been spawned since the last Start
	/// or Reset.
	/// </summary>
	private int mModelIndex = 0;
	private int mHeadModelIndex = 0;
	private bool mWeaponEnable = false;
	/// <summary>
	/// CreateWeapon copies this into prevType before overwriting it, so PrevType is the weapon type
	/// in force before the latest attach.
	/// </summary>
	private ResourceTable.MotionType type = ResourceTable.MotionType.None;
	private ResourceTable.MotionType prevType;

	private enum Phase {
		Start,
		StartWait,
		LoadHead,
		LoadingHead,
		Idle
	}
	private Phase phase;

	private BundleObject headBundle = null;

	private float waitTime = 0.0f;

	/// <summary>
	/// Holds every object placed onto the model for the current head; DeleteHead destroys them all
	/// and empties the list.
	/// </summary>
	private List<GameObject> attachHead = new List<GameObject>();

	public bool WeaponEnable
	{
		get
		{
			return mWeaponEnable;
		}
	}

	public ResourceTable.MotionType Type
	{
		get
		{
			return type;
		}
	}

	public ResourceTable.MotionType PrevType
	{
		get
		{
			return prevType;
		}
	}

	void Start()
	{
		mModelIndex = -1;
		phase = Phase.Start;
	}

	public void Reset()
	{
		mModelIndex = -1;
		phase = Phase.Start;
	}
	
	void Update()
	{
		switch (phase)
		{
			case Phase.Start:
				// Update reaches this every frame while in Start; the index is set to 0 before
				// NextModel, so the spawn happens once per Start or Reset.
				if (mModelIndex < 0)
				{
					waitTime = 0.0f;
					mModelIndex = 0;
					NextModel();
					phase = Phase.StartWait;
				}
				break;
			case Phase.StartWait:
				waitTime += Time.deltaTime;
				// Accumulates frame time until at least 0.1 s has passed before the head load
				// begins.
				if (waitTime >= (0.1f))
				{
					phase = Phase.LoadHead;
				}
				break;
			case Phase.LoadHead:
				// Any previous bundle is released before a new BundleObject, keyed by
				// mHeadModelIndex, replaces it.
				if (headBundle != null)
				{
					headBundle.Unload(false);
				}
				headBundle = new BundleObject();
				// Download runs as a coroutine on this component; the LoadingHead phase polls
				// IsDownloadFinish each frame instead of waiting on it.
				StartCoroutine(headBundle.Download(ResourceTable.GetHeadBundleName(mHeadModelIndex)));
				phase = Phase.LoadingHead;
				break;
			case Phase.LoadingHead:
				if (headBundle.IsDownloadFinish())
				{
					SetupWeapon();
					phase = Phase.Idle;
				}
				break;
		}
	}

	/// <summary>
	/// Destroys any existing viewer model, builds the chosen model inside a fresh ModelPrefab
	/// instance set to always animate, and shows its name in the GUI if one exists.
	/// </summary>
	private void NextModel()
	{
		if (mModelIndex < 0)
		{
			return ;
		}
		GameObject go = GetCreateModelObject();
		if (go == null)
		{
			return ;
		}
		GameObject model = GameObject.Find("ModelForViewer(Clone)");
		if (model)
		{
			Destroy(model);
			model = null;
		}
		model = (GameObject)GameObject.Instantiate(ModelPrefab);
		model.GetComponent<ModelForViewer>().CreateModel(go);

		AnimationCulling.SetCullingTypeAll(model, AnimationCullingType.AlwaysAnimate);

		GameObject viewer = GameObject.Find("ModelViewerGUI(Clone)");
		if (viewer)
		{
			viewer.GetComponent<ModelViewerGUI>().SetModelName(go.name);
		}
	}

	/// <summary>
	/// Scans from mModelIndex for the first entry that is a GameObject, leaving the index one past
	/// it so the next call moves on. The index wraps to 0 at the end, and the third wrap returns
	/// null. Example with 4 entries starting at 2, where only entry 3 is a GameObject: entry 2
	/// fails and the index becomes 3. Entry 3 is returned, and the index goes to 4, then wraps to
	/// 0.
	/// </summary>
	private GameObject GetCreateModelObject()
	{
		GameObject res = GameObject.Find("ModelResource(Clone)");
		if (res == null)
		{
			return null;
		}

		ModelResource comp = res.GetComponent<ModelResource>();
		if (comp)
		{
			GameObject go = null;
			int error = 0;
			while (go == null)
			{
				Object handle = comp.GetModelObject(mModelIndex);
				if (handle != null)
				{
					go = handle as GameObject;
				}
				mModelIndex += 1;
				if (mModelIndex >= comp.GetModelObjectNum())
				{
					mModelIndex = 0;
					error += 1;
					if (error >= 3)
					{
						return null;
					}
				}
			}

			return go;
		}

		return null;
	}

	/// <summary>
	/// When a weapon is shown, removes the attached objects, clears weapon state and bundle, and
	/// returns the model's mode-change texture to default. Otherwise it restarts from head 0 by
	/// jumping to LoadHead.
	/// </summary>
	private void WeaponOnOff()
	{
		if (mWeaponEnable)
		{
			DestoryHead();
			ClearWeaponInfo();

			ModelForViewer model = GameObject.Find("ModelForViewer(Clone)").GetComponent<ModelForViewer>();
			if (model != null)
			{
				ModeChange.Delete(model.GetModel());
			}

			ModelViewerUtil.SendPlayWeaponMotion();
		}
		else
		{
			mHeadModelIndex = 0;
			phase = Phase.LoadHead;
		}
	}

	private void SetWeaponName(GameObject weaponObject)
	{
		GameObject viewer = GameObject.Find("ModelViewerGUI(Clone)");
		if (viewer == null)
		{
			return ;
		}

		ModelViewerGUI com = viewer.GetComponent<ModelViewerGUI>();
		if (com == null)
		{
			return ;
		}

		if (weaponObject == null)
		{
			com.WeaponName = null;
		}
		else
		{
			com.WeaponName = weaponObject.name;
		}
	}

	/// <summary>
	/// Cesta-type heads are split across several equip nodes; every other head is attached whole to
	/// the single head node.
	/// </summary>
	private void CreateWeapon(GameObject headObject)
	{
		prevType = type;
		type = ResourceTable.GetWeaponType(headObject);
		SetWeaponName(headObject);

		ModelForViewer model = GameObject.Find("ModelForViewer(Clone)").GetComponent<ModelForViewer>();

		if (ResourceTable.IsWeaponCesta(headObject))
		{
			AttachCestaHead(model, headObject);
		}
		else
		{
			AttachSingleHead(model, headObject);
		}

		if (ModelViewerUtil.IsPlayer())
		{
			ModelViewerUtil.SetHeadMotion(headObject);
		}
	}

	/// <summary>
	/// DeleteHead runs before the new instance is added, so attachHead only ever holds the current
	/// head; the head's renderer is also handed to the resource manager.
	/// </summary>
	private void AttachSingleHead(ModelForViewer model, GameObject weaponObject)
	{
		GameObject model_object = model.GetModel();
		Transform head_node = model_object.transform.FindChild(ResourceTable.GetHeadEquipNodeName());
		DeleteHead();

		GameObject head = (GameObject)GameObject.Instantiate(weaponObject);
		headRenderer = head.GetComponentInChildren<SkinnedMeshRenderer>();

		GameObject manager = GameObject.Find("ModelResourceManager(Clone)");
		ModelResoueceManager com = manager.GetComponent<ModelResoueceManager>();
		if (com != null)
		{
			com.CreateHeadBundleList(headRenderer);
		}

		head.transform.parent = head_node;
		head.transform.localPosition = Vector3.zero;

		attachHead.Add(head);
	}

	/// <summary>
	/// The new head is instantiated before DeleteHead, but it is not yet in attachHead, so only the
	/// old objects are destroyed. Each named child listed by ResourceTable moves to its equip node,
	/// is renamed weapon and has its local transform zeroed. Null or missing names are skipped.
	/// </summary>
	private void AttachCestaHead(ModelForViewer model, GameObject headObject)
	{
		GameObject model_object = model.GetModel();

		GameObject head = (GameObject)GameObject.Instantiate(headObject);
		DeleteHead();

		for (int i = 0; i < ResourceTable.GetWeaponCestaEquipLength(); i++)
		{
			string weapon_name = ResourceTable.GetWeqponCestaName(head, i);
			if (weapon_name == null)
			{
				continue;
			}
			
			Transform cesta_node = head.transform.FindChild(weapon_name);
			if (cesta_node == null)
			{
				continue;
			}

			Transform equip_node = model_object.transform.FindChild(ResourceTable.GetWeaponEquipCestaNodeName(i));

			cesta_node.name = "weapon";

			cesta_node.parent = equip_node;
			cesta_node.localPosition = Vector3.zero;
			cesta_node.localRotation = Quaternion.identity;
			
			attachHead.Add(cesta_node.gameObject);
		}
		
		head.transform.parent = model_object.transform.parent;
		attachHead.Add(head);
	}

	private void DestoryHead()
	{
		DeleteHead();
	}

	public void ClearWeaponInfo()
	{
		mWeaponEnable = false;
		type = ResourceTable.MotionType.None;
		SetWeaponName(null);
		if (headBundle != null)
		{
			headBundle.Unload(true);
			headBundle = null;
		}
	}

	/// <summary>
	/// Steps the head index with wraparound and returns to LoadHead. With 3 bundles, forward from 2
	/// gives 0 and reverse from 0 gives 2; with zero bundles, reverse clamps to 0.
	/// </summary>
	private void NextHead(bool reverse)
	{
		if (!mWeaponEnable)
		{
			return ;
		}
		DestoryHead();
		headBundle.Unload(true);
		headBundle = null;

		if (reverse)
		{
			mHeadModelIndex -= 1;
			if (mHeadModelIndex < 0)
			{
				mHeadModelIndex = ResourceTable.GetHeadBundleNum() - 1;
				if (mHeadModelIndex < 0)
				{
					mHeadModelIndex = 0;
				}
			}
		}
		else
		{
			mHeadModelIndex += 1;
			if (mHeadModelIndex >= ResourceTable.GetHeadBundleNum())
			{
				mHeadModelIndex = 0;
			}
		}
		phase = Phase.LoadHead;
	}

	private void DeleteHead()
	{
		if (attachHead.Count <= 0)
		{
			return ;
		}

		foreach (GameObject it in attachHead)
		{
			Destroy(it);
		}
		attachHead.Clear();
	}

	private GameObject GetWeaponModelObject(AssetBundle bundle)
	{
		if (bundle == null)
		{
			return null;
		}

		// Returns the first loaded GameObject whose name does not contain the text model.
		Object[] objects = bundle.LoadAll(typeof(GameObject));
		for (int i = 0; i < objects.Length; i++)
		{
			if (objects[i].name.IndexOf("model") < 0)
			{
				return objects[i] as GameObject;
			}
		}
		return null;
	}

	private void SetupWeapon()
	{
		GameObject object_object = GetWeaponModelObject(headBundle.Handle.AssetBundle);
		if (object_object == null)
		{
			return;
		}
		
		CreateWeapon(object_object);
		// Set only after the attach succeeds; a bundle without a usable object leaves the flag
		// unchanged, though Update still moves to Idle.
		mWeaponEnable = true;

		ModelViewerUtil.SendPlayWeaponMotion();
	}

	public bool IsLoading()
	{
		return !(phase == Phase.Idle);
	}
}
