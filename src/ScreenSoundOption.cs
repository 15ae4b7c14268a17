/*
 * Builds the sound settings screen. FuncInitialize first instantiates the SoundOption prefab into
 * PartsRootDictionary, then adds the parts roots found under the scene's screen object. Every
 * later setup step looks its parts up in that dictionary by enum name and does nothing when the
 * key is absent. The four toggle buttons set the SE/voice or music volume to 1 or 0 and then
 * repaint the button sprites from the stored volumes. The back button, the OK button and the
 * global menu delegate all lead to DestroyUIPrefabInstance, which tears down every registered
 * parts root and empties both dictionaries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// サウンド設定画面
/// </summary>
public class ScreenSoundOption : ScreenControllerBase
{
	/// <summary>
	/// 自身の遷移名称を表す定数
	/// </summary>
	private const string SCREEN_NAME = "ScreenSoundOption";

    /// <summary>
    /// シーン内に配置されているPrefab群
    /// </summary>
    public enum AttachedPrefabName
    {
        HomeBg,
        /// <summary>
        /// The ToString of these values is used as a dictionary key, so it must equal the key given
        /// to the prefab in the scene config's objLists; the header methods look up HomeTitle this
        /// way.
        /// </summary>
        HomeTitle
    }

	/// <summary>
	/// Prefab名称リスト
	/// </summary>
	public enum PrefabName
	{
		/// <summary>
		/// Its ToString is both the prefab name passed to the instantiation utility and the key
		/// SetButtonSetting looks up.
		/// </summary>
		SoundOption
	}

    /// <summary>
    /// 各種パーツを格納したMirabexUIPartsRootの辞書
    /// </summary>
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

    /// <summary>
    /// 初期化用キー値の辞書
    /// </summary>
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	/// <summary>
	/// 初期化用パラメタを設定
	/// </summary>
	public void SetPrefabInitParams()
	{
		// Dictionary.Add throws on a duplicate key, so a second call before
		// DestroyUIPrefabInstance has reset PartsRootInitInfo throws ArgumentException; the empty
		// inner dictionary means no init values are passed.
		PartsRootInitInfo.Add(PrefabName.SoundOption, new Dictionary<string, float>());
	}

    /// <summary>
    /// 本画面用初期化処理
    /// </summary>
    /// <returns>正常終了したか</returns>
    public override bool FuncInitialize()
    {
		// シーン内のPrefabをシーン内にある文字列名によってpopulateする
		CreateUIPrefabInstance();

		// 画面で使用するPrefab内にあるPartsRootのPopulate
		SetScreenAttachedPrefabsPartsRoot();

		// メニュー遷移デリゲートの設定
		SetGlobalMenuDelegate();

		// スライド文言の設定
		SetGlobalSlideMessage();

		// ヘッダ文言表示
		SetTopMenuButtonText();

		// ヘッダスイッチ文言設定
		SetTopMenuSwitchButtonVisible();

		// ヘッダ戻るボタン処理設定
		SetTopMenuBackButton();

		// ボタン表示設定
		SetButtonSetting();

        // 必要な部品は正常に取得できたか？
        return true;
    }

	/// <summary>
	/// 指定したPrefabのパーツ名称とPartsRootを関連づける
	/// </summary>
	public void CreateUIPrefabInstance()
	{
		// 初期化用Dictionaryを整理
		SetPrefabInitParams();

		// シーンに配置されているPrefabを生成してenum値に対応づける
		PrefabName[] names = PartsRootInitInfo.Keys.ToArray();
		// SetPrefabInitParams must run first, otherwise the key list is empty and no prefab is
		// created.
		foreach (PrefabName name in names)
		{
			// PartsRootDictionary is passed in so the created parts root can be registered under
			// the prefab name that SetButtonSetting later expects.
			MirabexUIUtility.CreateUIPrefabInstance(name.ToString(), PartsRootInitInfo[name], PartsRootDictionary, false);
		}
	}

	/// <summary>
	/// 指定したPrefabのパーツ名称とPartsRootを関連づけを解除する
	/// </summary>
	public void DestroyUIPrefabInstance()
	{
		// Prefabの削除
		foreach (KeyValuePair<string, MirabexUIPartsRootManager> info in PartsRootDictionary)
		{
			// prefabに貼り付けてあるスクリプト全体の実行を停止
			info.Value.DestroyUIObject();
		}
		// dictionary情報を全て削除
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

		// Prefabの初期化キー値を削除
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	}

	/// <summary>
	/// 画面内に配置しているPrefabに渡している文字列の名称を元に、辞書情報を作成する
	/// </summary>
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		//=========================画面に配置したPrefabのパーツ解析処理=========================
		GameObject screen = GameObject.Find("ScreenSoundOption_screen");
		// Each null check silently skips: a missing screen object, config, PartsRoot child or
		// manager just leaves that entry out, and the setup methods then do nothing for its key.
		if (screen != null)
		{
			GarbezaSceneConfig panelConfig = screen.GetComponent<GarbezaSceneConfig>();
			if (panelConfig != null)
			{
				foreach (KeyValuePair<string, GameObject> attachedPrefab in panelConfig.objLists)
				{
					Transform trans = GarbezaUIUtility.FindChildRecursively(attachedPrefab.Value.transform, "PartsRoot");
					if (trans != null)
					{
						MirabexUIPartsRootManager parts = trans.GetComponent<MirabexUIPartsRootManager>();
						// Dictionary.Add throws if an attached key matches one already registered,
						// for example a config entry also named SoundOption.
						if (parts != null)
						{
							// 画面内で使用する可能性があるのでDontDestroyOnLoadはしない
							parts.StartUpInit(true);

							// 辞書に追加
							PartsRootDictionary.Add(attachedPrefab.Key, parts);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// メニュー遷移時の処理を登録
	/// </summary>
	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory global = GlobalMenuFactory.instance;

		if (global != null)
		{
			// Assignment replaces any earlier handler, so tapping a global menu button tears down
			// this screen's parts.
			global.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}

	/// <summary>
	/// スライドメニューの文章を変更する
	/// </summary>
	public void SetGlobalSlideMessage()
	{
		GlobalMenuFactory global = GlobalMenuFactory.instance;
		if (global != null)
		{
			global.SetSlideMenuTextId("other_scroll_06");
		}
	}


	/// <summary>
	/// Wires the SoundOption buttons to their handlers, sets their labels and colours them from the
	/// current volumes; each missing button is skipped on its own.
	/// </summary>
	public void SetButtonSetting()
	{
		string key = PrefabName.SoundOption.ToString();
		if (PartsRootDictionary.ContainsKey(key))
		{

			//==================表示がアクティブに==================
			PartsRootDictionary[key].SetActive(true);

			GarbezaUICommonButton button;
			button = PartsRootDictionary[key].GetButtonComponent("ButtonSEOn");
			if(button != null)
			{
				button.OnTapDelegate = TappedSEOn;
			}

			button = PartsRootDictionary[key].GetButtonComponent("ButtonSEOff");
			if(button != null)
			{
				button.OnTapDelegate = TappedSEOff;
			}

			button = PartsRootDictionary[key].GetButtonComponent("ButtonBGMOn");
			if(button != null)
			{
				button.OnTapDelegate = TappedBGMOn;
			}

			button = PartsRootDictionary[key].GetButtonComponent("ButtonBGMOff");
			if(button != null)
			{
				button.OnTapDelegate = TappedBGMOff;
			}

			button = PartsRootDictionary[key].GetButtonComponent("ButtonOk");
			if (button != null)
			{
				// OK reuses the header back-button handler, so both leave for ScreenOption the
				// same way.
				button.OnTapDelegate = TappedTopMenuBackButton;
			}

			//==================ラベルの書き換え設定==================
			PartsRootDictionary[key].SetChildTextId("LabelOk", "lbl_btn_0010");
			// The On and Off labels use the same text ids for the SE row and the BGM row.
			PartsRootDictionary[key].SetChildTextId("LabelSEOn", "screen_soundoption01");
			PartsRootDictionary[key].SetChildTextId("LabelSEOff", "screen_soundoption02");
			PartsRootDictionary[key].SetChildTextId("LabelBGMOn", "screen_soundoption01");
			PartsRootDictionary[key].SetChildTextId("LabelBGMOff", "screen_soundoption02");

            // Colouring here makes the initial state match the stored volumes before any tap.
            SetButtonColor();
		}
	}


    /// <summary>
    /// ボタンの色を変更する
    /// </summary>
    private void SetButtonColor()
    {
        string key = PrefabName.SoundOption.ToString();
        if (PartsRootDictionary.ContainsKey(key))
        {
            GarbezaUIParts parts;
            parts = PartsRootDictionary[key].GetUIParts("ButtonSEOn");
            if (parts != null)
            {
                // Any positive volume counts as on, so a volume of 0.3 gives On one sprite and Off
                // the other; exactly 0 swaps them. Each On/Off pair always shows opposite sprites.
                parts.Sprite.spriteName = Toolbox.AudioManager.GetVolumeSe() > 0f ? "button_04" : "button_01";
            }

            parts = PartsRootDictionary[key].GetUIParts("ButtonSEOff");
            if (parts != null)
            {
                parts.Sprite.spriteName = Toolbox.AudioManager.GetVolumeSe() > 0f ? "button_01" : "button_04";
            }

            parts = PartsRootDictionary[key].GetUIParts("ButtonBGMOn");
            if (parts != null)
            {
                parts.Sprite.spriteName = Toolbox.AudioManager.GetVolumeMusic() > 0f ? "button_04" : "button_01";
            }

            parts = PartsRootDictionary[key].GetUIParts("ButtonBGMOff");
            if (parts != null)
            {
                parts.Sprite.spriteName = Toolbox.AudioManager.GetVolumeMusic() > 0f ? "button_01" : "button_04";
            }
        }
    }


	/// <summary>
	/// ヘッダーボタン群のボタン切り替えボタンの表示設定
	/// </summary>
	public void SetTopMenuSwitchButtonVisible()
	{
		string key = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(key))
		{
			// ホーム切り替えボタンと、ホーム切り替えボタンの背景をOFF
			PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButton", false);
			// Only the switch button and its background are hidden; the rest of the header stays
			// visible.
			PartsRootDictionary[key].SetActiveSpecifiedObject("SystemButtonBg", false);
		}
	}

	/// <summary>
	/// ヘッダーボタン群に渡しているパラメータの値を変更
	/// </summary>
	public void SetTopMenuButtonText()
	{
		string key = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(key))
		{
			PartsRootDictionary[key].SetChildTextId("TitleText", "reen_soundoption_title01");
		}
	}

	/// <summary>
	/// ヘッダーの戻るボタンの設定を変更
	/// </summary>
	public void SetTopMenuBackButton()
	{
		string key = AttachedPrefabName.HomeTitle.ToString();
		if (PartsRootDictionary.ContainsKey(key))
		{
			GarbezaUICommonButton button = PartsRootDictionary[key].GetButtonComponent("BackButton");
			if (button != null)
			{
				button.OnTapDelegate = TappedTopMenuBackButton;
			}
		}
	}

	/// <summary>
	/// 戻るボタンが押されたときの処理
	/// </summary>
	public void TappedTopMenuBackButton(GameObject gameObject)
	{
		// DestroyUIPrefabInstance is handed to the transition so this screen's parts are torn down
		// when moving to ScreenOption.
		Toolbox.UIManager.SetNextScreen("ScreenOption", DestroyUIPrefabInstance, null, false, true);
	}

	public void TappedSEOn(GameObject gameObject)
	{
		Toolbox.AudioManager.SetVolumeSe(1f);
		// Voice follows the SE toggle, but SetButtonColor reads only the SE volume.
		Toolbox.AudioManager.SetVolumeVoice(1f);

		SetButtonColor();
	}

	public void TappedSEOff(GameObject gameObject)
	{
		Toolbox.AudioManager.SetVolumeSe(0f);
		Toolbox.AudioManager.SetVolumeVoice(0f);

		SetButtonColor();
	}

	public void TappedBGMOn(GameObject gameObject)
	{
		// Music is set to full or zero; there is no intermediate level from this screen.
		Toolbox.AudioManager.SetVolumeMusic(1f, false);

		SetButtonColor();
	}

	public void TappedBGMOff(GameObject gameObject)
	{
		Toolbox.AudioManager.SetVolumeMusic(0f, false);

		SetButtonColor();
	}
}
