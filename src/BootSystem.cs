/*
 * Boots the core systems. Awake initialises the static subsystems and keeps the object across
 * scene loads. Start sets the frame rate, loads preferences, makes sure a "UI_Root" object exists,
 * and waits frame by frame until each manager has put itself into Toolbox. Setting
 * Toolbox.BootSystem last signals that all of them are present, and the network boot waits on that
 * signal.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using Mirabex;
using User;
using System.Collections.Generic;

public class BootSystem : MonoBehaviour, IManager
{
	// maximum frame rate.
	public int MaxFramerate = 30;

	/// <summary>
	/// Calls to this empty method are compiled only when MIRABEX_DEBUG is defined.
	/// </summary>
	[Conditional("MIRABEX_DEBUG")]
	public void Log(object message)
	{
	}

	// Use this for initialization
	void Awake ()
	{
		StopSliding.Stop();
		Console.Initialize();
		Data.Initialize();

		DontDestroyOnLoad(this.gameObject);
	}

	IEnumerator Start()
	{
		Application.targetFrameRate = MaxFramerate;

		// _QualityManager
		while(Toolbox.QualityManager == null) {
			yield return 0;
		}

		PlayerPreference.LoadPrefs();
		CustomPreference.LoadPrefs();

		Data.Start();

		// _UIRoot
		GameObject goUIRoot = GameObject.Find("UI_Root");
		if(goUIRoot == null) {
			GameObject prefab = Resources.Load("Prefabs/UI_Root") as GameObject;
			if(prefab != null) {
				goUIRoot = Instantiate(prefab) as GameObject;
				goUIRoot.name = "UI_Root";
				DontDestroyOnLoad(goUIRoot);
			}
		}

		// _ObjectManager
		while(Toolbox.ObjectManager == null) {
			yield return 0;
		}
		
		// _DebugManager
		while(Toolbox.DebugManager == null) {
			yield return 0;
		}

		// _StopWatch
		while(Toolbox.StopWatch == null) {
			yield return 0;
		}
		
		// _SceneManager
		while(Toolbox.SceneManager == null) {
			yield return 0;
		}

		// _UIManager
		while(Toolbox.UIManager == false) {
			yield return 0;
		}

		// _NowLoadingManager
		while(Toolbox.NowLoadingManager == null) {
			yield return 0;
		}
		
		// _AssetManager
		while(Toolbox.AssetManager == null) {
			yield return 0;
		}
		
		// _NetworkManager
		while(Toolbox.NetworkManager == null) {
			yield return 0;
		}

		// _BlueToothConnector
		while(Toolbox.BlueToothConnector == null) {
			yield return 0;
		}

		// _BlueToothStateManager
		while(Toolbox.BlueToothStateManager == null) {
			yield return 0;
		}

		// _AudioManager
		while(Toolbox.AudioManager == null) {
			yield return 0;
		}

		// _ItemRewardManager
		while(Toolbox.ItemRewardManager == false) {
			yield return 0;
		}

		// _ScreenSlideManager
		while(Toolbox.ScreenSlideManager == false) {
			yield return 0;
		}

		// _PhotonConnector
		while(Toolbox.PhotonConnector == null) {
			yield return 0;
		}
		
		Toolbox.BootSystem = this;
	}

	void OnDestroy()
	{
		StopSliding.Stop();
	}
}
