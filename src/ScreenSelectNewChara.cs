/*
 * Runs a two-step character pick: a first panel lists up to three characters from entries 1 to 3
 * of DataTutorial.SelectCharaIdList, and tapping one fades to a confirm panel with that
 * character's card art and icon. FuncInitialize builds the prefab parts, registers PartsRoot
 * managers found in the scene, then shows the first panel and its icons; everything after that is
 * driven by button delegates. The tapped slot is kept in selectType, which the confirm panel, the
 * card loader and the network request all read. Confirming sends a tutorial-setting request, plays
 * a scroll label, starts a quest and changes to the battle scene; cancelling returns to the first
 * panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Mirabex.Data;

public class ScreenSelectNewChara : ScreenControllerBase 
{
    private const string SCREEN_NAME = "ScreenSelectNewChara";

    /// <summary>
    /// Names of parts that come from the scene rather than from prefabs; HomeBg is looked up only
    /// in TappedSelectCharacterOK and exists only if the scene config lists an object under that
    /// key.
    /// </summary>
    public enum AttachedPrefabName
    {
        HomeBg,
    }

    /// <summary>
    /// Each member's ToString() is both the prefab name passed to
    /// MirabexUIUtility.CreateUIPrefabInstance and the lookup key into PartsRootDictionary, so
    /// renaming a member changes what is loaded and what is found.
    /// </summary>
    public enum PrefabName
    {
		SelectNewChara1,
        SelectNewChara1Top,
		SelectNewChara2,
        SelectNewChara2Top,
	}

    /// <summary>
    /// Holds prefab parts by their PrefabName string and scene parts by their objLists key;
    /// Dictionary.Add throws on a duplicate key, so a scene key equal to a prefab name would fail
    /// registration.
    /// </summary>
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

       //! PartsRootManagerの初期化情報
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

    //! アイコンオブジェクト
    private Dictionary<string, MirabexBundleIconSprite> iconPartsDictionary;

    //! アイコンオブジェクト
    private Dictionary<string, GameObject> iconPartsObjectDictionary;

    //! 前回のテクスチャ名
    private string prevTextureName = string.Empty;

    /// <summary>
    /// Slot chosen on the first panel: 0 until a tap, then 1, 2 or 3 from the tap handlers; used as
    /// an index into SelectCharaIdList, as a label-id suffix and as the value sent to the server.
    /// </summary>
    private int selectType;

    /// <summary>
    /// Root created by CreateCardIcon2 for the confirm-panel icon; OffCharacterSelect2 destroys it,
    /// which also removes the icon parented beneath it.
    /// </summary>
    private GameObject charaIconObject;


    /*** 初期化情報 ***/
	public void SetPrefabInitParams()
	{
        // Add throws if a key already exists, so this may run only once per PartsRootInitInfo
        // instance; DestroyUIPrefabInstance swaps in a new dictionary so it can run again. Only
        // the Top variants get a depth entry of 1.0.
        PartsRootInitInfo.Add(PrefabName.SelectNewChara1, new Dictionary<string, float>() { });
        PartsRootInitInfo.Add(PrefabName.SelectNewChara1Top, new Dictionary<string, float>() { { "depth", 1.0f } });
        PartsRootInitInfo.Add(PrefabName.SelectNewChara2, new Dictionary<string, float>() { });
        PartsRootInitInfo.Add(PrefabName.SelectNewChara2Top, new Dictionary<string, float>() { { "depth", 1.0f } });
	}


    //! 初期化処理
    public override bool FuncInitialize()
    {
        //スクロールバーを固定化
        Toolbox.ScreenSlideManager.IsSlide = false;
        
		// Order matters: parts must exist and be registered before the Show call reads
		// PartsRootDictionary, and SetPartsIconInitialize must allocate the icon dictionaries
		// before CreateCardIcon1 adds to them.
		CreateUIPrefabInstance();
        SetScreenAttachedPrefabsPartsRoot();
        SetPartsIconInitialize();
        ShowCharacterSelect();
        CreateCardIcon1();

        return true;
    }

	//! インスタンス作成処理
    public void CreateUIPrefabInstance()
    {
        // パーツ生成情報の読み込み
        SetPrefabInitParams();

        // パーツ生成
        PrefabName[] keys = PartsRootInitInfo.Keys.ToArray();
		// Walks a snapshot of the keys; for SelectNewChara1Top, for example, it passes the name
		// "SelectNewChara1Top", its { depth: 1.0 } parameters and the shared PartsRootDictionary.
		for (int loop = 0; loop < keys.Length; loop++)
		{
			string name = keys[loop].ToString();
            MirabexUIUtility.CreateUIPrefabInstance(name, PartsRootInitInfo[keys[loop]], PartsRootDictionary, false);
		}
	}


    //! インスタンス削除処理
    public void DestroyUIPrefabInstance()
    {
        // アイコンの破棄
        iconPartsObjectDictionary.Clear();
        // Clearing drops the references only; the icon GameObjects are not destroyed by these two
        // calls.
        iconPartsDictionary.Clear();

        // PartsRootの破棄
        foreach (KeyValuePair<string, MirabexUIPartsRootManager> pair in PartsRootDictionary)
        {
            pair.Value.DestroyUIObject();
        }
        // Replaced rather than cleared after every manager has had DestroyUIObject called.
        PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

        // パーツ情報の破棄
        PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
    }
        
    //! アイコン生成初期化
    public void SetPartsIconInitialize()
    {
        // Must run before any CreateCardIcon call and before DestroyUIPrefabInstance, both of
        // which dereference these dictionaries.
        iconPartsDictionary = new Dictionary<string, MirabexBundleIconSprite>();
        iconPartsObjectDictionary = new Dictionary<string, GameObject>();
    }

    //! PartsRoot取得
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // If the screen object or its GarbezaSceneConfig is missing, nothing is registered and
        // every later ContainsKey guard for scene parts simply skips.
        GameObject screen = GameObject.Find("ScreenSelectNewChara_screen");
        if (screen != null)
        {
            GarbezaSceneConfig config = screen.GetComponent<GarbezaSceneConfig>();
            if (config != null)
            {
                foreach (KeyValuePair<string, GameObject> pair in config.objLists)
                {
                    // Searches each configured object's whole hierarchy for a child named
                    // PartsRoot; objects without one, or whose PartsRoot lacks a manager, are
                    // skipped silently.
                    Transform transform = GarbezaUIUtility.FindChildRecursively(pair.Value.transform, "PartsRoot");
                    if (transform != null)
                    {
                        MirabexUIPartsRootManager partsRoot = transform.GetComponent<MirabexUIPartsRootManager>();
                        if (partsRoot != null)
                        {
                            // Each scene manager is started with StartUpInit(true) before it is
                            // stored under its objLists key.
                            partsRoot.StartUpInit(true);
                            PartsRootDictionary.Add(pair.Key, partsRoot);
                        }
                    }
                }
            }
        }
    }

    //----------------------------------------------------
    // キャラクター選択
    //----------------------------------------------------
    // キャラクター選択：表示
    // 
    public void ShowCharacterSelect()
    {
        // Fills the first panel from list slots 1, 2 and 3; slot 0 is not read here.
        string name = PrefabName.SelectNewChara1.ToString();

        if (PartsRootDictionary.ContainsKey(name) == true)
        {
            // オン
            PartsRootDictionary[name].SetActive(true);

            //チュートリアル選択情報からキャラ情報を取得する。
            Character chara = new Character();
            // A negative id marks an empty slot: its name label is set to an empty string and its
            // button gets no tap delegate.
            chara.CharaId = DataTutorial.SelectCharaIdList[1];
            if (chara.CharaId < 0)
            {
                //エラーが出るので文言を入れておく。
                PartsRootDictionary[name].SetChildText("chara1Name", string.Empty);
            }
            else
            {
                PartsRootDictionary[name].SetChildText("chara1Name", chara.getCharacterParam().CharaName);

                // ボタンセット
                GarbezaUICommonButton button = PartsRootDictionary[name].GetButtonComponent("UIButton1");
                if (button != null)
                {
                    // Assignment replaces any earlier delegate, so calling ShowCharacterSelect
                    // again after a cancel does not stack handlers.
                    button.OnTapDelegate = TappedChara1Button;
                }
            }

            chara.CharaId = DataTutorial.SelectCharaIdList[2];
            if (chara.CharaId < 0)
            {
                //エラーが出るので文言を入れておく。
                PartsRootDictionary[name].SetChildText("chara2Name", string.Empty);
            }
            else
            {
                PartsRootDictionary[name].SetChildText("chara2Name", chara.getCharacterParam().CharaName);

                // ボタンセット
                GarbezaUICommonButton button = PartsRootDictionary[name].GetButtonComponent("UIButton2");
                if (button != null)
                {
                    button.OnTapDelegate = TappedChara2Button;
                }
            }

            chara.CharaId = DataTutorial.SelectCharaIdList[3];
            if (chara.CharaId < 0)
            {
                //エラーが出るので文言を入れておく。
                PartsRootDictionary[name].SetChildText("chara3Name", string.Empty);
            }
            else
            {
                PartsRootDictionary[name].SetChildText("chara3Name", chara.getCharacterParam().CharaName);

                // ボタンセット
                GarbezaUICommonButton button = PartsRootDictionary[name].GetButtonComponent("UIButton3");
                if (button != null)
                {
                    button.OnTapDelegate = TappedChara3Button;
                }
            }
        }

        // The top bar shares the panel's on/off state and gets its fixed title here.
        name = PrefabName.SelectNewChara1Top.ToString();

        if (PartsRootDictionary.ContainsKey(name) == true)
        {
            // オン
            PartsRootDictionary[name].SetActive(true);

            // ラベル設定
            PartsRootDictionary[name].SetChildText("titleText", "キャラ選択");
        }
    }

    //! キャラクター選択：OFF
    public void OffCharacterSelect()
    {
        // Hides both first-panel parts but leaves the icons made by CreateCardIcon1 in place for a
        // later return.
        string name = PrefabName.SelectNewChara1.ToString();

        if (PartsRootDictionary.ContainsKey(name) == true)
        {
            // オフ
            PartsRootDictionary[name].SetActive(false);
        }

        name = PrefabName.SelectNewChara1Top.ToString();

        if (PartsRootDictionary.ContainsKey(name) == true)
        {
            // オフ
            PartsRootDictionary[name].SetActive(false);
        }
    }

    //----------------------------------------------------
    // キャラクター選択2
    //----------------------------------------------------
    // キャラクター選択2：表示
    // 
    public void ShowSelectNewCharacter2()
    {
        string name = PrefabName.SelectNewChara2.ToString();

        if (PartsRootDictionary.ContainsKey(name) == true)
        {
            // オン
            PartsRootDictionary[name].SetActive(true);

            
            // The prompt is set directly as text, while the character description below is set
            // through a text id.
            PartsRootDictionary[name].SetChildText("text1", "このキャラを選択しますか？");

            // The id is built from the slot, so selectType 2 gives "lbl_tutorialChara_02".
            string charaName = "lbl_tutorialChara_0" + selectType;
            PartsRootDictionary[name].SetChildTextId("charaText", charaName);

            GarbezaUICommonButton button = PartsRootDictionary[name].GetButtonComponent("UIButtonOK");
            if (button != null)
            {
                button.OnTapDelegate = TappedSelectCharacterOK;
            }
            button = PartsRootDictionary[name].GetButtonComponent("UIButtonNG");
            if (button != null)
            {
                button.OnTapDelegate = TappedSelectCharacterNG;
            }
        }

        name = PrefabName.SelectNewChara2Top.ToString();

        if (PartsRootDictionary.ContainsKey(name) == true)
        {
            // オン
            PartsRootDictionary[name].SetActive(true);

            //チュートリアル選択情報からキャラ情報を取得する。
            Character chara = new Character();
            chara.CharaId = DataTutorial.SelectCharaIdList[selectType];
            // All three cases set the title to the character's name; any other selectType leaves
            // the title unchanged.
            switch (selectType)
            {
                case 1:
                    PartsRootDictionary[name].SetChildText("titleText", chara.getCharacterParam().CharaName);
                    break;
                case 2:
                    PartsRootDictionary[name].SetChildText("titleText", chara.getCharacterParam().CharaName);
                    break;
                case 3:
                    PartsRootDictionary[name].SetChildText("titleText", chara.getCharacterParam().CharaName);
                    break;
            }
        }

        // The icon is built before the card art load starts; the fade-in is handed to
        // ChangeCharacter so it runs from the load callback rather than immediately.
        CreateCardIcon2();
        
        ChangeCharacter(delegate()
        {
            UI.FadeIn(0.2f, Color.black, "FadeGUI");
        });
    }



    //! カードアイコン作成
    public void CreateCardIcon1()
    {
        // カードアイコンの生成
        {
            // Builds one icon per list entry; for i = 0 it reads SelectCharaIdList[1], places the
            // icon on part "charaIcon1" and stores it as "new_icon1".
            string prefabName = PrefabName.SelectNewChara1.ToString();

            if (PartsRootDictionary.ContainsKey(prefabName))
            {
                //チュートリアル選択情報からキャラ情報を取得する。
                Character[] chara = new Character[DataTutorial.SelectCharaIdList.Count];
                for (int i = 0; i < DataTutorial.SelectCharaIdList.Count; i++)
                {
                    chara[i] = new Character();
                    chara[i].CharaId = DataTutorial.SelectCharaIdList[i + 1];

                    // 一旦オブジェクト作成して親のRootの位置に持ってくる
                    GameObject cardIconObject = PartsRootDictionary[prefabName].GetUIParts("charaIcon" + (i + 1)).gameObject;

                    if (chara[i].CharaId < 0)
                    {
                        // Empty slots hide the whole placeholder object.
                        cardIconObject.SetActive(false);
                    }
                    else
                    {
                        // The icon is placed at the placeholder's world position shifted by -1.5
                        // on z and created under the panel's root object.
                        MirabexBundleIconSprite icon = MirabexBundleIconSprite.CreateBundleIconParts("result_icon" + (i + 1),
                            cardIconObject.transform.position + new UnityEngine.Vector3(0, 0, -1.5f),
                            UnityEngine.Vector3.one,
                            PartsRootDictionary[prefabName].transform.gameObject);

                        icon.SetIconFromCharacter(chara[i], MirabexBundleIconSprite.IconLabelTextType.Lv, null, 0, false);
                        // Add throws on repeated keys, so CreateCardIcon1 can run only once per
                        // SetPartsIconInitialize.
                        iconPartsDictionary.Add("new_icon" + (i + 1), icon);

                        // A wrapper root takes the icon's position, parent and scale, then the
                        // icon is reparented to it at local zero, so the pair can be moved or
                        // destroyed as one object.
                        GameObject iconObject = new GameObject("new_icon" + (i + 1) + "_Root");
                        iconPartsObjectDictionary.Add("new_icon" + (i + 1), iconObject);
                        iconObject.transform.position = cardIconObject.transform.position + new UnityEngine.Vector3(0, 0, -1.5f);
                        iconObject.transform.parent = icon.transform.parent;
                        iconObject.transform.localScale = icon.transform.localScale;
                        icon.gameObject.transform.parent = iconObject.transform;
                        icon.gameObject.transform.localPosition = UnityEngine.Vector3.zero;

                        // Only the placeholder's sprite is turned off, leaving the placeholder
                        // object active under the new icon.
                        UISprite sprite = cardIconObject.GetComponent<UISprite>();

                        if (sprite != null)
                            sprite.enabled = false;
                    }
                }
            }
        }
    }

    //! カードアイコン作成
    public void CreateCardIcon2()
    {
        // Reads the character for the current selectType, so this must run after a tap handler has
        // set it.
        Character chara = new Character();
        chara.CharaId = DataTutorial.SelectCharaIdList[selectType];
        
        // カードアイコンの生成
        string prefabName = PrefabName.SelectNewChara2.ToString();
        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            // 一旦オブジェクト作成して親のRootの位置に持ってくる
            GameObject cardIconObject = PartsRootDictionary[prefabName].GetUIParts("charaIcon").gameObject;

            MirabexBundleIconSprite icon = MirabexBundleIconSprite.CreateBundleIconParts("result_icon",
                    cardIconObject.transform.position + new UnityEngine.Vector3(0, 0, -1.5f),
                    UnityEngine.Vector3.one,
                    PartsRootDictionary[prefabName].transform.gameObject);

            // Unlike the first panel, the icon is created with no label text type and 10 as the
            // fourth argument.
            icon.SetIconFromCharacter(chara, MirabexBundleIconSprite.IconLabelTextType.None, null, 10, false);

            // The "new_icon" entries are removed in OffCharacterSelect2; without that, a second
            // visit to the confirm panel would throw on Add.
            iconPartsDictionary.Add("new_icon", icon);

            charaIconObject = new GameObject("new_icon_Root");
            iconPartsObjectDictionary.Add("new_icon", charaIconObject);
            // The root sits at -1 on z, and the icon is then moved to the root's origin, so the
            // icon ends at the -1 offset rather than the -1.5 it was created with.
            charaIconObject.transform.position = cardIconObject.transform.position + new UnityEngine.Vector3(0, 0, -1f);
            charaIconObject.transform.parent = icon.transform.parent;
            charaIconObject.transform.localScale = icon.transform.localScale;
            icon.gameObject.transform.parent = charaIconObject.transform;
            icon.gameObject.transform.localPosition = UnityEngine.Vector3.zero;
            // Here the whole placeholder is deactivated, whereas CreateCardIcon1 disables only its
            // sprite.
            cardIconObject.SetActive(false);
        }
    }

    //! キャラを変更
    private void ChangeCharacter(Action callbackCreateEnd = null)
    {
        {

            // Loads the card texture for the selected character asynchronously and applies it to
            // the confirm panel's "chara" sprite.
            Character chara = new Character();
            chara.CharaId = DataTutorial.SelectCharaIdList[selectType];

            GarbezaAssetBundleLoader loader = GarbezaAssetBundleLoader.GetBundleLoader();

            // Returning here skips callbackCreateEnd as well, so the caller's fade-in never runs.
            if (loader == null)
            {
                // 読み込みクラスがない場合終了。
                return;
            }

            // Every failure path returns before the sprite is touched and before prevTextureName
            // changes. The card already shown stays visible, and callbackCreateEnd is called only
            // when no handle was loaded.
            Action<string, AssetBundleHandle> callback = (string str, AssetBundleHandle handle) =>
            {
                string prefabName = PrefabName.SelectNewChara2.ToString();

                // 読み込みエラーチェック
                if (handle == null)
                {
                    // 読み込みに失敗したが、前のテクスチャを消してなかったので見られる。
                    if (callbackCreateEnd != null)
                    {
                        callbackCreateEnd.Invoke();
                    }
                    return;
                }

                //GarbezaAssetBundle を AssetBundle に直す
                AssetBundle assetBundle = handle.AssetBundle;

                if (assetBundle == null)
                {
                    // 読み込みに失敗したが、前のテクスチャを消してなかったので見られる。
                    return;
                }

                // The asset is loaded from the bundle by the same name the bundle was requested
                // under.
                Texture2D tex = assetBundle.Load(str) as Texture2D;

                if (tex == null)
                {
                    return;
                }

                GarbezaUIParts uiparts = PartsRootDictionary[prefabName].GetUIParts("chara");
                if (uiparts == null)
                {
                    return;
                }

                UISprite sprite = uiparts.GetComponent<UISprite>();
                if (sprite == null)
                {
                    return;
                }

                // Each load instantiates a new atlas and material from Resources, and the card
                // texture is set as that material's main texture.
                GameObject atlasInstance = Instantiate(Resources.Load("UI/Atlas/MirabexCardAtlas")) as GameObject;

                if (atlasInstance == null)
                {
                    return;
                }

                Material material = Instantiate(Resources.Load("UI/Atlas/MirabexCardAtlasMaterial")) as Material;

                if (material == null)
                {
                    return;
                }

                sprite.atlas = atlasInstance.GetComponent<UIAtlas>();
                sprite.atlas.spriteMaterial = material;
                sprite.atlas.spriteMaterial.mainTexture = tex;
        
                // The previous bundle is released only after the new texture is assigned; on the
                // first load prevTextureName is empty and nothing is removed.
                if (prevTextureName != string.Empty)
                {
                    //前回のテクスチャを破棄
                    loader.RemoveBundleData(prevTextureName);
                }
                
                prevTextureName = str;
            
                if (callbackCreateEnd != null)
                {
                    //作成終了時のコールバック
                    callbackCreateEnd.Invoke();
                }
            };

            // The bundle name comes from the character's resource id with every "C" replaced by
            // "card_", so an id of C001 would become card_001.
            string strName = Static.CharacterParamList.List[(CharaId)chara.CharaId].ResourceId().Replace("C", "card_");
            string dummyName = "card_00000";
            // If the character's bundle yields no handle, the fixed dummy bundle is requested
            // instead; if that also yields none, callback receives a null handle and runs the end
            // callback.
            loader.LoadBundleObject(strName, delegate(AssetBundleHandle handle)
            {
                if (handle == null)
                {
                    // キャラの取得データがなかったのでダミーを入れる
                    loader.LoadBundleObject(dummyName, delegate(AssetBundleHandle handle2)
                    {
                        callback(dummyName, handle2);
                    }, ".bytes");
                }
                else
                {
                    callback(strName, handle);
                }
            }, ".bytes");
        }
    }

    //! キャラクター選択オフ
    public void OffCharacterSelect2()
    {
        // キャラクター選択：オフ
        string prefabName = PrefabName.SelectNewChara2.ToString();
        // Hides both confirm-panel parts and tears down the icon built by CreateCardIcon2; the
        // loaded card texture and prevTextureName are left as they are.
        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            PartsRootDictionary[prefabName].SetActive(false);
        }

        // トップ：オフ
        prefabName = PrefabName.SelectNewChara2Top.ToString();
        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            PartsRootDictionary[prefabName].SetActive(false);
        }

        // アイコン破棄
        iconPartsDictionary.Remove("new_icon");
        iconPartsObjectDictionary.Remove("new_icon");
        if (charaIconObject != null)
        {
            GameObject.DestroyObject(charaIconObject);
        }
    }

    //! 新キャラ1をタップ
    public void TappedChara1Button(GameObject obj)
    {
        // オフ
        OffCharacterSelect();
        
        // Set before the fade so that ShowSelectNewCharacter2, run from the fade delegate, reads
        // the new slot.
        selectType = 1;

        // The confirm panel is built from the delegate given to FadeOut; the two other tap
        // handlers differ only in the slot number.
        UI.FadeOut(0.3f, Color.black, "FadeGUI", delegate
        {
            ShowSelectNewCharacter2();
        });
    }

    //! 新キャラ2をタップ
    public void TappedChara2Button(GameObject obj)
    {
        // オフ
        OffCharacterSelect();
        
        selectType = 2;

        UI.FadeOut(0.3f, Color.black, "FadeGUI", delegate
        {
            ShowSelectNewCharacter2();
        });
    }

    //! 新キャラ3をタップ
    public void TappedChara3Button(GameObject obj)
    {
        // オフ
        OffCharacterSelect();

        selectType = 3;

        UI.FadeOut(0.3f, Color.black, "FadeGUI", delegate
        {
            ShowSelectNewCharacter2();
        });
    }

    //! 汎用OK
    public void TappedSelectCharacterOK(GameObject obj)
    {
        // 背景：オフ
        string prefabName = AttachedPrefabName.HomeBg.ToString();
        // The background is hidden only if the scene config registered it under HomeBg.
        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            PartsRootDictionary[prefabName].SetActive(false);
        }

        // Without a NetworkManager the tap only hides the background and nothing else happens.
        if (Toolbox.NetworkManager)
        {
            // フェード
            UI.FadeOut(0.2f, Color.black, "FadeGUI", delegate
            {
                // オフ
                OffCharacterSelect2();

                //通信して、チュートリアル設定リクエストをおくる。
                Toolbox.NetworkManager.Setup(NetworkManager.Type.TutorialSetting, true);

                //POSTパラメータ
                Toolbox.NetworkManager.SetParam_TutorialSetting(UserStatus.UserName, selectType);

                //通信を開始する。
                Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode code)
                {
                    // Only Success is handled; any other end code falls to default, which does
                    // nothing here.
                    switch (code)
                    {
                        case NetworkTaskBase.EndCode.Success:
                            //チュートリアル再生用ラベル作成 & コールバック
                            GameObject labelObject = GameObject.Find("ScrollLabelRoot");

                            // ラベルスクロールオブジェクト生成
                            if (labelObject == null)
                            {
                                GameObject panel = Toolbox.UIManager.GetPanel("GUI");

                                if (panel != null)
                                {
                                    GameObject prefab = Resources.Load("Story/ScrollLabelRoot") as GameObject;

                                    // 生成と親登録
                                    GameObject obj2 = GarbezaUIUtility.AddChild(panel, prefab);
                                    // Naming the instance lets the Find above locate it later.
                                    obj2.name = "ScrollLabelRoot";

                                    Garbeza2DScrollTextList scroll = obj2.GetComponent<Garbeza2DScrollTextList>();

                                    //チュートリアル進行を先に進めておく。
                                    UserStatus.LocalTutorialProgress = 6;
                                    
                                    //スクロール終了のコールバックを入れておく
                                    scroll.ScrollEnd = delegate()
                                    {
                                        //将来への保険として、仮のクエストIDを入れる
                                        UserStatus.SelectQuestId = QuestId.TUTORIAL_00;
                                        // The quest id and chapter are stored before the
                                        // QuestStart request reads SelectQuestId.
                                        UserStatus.SelectQuestChapterId = 99;

                                        // Called before the quest request; its return value is not
                                        // used here.
                                        DataConverter.GetInstance().GetPlayerCharacter();


                                        bool IsNpc = false;
                                        int nQuestId = (int)UserStatus.SelectQuestId;

                                        // Second request: QuestStart with IsNpc false, the stored
                                        // quest id and 0 as the third argument.
                                        Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestStart, true);
                                        Toolbox.NetworkManager.SetParam_QuestStart(IsNpc, nQuestId, 0);
                                        Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(delegate(NetworkTaskBase.EndCode code2)
                                        {
                                            switch (code2)
                                            {
                                                case NetworkTaskBase.EndCode.Success:
                                                    // On success the scroll label is destroyed before
                                                    // MoveTutorialBattle tears down the screen's parts.
                                                    GarbezaUIUtility.SafeDestroy(obj2);

                                                    MoveTutorialBattle();
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }));
                                    };
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }));
            });
        }
    }

    //! 汎用CANCEL
    public void TappedSelectCharacterNG(GameObject obj)
    {
        // フェード
        UI.FadeOut(0.2f, Color.black, "FadeGUI", delegate
        {
            // オフ
            OffCharacterSelect2();

            // Rebuilds the first panel's labels and delegates; the icons from CreateCardIcon1 were
            // never removed, so they are shown again unchanged.
            ShowCharacterSelect();

            UI.FadeIn(0.2f, Color.black, "FadeGUI");
        });
    }

    //バトルシーンへの遷移
    public void MoveTutorialBattle()
    {
        // Tears down icons and parts, sets the quest id again, then changes to the "Battle" scene.
        DestroyUIPrefabInstance();
    	//! クエストIDを入れておく
        UserStatus.SelectQuestId = QuestId.TUTORIAL_00;
        Toolbox.SceneManager.ChangeScene("Battle");
    }
}
