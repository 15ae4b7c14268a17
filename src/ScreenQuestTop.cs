/*
 * Builds and runs the quest top screen: a quest start button panel, a Bluetooth and a network
 * multiplayer button panel, and an event banner. FuncInitialize first fills PartsRootDictionary
 * with created prefab roots and scene-attached roots, and only then wires buttons and texts,
 * because every setter silently does nothing when its key is missing. Tapping the multi button
 * stores a slide step in funcState, which FuncExec runs once per frame until the slide ends.
 * Leaving the screen or tapping the global menu calls DestroyUIPrefabInstance, which destroys the
 * roots and empties both dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ScreenQuestTop : ScreenControllerBase
{
	#region プロパティ
	/// <summary>
	/// True while the Bluetooth multi panel is slid in or sliding in. It decides whether the back
	/// button slides the panel back out or leaves the screen, and which direction the slide step
	/// moves.
	/// </summary>
	private bool isSelectMulti = false;	//!< マルチ選択出来るかフラグ
	#endregion

	#region 列挙體

	//-------------------------------------------------
	//! \brief	画面上のUIパーツ
    //-------------------------------------------------
	public enum PrefabName{
		QuestTopButton, // クエスト開始トップに配置するUI
		QuestBluetoothMultiTop, // BluetoothMultiクエストを開始選択したとき画面左外にスライドアウトして待機するボタン
		QuestNetworkMultiTop, // Networkクエストを開始選択したとき画面左外にスライドアウトして待機するボタン
	};

	/// <summary>
	/// ToString of these values is used as the PartsRootDictionary key, so the names must match the
	/// objLists keys in the scene config.
	/// </summary>
	public enum AttachedPrefabName{
		HomeBg,
		HomeTitle,
		QuestTop,
	};

	public enum BottomMenuButtonBadge{
		Mission, //!< ミッション用アイコン
	};

	public enum TopMenuButtonBadge{
		Mail,		//!<	受信箱
		Present,	//!<	プレゼント箱
	};

	#endregion

	#region コンストラクタ・デストラクタ
    //-------------------------------------------------
    //!	コンストラクタ
    //-------------------------------------------------
	public ScreenQuestTop ()
	{
	}
	#endregion

	#region グローバル変数
	
	/// <summary>
	/// Holds created prefab roots and scene-attached roots together, keyed by name. Dictionary.Add
	/// throws on a duplicate key, so a scene objLists key must not equal a PrefabName.
	/// </summary>
	private Dictionary< string, MirabexUIPartsRootManager > PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>(); // MirabexUIPartsManagerを保持
	/// <summary>
	/// Lists the prefabs that CreateUIPrefabInstance creates, each with its float init parameters.
	/// All three entries are added with empty parameter sets.
	/// </summary>
	private Dictionary< PrefabName, Dictionary< string, float > > PartsRootInitInfo = new Dictionary< PrefabName, Dictionary< string, float > >();
	
	/// <summary>
	/// Holds the per-frame slide step; null means no slide is running. It is set by the multi and
	/// back button taps and cleared by the step itself when it finishes.
	/// </summary>
	private System.Action funcState; //!< ボタンなどスライドするオブジェクトの移動処理状態
	/// <summary>
	/// Runs once when the slide reaches its end. It is null when sliding in, and when sliding out
	/// it hides the Bluetooth buttons.
	/// </summary>
	private System.Action endCallback; //!< スライドするオブジェクト処理終了後に動作
	
	public const float EXP_GAUGE_FRAME = (99); //!< 最大時の画像のフレーム数
	public const float STAMINA_GAUGE_FRAME = (99); //!< 最大時の画像のフレーム数
	public const float BOTTOM_TEXT_SLIDE_SPEED = (1.0f); //!< テキストのスライド速度
	public const float BUTTON_SLIDE_SPEED = (100.0f); //!< ボタンのスライド速度

	/// <summary>
	/// Keeps the most recent atlas instantiated for the banner so that DestroyUIPrefabInstance can
	/// destroy it.
	/// </summary>
	private GameObject atlasObj; //!< クエストイベントバナーに表示するアトラス

	/// <summary>
	/// Keeps the message box created by ShowPopupWindow so that its GameObject can be destroyed on
	/// teardown.
	/// </summary>
	private MirabexCommonMessageBox messageBox;

	/// <summary>
	/// Uses Add, which throws if a key already exists. Running this a second time only works
	/// because DestroyUIPrefabInstance replaces PartsRootInitInfo with a new empty dictionary.
	/// </summary>
	public void SetPrefabInitParams()
	{//各プレハブの初期化パラメータ設定
		PartsRootInitInfo.Add( PrefabName.QuestTopButton, new Dictionary<string, float>() );

		PartsRootInitInfo.Add( PrefabName.QuestBluetoothMultiTop, new Dictionary<string, float>() );

		PartsRootInitInfo.Add( PrefabName.QuestNetworkMultiTop, new Dictionary<string, float>() );
	}
	#endregion

	#region ScreenControllerBaseの物理オーバーライドar
	//-------------------------------------------------
	//!	メニュー初期化処理
	//-------------------------------------------------
	public override bool FuncInitialize()
	{
		// Must come before all the Set calls below, because each of them looks up its parts root
		// in PartsRootDictionary and skips its work when the root is absent.
		CreateUIPrefabInstance();

		SetScreenAttachedPrefabsPartsRoot();

		SetGlobalMenuDelegate();
		SetTopMenuBackButton();
		SetTopMenuSwitchButtonVisible();
		SetTopMenuButtonText();

        SetQuestTopButtonBanner();

		//スライドメッセージセット
		SetGlobalSlideMessage();

		// Resets the selection to single play, so a multi choice made on an earlier visit does not
		// carry over.
		Mirabex.Data.UserStatus.IsSelectQuestMulti = false;
		Mirabex.Data.UserStatus.QuestMode = SelectedQuestMode.Single;

		SetQuestTopButton();
		
		SetEventBanner();

		// SetQuestTopButton has just activated both multi roots, so their two buttons are hidden
		// here. They stay hidden until a multi tap shows the Bluetooth pair.
		SetQuestNetworkMultiTopButtonVisibleState( false );
		SetQuestBluetoothMultiTopButtonVisibleState( false );

		// Coming back to this screen ends any running multiplayer session and clears its stored
		// data.
		if(Toolbox.PhotonConnector.IsMultiplay)
		{
			Toolbox.PhotonConnector.PhotonDisconnect();
			Mirabex.Data.NetworkMultiPlay.AllClear();
		}
		
		ShowPopupWindow();
		
		return true;
	}

	//-------------------------------------------------
	//!	プレハブ生成
	//-------------------------------------------------
	public void CreateUIPrefabInstance()
	{
		SetPrefabInitParams();
			
		// Copies the keys to an array first. The loop then does not enumerate the dictionary
		// itself while the utility is called.
		PrefabName[] keys = PartsRootInitInfo.Keys.ToArray();

		foreach( PrefabName key in keys )
		{
			string name = key.ToString();
			MirabexUIUtility.CreateUIPrefabInstance( name, PartsRootInitInfo[ key ], PartsRootDictionary, false );
		}

	}

	//-------------------------------------------------
	//!	生成プレハブ解放
	//-------------------------------------------------
	public void DestroyUIPrefabInstance()
	{
		// Tears down both created and scene-attached roots, since both kinds are stored in the
		// same dictionary.
		foreach( KeyValuePair<string, MirabexUIPartsRootManager> parts in PartsRootDictionary )
		{
			parts.Value.DestroyUIObject();
		}

		// Replaces the collections instead of clearing them. A banner load that finishes late then
		// finds no QuestTop key and applies nothing.
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

		isSelectMulti = false;

		if( atlasObj != null )
		{
			// Only the last atlas assigned to atlasObj is destroyed here.
			GameObject.DestroyObject( atlasObj );
		}

		if( messageBox != null )
		{
			GameObject.DestroyObject( messageBox.gameObject );
		}
	}

	/// <summary>
	/// Runs on every FuncInitialize. The result is stored so that teardown can remove the box.
	/// </summary>
	public void ShowPopupWindow()
	{
		// 強制アプリケーション再起動のエラーメッセージ
		messageBox = MirabexUIUtility.CreateErrorMessage(MirabexSystem.SoftwareReset, true, true, true, true);
	}
	
	//-------------------------------------------------
	//!	シーン中にobjLists扱いでアタッチされてるPartsを取得して設定
	//- NOTICE ---------------------------------------
	//-  各シーンにあるPartsRootを
    //-  アタッチした構築タイプのオブジェクトに渡す。
    //-------------------------------------------------
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		// Returns without doing anything if the scene object or its config component is missing.
		// In that case the HomeTitle and QuestTop lookups later fail and their setters do nothing.
		GameObject screenObj = GameObject.Find( "ScreenQuestTop_screen" );
		if( screenObj != null )
		{
			GarbezaSceneConfig rootManager = screenObj.GetComponent<GarbezaSceneConfig>();
			if ( rootManager != null )
			{
				foreach( KeyValuePair< string, GameObject > element in rootManager.objLists)
				{
					// Each objLists entry is searched for a descendant named PartsRoot. Entries
					// without one, or without a parts manager on it, are skipped.
					Transform PartsRootTransform = GarbezaUIUtility.FindChildRecursively( element.Value.transform, "PartsRoot");
					if( PartsRootTransform != null )
					{
						MirabexUIPartsRootManager rootParts = PartsRootTransform.GetComponent<MirabexUIPartsRootManager>();

						if(rootParts != null)
						{
							rootParts.StartUpInit( true );
							// Keyed by the objLists key, which the AttachedPrefabName lookups rely
							// on.
							PartsRootDictionary.Add( element.Key, rootParts );
						}
					}
				}
			}
		}
	}

	//-------------------------------------------------
	//!	デリゲート関数
	//-------------------------------------------------
	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory gmrootObject = GlobalMenuFactory.instance;
		if( gmrootObject != null )
		{
			// Any tap on the global menu tears down this screen's UI.
			gmrootObject.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}

	//-------------------------------------------------
	//!	スライドメッセージセット
	//-------------------------------------------------
	public void SetGlobalSlideMessage()
	{
		GlobalMenuFactory gmrootObject = GlobalMenuFactory.instance;
		if( gmrootObject != null )
		{
			gmrootObject.SetSlideMenuTextId( "quest_scroll_01" );
		}
	}

	//-------------------------------------------------
	//!	スライドメッセージセット
	//-------------------------------------------------
	public void SetGlobalSlideMessageMulti()
	{
		GlobalMenuFactory gmrootObject = GlobalMenuFactory.instance;
		if( gmrootObject != null )
		{
			gmrootObject.SetSlideMenuTextId( "quest_scroll_02" );
		}
	}

	//-------------------------------------------------
	//!	最上段のメニュー内の時限切替ボタンのActiveSelf
	//-------------------------------------------------
	public void SetTopMenuSwitchButtonVisible()
	{
		string titleObject = ScreenQuestTop.AttachedPrefabName.HomeTitle.ToString();
		if( PartsRootDictionary.ContainsKey( titleObject ) )
		{
			// Hides the system button and its background on the title bar for this screen.
			PartsRootDictionary[ titleObject ].SetActiveSpecifiedObject("SystemButton", false);
			PartsRootDictionary[ titleObject ].SetActiveSpecifiedObject("SystemButtonBg", false);
		}
	}

	//-------------------------------------------------
	//!	最上段のメニュー書き換え
	//-------------------------------------------------
	public void SetTopMenuButtonText()
	{
		string titleObject = ScreenQuestTop.AttachedPrefabName.HomeTitle.ToString();
		if( PartsRootDictionary.ContainsKey( titleObject ) )
		{
			PartsRootDictionary[ titleObject ].SetChildTextId( "TitleText", "screen_questtop_title01" );
		}
	}

	public void SetTopMenuBackButton()
	{
		string titleObject = ScreenQuestTop.AttachedPrefabName.HomeTitle.ToString();
		
		if( PartsRootDictionary.ContainsKey( titleObject ) )
		{
			GarbezaUICommonButton button = PartsRootDictionary[ titleObject ].GetButtonComponent( "BackButton" );
			if( button != null )
			{
				// All navigation from the title bar goes through TappedTopMenuBackButton, which
				// either undoes the multi slide or leaves to the home screen.
				button.OnTapDelegate = TappedTopMenuBackButton;
			}
		}
	}

	public void TappedTopMenuBackButton( GameObject gameObject )
	{
		// While the multi panel is shown, back slides it out instead of leaving. isSelectMulti is
		// cleared first so that the slide step moves right, and the Bluetooth buttons are hidden
		// once the slide ends.
		if( isSelectMulti )
		{
			isSelectMulti = false;
			funcState = MoveQuestTopButtonBluetoothMulti;
			endCallback = () => SetQuestBluetoothMultiTopButtonVisibleState( false );
			SetGlobalSlideMessage();
		}
		else 
		{
			// Teardown runs here before the switch, and null is passed where other transitions
			// pass DestroyUIPrefabInstance.
			DestroyUIPrefabInstance();
			Toolbox.UIManager.SetNextScreen( "ScreenHome", null, null, true, false );
		}
	}

	/// <summary>
	/// Toggles only the two buttons; the root itself stays active.
	/// </summary>
	public void SetQuestNetworkMultiTopButtonVisibleState( bool state )
	{
		string QuestOtherTop = PrefabName.QuestNetworkMultiTop.ToString();
		
		if( PartsRootDictionary.ContainsKey( QuestOtherTop ) )
		{
			PartsRootDictionary [ QuestOtherTop ].SetActiveSpecifiedObject ("QuestButton1", state );
			PartsRootDictionary [ QuestOtherTop ].SetActiveSpecifiedObject ("QuestButton2", state );
		}
	}

	public void SetQuestBluetoothMultiTopButtonVisibleState( bool state )
	{
		string QuestOtherTop = PrefabName.QuestBluetoothMultiTop.ToString();
		
		if( PartsRootDictionary.ContainsKey( QuestOtherTop ) )
		{
			PartsRootDictionary [ QuestOtherTop ].SetActiveSpecifiedObject ("QuestButton1", state );
			PartsRootDictionary [ QuestOtherTop ].SetActiveSpecifiedObject ("QuestButton2", state );
		}
	}

	public void SetQuestTopBannerVisibleState( bool state )
	{
		string Objects = ScreenQuestTop.AttachedPrefabName.QuestTop.ToString();
		
		if( PartsRootDictionary.ContainsKey( Objects ) )
		{
			// BG
			PartsRootDictionary[ Objects ].SetActiveSpecifiedObject( "QuestBanner", state );
			// 吹き出し
			PartsRootDictionary[ Objects ].SetActiveSpecifiedObject( "QuestWindow", state );
			// テキスト
			PartsRootDictionary[ Objects ].SetActiveSpecifiedObject( "QuestText", state );

		}
	}

	public void SetQuestTopBannerText()
	{
		string questTopObject = ScreenQuestTop.AttachedPrefabName.QuestTop.ToString();
		
		if( PartsRootDictionary.ContainsKey( questTopObject ) )
		{

		}
	}

	/// <summary>
	/// Tapping the banner opens the event quest list for the chapter that
	/// GetImportantQuestChapterParam returns.
	/// </summary>
	public void SetQuestTopButtonBanner()
	{
		string questTopObject = ScreenQuestTop.AttachedPrefabName.QuestTop.ToString();
		
		if( PartsRootDictionary.ContainsKey( questTopObject ) )
		{
			GarbezaUICommonButton button = PartsRootDictionary[ questTopObject ].GetButtonComponent( "QuestBanner" );
			if( button != null )
			{
				button.OnTapDelegate = TappedQuestTopButtonBanner;
			}
		}
	}

	public void TappedQuestTopButtonBanner( GameObject gameObject )
	{
		// When there is no such chapter, the tap does nothing and the screen stays.
		EventQuestChapterParamUnit unit = Mirabex.Data.Static.EventQuestChapterParam.GetImportantQuestChapterParam();

		if(unit != null)
		{
			Mirabex.Data.UserStatus.SelectQuestChapterId = (int)unit.ChapterId;
			Mirabex.Data.UserStatus.IsSelectQuestEvent = true;

			Mirabex.Data.UserStatus.IsSelectQuestMulti = false;
			Toolbox.UIManager.SetNextScreen("ScreenEventQuestList", DestroyUIPrefabInstance, null, false, true);
		}
	}

	public void SetQuestTopButton()
	{
		// Wires single and multi on the main panel, then places both multi panels at their start
		// position and wires them. Both multi panels use the network recruit and join handlers.
		string QuestTop = PrefabName.QuestTopButton.ToString();

		if( PartsRootDictionary.ContainsKey( QuestTop ) )
		{
			GarbezaUICommonButton button = PartsRootDictionary[ QuestTop ].GetButtonComponent( "QuestButton1" );
			if( button != null )
			{
				button.OnTapDelegate = TappedQuestTopButtonSingle;
			}
			
			GarbezaUICommonButton mbutton = PartsRootDictionary[ QuestTop ].GetButtonComponent( "QuestButton2" );
			if( mbutton != null ){
				mbutton.OnTapDelegate = TappedQuestTopButtonMulti;
			}
			PartsRootDictionary[ QuestTop ].SetActive( true );
		}
		
		QuestTop = PrefabName.QuestBluetoothMultiTop.ToString();
		if( PartsRootDictionary.ContainsKey( QuestTop ) )
		{
			// aspect is max(1, aspectRateX). For example, with baseSize.x 640 and aspectRateX
			// 1.25, the panel starts at x = 800; an aspectRateX below 1 still gives 640.
			float aspect = 1;
			if( aspect < GarbezaUIResolution.aspectRateX )
			{
				aspect = GarbezaUIResolution.aspectRateX;
			}
			PartsRootDictionary[QuestTop].transform.localPosition = new Vector2( GarbezaUIResolution.baseSize.x * aspect, 0 );
			GarbezaUICommonButton button = PartsRootDictionary[ QuestTop ].GetButtonComponent( "QuestButton1" );
			if( button != null )
			{
				button.OnTapDelegate = TappedQuestTopButtonNtRecruit;
			}
			
			GarbezaUICommonButton m2button = PartsRootDictionary[ QuestTop ].GetButtonComponent( "QuestButton2" );
			if( m2button != null ){
				m2button.OnTapDelegate = TappedQuestTopButtonNtJoin;
			}
			
			PartsRootDictionary[ QuestTop ].SetActive( true );
		}
		
		QuestTop = PrefabName.QuestNetworkMultiTop.ToString();
		if( PartsRootDictionary.ContainsKey( QuestTop ) )
		{
			float aspect = 1;
			if( aspect < GarbezaUIResolution.aspectRateX )
			{
				aspect = GarbezaUIResolution.aspectRateX;
			}
			PartsRootDictionary[QuestTop].transform.localPosition = new Vector2( GarbezaUIResolution.baseSize.x * aspect, 0 );
			GarbezaUICommonButton button = PartsRootDictionary[ QuestTop ].GetButtonComponent( "QuestButton1" );
			if( button != null )
			{
				button.OnTapDelegate = TappedQuestTopButtonNtRecruit;
			}

			GarbezaUICommonButton m2button = PartsRootDictionary[ QuestTop ].GetButtonComponent( "QuestButton2" );
			if( m2button != null ){
				m2button.OnTapDelegate = TappedQuestTopButtonNtJoin;
			}

			PartsRootDictionary[ QuestTop ].SetActive( true );
		}
	}
	
	public void TappedQuestTopButtonSingle( GameObject gameObject )
	{
		Mirabex.Data.UserStatus.IsSelectQuestMulti = false;
		Toolbox.UIManager.SetNextScreen( "ScreenQuestChapterList", DestroyUIPrefabInstance, null, false, true );
	}
	
	// NetworkMulti用 募集できる
	public void TappedQuestTopButtonNtRecruit( GameObject gameObject )
	{
		// Sets network recruit mode and goes to chapter selection, while join skips chapter
		// selection and goes straight to the deck screen.
		Mirabex.Data.UserStatus.IsSelectQuestMulti = true;
		Mirabex.Data.UserStatus.QuestMode = SelectedQuestMode.NetworkMultiRecruit;
		Toolbox.UIManager.SetNextScreen( "ScreenQuestChapterList", DestroyUIPrefabInstance, null, false, true );
	}
	
	// NetworkMulti用 検索して参加する
	public void TappedQuestTopButtonNtJoin( GameObject gameObject )
	{
		Mirabex.Data.UserStatus.IsSelectQuestMulti = true;
		Mirabex.Data.UserStatus.QuestMode = SelectedQuestMode.NetworkMultiSearch;
		Toolbox.UIManager.SetNextScreen( "ScreenQuestDeck", DestroyUIPrefabInstance, null, false, true );
	}
	
	/// <summary>
	/// Shows the Bluetooth buttons before the slide starts and leaves endCallback null, so nothing
	/// happens when the panel arrives.
	/// </summary>
	public void TappedQuestTopButtonMulti( GameObject gameObject ){
		isSelectMulti = true;
		funcState = MoveQuestTopButtonBluetoothMulti;
		endCallback = null;
		SetQuestBluetoothMultiTopButtonVisibleState( true );
		SetGlobalSlideMessageMulti();
	}
	
	/// <summary>
	/// Clears Multiplay data before setting recruit mode; the join handler below does not clear it
	/// and does not set IsSelectQuestMulti.
	/// </summary>
	public void TappedQuestTopButtonRecruit( GameObject gameObject )
	{
		Mirabex.Data.Multiplay.AllClear();

		Mirabex.Data.UserStatus.IsSelectQuestMulti = true;
		Mirabex.Data.UserStatus.QuestMode = SelectedQuestMode.MultiRecruit;
		Toolbox.UIManager.SetNextScreen( "ScreenQuestChapterList", DestroyUIPrefabInstance, null, false, true );
	}
	
	public void TappedQuestTopButtonJoin( GameObject gameObject )
	{
		Mirabex.Data.UserStatus.QuestMode = SelectedQuestMode.MultiSearch;
		Toolbox.UIManager.SetNextScreen( "ScreenQuestDeck", DestroyUIPrefabInstance, null, false, true );
	}
	
	/// <summary>
	/// Runs one frame of the slide and moves the main panel by the same delta, so the two panels
	/// travel together. The slide ends when the computed step is 0.
	/// </summary>
	public void MoveQuestTopButtonBluetoothMulti()
	{
		string QuestOtherTop = PrefabName.QuestBluetoothMultiTop.ToString();
		
		if( PartsRootDictionary.ContainsKey( QuestOtherTop ) )
		{
			float plusX = 0 ;

			if (this.isSelectMulti)
			{
				// Slides left by up to 100 per frame and stops exactly at 0. For example, 640,
				// 540, …, 40, then a final step of 40 reaches 0, and the next frame's step is 0.
				plusX = ((PartsRootDictionary[ QuestOtherTop ].transform.localPosition.x - BUTTON_SLIDE_SPEED) > 0) ? BUTTON_SLIDE_SPEED : PartsRootDictionary[ QuestOtherTop ].transform.localPosition.x;
			}
			else
			{
				float aspect = 1;
				if( aspect < GarbezaUIResolution.aspectRateX )
				{
					aspect = GarbezaUIResolution.aspectRateX;
				}
				// Slides right by 100 per frame and clamps at the scaled width. For example, with
				// a width of 640, x goes 0, 100, …, 600, then steps by −40 to 640, and after that
				// the step is 0.
				plusX = ((PartsRootDictionary[ QuestOtherTop ].transform.localPosition.x + BUTTON_SLIDE_SPEED) < (GarbezaUIResolution.baseSize.x * aspect )) ? -BUTTON_SLIDE_SPEED : -(GarbezaUIResolution.baseSize.x * aspect - PartsRootDictionary[ QuestOtherTop ].transform.localPosition.x);
			}

			// A step of zero means the target has been reached. This also ends the slide at once
			// if it was already there.
			if( plusX != 0 )
			{
				PartsRootDictionary[ QuestOtherTop ].transform.localPosition = new Vector2( PartsRootDictionary[ QuestOtherTop ].transform.localPosition.x - plusX, 0 );

				QuestOtherTop = PrefabName.QuestTopButton.ToString();

				if( PartsRootDictionary.ContainsKey( QuestOtherTop ) ) 
				{
					PartsRootDictionary[ QuestOtherTop ].transform.localPosition = new Vector2( PartsRootDictionary[ QuestOtherTop ].transform.localPosition.x - plusX, 0 );
				}
			}
			else
			{
				// Runs the end action before funcState is cleared. FuncExec then stops calling the
				// step from the next frame on.
				if(endCallback != null)
				{
					endCallback();
				}
				funcState = null;
			}
		}
	}

	public void SetEventBanner()
	{
		// Does nothing unless the QuestTop root exists. Without an important event chapter, the
		// banner, window and text are all hidden.
		string questTopObject = ScreenQuestTop.AttachedPrefabName.QuestTop.ToString();
		
		if( PartsRootDictionary.ContainsKey( questTopObject ) )
		{
			EventQuestChapterParamUnit unit = Mirabex.Data.Static.EventQuestChapterParam.GetImportantQuestChapterParam();

			if( unit == null )
			{
				SetQuestTopBannerVisibleState( false );
				return;
			}

			QuestBannerInfo bannerInfo = unit.GetBannerInfo();

			PartsRootDictionary [ questTopObject ].SetChildText( "QuestText", bannerInfo.Text);

			GarbezaUIParts bannerIamge = PartsRootDictionary[ questTopObject ].GetUIParts("QuestBanner");
			// The banner image stays hidden until its texture is applied, so the old image is
			// never shown with the new text.
			bannerIamge.gameObject.SetActive( false );

			if(string.IsNullOrEmpty(bannerInfo.Name))
			{
				SetQuestTopBannerVisibleState( false );
			}
			else
			{
				// The banner parts become visible only after a successful load. Every failed load
				// path leaves them hidden.
				ChangeBanner(bannerInfo.Name, () => {
					SetQuestTopBannerVisibleState( true );
				});
			}
		}
	}

	//-------------------------------------------------
    //	毎フレーム更新処理
    //-------------------------------------------------
	public override bool FuncExec()
	{
		// Runs the current slide step once per frame while one is set; with no slide running, this
		// does nothing.
		if( funcState != null )
		{
			funcState();
		}

		return true;
	}

	/// <summary>
	/// イベントバナーを指定したアセットバンドル名の画像に書き換える
	/// </summary>
	private void ChangeBanner( string eventId, System.Action callbackCreateEnd = null )
	{
		{

			// Without a loader, no load is attempted and the banner stays hidden.
			GarbezaAssetBundleLoader bundleLoader = GarbezaAssetBundleLoader.GetBundleLoader();

			if( bundleLoader == null )
			{
				return;
			}

			// バナーテクスチャ読み込み後に実行するコールバック
			System.Action<AssetBundleHandle> callback = ( handle ) =>
			{
				string screenName = ScreenQuestTop.AttachedPrefabName.QuestTop.ToString();
				Texture2D tex2D = null;

				// 同じアセットバンドル名にバナーテクスチャが含まれてないと無意味なので
				if(handle == null)
				{
					return;
				}

				AssetBundle bundle = handle.AssetBundle;
				if( bundle == null )
				{
					return;
				}
				tex2D = bundle.Load( eventId ) as Texture2D;

				if( tex2D == null )
				{
					return;
				}

				// The screen may have been torn down before the load finished, in which case the
				// QuestTop entry is gone and nothing is applied.
				if( !PartsRootDictionary.ContainsKey( screenName ) )
				{
					return;
				}
				GarbezaUIParts bannerIamge = PartsRootDictionary[ screenName ].GetUIParts("QuestBanner");
				if( bannerIamge == null )
				{
					return;
				}

				UISprite uiParts = bannerIamge.GetComponent<UISprite>();
				if( uiParts == null )
				{
					return;
				}

				// A new atlas and material are instantiated for each successful load, so the
				// texture goes onto a copy and not onto the loaded resource.
				atlasObj = Instantiate( Resources.Load("UI/Atlas/eventbannerAtlas") ) as GameObject;
				if( atlasObj == null )
				{
					return;
				}

				Material atlasMaterial = Instantiate( Resources.Load( "UI/Atlas/eventbannerAtlasMaterial" ) ) as Material;
				if( atlasMaterial == null )
				{
					return;
				}

				uiParts.atlas = atlasObj.GetComponent<UIAtlas>();
				uiParts.atlas.spriteMaterial = atlasMaterial;
				uiParts.atlas.spriteMaterial.mainTexture = tex2D;

				if( callbackCreateEnd != null )
				{
					callbackCreateEnd();
				}

			};

			// The bundle name is eventId without its last two characters; for example, "abcd"
			// gives "ab". An eventId shorter than two characters makes Substring throw.
			string eventName = eventId.Substring( 0, eventId.Length - 2 );
			string dummyName = "EventQuestBanner_001";

			bundleLoader.LoadBundleObject( eventName, (handle ) =>
			{
				if( handle == null )
				{
					// If the named bundle does not load, the fixed fallback bundle is tried
					// instead. The texture is still looked up by the full eventId, so it is
					// applied only if that bundle contains it.
					bundleLoader.LoadBundleObject( dummyName, ( handle2 ) =>
					{
						callback(handle2);
					}, ".bytes");
					return;
				}

				callback(handle);
			}, ".bytes" );
		}
	}
	#endregion
}
