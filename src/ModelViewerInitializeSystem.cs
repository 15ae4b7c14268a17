/*
 * Boots the model viewer as a per-frame state machine. Update waits for the network toolbox,
 * downloads two shared motion bundles and loads their animation clips. It then creates the bundle
 * loader and resource manager, and once that loader is idle, it creates the floor, map manager and
 * GUI. Each phase advances at most one step per frame. SetMotion and SetHeadMotion later attach
 * the loaded clips to models.
 */
using UnityEngine;

public class ModelViewerInitializeSystem : MonoBehaviour
{
	private enum Phase
	{
		Start,
		LoadingMotion,//共通モーション読込
		LoadingModeChange,//Modeのみ
		LoadingUltimateForm,//Modeのみ
		LoadingLODModeChange,//Modeのみ
		Setup,//ビューワー前提条件
		Idle,//普通にビューワー動作開始
	}


	/// <summary>
	/// Starts at Phase.Start, the enum's first value; Idle has no case, so Update does nothing
	/// after setup.
	/// </summary>
	private Phase mMode;
	
	// モーション格納用
	private Object[] animations;
	private Object[] animationsHead;
	private BundleObject motionBundle = new BundleObject();
	private BundleObject motionHeadBundle = new BundleObject();


	GameObject uiRoot;


	void Awake ()
	{
		uiRoot = GameObject.Find("UIRoot");
		uiRoot.SetActive(false);
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch (mMode) {
		case Phase.Start:
			if ( Toolbox.BootNetwork != null)
			{
				ResourceTable.GetModelBundle();

				Toolbox.UIManager.SetScreen(string.Empty);
				if (GameObject.Find("DebugCamera")) {
					GameObject.Find("DebugCamera").camera.enabled = false;
				}
				if (GameObject.Find("UI Root")) {
					GameObject go = GameObject.Find("UI Root");
					go.transform.position = new Vector3(0f, -10f, 0f);
				}

				StartCoroutine(motionBundle.Download("Motion01.bytes"));
				StartCoroutine(motionHeadBundle.Download("Motion03.bytes"));
				//モーション読込
				mMode = Phase.LoadingMotion;
			}
			break;
		// モーション読込モード
		case Phase.LoadingMotion:
			// Waits for both downloads; a bundle with no handle leaves its clip array null, which
			// SetMotion and SetHeadMotion treat as nothing to add.
			if (motionBundle.IsDownloadFinish() && motionHeadBundle.IsDownloadFinish()) {
				animations = motionBundle.Handle != null ? motionBundle.Handle.AssetBundle.LoadAll(typeof(AnimationClip)) : null;
				animationsHead = motionHeadBundle.Handle != null ? motionHeadBundle.Handle.AssetBundle.LoadAll(typeof(AnimationClip)) : null;
				
				mMode = Phase.LoadingModeChange;
			}

			break;
		// These three phases only pass control on, one frame each, in the order ModeChange,
		// UltimateForm, LODModeChange.
		case Phase.LoadingUltimateForm:
			mMode = Phase.LoadingLODModeChange;
			break;
		case Phase.LoadingModeChange://正規Modeでの実行
			mMode = Phase.LoadingUltimateForm;
			break;
		case Phase.LoadingLODModeChange://正規Modeでの実行
			ModelViewerObjectFctory.CreateObject("ModelViewerBundleLoader");
			ModelViewerObjectFctory.CreateObject("ModelResourceManager");
			mMode = Phase.Setup;
			break;
		case Phase.Setup:
			if (Setup()) {
				mMode = Phase.Idle;
			}
			break;
		}
	}
	
	/// <summary>
	/// Returns false while the bundle loader is still loading and is polled again next frame; once
	/// it returns true, UIRoot, hidden in Awake, is shown again.
	/// </summary>
	bool Setup ()
	{
		GameObject Loader = GameObject.Find ("ModelViewerBundleLoader(Clone)");
		ModelViewerBundleLoader isLoaderLoading = Loader.GetComponent<ModelViewerBundleLoader> ();
		if(isLoaderLoading.IsLoading()) {
			return false;
		}

		ModelViewerObjectFctory.CreateObject("ModelViewerFloor");
		ModelViewerObjectFctory.CreateObject("ModelViewerMapManager");
		ModelViewerObjectFctory.CreateObject("ModelViewerGUI");
		
		
		//UIRootを有効にする
		uiRoot.SetActive(true);

		return true;
	}


	public void SetMotion( GameObject go )
	{
		if( go == null )
			return;
		
		if(animations == null) {
			return;
		}
		if (animations.Length <= 0) {
			return;
		}
		
		// Each clip is registered under its own name, and the first one becomes the default clip
		// and starts playing.
		for (int j =0; j < animations.Length; ++j) {
			go.animation.AddClip((AnimationClip)animations[j], "" + animations[j].name);
		}
		
		go.animation.clip = (AnimationClip)animations [0];
		go.animation.Play();
	}

	public void SetHeadMotion( GameObject go )
	{
		if( go == null )
			return;
		
		if(animationsHead == null) {
			return;
		}
		if (animationsHead.Length <= 0) {
			return;
		}

		for (int j =0; j < animationsHead.Length; ++j) {
			go.animation.AddClip((AnimationClip)animationsHead[j], "" + animationsHead[j].name);
		}
		
		go.animation.clip = (AnimationClip)animationsHead [0];
		go.animation.Play();
	}
}
