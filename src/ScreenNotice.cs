/*
 * Runs the notice screen: on start it builds the window prefabs, sets up the top and bottom menus,
 * and asks the network manager for one page of notices. EndGetNotice then fills a TextScroller
 * with labels and optional banner sprites for each entry. Paging moves currentNotice by
 * NOTICE_PER_PAGE, fades out, and sends the request again once the fade ends. Banner images load
 * asynchronously from asset bundles and are matched back to their sprite through keys in
 * spriteParts. Leaving the screen by the back, close or global menu button runs
 * DestroyUIPrefabInstance, which destroys the prefabs, atlas copies and message box and shows the
 * bottom menu again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ScreenNotice : ScreenControllerBase
{
	#region member
	/// <summary>
	/// Names match keys in the screen config's objLists; ToString() of a member is the lookup key
	/// into PartsRootDictionary.
	/// </summary>
	enum AttachedPrefabName
	{
		HomeBg,						///<ホーム(背景)
		HomeTitle,					///<ホーム(タイトル)
	};

	/// <summary>
	/// Each member's name is passed as the prefab name to instantiate, and is also its key in
	/// PartsRootDictionary.
	/// </summary>
	enum PrefabName
	{
		NewsWindow,					///<お知らせ
		TapBlocker,					///<タップブロッカー
	};

	/// <summary>
	/// Fixed width of every banner sprite; the height comes from the first three characters of the
	/// notice parameter.
	/// </summary>
	private const float SPRITE_PARTS_WIDHT		= 512.0f;
	private const float SPRITE_PARTS_HEIGHT		= 256.0f;
	private const int	TEXT_WIDTH				= 520;
	private const float TEXT_POSTITION_X		= -11.0f;
	private const float TEXT_OFFSET_Y			= 20.0f;
	/// <summary>
	/// Page size sent to the server, the step for paging, and also the render queue value given to
	/// loaded banners.
	/// </summary>
	private const int	NOTICE_PER_PAGE			= 10;

	private MirabexCommonMessageBox messageBox;
	/// <summary>
	/// Holds parts roots from two sources: the screen's attached prefabs (keyed by objLists key)
	/// and the instantiated PrefabName prefabs (keyed by enum name).
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	/// <summary>
	/// Banner parts keyed "NewsBanner_" + notice id + "_" + insertion count, so the async load
	/// callback can find its sprite again. The dictionary is replaced on teardown, so late
	/// callbacks find nothing.
	/// </summary>
	private Dictionary<string, GarbezaUIParts> spriteParts = new Dictionary<string, GarbezaUIParts>();
	/// <summary>
	/// Atlas copies made per loaded banner, kept so teardown can destroy them.
	/// </summary>
	private List<GameObject> atlas = new List<GameObject>();

	/// <summary>
	/// Index of the first notice on the shown page; it starts at 0 and moves in steps of
	/// NOTICE_PER_PAGE.
	/// </summary>
	private int currentNotice;									///<現在のお知らせ
	/// <summary>
	/// Set from PageMax * NOTICE_PER_PAGE when a page is shown, so it is a page-rounded upper bound
	/// rather than an exact count.
	/// </summary>
	private int totalNotice;									///<お知らせの最大数

	private readonly string SCREEN_NAME		= "ScreenNotice_screen";
	private readonly string BUNDLE_PREFIX	= "NewsBanner_";
	private readonly string ATLAS_NAME		= "UI/Atlas/MirabexNewsBannerAtlas";
	private readonly string MATERIAL_NAME	= "UI/Atlas/MirabexNewsBannerAtlasMaterial";
	#endregion

	//----------------------------------------------------------------------
	// ScreenControllerBaseオーバーライド
	//----------------------------------------------------------------------
	#region ScreenControllerBase
	/// <summary>
	/// 自動FadeInの有効・無効を指定する
	/// </summary>
	public override bool FuncInitialize() {
		// 自動FadeIn・SlideInの設定
		m_isAutoFadeIn				= false;
		m_isAutoSlideIn				= false;
		ScreenSlideManager.IsStartingInit	= false;
		ScreenSlideManager.IsSlide	= false;

		// Order matters: the prefab and attached parts roots must be in PartsRootDictionary before
		// the top menu setters look up HomeTitle.
		CreateUIPrefabInstance();
		SetScreenAttachedPrefabsPartsRoot();
		SetGlobalMenuDelegate();
		SetGlobalSlideMessage();
		SetTopMenuButtonText();
		SetTopMenuBackButton();
		SetTopMenuSwitchButtonVisible();

		// Resetting to 0 makes the first request ask for page 1 (1 + 0 / 10).
		currentNotice = 0;							// お知らせ表示位置を先頭に戻す
		SendGetNoticeSignal();						// お知らせ取得処理へ
		
		GlobalMenuFactory global_menu = GlobalMenuFactory.instance;
		if(global_menu != null)
		{
			global_menu.SetButtonActive(false);		// スクリーン下部メニューを表示しない
		}

		return true;
	}
	#endregion

	// 初期化パラメータ設定
	private void SetPrefabInitParams()
	{
		// Add throws on a duplicate key, so this runs only on an empty PartsRootInitInfo;
		// DestroyUIPrefabInstance replaces the dictionary to allow a later initialization.
		PartsRootInitInfo.Add(PrefabName.NewsWindow, new Dictionary<string, float>(){
			{ "depth", 1},
		});
		PartsRootInitInfo.Add(PrefabName.TapBlocker, new Dictionary<string, float>(){
			{ "depth",	1},
		});
	}

	// UIプレハブインスタンス生成
	private void CreateUIPrefabInstance()
	{
		SetPrefabInitParams();
		
		PrefabName[] prefabs = PartsRootInitInfo.Keys.ToArray();
		foreach(PrefabName name in prefabs)
		{
			string prefab_name = name.ToString();
			// The last argument is false for both prefabs; the new parts root is expected under
			// prefab_name, which ShowNoticeWindow and EnableTapBlocker use as the key.
			MirabexUIUtility.CreateUIPrefabInstance(prefab_name, PartsRootInitInfo[name], PartsRootDictionary, false);
		}
	}

	// UIプレハブインスタンス破棄
	private void DestroyUIPrefabInstance()
	{
		foreach(KeyValuePair<string, MirabexUIPartsRootManager> ui_parts in PartsRootDictionary)
		{
			ui_parts.Value.DestroyUIObject();
		}
		// New empty collections let FuncInitialize build everything again without duplicate-key
		// errors.
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

		// Replacing spriteParts makes any banner load still in flight fail its key lookup, so it
		// touches nothing.
		spriteParts = new Dictionary<string, GarbezaUIParts>();
		
		foreach(GameObject atlas_obj in atlas)
		{
			if(atlas_obj != null)
			{
				Object.Destroy(atlas_obj);
			}
		}
		atlas = new List<GameObject>();

		GlobalMenuFactory global_menu = GlobalMenuFactory.instance;
		if(global_menu != null)
		{
			// Shows the bottom menu again, which FuncInitialize hid.
			global_menu.SetButtonActive(true);
		}

		if(messageBox != null)
		{
			Object.DestroyObject(messageBox.gameObject);
		}
	}

	// 画面付属のプレハブのパーツルート取得
	private void SetScreenAttachedPrefabsPartsRoot()
	{
		GameObject go_screen = GameObject.Find(SCREEN_NAME);
		if(go_screen != null)
		{
			GarbezaSceneConfig screen_config = go_screen.GetComponent<GarbezaSceneConfig>();
			if(screen_config != null)
			{
				foreach(KeyValuePair<string, GameObject> item in screen_config.objLists)
				{
					// Only objects that have a child named "PartsRoot" with a
					// MirabexUIPartsRootManager are registered; others are skipped.
					Transform t_partsroot = GarbezaUIUtility.FindChildRecursively(item.Value.transform, "PartsRoot");
					if(t_partsroot != null)
					{
						MirabexUIPartsRootManager parts = t_partsroot.GetComponent<MirabexUIPartsRootManager>();
						if(parts != null)
						{
							parts.StartUpInit(true);	// 全ての要素を非表示にする
							// Add throws if objLists shares a key with an existing entry, such as
							// a PrefabName already created.
							PartsRootDictionary.Add(item.Key, parts);
						}
					}
				}
			}
		}
	}
	
	//----------------------------------------------------------------------
	// ボタン制御
	//----------------------------------------------------------------------

	// GlobalMenuFactoryのボタンタップ時のデリゲートを設定する
	private void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory global_menu = GlobalMenuFactory.instance;
		if(global_menu != null)
		{
			// Replaces any earlier delegate, so leaving through the global menu tears down this
			// screen's UI.
			global_menu.ButtonTappedDelegate = DestroyUIPrefabInstance;	// ボタンタップ時にUIを破棄する
		}
	}

	// 画面下部のスライドメッセージを制御する
	private void SetGlobalSlideMessage()
	{
		GlobalMenuFactory global_menu = GlobalMenuFactory.instance;
		if(global_menu != null)
		{
			// Clears the bottom slide text while this screen is shown.
			global_menu.SetSlideMenuText(string.Empty);
		}
	}

	// 画面上部メニューのタイトルを制御する
	private void SetTopMenuButtonText()
	{
		string topmenu_name = AttachedPrefabName.HomeTitle.ToString();

		if(PartsRootDictionary.ContainsKey(topmenu_name))
		{
			// Hides the HomeTitle parts root; the back button below is still wired in case it is
			// shown again.
			PartsRootDictionary[topmenu_name].SetActive(false);
		}
	}

	// 戻るボタンタップ時の処理を設定する
	private void SetTopMenuBackButton()
	{
		string topmenu_name = AttachedPrefabName.HomeTitle.ToString();
		
		if(PartsRootDictionary.ContainsKey(topmenu_name))
		{
			GarbezaUICommonButton button = PartsRootDictionary[topmenu_name].GetButtonComponent("BackButton");
			if(button != null)
			{
				button.OnTapDelegate = TappedTopMenuBackButton;	//戻る
			}
		}
	}

	// 戻るボタンタップ時の処理
	private void TappedTopMenuBackButton(GameObject gameObject)
	{
		ScreenBack();
	}
	
	// 画面上部メニューの切り換えボタンを非表示にする
	private void SetTopMenuSwitchButtonVisible()
	{
		string topmenu_name = AttachedPrefabName.HomeTitle.ToString();
		
		if(PartsRootDictionary.ContainsKey(topmenu_name))
		{
			PartsRootDictionary[topmenu_name].SetActiveSpecifiedObject("SystemButton", false);
			PartsRootDictionary[topmenu_name].SetActiveSpecifiedObject("SystemButtonBg", false);
		}
	}

	//----------------------------------------------------------------------
	// お知らせ処理
	//----------------------------------------------------------------------

	// お知らせウィンドウの表示
	private void ShowNoticeWindow()
	{
		string window_name = PrefabName.NewsWindow.ToString();
		
		if(PartsRootDictionary.ContainsKey(window_name))
		{
			// ウィンドウを開く
			PartsRootDictionary[window_name].SetActive(true);

			// テキストスクローラーを取得する
			Transform transform_scroller = PartsRootDictionary[window_name].transform.parent.parent;
			TextScroller scroller = transform_scroller.gameObject.GetComponentInChildren<TextScroller>();
			if(scroller != null && Mirabex.Data.DataInformation.DataList != null)
			{
				// Clears the previous page's labels and sprites before a new page is added.
				scroller.DestroyObjects();
				
				// i is 1-based, so object names run date_1, subject_1 and so on, and separators go
				// only before the second and later notices.
				int i = 1;
				totalNotice = Mirabex.Data.DataInformation.PageMax  * NOTICE_PER_PAGE;	//現時点での最大ページ数です
				foreach(DataInformationUnit info in Mirabex.Data.DataInformation.DataList)
				{
					if(i > 1)	//区切り線
					{
						// Separator between notices; with three notices this makes line_1 and
						// line_2.
						GameObject line   = CreateLabelObject("line" + "_" + (i - 1), Toolbox.SystemText.Get("screen_notice_02"), Color.black, scroller.GetFont(), 26, NGUIText.Alignment.Center, TEXT_WIDTH);
						scroller.AddObject(line, line.GetComponent<UILabel>(), TEXT_POSTITION_X, TEXT_OFFSET_Y);
					}

					GameObject date   = CreateLabelObject("date" + "_" + i, info.GetDateStr(), Color.black, scroller.GetFont(), 26, NGUIText.Alignment.Center, TEXT_WIDTH);
					scroller.AddObject(date, date.GetComponent<UILabel>(), TEXT_POSTITION_X, TEXT_OFFSET_Y);

					GameObject subject = CreateLabelObject("subject" + "_" + i, info.Subject, Color.black, scroller.GetFont(), 30, NGUIText.Alignment.Center, TEXT_WIDTH);
					scroller.AddObject(subject, subject.GetComponent<UILabel>(), TEXT_POSTITION_X, TEXT_OFFSET_Y);

					//添付画像
					if(info.Parameter != string.Empty)
					{
						// The first three characters must be digits; they give the banner height
						// in pixels, and the full parameter is the notice id for the bundle.
						int height = int.Parse(info.Parameter.Substring(0, 3));	//「056.png」のような形式で届いてきます。
						GameObject sprite = CreateSpriteObject("sprite" + "_" + i, info.Parameter, new Vector2(SPRITE_PARTS_WIDHT, height));
						scroller.AddObject(sprite, sprite.GetComponent<UISprite>(), TEXT_POSTITION_X, TEXT_OFFSET_Y);
					}

					// The body text is put into a format string from the system text table and
					// drawn white and left-aligned, unlike the centered black headings.
					GameObject body   = CreateLabelObject("body"+ "_" + i, string.Format(Toolbox.SystemText.Get("screen_notice_03"), info.Body), Color.white, scroller.GetFont(), 26, NGUIText.Alignment.Left, TEXT_WIDTH);
					scroller.AddObject(body,	 body.GetComponent<UILabel>(),	  TEXT_POSTITION_X, TEXT_OFFSET_Y);

					i++;
				}
				// Called after all objects are added, so the scroller is reset with the full page
				// content.
				scroller.Reset();
			}

			// 閉じるボタンのタップ処理を設定
			GarbezaUICommonButton button = PartsRootDictionary[window_name].GetButtonComponent("ButtonClose");
			if(button != null)
			{
				button.OnTapDelegate = TappedOKButton;
			}
			
			// With PageMax 3, totalNotice is 30; ButtonPrev shows at currentNotice 0 and 10 and
			// hides at 20. A tap there adds NOTICE_PER_PAGE, which requests a higher page number.
			if(currentNotice < totalNotice - NOTICE_PER_PAGE)	//前へボタン
			{
				PartsRootDictionary[window_name].SetActiveSpecifiedObject("ButtonPrev", true);
				GarbezaUICommonButton button_prev = PartsRootDictionary[window_name].GetButtonComponent("ButtonPrev");
				if(button_prev != null)
				{
					button_prev.OnTapDelegate = TappedPreviousButton;
				}
			}
			else
			{
				PartsRootDictionary[window_name].SetActiveSpecifiedObject("ButtonPrev", false);
			}

			// ButtonNext appears only past the first page, and moves currentNotice back toward 0.
			if(currentNotice > 0)	//次へボタン
			{
				PartsRootDictionary[window_name].SetActiveSpecifiedObject("ButtonNext", true);
				GarbezaUICommonButton button_next = PartsRootDictionary[window_name].GetButtonComponent("ButtonNext");
				if(button_next != null)
				{
					button_next.OnTapDelegate = TappedNextButton;
				}
			}
			else
			{
				PartsRootDictionary[window_name].SetActiveSpecifiedObject("ButtonNext", false);
			}
		}
	}
	
	// タップブロッカーの表示を指定する
	private void EnableTapBlocker(bool value)
	{
		string tap_name = PrefabName.TapBlocker.ToString();
		
		if(PartsRootDictionary.ContainsKey(tap_name))
		{
			// Turned on only after the window is filled in EndGetNotice.
			PartsRootDictionary[tap_name].SetActive(value);
		}
	}

	//----------------------------------------------------------------------
	// 画面演出
	//----------------------------------------------------------------------

	// 画面をフェードインする
	private void FadeIn()
	{
		bool not_use_true_color = false;
		// Fades in from black without true color, using a linear curve.
		UI.FadeIn(UI.DefaultFadeTime, Color.black, "FadeGUI", null, not_use_true_color, UITweener.Method.Linear);
	}

	//----------------------------------------------------------------------
	// お知らせ取得処理
	//----------------------------------------------------------------------

	// お知らせ取得処理へ
	private void SendGetNoticeSignal()
	{
		// Uses Unity's object-to-bool conversion, so a destroyed or missing manager skips the
		// request and just fades in, with no window.
		if(Toolbox.NetworkManager) // 通信状態ならば
		{
			Toolbox.NetworkManager.Setup(NetworkManager.Type.Information, true);	// 通信管理クラスにデータをセット
			// The page number is 1-based: currentNotice 20 with 10 per page requests page 3.
			Toolbox.NetworkManager.SetParam_Information(NOTICE_PER_PAGE, 1 + (currentNotice / NOTICE_PER_PAGE));
			// The coroutine runs on the network manager, and its end calls EndGetNotice with the
			// result code.
			Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(this.EndGetNotice));	// 通信開始
		}
		else
		{
			FadeIn();
		}
	}

	// お知らせの取得処理終了
	private void EndGetNotice(NetworkTaskBase.EndCode endCode)
	{
		// The window is built only when CreateErrorMessage returns null; otherwise the returned
		// box is kept so teardown can destroy it.
		messageBox = MirabexUIUtility.CreateErrorMessage(MirabexSystem.SoftwareReset, true, true, true, true);
		if(messageBox == null)
		{
			ShowNoticeWindow();
			EnableTapBlocker(true);	// ブロッカーの制御を受け入れる
			// A screen left faded out (as a page turn leaves it) fades in again here.
			if(UI.IsFadeOut)
			{
				FadeIn();
			}
		}
	}

	//----------------------------------------------------------------------
	// ボタン処理
	//----------------------------------------------------------------------

	// OKボタンのタップ時処理
	private void TappedOKButton(GameObject gameObject)
	{
		ScreenBack();
	}

	// 次へボタンのタップ時処理
	private void TappedNextButton(GameObject gameObject)
	{
		if(currentNotice > 0)
		{
			// A multiple of NOTICE_PER_PAGE steps back a full page (20 becomes 10); any other
			// value is rounded down to its page start (25 becomes 20).
			currentNotice = (currentNotice % NOTICE_PER_PAGE == 0) ? currentNotice - NOTICE_PER_PAGE : currentNotice - (currentNotice % NOTICE_PER_PAGE);
			// The new page is requested only after the fade-out ends, since SendGetNoticeSignal is
			// the fade's finish callback.
			UI.FadeOut(UI.DefaultFadeTime, Color.black, "FadeGUI", SendGetNoticeSignal, false, UITweener.Method.Linear);
		}
	}

	// 前へボタンのタップ時処理
	private void TappedPreviousButton(GameObject gameObject)
	{
		if(currentNotice < totalNotice - NOTICE_PER_PAGE)
		{
			// Checked against the same bound that decides whether ButtonPrev is shown, so a tap
			// cannot pass the last page reported by PageMax.
			currentNotice = currentNotice + NOTICE_PER_PAGE;
			UI.FadeOut(UI.DefaultFadeTime, Color.black, "FadeGUI", SendGetNoticeSignal, false, UITweener.Method.Linear);
		}
	}

	//----------------------------------------------------------------------
	// お知らせ画面で表示するオブジェクト
	//----------------------------------------------------------------------

	/// <summary>
	/// ラベルのGameObjectを生成する
	/// </summary>
	private GameObject CreateLabelObject(string name, string content, Color color, Font font, int size, NGUIText.Alignment alignment, int width)
	{
		// お知らせのテキスト生成
		GameObject go_text = GarbezaUIParts.CreateLabel(gameObject);
		go_text.name		= name;
		
		// テキスト設定
		GarbezaUIText label_parts  = go_text.GetComponent<GarbezaUIText>();
		label_parts.TextColor		= color;
		label_parts.TruetypeFont	= font;
		label_parts.Size			= size;
		label_parts.Alignment		= alignment;
		// ResizeHeight with a fixed width wraps long text and grows the label downward; the Top
		// pivot keeps stacked items aligned at their top edge.
		label_parts.Overflow		= UILabel.Overflow.ResizeHeight;
		label_parts.Text			= content;
		label_parts.Label.width		= width;
		label_parts.Label.pivot		= UIWidget.Pivot.Top;

		// 常にテキストが前面に描画する設定
		GarbezaUIParts parts_obj = go_text.GetComponent<GarbezaUIParts>();
		parts_obj.UseSpecialRenderQueue	= true;
		// Labels get special render queue 1 so they draw above the window.
		parts_obj.SpecialRenderQueue	= 1;
		
		return go_text;
	}

	
	/// <summary>
	/// スプライトのGameObjectを生成する
	/// </summary>
	/// <param name="name">オブジェクト名</param>
	/// <param name="noticeId">お知らせファイルID(＝ファイル名)</param>
	/// <param name="size">スプライトのサイズ</param>
	private GameObject CreateSpriteObject(string name, string noticeId, Vector2 size)
	{
		GameObject go_sprite = GarbezaUIParts.CreateSprite(gameObject);
		go_sprite.name = name;

		UISprite component_sprite = go_sprite.GetComponent<UISprite>();
		component_sprite.pivot = UIWidget.Pivot.Top;
		component_sprite.width = (int)size.x;
		component_sprite.height = (int)size.y;

		// Count before Add is the new index: the first banner for "056.png" is keyed
		// "NewsBanner_056.png_0" and gets index 0.
		spriteParts.Add(BUNDLE_PREFIX + noticeId + "_" + spriteParts.Count, go_sprite.GetComponent<GarbezaUIParts>());
		
		// The load runs asynchronously; until it finishes, the sprite keeps only the size set
		// above.
		ChangeSprite(noticeId, spriteParts.Count-1);

		return go_sprite;
	}


	//----------------------------------------------------------------------
	// お知らせの画像ロード
	//----------------------------------------------------------------------

	// お知らせ画像の取得
	private void ChangeSprite(string noticeId, int index)
	{
		GarbezaAssetBundleLoader bundle_loader = GarbezaAssetBundleLoader.GetBundleLoader();
		if(bundle_loader == null)
		{
			return;
		}

		// バンドルを読み込んで、LoadBundleObject()の第2引数のActionで呼ばれる処理
		System.Action<string, AssetBundleHandle> callback = (str, handle) =>
		{
			// The lambda reads spriteParts when the bundle arrives, so it sees the dictionary as
			// it is then, not as it was when the load started.
			Texture2D texture = null;
			
			if(handle == null)
			{
				return;
			}
			
			AssetBundle asset_bundle = handle.AssetBundle;
			if(asset_bundle == null)
			{
				return;
			}
			
			// The texture is loaded by name from inside the bundle, using the same prefix plus
			// notice id as the bundle file name.
			texture = asset_bundle.Load(BUNDLE_PREFIX + str) as Texture2D;
			if(texture == null)
			{
				return;
			}

			// The key is built exactly as in CreateSpriteObject; it is gone when the screen was left
			// before the load finished, and nothing is applied then.
			GarbezaUIParts obj;
			if(!spriteParts.TryGetValue(BUNDLE_PREFIX + str + "_" + index, out obj) || obj == null)
			{
				return;
			}
			
			UISprite component_sprite = obj.GetComponent<UISprite>();
			if(component_sprite == null)
			{
				return;
			}

			Object atlas_prefab = Resources.Load(ATLAS_NAME);
			if(atlas_prefab == null)
			{
				return;
			}
			// Each banner gets its own atlas copy and material, so setting mainTexture for one
			// banner leaves the others unchanged.
			GameObject atlas_obj = Object.Instantiate(atlas_prefab) as GameObject;
			// Added before the material check, so teardown destroys the copy even when the load
			// stops early.
			atlas.Add(atlas_obj);

			Object mat_prefab = Resources.Load(MATERIAL_NAME);
			if(mat_prefab == null)
			{
				return;
			}
			Material mat = Object.Instantiate(mat_prefab) as Material;

			mat.renderQueue = 3200;	//UISpriteのDefaultMaterialと同じ値(必須の設定)
			component_sprite.atlas = atlas_obj.GetComponent<UIAtlas>();
			component_sprite.atlas.spriteMaterial = mat;
			component_sprite.atlas.spriteMaterial.mainTexture = texture;
			// Same three-digit height as in ShowNoticeWindow, applied to the atlas's first sprite
			// entry and to the sprite size.
			int height = int.Parse(str.Substring(0, 3));	//「056.png」のような形式で届いてきます。
			component_sprite.atlas.spriteList[0].height = height;
			component_sprite.SetDimensions((int)SPRITE_PARTS_WIDHT, height);

			obj.UseSpecialRenderQueue	= true;	// 常にスプライトが前面に描画する設定
			obj.SpecialRenderQueue		= NOTICE_PER_PAGE;
		};

		string file = BUNDLE_PREFIX + noticeId;
		bundle_loader.LoadBundleObject(file
										, (AssetBundleHandle handle) =>
										{
											if(handle == null)
											{
												return;
											}
											// The bundle handle is null-checked twice, here and
											// again inside the callback.
											callback(noticeId, handle);
										}
										, ".bytes");
	}
	
	//----------------------------------------------------------------------
	// スクリーン制御
	//----------------------------------------------------------------------

	private void ScreenBack()
	{
		// バックスタック取得
		string[] screens = Toolbox.UIManager.GetBackScreenList();

		// 最後に入っているスクリーン名を取得
		string last = screens[screens.Length-1];

		if(last == "ScreenHelp")	// ヘルプスクリーンからの遷移時は前の状態に戻る
		{
			// DestroyUIPrefabInstance is passed to the screen change as a callback, so teardown is
			// tied to the screen switch.
			Toolbox.UIManager.SetNextScreen("ScreenHelp", DestroyUIPrefabInstance, null, true, false);
		}
		else
		{
			Toolbox.UIManager.SetNextScreen("ScreenHome", DestroyUIPrefabInstance, null, true, false);
		}

		
		GlobalMenuFactory global_menu = GlobalMenuFactory.instance;
		if(global_menu != null)
		{
			// Shows the bottom menu again, as DestroyUIPrefabInstance also does.
			global_menu.SetButtonActive(true);		// スクリーン下部メニューを表示する
		}
	}
}
