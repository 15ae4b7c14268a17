using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// タイトル画面
/// </summary>
public class ScreenTitle : ScreenControllerBase
{
	/// <summary>
	/// シーンの中にあらかじめ起動しておくPrefabの一覧
	/// </summary>
	public enum AttachedPrefabName
	{
		TitleBg
		,TitleTakeoverButton
		,TitleInformation
	}


	/// <summary>
	/// PartsRoot保存.
	/// Key = prefab
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

	private static readonly string SCREEN_NAME = "ScreenTitle";

	private void FixedUpdate()
	{
	}

	static bool appleApnsTokenSentFlag = false;

	/// <summary>
	/// とりあえず起動時にプレファブに対する初期化.
	/// </summary>
	public override bool FuncInitialize()
	{
		this.m_isAutoSlideIn = false;

		if (Mirabex.Data.UserStatus.TutorialProgress < 13)
		{
			Mirabex.Data.UserStatus.LocalTutorialProgress = 1;
			// KPI送信の登録
			Toolbox.TaskSuspendWatcher.SetSuspendAction(Mirabex.Data.SetKPIConnectionOnSuspend);
		}

#if UNITY_ANDROID
		this.RegisterPushNotification();
#endif

		string user_id_string = "User ID: " + Mirabex.Data.UserStatus.UserId;
		int organization_id = 0;
		string access_token  = "YOUR_PARTYTRACK_ACCESS_TOKEN";
		Partytrack.start( organization_id , access_token , false );
		Partytrack.setConfigure(Partytrack.ClientID, user_id_string);

		Toolbox.ScreenSlideManager.IsStartingInit = false;

		//NGUIのUI系PrefabのPatrsRootManagerを一時的にとっておくところ.
		this.PartsRootDictionary.Clear();

		//シーンに配置したオブジェクトにアクセスするための引っ掛かり
		this.SetScreenAttachedPrefabsPartsRoot();

		//TitleBg
		this.SetTitleBgButton();

		//引き継ぎボタンに処理追加.
		this.SetTakeoverButton();
		
		//BGMを鳴らす.
		base.PlayBGM("Bgm01");

		//バージョン情報をシーンにはる.
		this.SetVersionInfo();
		
		//bundleからカードのスプライトを修正するよ.
		MirabexBundleCardSprite.Init();
		
		// NoahSdkの状態管理の初期化.
		Toolbox.NoahStateManager.ReInitialize();

		Toolbox.SystemText.SetDownloadText();
		
		return true;
	}

	/// <summary>
	/// シーンにとりつけべりされているPrefabのPartsRootアタッチ.
	/// </summary>
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		GameObject rootObject = GameObject.Find(ScreenTitle.SCREEN_NAME + "_screen");
		if (rootObject != null)
		{
			GarbezaSceneConfig garbezaSceneConfig = rootObject.GetComponent<GarbezaSceneConfig>();
			if (garbezaSceneConfig != null)
			{
				foreach (KeyValuePair<string, GameObject> pair in garbezaSceneConfig.objLists)
				{
					Transform t = GarbezaUIUtility.FindChildRecursively(pair.Value.transform, "PartsRoot");
					if (t != null)
					{
						MirabexUIPartsRootManager partsRoot = t.GetComponent<MirabexUIPartsRootManager>();
						if (partsRoot != null)
						{
							//スプライト、テキスト、ボタンを自動取得する.
							partsRoot.StartUpInit(true);

							this.PartsRootDictionary.Add(pair.Key, partsRoot);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// TitleBgに対して、ボタン処理を登録するよ.
	/// </summary>
	public void SetTitleBgButton()
	{
		string prefabName = ScreenTitle.AttachedPrefabName.TitleBg.ToString();
		if (this.PartsRootDictionary.ContainsKey(prefabName))
		{
			GarbezaUICommonButton button = this.PartsRootDictionary[prefabName].GetButtonComponent("TitleBg");
			if (button != null)
			{
				button.OnTapDelegate = TappedTitleBgButton;
			}

			this.PartsRootDictionary[prefabName].SetSpriteAnimationLoopNum("SSSprite", 0);//永久ループ
		}
	}

	/// <summary>
	/// TitleBgがタップされたとき.
	/// </summary>
	/// <param name="gameObject"></param>
	public static void TappedTitleBgButton(GameObject gameObject)
	{
		Toolbox.NoahStateManager.CloseBanner();

		DailyTimeManager timeManager = Toolbox.BootSystem.GetComponentInChildren<DailyTimeManager>();
		timeManager.IsGameStart = true;

		Toolbox.UIManager.SetNextScreen("ScreenStartup");
	}

	/// <summary>
	/// 「よそにログイン」ボタンに処理追加
	/// </summary>
	public void SetTakeoverButton()
	{
		string prefabName = ScreenTitle.AttachedPrefabName.TitleTakeoverButton.ToString();
		if (this.PartsRootDictionary.ContainsKey(prefabName))
		{
			GarbezaUICommonButton button = this.PartsRootDictionary[prefabName].GetButtonComponent("UIButton");
			if (button != null)
			{
				button.OnTapDelegate = TappedTakeoverButton;
			}
		}

	}

	/// <summary>
	/// よそログインボタンがタップされたとき.
	/// </summary>
	/// <param name="gameObject"></param>
	public static void TappedTakeoverButton(GameObject gameObject)
	{
		Toolbox.NoahStateManager.CloseBanner();

		Toolbox.UIManager.SetNextScreen("ScreenTakeoverInput");
	}

	/// <summary>
	/// バージョン情報をシーンにはる.
	/// </summary>
	public void SetVersionInfo()
	{
		string prefabName = ScreenTitle.AttachedPrefabName.TitleInformation.ToString();
		if (this.PartsRootDictionary.ContainsKey(prefabName))
		{
			//ユーザーIDを表示する.
			//これだけはここで入れる.
			this.PartsRootDictionary[prefabName].SetChildText("UserIdText", "User ID: " + Mirabex.Data.UserStatus.UserId);
			this.PartsRootDictionary[prefabName].SetChildText("ClientVersionText", "Client Version: " + Mirabex.Data.Static.SystemParam.ClientRevision.ToString());
			this.PartsRootDictionary[prefabName].SetChildText("ResourceVersionText", "Resource Version: " + Mirabex.Data.DataVersionInformation.Resource.ToString());
		}
	}

	/// <summary>
	/// Push通知の受信登録を行う
	/// </summary>
	public void RegisterPushNotification()
	{
		// Pushr OFF 判定
		if(!Mirabex.Data.IsPushrOff())
		{
			using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				string[] parameter = new string[] {"YOUR_GCM_SENDER_ID"};
				AndroidJavaObject activity = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
				string gcmRegistrationId = activity.Call<string>("RegisterPushNotification",parameter);
				Debug.Log("gcmRegistrationId: "+gcmRegistrationId);
				Toolbox.NetworkManager.Setup(NetworkManager.Type.SetPushId, true); 
				Toolbox.NetworkManager.SetParam_SetPushId(gcmRegistrationId);
				StartCoroutine(Toolbox.NetworkManager.Connect(null));
			}
		}
	}
}
