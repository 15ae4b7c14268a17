/*
 * Switches which of six named scene cameras is active and attaches some of them to animated rigs,
 * so each camera's motion comes from a prefab animation. One MonoBehaviour instance registers
 * itself in Awake as the shared instance. Init must run after the cameras exist in the scene: it
 * looks them up by name, fills the type-to-camera map and turns on only the main camera. The
 * Set...Camera methods build a rig on first use, switch to its camera and play a named clip. The
 * ClearCamera helpers look that object up lazily and cache it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static Mirabex.Data;

public class CameraManager : MonoBehaviour
{
	private GameObject clearCam;

	private GameObject mainCam;
	private GameObject menchiCam;
	private GameObject specialCam;
	private GameObject fireCam;
	private GameObject winCam;
	private GameObject tankaCam;

	private GameObject startCameraAnimation;
	private GameObject menchiCameraAnimation;
	private GameObject fireCameraAnimation;
	private GameObject winCameraAnimation;
	private GameObject tankaCameraAnimation;

	/// <summary>
	/// Filled once by Init. Every lookup below uses the indexer, so any call before Init throws
	/// KeyNotFoundException, and a second Init throws on the duplicate Add.
	/// </summary>
	private Dictionary<CameraType, GameObject> cameraDictionary = new Dictionary<CameraType, GameObject>();

	private SpecialView specialView;

	public CameraManager(){}

	private static CameraManager instance = null;

	/// <summary>
	/// A later duplicate destroys only this component, not its GameObject, so the first instance
	/// stays the one that GetInstance returns.
	/// </summary>
	private void Awake()
	{
		if(instance==null){
			instance= this;
		}else{
			UnityEngine.Object.Destroy(this);
		}
	}

	private void Start()
	{
		// Cached here because GameObject.Find skips inactive objects. Once
		// SetClearCameraActive(false) hides it, only this reference can reach it again.
		clearCam = GameObject.Find("ClearCamera");
	}
	public static CameraManager GetInstance()
	{
		return instance;
	}

	public void Init()
	{
		// GameObject.Find returns null for a missing or inactive object. A null stored here makes
		// DisableCamera throw on the first switch to any other camera.
		mainCam = GameObject.Find("Main Camera");
		menchiCam = GameObject.Find("Menchi Camera");
		specialCam = GameObject.Find("Special Camera");
		fireCam = GameObject.Find("Fire Camera");
		winCam = GameObject.Find("Win Camera");
		tankaCam = GameObject.Find("Tanka Camera");

		cameraDictionary.Add(CameraType.Main,mainCam);
		cameraDictionary.Add(CameraType.Menchi,menchiCam);
		cameraDictionary.Add(CameraType.Special,specialCam);
		cameraDictionary.Add(CameraType.Fire,fireCam);
		cameraDictionary.Add(CameraType.Win,winCam);
		cameraDictionary.Add(CameraType.Tanka,tankaCam);

		// Taken from this same GameObject; SetSpecialCamera relies on it being set here.
		specialView = gameObject.GetComponent<SpecialView>();
		SwitchCamera(CameraType.Main);

	}

	public void SwitchCamera(CameraType camType)
	{
		ChangeCameraWithWait(camType);
	}

	private void DisableCamera(CameraType camType)
	{
		// Every camera except the requested one is turned off, so after a switch only the
		// requested registered camera is active.
		foreach(KeyValuePair<CameraType,GameObject> pair in cameraDictionary){
			if(pair.Key!=camType){
				pair.Value.SetActive(false);
			}
		}
	}


	private void ChangeCameraWithWait(CameraType camType)
	{
		// The target is activated before the others are disabled. With frame 0, WaitFrame calls
		// the callback before any yield, and StartCoroutine runs a coroutine up to its first yield
		// at once. The disable therefore happens inside this same call rather than a frame later.
		cameraDictionary[camType].SetActive(true);
		int frame = 0;
		StartWaitFrame(frame,()=>{
			DisableCamera(camType);
		});
	}

	private void StartWaitFrame(int frame,Action func)
	{
		StartCoroutine(WaitFrame(frame,func));
	}

	private IEnumerator WaitFrame(int frame,Action func)
	{
		if(frame==0){
			func();
		}else{
			// For frame above 0 it yields once per frame until count reaches frame, then runs the
			// callback; frame 2 yields twice. The safety check caps the wait at 31 yields whatever
			// frame is asked for.
			int count = 0;
			int safety = 30;
			while(true){
				if(count>safety){
					break;
				}

				if(count>=frame){
					break;
				}

				yield return 0;
				count++;
			}
			func();
		}

	}

	public GameObject GetCamera(CameraType camType)
	{
		return cameraDictionary[camType];
	}

	public void SetInterruptionStartCamera()
	{
		// Each call creates a new empty parent with a fixed world pose under the battle screen.
		// The main camera moves into it at zero local offset, so it then takes that parent's pose
		// and its FOVAnimation.
		GameObject tmp = new GameObject("c005_000empty");
		tmp.transform.parent = Container.ScreenBattle.transform;
		tmp.transform.position = new Vector3(0.4012792f,15.26928f,13.98932f);
		tmp.transform.eulerAngles = new Vector3(49.09452f,-178.5f,0f);
		tmp.transform.localScale = new Vector3(1f,1f,20f);
		tmp.AddComponent<FOVAnimation>();
		GameObject mainCam = GetCamera(CameraType.Main);
		mainCam.transform.parent = tmp.transform;
		mainCam.transform.localPosition = Vector3.zero;
		mainCam.transform.localRotation = Quaternion.identity;
	}

	private void InitStartCamera()
	{
		// Unlike the lazily built rigs below, this rig is created anew on every SetStartCamera
		// call. The prefab needs a direct child named Cam, or FindChild returns null and the next
		// line throws.
		startCameraAnimation = Toolbox.ObjectManager.CreateObject("c005_000") as GameObject;
		startCameraAnimation.transform.parent = Container.ScreenBattle.transform;
		var fovAnimation = startCameraAnimation.transform.FindChild("Cam").gameObject;
		fovAnimation.AddComponent<FOVAnimation>();
		GameObject mainCam = GetCamera(CameraType.Main);
		// Parenting the camera under Cam with zero local position and rotation makes it follow the
		// prefab's animated Cam node exactly.
		mainCam.transform.parent = fovAnimation.transform;
		mainCam.transform.localPosition = Vector3.zero;
		mainCam.transform.localRotation = Quaternion.identity;
	}

	private void InitMenchiCamera()
	{
		menchiCameraAnimation = Toolbox.ObjectManager.CreateObject("c002_000") as GameObject;
		menchiCameraAnimation.transform.parent = Container.ScreenBattle.transform;
		var fovAnimation = menchiCameraAnimation.transform.FindChild("Cam").gameObject;
		fovAnimation.AddComponent<FOVAnimation>();
		GameObject mainCam = GetCamera (CameraType.Menchi);
		mainCam.transform.parent = fovAnimation.transform;
		mainCam.transform.localPosition = Vector3.zero;
		mainCam.transform.localRotation = Quaternion.identity;
	}

	private void InitFireCamera()
	{
		fireCameraAnimation = Toolbox.ObjectManager.CreateObject("c006_000") as GameObject;
		fireCameraAnimation.transform.parent = Container.ScreenBattle.transform;
		var fovAnimation = fireCameraAnimation.transform.FindChild("Cam").gameObject;
		fovAnimation.AddComponent<FOVAnimation>();
		GameObject mainCam = GetCamera (CameraType.Fire);
		mainCam.transform.parent = fovAnimation.transform;
		mainCam.transform.localPosition = Vector3.zero;
		mainCam.transform.localRotation = Quaternion.identity;
	}

	private void InitWinCamera()
	{
		winCameraAnimation = Toolbox.ObjectManager.CreateObject("c003_000") as GameObject;
		winCameraAnimation.transform.parent = Container.ScreenBattle.transform;
		var fovAnimation = winCameraAnimation.transform.FindChild("Cam").gameObject;
		fovAnimation.AddComponent<FOVAnimation>();
		GameObject mainCam = GetCamera (CameraType.Win);
		mainCam.transform.parent = fovAnimation.transform;
		mainCam.transform.localPosition = Vector3.zero;
		mainCam.transform.localRotation = Quaternion.identity;
	}

	private void InitTankaCamera()
	{
		tankaCameraAnimation = Toolbox.ObjectManager.CreateObject("c002_001") as GameObject;
		tankaCameraAnimation.transform.parent = Container.ScreenBattle.transform;
		// Only this rig gets a world rotation, 270 degrees about the vertical axis, set before the
		// camera is attached.
		tankaCameraAnimation.transform.eulerAngles = new Vector3(0f,270f,0f);
		var fovAnimation = tankaCameraAnimation.transform.FindChild("Cam").gameObject;
		fovAnimation.AddComponent<FOVAnimation>();
		GameObject mainCam = GetCamera (CameraType.Tanka);
		mainCam.transform.parent = fovAnimation.transform;
		mainCam.transform.localPosition = Vector3.zero;
		mainCam.transform.localRotation = Quaternion.identity;
	}


	public void SetStartCamera()
	{
		StartCoroutine(StartCamera());
	}

	/// <summary>
	/// Waits 0.2 seconds before building the start rig, so SetStartCamera returns before the main
	/// camera is reparented.
	/// </summary>
	IEnumerator StartCamera()
	{
		yield return new WaitForSeconds (0.2f);
		InitStartCamera();
	}

	public void SetMenchiCamera()
	{
		// The rig is built once and kept in the field; later calls reuse it, only switching and
		// playing the clip again.
		if(menchiCameraAnimation==null){
			InitMenchiCamera();
		}

		SwitchCamera(CameraType.Menchi);
		menchiCameraAnimation.animation.Play("c002_000a");

	}

	public void SetFireCamera()
	{
	}

	public void SetTankaCamera()
	{
		if(tankaCameraAnimation==null){
			InitTankaCamera();
		}
		SwitchCamera(CameraType.Tanka);
		tankaCameraAnimation.animation.Play("c002_001a");
	}

	public void SetWinCamera(GameObject currentPlayer)
	{
		if(winCameraAnimation==null){
			InitWinCamera();
		}
		// The rig is moved under the given player on every call, even when already built, so the
		// win animation plays relative to whichever player is passed.
		winCameraAnimation.transform.parent = currentPlayer.transform;
		winCameraAnimation.transform.localPosition = Vector3.zero;
		winCameraAnimation.transform.localRotation = Quaternion.identity;
		SwitchCamera(CameraType.Win);
		winCameraAnimation.animation.Play("c003_000a");
	}

	public void SetSpecialCamera(SpecialCameraBean bean)
	{
		// SpecialView places the special camera from the bean before that camera becomes the
		// active one.
		specialView.SetSpecialCameraPosition(bean);
		SwitchCamera(CameraType.Special);
	}

	public Vector3d ConvertVector2ToVector3(CameraType camType, Vector2d position, Vector3d basePosition)
	{
		var result = Vector3d.zero;
		// The pixel screen point is cast to float and turned into a ray from the camera of that
		// type. The plane faces up through basePosition, so any hit has basePosition's height.
		var ray = cameraDictionary[camType].camera.ScreenPointToRay(new Vector3((float)position.x, (float)position.y, 0f));
		var plane = new Plane(Vector3.up, (Vector3)basePosition);
		float distance = 0f;
		// Raycast fails when the ray runs parallel to the plane or points away from it. The result
		// then stays zero, which callers cannot tell apart from a real hit at the origin.
		if(plane.Raycast (ray, out distance)){
			result = new Vector3d(ray.GetPoint(distance));                        
		}
		return result;

	}

	public Vector3 ConvertVector2ToVector3(UnityEngine.Camera cam,Vector2 position,Vector3 basePosition)
	{
		var result = Vector3.zero;
		// Same projection as the overload above, but with a given Camera and float vectors.
		var ray = cam.ScreenPointToRay(position);
		var plane = new Plane(Vector3.up, basePosition);
		float distance = 0f;
		if(plane.Raycast (ray, out distance)){
			result = ray.GetPoint(distance);                        
		}
		return result;
		
	}

	public bool SetClearCameraActive(bool active)
	{
		// Retried on each call while nothing is cached; returns false without changing anything if
		// no active ClearCamera exists.
		if(clearCam==null){
			clearCam = GameObject.Find("ClearCamera");
			if(clearCam == null){
				return false;
			}
		}
		clearCam.SetActive(active);
		return true;
	}

	public bool GetClearCameraActive()
	{
		if(clearCam==null){
			clearCam = GameObject.Find("ClearCamera");
			if(clearCam == null){
				return false;
			}
		}
		// activeSelf reports this object's own flag, ignoring whether its parents are active.
		return clearCam.activeSelf;
	}
}
