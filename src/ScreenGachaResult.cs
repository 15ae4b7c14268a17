/*
 * Runs the gacha result screen. It builds the UI part roots, lays out up to ten face-down result
 * cards, and reveals them one at a time by chaining sprite-animation finish callbacks through
 * NextCard, using the shared cardNum index. A card flagged as a new collection gets a flip, a
 * white fade, a card texture swapped in from an asset bundle, and a full-screen get effect that
 * waits for a single tap before the chain continues. After the last card, SetGachaResultButton
 * either shows the return button or first plays a flash and a bonus popup whose button runs it
 * again. PartsRootDictionary, keyed by prefab or attached-object name, is the state every step
 * reads, and DestroyUIPrefabInstance tears it down before the screen is left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Mirabex.Data;

public class ScreenGachaResult : ScreenControllerBase
{
    private const string SCREEN_NAME = "ScreenGachaResult";


    public enum PrefabName
    {
        GachaResult,					//ガチャ結果アイコン群
        GachaResultButton,              //ボタン領域
        ResultGet,						//new獲得演出
		TapBlocker,						//タップブロッカー
    }

    public enum AttachedPrefabName
    {
        HomeBg,                         //画面背景必要アイコン　　　背景
        HomeTitle,						//画面背景必要アイコン　　　タイトル
    }

    /// <summary>
    /// Keys are PrefabName names from CreateUIPrefabInstance and CreateNewEffect, plus the objLists
    /// keys from SetScreenAttachedPrefabsPartsRoot.
    /// </summary>
    private Dictionary<String, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();									//UIパーツルート

    /// <summary>
    /// Filled by SetPrefabInitParams. Its keys decide which prefabs CreateUIPrefabInstance builds,
    /// and CreateNewEffect reads the ResultGet entry again later for each new card.
    /// </summary>
    private Dictionary<PrefabName,Dictionary<String, float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();						//UIパーツルートPrefab初期化パラメータリスト

    /// <summary>
    /// Index into GachaInfo.GachaResultList of the card being revealed. Slot names are one-based,
    /// so result 0 uses ResultIcon1. SetGachaResult resets it, and it advances only after that
    /// card's icon is created.
    /// </summary>
    private int cardNum;                                                                                                                                    //カードの枚数

    /// <summary>
    /// Created for each new-card reveal and set back to null once the BGM is restored in the
    /// ResultGet finish callback.
    /// </summary>
    MusicVolumeFader musicFader;																															//フェーダー
    private MirabexCommonMessageBox messageBox;                                                                                                             //おまけ演出メッセージ

    //カード・おまけ演出で使用するスプライト
    private Dictionary<String, MirabexBundleIconSprite> iconPartsDictionary;
    /// <summary>
    /// Keys are result_icon plus the one-based slot number, so each card index can be added only
    /// once until SetPartsIconInitialize recreates the dictionaries; Dictionary.Add throws on a
    /// repeated key.
    /// </summary>
    private Dictionary<String, GameObject> iconPartsObjectDictionary;


    /// <summary>
    /// Name of the card bundle last applied to the ResultGet animation; ChangeCharacter removes
    /// that bundle after applying the next one. Empty means nothing has been applied yet.
    /// </summary>
    private string prevTextureName = string.Empty;//前回リソースのロード状態を保持

    public ScreenGachaResult()
    {}

    /// <summary>
    /// Uses Dictionary.Add, so a second call throws on the duplicate keys unless
    /// DestroyUIPrefabInstance has first replaced PartsRootInitInfo.
    /// </summary>
    public  void SetPrefabInitParams()
    {
        PartsRootInitInfo.Add(PrefabName.GachaResult, new Dictionary<string, float>() { { "loop", 0.0f }, { "isClear", 0.0f }, { "startFrame", -1.0f }, { "endFrame", -1.0f } });

        PartsRootInitInfo.Add(PrefabName.GachaResultButton, new Dictionary<string, float>() { });

        PartsRootInitInfo.Add(PrefabName.ResultGet, new Dictionary<string, float>() { { "loop", 1.0f }, { "isClear", 0.0f }, { "startFrame", -1.0f }, { "endFrame", -1.0f },{ "depth" , 1.0f } });

		PartsRootInitInfo.Add(PrefabName.TapBlocker, new Dictionary<string, float>() { { "depth" , 1.0f } });


    }

    /// <summary>
    /// Order matters: the part roots must exist before the top-menu and result setup look them up,
    /// and the icon dictionaries must exist before any card icon is created or destroyed.
    /// </summary>
    public override bool FuncInitialize()
    {
		//画面スライドアニメから呼ばれるようにfalseを指定
		m_isAutoSlideIn = false;
		Toolbox.ScreenSlideManager.IsStartingInit = false;

        CreateUIPrefabInstance();
        SetScreenAttachedPrefabsPartsRoot();
        SetPartsIconInitialize();
        SetGlobalMenuDelegate();
        SetActiveGlobalMenu(false);
        SetTopMenuSwitchButtonVisible();
        SetTopMenuButtonText();
        ResetTopMenuBackButton();
        SetGachaResult();

        return true;
    }


    /// <summary>
    /// Prefab化されているUIパーツ群の構築を行います
    /// </summary>
    public void CreateUIPrefabInstance()
    {
        SetPrefabInitParams();

        PrefabName[] temp = PartsRootInitInfo.Keys.ToArray<PrefabName>();

        // The enum name is passed as the prefab name, and later lookups use that same string as
        // the PartsRootDictionary key.
        for (int i = 0; i < temp.Length; i++)
        {
            PrefabName desiredPrefabName = temp[i];
            string prefabName = desiredPrefabName.ToString();

            // パーツ要素生成
            MirabexUIUtility.CreateUIPrefabInstance(
                prefabName
                , PartsRootInitInfo[desiredPrefabName]
                , PartsRootDictionary
                , false                               // 親画面標準のデプス値を有効にするか
                );
        }
    }

    /// <summary>
    /// Also set as the global menu's ButtonTappedDelegate and called from TappedTopMenuBackButton.
    /// Both icon dictionaries must already exist, which SetPartsIconInitialize guarantees once
    /// FuncInitialize has run.
    /// </summary>
    public void DestroyUIPrefabInstance()
    {
        iconPartsObjectDictionary.Clear();
        iconPartsDictionary.Clear();

        foreach (var content in PartsRootDictionary)
        {
            var item = content.Value;
            item.DestroyUIObject();
        }

        // 参照解放
        PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        // Once PartsRootInitInfo is replaced, CreateNewEffect would find no ResultGet parameters
        // until SetPrefabInitParams runs again.
        PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

    }

    public void SetPartsIconInitialize()
    {
        iconPartsDictionary = new Dictionary<string, MirabexBundleIconSprite>();
        iconPartsObjectDictionary = new Dictionary<string, GameObject>();
        
    }
    //Screen配下に置いたPrefabのルートをスクリプト上で使用できるように設定
    public void SetScreenAttachedPrefabsPartsRoot()
    {
        // The screen object is found by name. If it or its GarbezaSceneConfig is missing, nothing
        // is registered and the HomeTitle-based top-menu methods do nothing.
        var refObject = GameObject.Find(SCREEN_NAME + "_screen");
        if (refObject != null)
        {
            var garbezaSceneConfig = refObject.GetComponent<GarbezaSceneConfig>();
            if (garbezaSceneConfig != null)
            {
                foreach (var item in garbezaSceneConfig.objLists)
                {
                    var partsRootTransform = GarbezaUIUtility.FindChildRecursively(item.Value.transform, "PartsRoot");
                    if (partsRootTransform != null)
                    {
                        var partsRootManager = partsRootTransform.GetComponent<MirabexUIPartsRootManager>();
                        if (partsRootManager != null)
                        {
                            partsRootManager.StartUpInit(true);
                            // The top-menu methods expect these keys to match AttachedPrefabName
                            // names such as HomeTitle. A key equal to a prefab name that is
                            // already registered would make Add throw.
                            PartsRootDictionary.Add(item.Key, partsRootManager);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Registers teardown with the global menu and shows the menu. FuncInitialize then disables the
    /// menu buttons until the results finish.
    /// </summary>
    public void SetGlobalMenuDelegate()
    {
        var globalMenuFactory = GlobalMenuFactory.instance;
        if (globalMenuFactory != null)
        {
            globalMenuFactory.ButtonTappedDelegate = DestroyUIPrefabInstance;
            globalMenuFactory.ShowGlobalMenu();
        }
    }

    public void ShowGlobalMenu()
    {
        var globalMenuFactory = GlobalMenuFactory.instance;
        if (globalMenuFactory != null)
        {
            globalMenuFactory.ShowGlobalMenu();
        }
    }

    public void HideGlobalMenu()
    {
        var globalMenuFactory = GlobalMenuFactory.instance;
        if (globalMenuFactory != null)
        {
            globalMenuFactory.HideGlobalMenu();
        }
    }

    public void SetActiveGlobalMenu(bool active)
    {
        var globalMenuFactory = GlobalMenuFactory.instance;
        if (globalMenuFactory != null)
        {
            globalMenuFactory.SetButtonActive(active);
        }
    }

    /// <summary>
    /// Lays out slots ResultIcon1 to ResultIcon10 and starts the reveal chain. For example, with
    /// three results, slots 1 to 3 are shown paused on frames 0 to 40 with their card backs set,
    /// and slots 4 to 10 are hidden.
    /// </summary>
    public void SetGachaResult()
    {
        var prefabName = PrefabName.GachaResult.ToString();

        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            //親を表示
            PartsRootDictionary[prefabName].SetActive(true);


			// Fixed slot count; this loop gives no slot to results beyond the tenth.
			int iconMax = 10;

            //子のアニメ設定
			for (int i = 0; i < iconMax; i++)
            {
                //表示させないすべてのアイコンを非表示にしておく
				if (i < Mirabex.Data.GachaInfo.GachaResultList.Length)
				{
					string resultIconName = "ResultIcon" + (i + 1);

                    //アイコンのアニメーション開始前の状態を作る
					PartsRootDictionary[prefabName].SetActiveSpecifiedObject(resultIconName, true);
                    // Each slot is paused here, so only the slot that the chain explicitly plays
                    // runs its intro.
                    PartsRootDictionary[prefabName].SetSpriteAnimationFrameRange(resultIconName, 0.0f, 40.0f, false);
					PartsRootDictionary[prefabName].SetSpriteAnimationLoopNum(resultIconName, 1);
                    PartsRootDictionary[prefabName].GetUIParts(resultIconName).SsAnim.Pause();

                    //SetCardSprite
                    string cardSpriteName = "card_S_" + GetCardResourceNumber(Mirabex.Data.GachaInfo.GachaResultList[i].GetCharacter).ToString("00");
                    SpriteStudioAnimUtility.SetSSUVRect(PartsRootDictionary[prefabName].GetUIParts(resultIconName).SsAnim.GetPart("card"),cardSpriteName, true);

                }
				else
				{
					PartsRootDictionary[prefabName].SetActiveSpecifiedObject("ResultIcon" + (i + 1), false);
				}
            }

			//最初のカード再生アニメを登録しておく
			PartsRootDictionary[prefabName].SetSpriteAnimationFinishCallBack("ResultIcon1", NextCard);
            //1枚目のカードアニメスタート
			PartsRootDictionary[prefabName].GetUIParts("ResultIcon1").SsAnim.Play();

        }
        // Reset here so the first NextCard callback, fired when slot 1's intro ends, reveals
        // result 0.
        cardNum = 0;
    }

	/// <summary>
	/// キャラクターからReourceの番号を圧縮して取得する
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	private int GetCardResourceNumber(Character chara)
    {
		if (chara.getCharacterParam().RarityId >= RarityId.Rp)
		{
			return 2;
		}
		else if (chara.AttackBonusPoint > 0 || chara.SpeedBonusPoint > 0 || chara.HitPointBonusPoint > 0)
		{
			return 1;
		}
		else
		{
			return 3;
		}
    }


	/// <summary>
	/// Rebuilds the ResultGet effect for each new card, destroying and unregistering any earlier
	/// instance first so the dictionary never keeps a stale root. It needs the ResultGet entry in
	/// PartsRootInitInfo.
	/// </summary>
	private void CreateNewEffect()
	{
		//残っていたら削除しておく
		var prefabName = PrefabName.ResultGet.ToString();
		if (PartsRootDictionary.ContainsKey(prefabName))
		{
			//前回のリソースは解放
			PartsRootDictionary[prefabName].DestroyUIObject();
			PartsRootDictionary.Remove(prefabName);
		}

		// パーツ要素生成
		MirabexUIUtility.CreateUIPrefabInstance(
			prefabName
			, PartsRootInitInfo[PrefabName.ResultGet]
			, PartsRootDictionary
			, false                               // 親画面標準のデプス値を有効にするか
			);
	}
	/// <summary>
	/// Finish callback of a slot's intro; it reveals result cardNum and decides how the chain
	/// continues. A new-collection card pauses the chain until OnTouchNewCard advances it, while a
	/// known card advances as soon as its reveal animation ends.
	/// </summary>
	private void NextCard(SsSprite sprite)
	{
		var prefabName = PrefabName.GachaResult.ToString();
		if (PartsRootDictionary.ContainsKey(prefabName))
		{
			//サウンド
			string resultIconName = "ResultIcon" + (cardNum + 1);

			if (Mirabex.Data.GachaInfo.GachaResultList[cardNum].IsNewCollection)
			{
				MenuAudioManager.Play(MenuAudioManager.MenuSE.Get);

				//newキャラの場合は、演出を再生する
				//カードをアニメーションでひっくり返す
				PartsRootDictionary[prefabName].SetSpriteAnimationFrameRange(resultIconName, 75.0f, 160.0f, true);
				PartsRootDictionary[prefabName].GetUIParts(resultIconName).SsAnim.Play();

				//アニメーション終了時に獲得演出を開始する
				PartsRootDictionary[prefabName].SetSpriteAnimationFinishCallBack(resultIconName,
					(spData2 =>
						{
							//new獲得演出を表示
							CreateNewEffect();

							var prefabName2 = PrefabName.ResultGet.ToString();

							if (PartsRootDictionary.ContainsKey(prefabName2))
							{
								// cardNum still points at this card, because advancing waits for
								// the tap in OnTouchNewCard.
								var charaId = Mirabex.Data.GachaInfo.GachaResultList[cardNum].GetCharacter.CharaId;
								var rarityid = (int)Static.CharacterParamList.List[(CharaId)charaId].RarityId;                          //レア度
								// RareStar1 to RareStar6 are shown only while their zero-based
								// index is below the rarity's integer value; a value of 3 shows
								// stars 1 to 3 and hides stars 4 to 6. Missing star parts are
								// skipped.
								for (int i = 0; i < 6; i++)
								{
									var starActive = PartsRootDictionary[prefabName2].GetUIParts("RareStar" + (i + 1).ToString());
									if (starActive != null)
									{
										starActive.gameObject.SetActive(i < rarityid);
									}
								}
								PartsRootDictionary[prefabName2].SetChildText("CharaName", Static.CharacterParamList.List[(CharaId)charaId].CharaName);

								// The white fade-out covers the texture swap. The effect is made
								// visible only inside ChangeCharacter's completion callback, which
								// also fades back in.
								Toolbox.UIManager.FadeOut(0.2f, Color.white, "FadeGUI", ()=>{

									HideGlobalMenu();

									//BGM抑える
									musicFader = gameObject.AddComponent<MusicVolumeFader>();
									musicFader.FadeMusicTrigger(Toolbox.AudioManager.volumeMusic, 0.2f, 0.5);

									//SEでNewキャラ登場再生
									MenuAudioManager.Play(MenuAudioManager.MenuSE.NewCharacter);

									//カードの絵を差し替える
									ChangeCharacter(Mirabex.Data.GachaInfo.GachaResultList[cardNum].GetCharacter
									, () => {
										Toolbox.UIManager.FadeIn(0.2f, Color.white, "FadeGUI");

										PartsRootDictionary[prefabName2].SetActive(true);

										PartsRootDictionary[prefabName2].PlaySpriteAnimation("ResultGet", false);
										PartsRootDictionary[prefabName2].SetSpriteAnimationFinishCallBack("ResultGet", (spData3 =>
										{
											//BGM戻す
											musicFader.FadeReturn(-1);
											musicFader = null;

											// The tap handler is attached only after the get
											// effect has finished playing, so taps during the
											// effect do not advance the chain.
											Gesture.onMultiTapE += new Gesture.MultiTapHandler(OnTouchNewCard);
										}));
									});


								});

								
							}

							//演出終了後は、表示を戻す
							var iconParts = PartsRootDictionary[prefabName].GetUIParts(resultIconName);
							if (iconParts != null)
							{
								var effect1 = iconParts.SsAnim.GetPart("eff1");
								if (effect1 != null)
								{
									effect1.SetPartsFixedHide(false);
								}
								var effect2 = iconParts.SsAnim.GetPart("eff2");
								if (effect2 != null)
								{
									effect2.SetPartsFixedHide(false);
								}
							}


						}));

			}
			else
			{
				MenuAudioManager.Play(MenuAudioManager.MenuSE.Get);

				//既存はアニメーションのみ表示させる
				PartsRootDictionary[prefabName].SetActive(true);
				// Known cards play only frames 40 to 62 and skip the flip and the get effect.
				PartsRootDictionary[prefabName].SetSpriteAnimationFrameRange(resultIconName, 40.0f, 62.0f, true);
				PartsRootDictionary[prefabName].GetUIParts(resultIconName).SsAnim.Play();
				PartsRootDictionary[prefabName].SetSpriteAnimationFinishCallBack(resultIconName,
					(spData2 =>
					{
						// The icon is placed before cardNum advances, so it uses this card's
						// index.
						CreateCardIcon(cardNum);
						//次を再生するアニメがあるかどうか
						cardNum += 1;
						if (cardNum < Mirabex.Data.GachaInfo.GachaResultList.Length)
						{
							// After the increment, the callback is re-registered on the next card's
							// slot, ResultIcon(cardNum + 1), and that slot is played.
							PartsRootDictionary[prefabName].SetSpriteAnimationFinishCallBack("ResultIcon" + (cardNum + 1), NextCard);
							PartsRootDictionary[prefabName].GetUIParts("ResultIcon" + (cardNum + 1)).SsAnim.Play();
						}
						else
						{
							// After the last result, the button area or the bonus sequence
							// follows.
							StartCoroutine(SetGachaResultButton());
						}
					}));
			}

		}
	}

	/// <summary>
	/// Single-tap handler attached after a new card's get effect. It repeats the known-card advance
	/// step and then detaches itself. A tap with a count above one returns before detaching, so the
	/// handler stays subscribed for the next tap.
	/// </summary>
	public void OnTouchNewCard(Tap tap)
	{
		if (tap.count > 1) { return; }

		var prefabName = PrefabName.GachaResult.ToString();
		var prefabName2 = PrefabName.ResultGet.ToString();
		if (PartsRootDictionary.ContainsKey(prefabName) && PartsRootDictionary.ContainsKey(prefabName2))
		{
			ShowGlobalMenu();

			//演出を非表示にして、終了処理。
			PartsRootDictionary[prefabName2].SetActive(false);

			CreateCardIcon(cardNum);
			//次を再生するアニメがあるかどうか
			cardNum += 1;
			if (cardNum < Mirabex.Data.GachaInfo.GachaResultList.Length)
			{
				PartsRootDictionary[prefabName].SetSpriteAnimationFinishCallBack("ResultIcon" + (cardNum + 1), NextCard);
				PartsRootDictionary[prefabName].GetUIParts("ResultIcon" + (cardNum + 1)).SsAnim.Play();
			}
			else
			{
				StartCoroutine(SetGachaResultButton());
			}

			Gesture.onMultiTapE -= OnTouchNewCard;
		}
	}

	/// <summary>
	/// Places a character icon 1.5 units in front of slot iconNum+1 and wraps it in an empty root
	/// at the same position. The icon then sits at the root's origin, and the root takes the
	/// sprite's original parent and scale.
	/// </summary>
	public void CreateCardIcon(int iconNum)
    {
        var prefabName = PrefabName.GachaResult.ToString();
        if (PartsRootDictionary.ContainsKey(prefabName))
        {
            //ガチャカードを配置
			var resultList = Mirabex.Data.GachaInfo.GachaResultList;
			var resultIconObject = PartsRootDictionary[prefabName].GetUIParts("ResultIcon" + (iconNum + 1)).gameObject;
			var iconName = "result_icon" + (iconNum + 1);
			var iconSprite = MirabexBundleIconSprite.CreateBundleIconParts(iconName, resultIconObject.transform.position + new Vector3(0f, 0f, -1.5f), Vector3.one, PartsRootDictionary[prefabName].transform.gameObject);
			iconSprite.SetIconFromCharacter(resultList[iconNum].GetCharacter, MirabexBundleIconSprite.IconLabelTextType.Lv, null, 0, false);
			iconPartsDictionary.Add(iconName, iconSprite);

			var iconRoot = new GameObject(iconName + "_Root");
			iconPartsObjectDictionary.Add(iconName, iconRoot);
			iconRoot.transform.position = resultIconObject.transform.position + new Vector3(0f, 0f, -1.5f);
			iconRoot.transform.parent = iconSprite.transform.parent;
			iconRoot.transform.localScale = iconSprite.transform.localScale;
			iconSprite.gameObject.transform.parent = iconRoot.transform;
			iconSprite.gameObject.transform.localPosition = Vector3.zero;

			//スプライトの中の表示テキストを描画順を調整して表示
			var iconTextObject = iconSprite.gameObject.transform.FindChild("iconlabel").gameObject;
            var textureParts = iconTextObject.GetComponent<GarbezaUIParts>();
            textureParts.UseSpecialRenderQueue = true;
            textureParts.SpecialRenderQueue = 1;
        }

    }
    /// <summary>
    /// Loads the character's card bundle, applies its texture to the ResultGet animation, then
    /// calls callbackCreateEnd. If no bundle loader exists, it returns at once without calling
    /// callbackCreateEnd, so the fade-in and get effect in NextCard do not run.
    /// </summary>
    private void ChangeCharacter(Character changeCharacter, Action callbackCreateEnd = null)
    {
        var bundleLoader = GarbezaAssetBundleLoader.GetBundleLoader();
        if (bundleLoader == null)
        {
            return;
        }

        Action<string, AssetBundleHandle> callback = (str, handle) =>
        {
            var prefabName = PrefabName.ResultGet.ToString();

            // コールバック処理
            Texture2D tex2D = null;
            // On any early return here, callbackCreateEnd is still called.
            if (handle == null)
            {
                if (callbackCreateEnd != null) { callbackCreateEnd(); }
                return;
            }

            var bundle = handle.AssetBundle;
            if (bundle == null)
            {
                if (callbackCreateEnd != null) { callbackCreateEnd(); }
                return;
            }

            // バンドルから指定したアセット名に該当するテクスチャを抽出する
            tex2D = bundle.Load(str) as Texture2D;
            if (tex2D == null)
            {
                if (callbackCreateEnd != null) { callbackCreateEnd(); }
                return;
            }

            // SSAの取得
            var iconParts = PartsRootDictionary[prefabName].GetUIParts("ResultGet");
            if (iconParts == null)
            {
                if (callbackCreateEnd != null) { callbackCreateEnd(); }
                return;
            }

            SpriteStudioAnimUtility.SetSSAnimTexture2D(iconParts.SsAnim, tex2D, "MirabexCardAtlasTexture");

            //前回のテクスチャを解放
            if (prevTextureName != string.Empty)
            {
                bundleLoader.RemoveBundleData(prevTextureName);
            }
            prevTextureName = str;
            //破棄処理が終わったらコールバック呼ぶ
            if (callbackCreateEnd != null)
            {
                callbackCreateEnd();
            }


        };

        // For example, a resource id C00012 becomes card_00012, and the texture inside the bundle
        // is loaded under that same name.
        var strName = Static.CharacterParamList.List[(CharaId)changeCharacter.CharaId].ResourceId().Replace("C", "card_");
        var dummyName = "card_00000";


        bundleLoader.LoadBundleObject(
                strName,
                (AssetBundleHandle handle) =>
                {
                    if (handle == null)          // キャラがダウンロードできなかった場合は、コンプリート画面用のダミーカードを表示
                    {
                        bundleLoader.LoadBundleObject(
                            dummyName,
                            (AssetBundleHandle handle2) =>
                            {
                                // The fallback result also goes through callback, so a failed
                                // dummy load still ends with callbackCreateEnd.
                                callback(dummyName, handle2);
                            }, ".bytes");
                    }
                    else
                    {
                        callback(strName, handle);
                    }
                }, ".bytes");


    }

    /// <summary>
    /// ガチャ結果にボタン領域を設定する
    /// </summary>
    public IEnumerator SetGachaResultButton()
    {
        // With a bonus present, this first pass plays the flash and the popup. TappedPopupButton
        // then restarts the method, which takes this branch once OmakeIsExist has been cleared.
        if (!Mirabex.Data.GachaInfo.OmakeIsExist)
		{
			//ボタン領域を設定
			var targetScreenName = PrefabName.GachaResultButton.ToString();
			if (PartsRootDictionary.ContainsKey(targetScreenName))
			{
				PartsRootDictionary[targetScreenName].SetActive(true);
				PartsRootDictionary[targetScreenName].SetChildTextId("UILabel", "lbl_btn_0010");

				//設定ボタンにデリゲート設定
				var button = PartsRootDictionary[targetScreenName].GetButtonComponent("CommonButtonParts");
				// This button and the title back button both lead to TappedTopMenuBackButton,
				// which tears down the screen and returns to ScreenGacha.
				button.OnTapDelegate = TappedTopMenuBackButton;
			}

			SetTopMenuBackButton();

			//もとに戻るボタンを表示
			SetActiveGlobalMenu(true);
		}
		else
		{
			//少し画面を見せてから演出を流す
			yield return new WaitForSeconds(0.5f);
			Color flashColor = new Color32(255, 255, 200, 255);
			// Nested fades form the flash: out for 0.05s, in for 0.1s, out for 0.05s, in for 0.1s,
			// then a 1.0s fade out that ends with the popup. Each step starts in the previous
			// step's completion callback.
			Toolbox.UIManager.FadeOut(0.05f, flashColor, "FadeGUI", () =>
			{
				Toolbox.UIManager.FadeIn(0.1f, flashColor, "FadeGUI", () =>
				{
					Toolbox.UIManager.FadeOut(0.05f, flashColor, "FadeGUI", () =>
					{
						Toolbox.UIManager.FadeIn(0.1f, flashColor, "FadeGUI", () =>
						{
							Toolbox.UIManager.FadeOut(1.0f, flashColor, "FadeGUI", () =>
							{
								//おまけ演出再生
								var title = GachaInfo.OmakePopupTitle;
								var text = GachaInfo.OmakePopupText;
								var button = Toolbox.SystemText.Get("lbl_btn_0010");

								Action<GameObject, MirabexCommonMessageBox> callback = TappedPopupButton;

								CreateOmakePopup(title, text, button, callback);

								//表示したら再度見せないようにしておく
								GachaInfo.OmakeIsExist = false;

								Toolbox.UIManager.FadeIn(0.2f, flashColor, "FadeGUI");	//フェイドを戻す


							});

							
						});
					});
				});
			});
		}
    }

    //上部メニュー
    public void SetTopMenuSwitchButtonVisible()
    {
        var targetScreenName = AttachedPrefabName.HomeTitle.ToString();
        if (this.PartsRootDictionary.ContainsKey(targetScreenName))
        {
            // アクティブ状態
            this.PartsRootDictionary[targetScreenName].SetActiveSpecifiedObject("SystemButton", false);
            this.PartsRootDictionary[targetScreenName].SetActiveSpecifiedObject("SystemButtonBg", false);
        }
    }

    public void SetTopMenuButtonText()
    {
        var targetScreenName = AttachedPrefabName.HomeTitle.ToString();
        if (this.PartsRootDictionary.ContainsKey(targetScreenName))
        {
            // ボタンのテキスト
            this.PartsRootDictionary[targetScreenName].SetChildTextId("TitleText", "lbl_gacha_0010");
        }
    }

    public void SetTopMenuBackButton()
    {
        var targetScreenName = AttachedPrefabName.HomeTitle.ToString();
        if (this.PartsRootDictionary.ContainsKey(targetScreenName))
        {
            // ボタンのテキスト
            var backButton = this.PartsRootDictionary[targetScreenName].GetButtonComponent("BackButton");
            if (backButton != null)
            {
                backButton.OnTapDelegate = TappedTopMenuBackButton;
            }
        }
    }

    /// <summary>
    /// Removes the back button's handler until SetGachaResultButton assigns it again through
    /// SetTopMenuBackButton.
    /// </summary>
    public void ResetTopMenuBackButton()
    {
        var targetScreenName = AttachedPrefabName.HomeTitle.ToString();
        if (this.PartsRootDictionary.ContainsKey(targetScreenName))
        {
            // ボタンのテキスト
            var backButton = this.PartsRootDictionary[targetScreenName].GetButtonComponent("BackButton");
            if (backButton != null)
            {
                backButton.OnTapDelegate = null;
            }
        }
    }

    /// <summary>
    /// Teardown runs before the screen change is requested.
    /// </summary>
    public void TappedTopMenuBackButton(GameObject gameObject)
    {
        DestroyUIPrefabInstance();
        Toolbox.UIManager.SetNextScreen("ScreenGacha", null, null, false, false);
    }

    //おまけ演出

    public void CreateOmakePopup(string popupTitleText, string popupMessageText, string popupButtonText, Action<GameObject, MirabexCommonMessageBox> callback = null)
    {
        // The popup goes on the FrontGUI panel with a single button whose tap runs the given
        // callback, and the tap blocker is enabled while it is open.
        messageBox = MirabexCommonMessageBox.CreateCommonMessageBox(
            "Popup"
            , Toolbox.UIManager.GetPanel("FrontGUI", false));
        messageBox.SetMessageBoxMessageFromText(popupMessageText);
        messageBox.SetMessageBoxTitleFromText(popupTitleText);

        var autoGenerateSettings = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
        var defaultOkButton = new MirabexCommonMessageBox.MirabexMessageButtonState()
        {
            buttonText = popupButtonText,
            buttonTap = callback,
        };
        autoGenerateSettings.Add(defaultOkButton);
        messageBox.SetMessageBoxButtonFromText(autoGenerateSettings.ToArray());

        // ポップアップをクリック不可に
        EnableScreenBlocker(true);

        UI.AddObject("FrontGUI", messageBox.gameObject, true, true);
    }

	/// <summary>
	/// Toggles the TapBlocker part root; it does nothing if that root was not created.
	/// </summary>
	public void EnableScreenBlocker( bool enable )
	{
		var targetScreenName = PrefabName.TapBlocker.ToString();
		if ( this.PartsRootDictionary.ContainsKey( targetScreenName ) )
		{
			this.PartsRootDictionary[ targetScreenName ].SetActive( enable );
		}
	}

	/// <summary>
	/// Ignores its arguments and closes the popup held in messageBox. It then re-runs
	/// SetGachaResultButton, which now shows the return button because OmakeIsExist was cleared.
	/// </summary>
	private void TappedPopupButton(GameObject obj, MirabexCommonMessageBox msg)
    {
        if (messageBox != null)
        {
            UnityEngine.Object.DestroyObject(messageBox.gameObject);
        }
        // ポップアップを閉じたらクリック可に
        EnableScreenBlocker(false);

        StartCoroutine(SetGachaResultButton());
    }
}
