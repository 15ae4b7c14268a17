/*
 * Static helpers that find fixed scene objects by name, fetch one component, and then read from it
 * or forward a call to it, so viewer code needs no stored references. Each query falls back to a
 * neutral answer (false, Normal, an empty string, or doing nothing) when the object or component
 * is missing, so callers can run before the scene is built. Names ending in (Clone) are the names
 * Unity gives to instantiated prefabs, so those lookups succeed only after the prefab has been
 * instantiated.
 */
using UnityEngine;


public class ModelViewerUtil{
	/// <summary>
	/// プレイヤーか確認
	/// </summary>
	public static bool IsPlayer(){
		// The lookup is repeated on every call rather than cached, so a replaced object is picked
		// up on the next call.
		GameObject _modelTypeEventObject = GameObject.Find("ModelTypeEvent");
		if(_modelTypeEventObject == null){
			return false;
		}
		ModelViewerModelTypeEvent _modelTypeEvent = _modelTypeEventObject.GetComponent<ModelViewerModelTypeEvent>();
		if(_modelTypeEvent == null){
			return false;
		}
		// Any model type other than Character yields false.
		if(_modelTypeEvent.mModelType == ModelViewerModelTypeEvent.nModelType.Character){
			return true;
		}
		return false;
	}

	/// <summary>
	/// 武器使用可能状態か
	/// </summary>
	public static bool EnableWeapon(){
		// Reports the WeaponEnable flag; a missing interface counts as not enabled.
		GameObject loadModelObject = GameObject.Find("LoadmodelInterface(Clone)");
		if(loadModelObject == null){
			return false;
		}
		LoadmodelInterface loadModelInterFace = loadModelObject.GetComponent<LoadmodelInterface>();
		if(loadModelInterFace == null){
			return false;
		}
		return loadModelInterFace.WeaponEnable;
	}
	
	/// <summary>
	/// 現在の装備している武器タイプを取得
	/// </summary>
	public static ResourceTable.MotionType GetWeaponType(){
		GameObject loadModelObject = GameObject.Find("LoadmodelInterface(Clone)");
		if(loadModelObject == null){
			return ResourceTable.MotionType.Normal;
		}
		LoadmodelInterface loadModelInterFace = loadModelObject.GetComponent<LoadmodelInterface>();
		if(loadModelInterFace == null){
			return ResourceTable.MotionType.Normal;
		}
		return loadModelInterFace.Type;
	}
	/// <summary>
	/// 前回装備していた武器タイプを取得
	/// </summary>
	private static ResourceTable.MotionType GetPrevWeaponType(){
		GameObject loadModelObject = GameObject.Find("LoadmodelInterface(Clone)");
		if(loadModelObject == null){
			return ResourceTable.MotionType.Normal;
		}
		LoadmodelInterface loadModelInterFace = loadModelObject.GetComponent<LoadmodelInterface>();
		if(loadModelInterFace == null){
			return ResourceTable.MotionType.Normal;
		}
		return loadModelInterFace.PrevType;
	}

	/// <summary>
	/// 装備武器のタイプをチェンジしたか
	/// </summary>
	public static bool IsChangeWeaponType(){
		ResourceTable.MotionType _weaponType, _prevWeaponType;
		_weaponType = ModelViewerUtil.GetWeaponType();
		_prevWeaponType = GetPrevWeaponType();
		// When the interface object is absent, both reads fall back to Normal, so the answer is
		// false rather than a change.
		return _weaponType != _prevWeaponType;
	}
	
	/// <summary>
	/// 武器を破棄
	/// </summary>
	public static void DeleteWeapon(){
		GameObject loadModelObject = GameObject.Find("LoadmodelInterface(Clone)");
		if(loadModelObject == null){
			return;
		}
		LoadmodelInterface loadModelInterFace = loadModelObject.GetComponent<LoadmodelInterface>();
		if(loadModelInterFace == null){
			return;
		}
		loadModelInterFace.ClearWeaponInfo();
	}
	
	/// <summary>
	/// 情報の文字列を作成
	/// </summary>
	public static string DispInfo(){
		// Without a scene manager the active scene type is unknown, so nothing is shown.
		if(Toolbox.SceneManager == null){
			return string.Empty;
		}
		
		string _dispInfoStr = string.Empty;
		// Scene types other than the two handled give an empty string. Each non-null name is added
		// with a trailing newline, so model "A" and motion "B" with null weapon and map names give
		// "A\nB\n".
		switch(Toolbox.SceneManager.ActiveSceneType){
		case SceneType.ModelViewer:{
			GameObject viewerObject = GameObject.Find("ModelViewerGUI(Clone)");
			if(viewerObject == null){
				return string.Empty;
			}
			ModelViewerGUI viewerGUI = viewerObject.GetComponent<ModelViewerGUI>();
			if(viewerGUI == null){
				return string.Empty;
			}
		
			//モデル名
			if(viewerGUI.ModelName != null){
				_dispInfoStr += viewerGUI.ModelName + "\n";
			}
			//モーション名
			if(viewerGUI.MotionName != null){
				_dispInfoStr += viewerGUI.MotionName + "\n";
			}
			//武器名
			if(viewerGUI.WeaponName != null){
				_dispInfoStr += viewerGUI.WeaponName + "\n";
			}
			//マップ名
			if(viewerGUI.MapName != null){
				_dispInfoStr += viewerGUI.MapName + "\n";
			}
			break;
		}
		case SceneType.MapViewer:{
			GameObject viewerObject = GameObject.Find("MapViewerGUI(Clone)");
			if(viewerObject == null){
				return string.Empty;
			}
			MapViewerGUI viewerGUI = viewerObject.GetComponent<MapViewerGUI>();
			if(viewerGUI == null){
				return string.Empty;
			}
		
			//モデル名
			if(viewerGUI.ModelName != null){
				_dispInfoStr += viewerGUI.ModelName + "\n";
			}
			break;
		}
		}
		
		return _dispInfoStr;
	}
	
	/// <summary>
	/// モーションのセット
	/// </summary>
	public static void SetMotion(GameObject modelObject){
		// Forwards to the InitializeSystem component; if the object or the component is missing,
		// the request is dropped silently.
		GameObject initializeObject = GameObject.Find("InitializeSystem");
		if(initializeObject == null){
			return;
		}
		ModelViewerInitializeSystem initSysem = initializeObject.GetComponent<ModelViewerInitializeSystem>();
		if(initSysem == null){
			return;
		}
		initSysem.SetMotion(modelObject);
	}
	
	/// <summary>
	/// 頭部のモーションセット
	/// </summary>
	public static void SetHeadMotion(GameObject modelObject){
		GameObject initializeObject = GameObject.Find("InitializeSystem");
		if(initializeObject == null){
			return;
		}
		ModelViewerInitializeSystem initSysem = initializeObject.GetComponent<ModelViewerInitializeSystem>();
		if(initSysem == null){
			return;
		}
		initSysem.SetHeadMotion(modelObject);
	}
	
	/// <summary>
	/// 武器セット後のモーション再生メッセージ送信
	/// </summary>
	public static void SendPlayWeaponMotion(){
		// SendMessage delivers PlayMotionSet to every component on the model object; with no
		// receiver, Unity logs an error by default.
		GameObject modelController = GameObject.Find("ModelForViewer(Clone)");
		if(modelController == null){
			return;
		}
		modelController.SendMessage("PlayMotionSet");
	}
	
	/// <summary>
	/// Returns false in every case.
	/// </summary>
	public static bool IsLastBoss(){
		return false;
	}
}
