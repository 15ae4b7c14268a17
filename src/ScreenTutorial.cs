/*
 * Runs the terms-of-service step of the tutorial. FuncInitialize creates NewsWindow2 and
 * TapBlocker, registers the scene PartsRoots and opens a "TOSWindow" message box with three
 * buttons. The view button destroys the box and shows the full text in NewsWindow2. That window's
 * close button waits 0.25 s, hides the window and rebuilds the box. The disagree button swaps the
 * box for a "TOSDisAgreeWindow" whose single button returns to the terms box. The agree button
 * hides HomeBg and moves to ScreenNameEntry, passing DestroyUIPrefabInstance as teardown. Every
 * prefab lookup goes through PartsRootDictionary, keyed by name string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 利用規約画面クラス.
/// </summary>
public class ScreenTutorial : ScreenControllerBase
{
	/// <summary>
	/// The scene root is looked up as "ScreenTutorial_screen".
	/// </summary>
	private const string SCREEN_NAME = "ScreenTutorial";

	/// <summary>
	/// Set by ShowNoticeWindow from the window's grandparent.
	/// </summary>
	private TextScroller scroller;

	/// <summary>
	/// <para>PartsRoot保存.</para>
	/// <para>Key = prefab</para>
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

	/// <summary>
	/// 画面でつかうPrefabの初期化情報.
	/// </summary>
	private Dictionary<ScreenTutorial.PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<ScreenTutorial.PrefabName, Dictionary<string, float>>();

	/// <summary>
	/// プレファブの名前.
	/// </summary>
	public enum PrefabName
	{
		/// <summary>
		/// These names are both prefab file names and PartsRootDictionary keys.
		/// </summary>
		NewsWindow2
		, TapBlocker
	}

	/// <summary>
	/// <para>シーンの中につけておくプレファブの名前.</para>
	/// <para>外部から子供を探さなければならないものなどのため.</para>
	/// </summary>
	public enum AttachedPrefabName
	{
		/// <summary>
		/// TappedTOSAgree hides HomeBg only if the scene config registered an object under exactly
		/// this key.
		/// </summary>
		HomeBg
	}

	/// <summary>
	/// Prefabをどういふうにつくるか指示するところ.
	/// </summary>
	public void SetPrefabInitParams()
	{
		// Add throws if called twice without DestroyUIPrefabInstance resetting the dictionary in
		// between.
		PartsRootInitInfo.Add(ScreenTutorial.PrefabName.NewsWindow2, new Dictionary<string, float>(){ { "depth", 1.0f } });
		PartsRootInitInfo.Add(ScreenTutorial.PrefabName.TapBlocker, new Dictionary<string, float>(){ { "depth", 1.0f } });
	}

	/// <summary>
	/// PrefabをInstantiateして表示する.
	/// </summary>
	public void CreateUIPrefabInstance()
	{
		// Fills PartsRootInitInfo first; the loop below has nothing to create without it.
		SetPrefabInitParams();

		var keys = PartsRootInitInfo.Keys.ToArray();
		foreach (var key in keys)
		{
			string filename = key.ToString();
			// The notice window and tap-blocker lookups expect an entry under each enum name after
			// this call.
			MirabexUIUtility.CreateUIPrefabInstance(filename, PartsRootInitInfo[key], PartsRootDictionary);
		}
	}

	/// <summary>
	/// Destroyしてしまう。
	/// </summary>
	public void DestroyUIPrefabInstance()
	{
		foreach (KeyValuePair<string, MirabexUIPartsRootManager> pair in PartsRootDictionary)
		{
			// Scene-attached managers are destroyed here as well as created prefabs.
			pair.Value.DestroyUIObject();
		}

		// Fresh dictionaries let the next create pass Add the same keys again.
		PartsRootDictionary = new Dictionary<string,MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<ScreenTutorial.PrefabName, Dictionary<string, float>>();
	}

	/// <summary>
	/// とりあえず起動時にプレファブに対する初期化.
	/// </summary>
	public override bool FuncInitialize()
	{
		//UIPrefab生成する
		CreateUIPrefabInstance();

		//シーンに配置したオブジェクトを起動
		SetScreenAttachedPrefabsPartsRoot();

		// Runs last because it may need the registered prefabs later, when the view button opens
		// NewsWindow2.
		ShowTermsOfService();

		return true;
	}

	/// <summary>
	/// シーンにとりつけべりされているPrefabのPartsRootアタッチ.
	/// </summary>
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		// If the root or its GarbezaSceneConfig is missing, no attached prefabs such as HomeBg are
		// registered.
		GameObject rootObject = GameObject.Find(SCREEN_NAME + "_screen");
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
							partsRoot.StartUpInit(true);
							// Throws if a scene key repeats a created prefab key such as
							// "TapBlocker".
							PartsRootDictionary.Add(pair.Key, partsRoot);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// 利用規約画面.
	/// </summary>
	public void ShowTermsOfService()
	{
		// Looking up by name first means a repeated call resets the existing box's buttons instead
		// of building a second one.
		GameObject window = GameObject.Find("TOSWindow");

		if (window == null)
		{
			GameObject frontGui = Toolbox.UIManager.GetPanel("FrontGUI");
			MirabexCommonMessageBox msgBox = MirabexCommonMessageBox.CreateCommonMessageBoxWithScroller("TOSWindow", frontGui);

			if (msgBox != null)
			{
				// Fields of the unassigned local are set one by one, so the button state is a
				// struct; each Add stores a copy, and reusing data for the next button leaves
				// earlier entries unchanged.
				List<MirabexCommonMessageBox.MirabexMessageButtonState> list = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				MirabexCommonMessageBox.MirabexMessageButtonState data;

				//データを突っ込む手間と可読性を踏まえて便利機能追加

				//ボタンの中身と、タブを押した時の処理
				data.buttonText = "lbl_btn_0022";
				// Buttons go in the order view, agree, disagree, each with its own tap handler.
				data.buttonTap = ShowTOSDetail;

				list.Add(data);

				//ボタンの中身と、タブを押した時の処理
				data.buttonText = "lbl_btn_0023";
				data.buttonTap = TappedTOSAgree;

				list.Add(data);

				//ボタンの中身と、タブを押した時の処理
				data.buttonText = "lbl_btn_0024";
				data.buttonTap = TappedTOSDisAgree;

				list.Add(data);
				
				//タイトルテキストに一部が嚙んでしまうので、対策.
				UILabel titleLabel = msgBox.GetMessageBoxTitleUILabel();
				if (titleLabel != null)
				{
					titleLabel.spacingX = 4;
					titleLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
				}

				//メッセージ挿入
				msgBox.SetMessageBoxTitleFromID("sys_msg_0002");
				msgBox.SetMessageBoxMessageFromID("sys_msg_0003");
				
				//ボタンを作成.
				msgBox.SetMessageBoxButtonFromID(list.ToArray());

				// Raises the box by 100 units and keeps x; assigning a Vector2 sets local z to 0.
				msgBox.TransformRoot.transform.localPosition = new Vector2(
					msgBox.TransformRoot.transform.localPosition.x
					, msgBox.TransformRoot.transform.localPosition.y + 100.0f
				);
				// All buttons are set to a width of 144.
				msgBox.SetButtonWidth(144);
			}
		}
		else
		{
			MirabexCommonMessageBox msgBox = window.GetComponent<MirabexCommonMessageBox>();
			if (msgBox != null)
			{
				// Reused box: only its buttons are reset; title, message and position keep their
				// earlier values.
				msgBox.ButtonReset();
			}
		}
	}

	/// <summary>
	/// TOSdetailを表示
	/// </summary>
	public void ShowTOSDetail(GameObject obj, MirabexCommonMessageBox msg)
	{
		//ずうっと表示してるわけじゃなくて分けとくとくメモリ使わずに済むから
		//ってことで関数の引数でmsg渡して叩き壊してます。
		UnityEngine.GameObject.Destroy(msg.gameObject);
		// The box is destroyed before the notice window opens; TappedOKButton later rebuilds it
		// through ShowTermsOfService.
		ShowNoticeWindow();
	}

	/// <summary>
	/// 利用規約画面.
	/// </summary>
	private void ShowNoticeWindow()
	{
		string prefabName = ScreenTutorial.PrefabName.NewsWindow2.ToString();
		if (PartsRootDictionary.ContainsKey(prefabName))
		{
			PartsRootDictionary[prefabName].SetActive(true);
			PartsRootDictionary[prefabName].SetChildTextId("titleText", "lbl_btn_0022");

			// Same layout rule as the terms screen: the TextScroller must sit under the
			// PartsRoot's grandparent.
			scroller = PartsRootDictionary[prefabName].transform.parent.parent.gameObject.GetComponentInChildren<TextScroller>();
			if (scroller != null)
			{
				// Clears the previous label so reopening the notice does not add a duplicate body.
				scroller.DestroyObjects();
				GameObject body = CreateLabelObject(
					"body_1"
					, "\n[000000]" + Toolbox.SystemText.Get("sys_msg_0005") + Toolbox.SystemText.Get("sys_msg_0005_02") + Toolbox.SystemText.Get("sys_msg_0005_03") + Toolbox.SystemText.Get("sys_msg_0005_04") + "\n"
					, Color.white
					, scroller.GetFont()
					, 26
					, NGUIText.Alignment.Left
					, UILabel.Overflow.ResizeHeight
					, 500
				);
				scroller.AddObject(body, body.GetComponent<UILabel>());
				scroller.Reset();
				// The left shift comes after Reset, so it is applied on top of whatever position
				// Reset set.
				body.transform.localPosition += new Vector3(-10.0f, 0.0f, 0.0f);
			}
			GarbezaUICommonButton closeButton = PartsRootDictionary[prefabName].GetButtonComponent("ButtonClose");
			if (closeButton != null)
			{
				// Closing the notice goes back to the terms box rather than leaving the screen.
				closeButton.OnTapDelegate = TappedOKButton;
			}

			PartsRootDictionary[prefabName].SetActiveSpecifiedObject("ButtonPrev", false);
			PartsRootDictionary[prefabName].SetActiveSpecifiedObject("ButtonNext", false);
		}
	}

	/// <summary>
	/// TapBlocker の有効無効.
	/// </summary>
	private void EnableTapBlocker(bool value)
	{
		// Only toggles the blocker object; unlike the terms screen, the global menu is left as it
		// is.
		string prefabName = ScreenTutorial.PrefabName.TapBlocker.ToString();
		if (PartsRootDictionary.ContainsKey(prefabName))
		{
			PartsRootDictionary[prefabName].SetActive(value);
		}
	}

	/// <summary>
	/// タブ＆スワイプ時のあれ.
	/// </summary>
	private void TappedOKButton(GameObject gameObject)
	{
		string prefabName = ScreenTutorial.PrefabName.NewsWindow2.ToString();
		if (PartsRootDictionary.ContainsKey(prefabName))
		{
			GarbezaUICommonButton closeButton = PartsRootDictionary[prefabName].GetButtonComponent("ButtonClose");
			if (closeButton != null)
			{
				// Clearing the delegate keeps extra taps during the 0.25 s wait from queuing more
				// callbacks; ShowNoticeWindow sets it again on the next open.
				closeButton.OnTapDelegate = null;
			}
		}
		
		// After 0.25 seconds, the notice window is hidden and the terms box is rebuilt.
		StartCoroutine(
			WaitForCallback(
				0.25f
				, delegate()
				{
					string _prefabName = ScreenTutorial.PrefabName.NewsWindow2.ToString();
					if (PartsRootDictionary.ContainsKey(_prefabName))
					{
						PartsRootDictionary[_prefabName].SetActive(false);
					}
					
					ShowTermsOfService();
				}
			)
		);
	}

	/// <summary>
	/// ちょっと待つ
	/// </summary>
	System.Collections.IEnumerator WaitForCallback(float second, System.Action callback)
	{
		yield return new WaitForSeconds(second);
		// A null callback only waits.
		if(callback != null) callback();
	}

	//AgreeとかDisAgreeを選択した時の処理
	//テストするとき都合よくなるようにこういう感じで切り分けてます

	/// <summary>
	/// TOSにAgreeしたとき
	/// </summary>
	public void TappedTOSAgree(GameObject obj, MirabexCommonMessageBox msg)
	{
		// The box is removed before HomeBg is hidden and the screen changes.
		UnityEngine.GameObject.Destroy(msg.gameObject);
		
		string prefabName = ScreenTutorial.AttachedPrefabName.HomeBg.ToString();
		if (PartsRootDictionary.ContainsKey(prefabName))
		{
			PartsRootDictionary[prefabName].SetActive(false);
		}

		// [なまえをきめてください] 画面へ遷移
		Toolbox.UIManager.SetNextScreen("ScreenNameEntry", this.DestroyUIPrefabInstance);
	}

	/// <summary>
	/// TOSにDisAgreeしたとき
	/// </summary>
	public void TappedTOSDisAgree(GameObject obj, MirabexCommonMessageBox msg)
	{
		UnityEngine.GameObject.Destroy(msg.gameObject);

		// Reuses an open disagree box by name instead of stacking another.
		GameObject dAWindow = GameObject.Find("TOSDisAgreeWindow");
		if (dAWindow == null)
		{
			GameObject frontGui = Toolbox.UIManager.GetPanel("FrontGUI");
			MirabexCommonMessageBox msgBox = MirabexCommonMessageBox.CreateCommonMessageBox("TOSDisAgreeWindow", frontGui);
			
			if (msgBox != null)
			{
				List<MirabexCommonMessageBox.MirabexMessageButtonState> list = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				MirabexCommonMessageBox.MirabexMessageButtonState data;
				
				//データを突っ込む手間と可読性を踏まえて便利機能追加
				//ボタンの中身と、タブを押した時の処理
				data.buttonText = "lbl_btn_0009";
				// Its one button returns to the terms box through ReturnTOSMain.
				data.buttonTap = ReturnTOSMain;
				
				list.Add(data);
				
				//メッセージ挿入
				msgBox.SetMessageBoxMessageFromID("sys_msg_0004");
				// No title is set for this box, only the message and the single button.
				msgBox.SetMessageBoxButtonFromID(list.ToArray());
				
				// Shifted up 100 units like the terms box; z becomes 0.
				msgBox.TransformRoot.transform.localPosition = new Vector2(
					msgBox.TransformRoot.transform.localPosition.x
					, msgBox.TransformRoot.transform.localPosition.y + 100.0f
				);
			}
		}
		else
		{
			MirabexCommonMessageBox msgBox = dAWindow.GetComponent<MirabexCommonMessageBox>();
			if (msgBox != null)
			{
				msgBox.ButtonReset();
			}
		}
	}

	/// <summary>
	/// 利用規約に戻る
	/// </summary>
	public void ReturnTOSMain(GameObject obj, MirabexCommonMessageBox msg)
	{
		// Destroys the disagree box, then rebuilds the terms box from scratch.
		UnityEngine.GameObject.Destroy(msg.gameObject);
		ShowTermsOfService();
	}
	
	/// <summary>
	/// チュートリアルバトルへ遷移
	/// </summary>
	public void MoveTutorialBattle()
	{
		// Prefabs are destroyed before the scene change to "Battle".
		this.DestroyUIPrefabInstance();
		Toolbox.SceneManager.ChangeScene("Battle");
	}

	/// <summary>
	/// Same label builder as the terms screen: fixed width, height resized to the text, pivot Top,
	/// and pixel-perfect sizing after the text is set.
	/// </summary>
	private GameObject CreateLabelObject(
		string name
		, string content
		, Color color
		, Font font
		, int size
		, NGUIText.Alignment alignment
		, UILabel.Overflow overflow
		, int labelWidth
	)
	{
		GameObject go = GarbezaUIParts.CreateLabel(gameObject);
		go.name = name;

		GarbezaUIText garbezaUIText = go.GetComponent<GarbezaUIText>();
		garbezaUIText.TextColor = color;
		garbezaUIText.TruetypeFont = font;
		garbezaUIText.Size = size;
		garbezaUIText.Alignment = alignment;
		garbezaUIText.Overflow = overflow;
		garbezaUIText.Label.width = labelWidth;
		garbezaUIText.Text = content;
		garbezaUIText.Label.pivot = UIWidget.Pivot.Top;
		garbezaUIText.Label.MakePixelPerfect();
		
		// NewsWindow2 の RenderQueue に合わせる
		GarbezaUIParts part = go.GetComponent<GarbezaUIParts>();
		part.UseSpecialRenderQueue = true;
		part.SpecialRenderQueue = 210;

		return go;
	}
}
