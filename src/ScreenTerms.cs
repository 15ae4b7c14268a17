/*
 * Shows the terms text in a scrolling window on its own screen. FuncInitialize first instantiates
 * the NewsWindow2 and TapBlocker prefabs from PartsRootInitInfo. It then registers the PartsRoot
 * managers of objects placed in the scene and points the global menu's button delegate at
 * teardown. Last, it fills the window with the terms text. Created and scene-attached managers
 * share PartsRootDictionary, keyed by name string, and every later lookup goes through it. Tapping
 * close unblocks taps and moves to ScreenHelp, passing DestroyUIPrefabInstance as the teardown
 * callback.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 利用規約画面クラス.
/// </summary>
public class ScreenTerms : ScreenControllerBase
{
	/// <summary>
	/// The scene root is found by this name plus "_screen", e.g. "ScreenTerms_screen".
	/// </summary>
	private const string SCREEN_NAME = "ScreenTerms";

	/// <summary>
	/// Set by ShowTermsWindow; stays null if no TextScroller is found above the window.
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
	private Dictionary<ScreenTerms.PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<ScreenTerms.PrefabName, Dictionary<string, float>>();

	/// <summary>
	/// プレファブの名前.
	/// </summary>
	public enum PrefabName
	{
		NewsWindow2
		, TapBlocker
	}

	/// <summary>
	/// <para>シーンの中につけておくプレファブの名前.</para>
	/// <para>外部から子供を探さなければならないものなどのため.</para>
	/// </summary>
	public enum AttachedPrefabName
	{
		HomeBg
	}

	/// <summary>
	/// Prefabをどういふうにつくるか指示するところ.
	/// </summary>
	public void SetPrefabInitParams()
	{
		// Dictionary.Add throws on a key that is already present, so this may run only once per
		// reset; DestroyUIPrefabInstance replaces the dictionary so a later call can add again.
		PartsRootInitInfo.Add(ScreenTerms.PrefabName.NewsWindow2, new Dictionary<string, float>(){ { "depth", 1.0f } });
		PartsRootInitInfo.Add(ScreenTerms.PrefabName.TapBlocker, new Dictionary<string, float>(){ { "depth", 1.0f } });
	}

	/// <summary>
	/// PrefabをInstantiateして表示する.
	/// </summary>
	public void CreateUIPrefabInstance()
	{
		SetPrefabInitParams();

		// The lookups in ShowTermsWindow and EnableTapBlocker expect this loop to leave an entry
		// in PartsRootDictionary under each enum name.
		var keys = PartsRootInitInfo.Keys.ToArray();
		foreach (var key in keys)
		{
			// The enum name serves as both prefab file name and dictionary key, e.g.
			// PrefabName.TapBlocker gives "TapBlocker".
			string filename = key.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(filename, PartsRootInitInfo[key], PartsRootDictionary);
		}
	}

	/// <summary>
	/// Destroyしてしまう。
	/// </summary>
	public void DestroyUIPrefabInstance()
	{
		// Scene-attached managers registered by SetScreenAttachedPrefabsPartsRoot are destroyed
		// here too, not only the instantiated prefabs.
		foreach (KeyValuePair<string, MirabexUIPartsRootManager> pair in PartsRootDictionary)
		{
			pair.Value.DestroyUIObject();
		}

		// New instances rather than Clear, so a following CreateUIPrefabInstance starts with no
		// keys and its Add calls cannot collide.
		PartsRootDictionary = new Dictionary<string,MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<ScreenTerms.PrefabName, Dictionary<string, float>>();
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

		//共通メニューの生成と、表示に対する設定.
		SetGlobalMenuDelegate();

		//テンプレ（FA）から。
		ShowTermsWindow();

		// Returns true even when prefabs or scene objects were missing; later steps just skip
		// absent keys through ContainsKey.
		return true;
	}

	/// <summary>
	/// シーンにとりつけべりされているPrefabのPartsRootアタッチ.
	/// </summary>
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		// If the root or its GarbezaSceneConfig is absent, nothing is registered and the
		// attached-prefab lookups later find no keys.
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
							// Runs after CreateUIPrefabInstance, so a scene key equal to a created
							// prefab name such as "NewsWindow2" would make Add throw; keys must be
							// distinct.
							PartsRootDictionary.Add(pair.Key, partsRoot);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// 共通メニューの生成と、表示に対する設定.
	/// </summary>
	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory globalMenu = GlobalMenuFactory.instance;
		if (globalMenu != null)
		{
			// Assignment replaces any delegate a previous screen set, so a global menu tap now
			// tears down this screen's prefabs.
			globalMenu.ButtonTappedDelegate = this.DestroyUIPrefabInstance;
		}
	}

	/// <summary>
	/// タブ＆スワイプ時のあれ.
	/// </summary>
	public void TappedOKButton(GameObject gameObject)
	{
		// Passing false also turns the global menu buttons back on before the screen change.
		EnableTapBlocker(false);
		Toolbox.UIManager.SetNextScreen("ScreenHelp", this.DestroyUIPrefabInstance, null, false, true);
	}

	/// <summary>
	/// 利用規約画面.
	/// </summary>
	void ShowTermsWindow()
	{
		// Without a registered window nothing is shown, and the tap blocker stays off.
		string prefabName = ScreenTerms.PrefabName.NewsWindow2.ToString();
		if (PartsRootDictionary.ContainsKey(prefabName))
		{
			PartsRootDictionary[prefabName].SetActive(true);
			PartsRootDictionary[prefabName].SetChildTextId("titleText", "lbl_btn_0022");

			// The scroller is searched under the PartsRoot's grandparent, so the prefab must keep
			// PartsRoot two levels below that object.
			scroller = PartsRootDictionary[prefabName].transform.parent.parent.gameObject.GetComponentInChildren<TextScroller>();
			if (scroller != null)
			{
				// Clears earlier content so a repeated call does not stack a second label.
				scroller.DestroyObjects();
				// The body is four system text entries joined, with one newline before and after.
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
				// The 10-unit left shift is applied after Reset, so it sits on top of whatever
				// position Reset gave the label.
				scroller.Reset();
				body.transform.localPosition += new Vector3(-10.0f, 0.0f, 0.0f);
			}
			GarbezaUICommonButton closeButton = PartsRootDictionary[prefabName].GetButtonComponent("ButtonClose");
			if(closeButton != null)
			{
				closeButton.OnTapDelegate = TappedOKButton;
			}

			// Prev and next are hidden because the text is a single scrolling page.
			PartsRootDictionary[prefabName].SetActiveSpecifiedObject("ButtonPrev", false);
			PartsRootDictionary[prefabName].SetActiveSpecifiedObject("ButtonNext", false);

			// Blocks taps and, inside EnableTapBlocker, disables the global menu while the window
			// is open.
			EnableTapBlocker(true);
		}
	}
	/// <summary>
	/// Builds a label under this screen's object. The pivot is set to Top, and with ResizeHeight
	/// the height grows with the text while the width stays fixed. MakePixelPerfect runs only after
	/// all properties are set.
	/// </summary>
	GameObject CreateLabelObject(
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

	/// <summary>
	/// TapBlocker の有効無効.
	/// </summary>
	void EnableTapBlocker(bool value)
	{
		// value true activates the blocker and disables menu buttons; false does the reverse.
		string prefabName = ScreenTerms.PrefabName.TapBlocker.ToString();
		if (PartsRootDictionary.ContainsKey(prefabName))
		{
			PartsRootDictionary[prefabName].SetActive(value);
		}
		
		// ナビゲーションも押せないようにする
		GlobalMenuFactory menu = GlobalMenuFactory.instance;
		if (menu != null)
		{
			menu.SetButtonActive(!value);
		}
	}
}
