/*
 * Static helpers for the UI layer. CreateUIPrefabInstance places prefab instances on a panel
 * chosen from a depth value and registers their parts-root managers in a caller-owned dictionary.
 * CreateErrorMessage decides which system message box to show from version and maintenance state,
 * then builds it through CreateErrorMessageBoxSystemID and CreateErrorMessageBox and adds a
 * screen-sized tap blocker behind it. The fade helpers reuse one fader child per panel, creating
 * it on first use. The remaining helpers swap a card icon texture onto a sprite part, pull digits
 * out of names, and open external pages.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using static Mirabex.Data;
using UnityEngine;

// iBa(i)raki(us) UIのユーティリティクラスを定義
public static class MirabexUIUtility {
	//Public Method

	// SSファイルからUIパーツを読み込みインスタンスを生成
	// Create instance game object from ss file 
	public static void CreateUIPrefabInstance(string prefabName, Dictionary<string,float> spriteInfo, Dictionary<string, MirabexUIPartsRootManager> UIPartsRootDictionary, bool isShow = false)
	{
		// リソースフォルダからUIパーツをLOAD
		// prefabを取得して、指定したレイヤーのパネルにインスタンス化
		// get prefab and instance GameObject , added layer
		var prefabObj = Resources.Load("UI/PartsPrefabs/"+prefabName) as GameObject;
		if (prefabObj != null)
		{
			// NGUI Panel Get string layer
			var layer = string.Empty;
			// Depth picks the panel prefix: 50 or more gives "System", 1.5 up to 50 gives "Top",
			// and 0.5 up to 1.5 gives "Front". -50 or less gives "Back". Anything in between, or
			// no depth key at all, leaves the prefix empty, so 2.0 yields "TopGUI" and 0 yields
			// just "GUI".
			if(spriteInfo.ContainsKey("depth"))
			{
				if(50.0f <= spriteInfo["depth"]){
					layer = "System";
				}else if(1.5f <= spriteInfo["depth"]){
					layer = "Top";
				}else if(0.5f <= spriteInfo["depth"]){
					layer = "Front";
				}else if(spriteInfo["depth"] <= -50.0f){
					layer = "Back";
				}
			}
			// 接頭辞にGUIがつく
			layer += "GUI";
			var touchPanel = Toolbox.UIManager.GetPanel(layer);
			var ssObj = GarbezaUIUtility.AddChild(touchPanel, prefabObj);
			ssObj.name = prefabName;
			// 複数生成の場合LOOP
			if (spriteInfo.ContainsKey("num")) {
				// Copies are numbered from 2 up to num, and the first instance is renamed with
				// "_1" before it is registered below. For example, num 3 gives _1, _2 and _3. With
				// num 1 or less, no copies are made, but the first is still renamed "_1".
				for (int num=2;num <= (int)spriteInfo["num"];num++) {
					var ssObj2 = GarbezaUIUtility.AddChild(touchPanel, prefabObj);
					ssObj2.name = prefabName + "_" + num;
					var ips = ssObj2.GetComponentInChildren<MirabexUIPartsRootManager>();
					if (ips != null) {
						ips.StartUpInit(isShow);
						if (spriteInfo.ContainsKey("startFrame") && spriteInfo.ContainsKey("endFrame") ) {
							ips.SetSpritesAnimationFrameRange(spriteInfo["startFrame"], spriteInfo["endFrame"]);
						}
						if (spriteInfo.ContainsKey("loop")) {
							ips.SetSpritesAnimationLoopNum((int)spriteInfo["loop"]);
						}
						// Added Dictionary
						UIPartsRootDictionary[ssObj2.name] = ips;
					}
				}
				// 1回目は元のssファイル名+_1 
				ssObj.name += "_1";
			}
			// Parts Root Manager Get
			var partsRoot = ssObj.GetComponentInChildren<MirabexUIPartsRootManager>();
			// Registration happens only when a parts-root manager is found in the instance, and an
			// existing dictionary entry with the same name is overwritten.
			if (partsRoot != null) {
				partsRoot.StartUpInit(isShow);
				if (spriteInfo.ContainsKey("startFrame") && spriteInfo.ContainsKey("endFrame") ) {
					partsRoot.SetSpritesAnimationFrameRange(spriteInfo["startFrame"], spriteInfo["endFrame"]);
				}
				if (spriteInfo.ContainsKey("loop")) {
					partsRoot.SetSpritesAnimationLoopNum((int)spriteInfo["loop"]);
				}
				// Added Dictionary
				UIPartsRootDictionary[ssObj.name] = partsRoot;
			}
		} // if check
	}

	// 文字列に含まれる数値（List配置番号等）を抽出する
	public static int ExtractNameToInt(this string str){
		// string中の数値以外を除去
		var replaceStr = Regex.Replace(str,@"[^\d]",string.Empty);
		// 抽出した数値をintに変換
		var value = int.Parse(replaceStr);
		// 戻り値にして返還したintの数値を返す
		return value;
	}

	/// <summary>
	/// オブジェクト名のSSアニメパーツ名に含まれている数値を取得
	/// </summary>
	public static int ExtractObjectNameToInt(GameObject obj){
		// string中の数値以外を除去
		var replaceStr = Regex.Replace(obj.name,@"[^\d]",string.Empty);
		// 抽出した数値をintに変換
		var value = int.Parse(replaceStr);
		// 戻り値にして返還したintの数値を返す
		return value;
	}

	/// <summary>
	/// アイコン顔画像をテクスチャ差し替えを行います
	/// </summary>
	public static bool ChangeCardIconTexture(SsPart ssPart, string spriteName) {
		if (ssPart == null) {
			return false;
		}
		if (ssPart._material == null) {
			return false;
		}

		// まだ入れ替えていないならば入れ替え実行
		Material mat = ssPart._material;
		// The material renamed below marks a part whose texture was already swapped, so the atlas
		// load and swap run once per part and later calls only set the UV rect.
		if (mat.name != "CardIconMaterial") {
			Texture2D texture = Resources.Load("UI/Atlas/cardiconAtlasTexture",typeof(Texture2D)) as Texture2D;
			if (texture != null) {
				Material newMat = SpriteStudioAnimUtility.SetSSAnimPartTexture(ssPart, texture);
				if (newMat != null) {
					newMat.name = "CardIconMaterial";
					// The new material keeps the shader of the material it replaces.
					newMat.shader = mat.shader;
				}
			}
		}

		// Runs even when the atlas texture failed to load, so the return value reflects only the
		// UV rect update.
		return SpriteStudioAnimUtility.SetSSUVRect(ssPart, spriteName, true);
	}

	/// <summary>
	/// 【miraBex専用】フェードエフェクト
	/// </summary>
	public static void MirabexFadeEffect(bool isIn, float time, Color color, Action finishcallback = null){
		GameObject fadeGui = Toolbox.UIManager.GetPanel("FadeGUI");
		if(fadeGui == null){
			return;
		}
		string strMirabexFadeGUIName = "MirabexFade";

		//まだフェードプレファブが作成されていないか
		GameObject obj;
		// The fader is looked up by name under the panel and created from the UI_Fader prefab only
		// on first use. Repeated fades therefore reuse one object and register it with the UI
		// manager once.
		var test = GarbezaUIUtility.FindChildRecursively(fadeGui.transform, strMirabexFadeGUIName);
		if(test == null){
			obj = GarbezaUIUtility.CreateGameObject(strMirabexFadeGUIName, fadeGui,"Prefabs/UI_Fader");
			Toolbox.UIManager.AddObject("FadeGUI", obj);
		}else{
			obj = test.gameObject;
		}
		var fader = GarbezaUIUtility.GetComponent<GarbezaUIFade>(obj);

		if(fader != null){
			if(isIn){
				fader.FadeOut (time, color, finishcallback);
			}else{
				fader.FadeIn (time, color, finishcallback);
			}
		}
	}

	/// <summary>
	/// 【miraBex専用】指定レイヤーに対してフェードエフェクト
	/// </summary>
	public static void MirabexFadeEffectLayer(bool isIn, float time, Color color, string layer, Action finishcallback = null){
		GameObject fadeGui = Toolbox.UIManager.GetPanel(layer);
		if(fadeGui == null){
			return;
		}
		// A different child name from MirabexFadeEffect keeps the two faders apart, even when
		// layer is "FadeGUI".
		string strMirabexFadeGUIName = "MirabexFadeLayer";

		//まだフェードプレファブが作成されていないか
		GameObject obj;
		var test = GarbezaUIUtility.FindChildRecursively(fadeGui.transform, strMirabexFadeGUIName);
		if(test == null){
			obj = GarbezaUIUtility.CreateGameObject(strMirabexFadeGUIName, fadeGui, "Prefabs/UI_Fader");
			Toolbox.UIManager.AddObject(layer, obj);
		}else{
			obj = test.gameObject;
		}
		var fader = GarbezaUIUtility.GetComponent<GarbezaUIFade>(obj);

		if(fader != null){
			if(isIn){
				fader.FadeOut (time, color, finishcallback);
			}else{
				fader.FadeIn (time, color, finishcallback);
			}
		}
	}

	/// <summary>
	/// エラー用のMessageBoxを返す。何かのエラー表示に使いたい
	/// </summary>
	/// <returns>The error message box.</returns>
	/// <param name="titleText">Title text.</param>
	/// <param name="messageText">Message text.</param>
	public static MirabexCommonMessageBox CreateErrorMessageBox(string titleText, string messageText, string buttonText = "OK", Action callback = null, Action callback2 = null, string buttonText2 = "NG"){
		GameObject sysPanel = Toolbox.UIManager.GetPanel("SystemGUI");

		var msgBox = MirabexCommonMessageBox.CreateCommonMessageBox("ErrorMessageBox", sysPanel);

		// If CreateCommonMessageBox yields null, no buttons or text are set and null is returned.
		if(msgBox != null){
			List<MirabexCommonMessageBox.MirabexMessageButtonState> list = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

			MirabexCommonMessageBox.MirabexMessageButtonState btn;
			btn.buttonText = buttonText;
			btn.buttonTap = (GameObject obj, MirabexCommonMessageBox msgBox2) => {
				btn.buttonTap = null;
				// The first button does not invoke callback directly; it passes callback, with
				// 0.5f and the box's GameObject, to SetCoroutineCallback.
				msgBox2.SetCoroutineCallback (0.5f, msgBox2.gameObject, callback);
			};
			list.Add(btn);

			// The second button exists only when callback2 is given, so buttonText2 is ignored
			// otherwise.
			if(callback2 != null){
				MirabexCommonMessageBox.MirabexMessageButtonState btn2;
				btn2.buttonText = buttonText2;
				// Tapping the second button runs callback2 immediately and then calls ButtonReset
				// on the box.
				btn2.buttonTap = (GameObject obj, MirabexCommonMessageBox msgBox2) => {
					callback2();
					msgBox2.ButtonReset();
				};
				list.Add(btn2);
			}

			//ボタン名とボタンを押した時のイベントを登録
			msgBox.SetMessageBoxButtonFromText (list.ToArray ());

			//テキスト入力
			msgBox.SetMessageBoxStringFromText (messageText, titleText);

			msgBox.TransformRoot.transform.localPosition = new Vector3(0, 0,-2);
		}
		return msgBox;
	}

	public static MirabexCommonMessageBox CreateErrorMessageBoxSystemID(string titleID, string messageID, string buttonID, Action callback = null, Action callback2 = null, string buttonID2 = "lbl_btn_0003")
	{
		// Every text argument, including the default second-button ID, is resolved through
		// SystemText before the box is built.
		return MirabexUIUtility.CreateErrorMessageBox (Toolbox.SystemText.Get(titleID), Toolbox.SystemText.Get(messageID), Toolbox.SystemText.Get (buttonID), callback, callback2, Toolbox.SystemText.Get (buttonID2));
	}

    /// <summary>
    /// エラーメッセージ一連の流れ
    /// </summary>
    public static MirabexCommonMessageBox CreateErrorMessage(Action callback = null, bool isMaintenance = true, bool isVersionup = true, bool isDaily = true, bool isResouce = true) {

		//メンテナンス判定
        MirabexCommonMessageBox obj = null;

        // The checks run in a fixed priority: maintenance, client version, daily, resource
        // version, then new master data. Only the first check that holds builds a box. Each check
        // except the master-data one is skipped when its flag argument is false. If none holds,
        // obj stays null, no blocker is added, and null is returned.
        if (DataVersionInformation.Maintenance && isMaintenance)
        {
            // Every branch that builds a box also clears isVisitedNotice.
            UserStatus.isVisitedNotice = false;
            obj = MirabexUIUtility.CreateErrorMessageBoxSystemID(
                "sys_msg_0012",
                "sys_msg_0013",
                "lbl_btn_0010",
                () => {
                    // The first button fades the FadeGUI panel to black over 0.5 and then runs
                    // callback; the second opens the maintenance page.
                    Toolbox.UIManager.FadeOut(
                        0.5f, Color.black, "FadeGUI", callback
                    );
                },
                OpenMaintenancePage,
                "lbl_btn_0027"
            );
        }else{
            // バージョンアップ判定
        if (isVersionup && ((Application.platform == RuntimePlatform.IPhonePlayer && DataVersionInformation.Client > 0 && DataVersionInformation.Client < 999 && (DataVersionInformation.Client-100) >= Static.SystemParam.ClientRevision)
            || (DataVersionInformation.ClientNew > 0 && DataVersionInformation.ClientNew > Static.SystemParam.ClientRevision))
                )
            {
                // This branch is reached when isVersionup is set and one of two conditions holds.
                // On iOS, Client lies between 1 and 998 and Client minus 100 is at least
                // ClientRevision; Client 205 passes with revision 105 and fails with 106. On any
                // platform, ClientNew is positive and above ClientRevision.
                UserStatus.isVisitedNotice = false;
                obj = MirabexUIUtility.CreateErrorMessageBoxSystemID(
                    "sys_msg_0006",
                    "sys_msg_0007",
                    "lbl_btn_0031",
                    () =>
                    {
                        Toolbox.UIManager.FadeOut(
                            0.5f, Color.black, "FadeGUI", callback
                        );
                    },
                    OpenAppStore,
                    "lbl_btn_0032"
                );
            } else if (DataVersionInformation.Daily && isDaily)
            {
                // The daily and resource cases offer only the single fade-and-callback button.
                UserStatus.isVisitedNotice = false;
                obj = MirabexUIUtility.CreateErrorMessageBoxSystemID(
                    "sys_msg_0008",
                    "sys_msg_0009",
                    "lbl_btn_0010",
                    () =>
                    {
                        Toolbox.UIManager.FadeOut(
                            0.5f, Color.black, "FadeGUI", callback
                        );
                    }
                );
            }
            // リソースのバージョンアップ対応
            else if (DataVersionInformation.Resource != PlayerPreference.NowResourceVersion && isResouce)
            {
                // This case triggers when the server resource version differs from the stored one.
                // It shares message IDs with the master-data case below.
                UserStatus.isVisitedNotice = false;
                obj = MirabexUIUtility.CreateErrorMessageBoxSystemID(
                    "sys_msg_0010",
                    "sys_msg_0011",
                    "lbl_btn_0010",
                    () =>
                    {
                        Toolbox.UIManager.FadeOut(
                            0.5f, Color.black, "FadeGUI", callback
                        );
                    }
                );
            }else if (DataVersionInformation.IsNewMasterData)
            {
                UserStatus.isVisitedNotice = false;
                obj = MirabexUIUtility.CreateErrorMessageBoxSystemID(
                    "sys_msg_0010",
                    "sys_msg_0011",
                    "lbl_btn_0010",
                    () =>
                    {
                        Toolbox.UIManager.FadeOut(
                            0.5f, Color.black, "FadeGUI", callback
                        );
                    }
                );
            }
        }

        // 背景クリックブロック
        if (obj != null) {
			// The blocker is parented to the message box, so it is destroyed with it. Its local z
			// of 1 puts it behind the box's own content.
			GameObject TapBlocker = new GameObject("TapBlocker");
			TapBlocker.layer = LayerMask.NameToLayer("SystemGUI");
			TapBlocker.transform.parent = obj.gameObject.transform;
			TapBlocker.transform.localPosition = new Vector3(0.0f,0.0f,1.0f);
			TapBlocker.transform.localScale = Vector3.one;
        	BoxCollider bc = TapBlocker.AddComponent<BoxCollider>();
        	// The collider is sized in screen pixels at the box's local scale, so it covers the
        	// screen only when the UI units match pixels.
        	bc.size = new Vector3((float)Screen.width, (float)Screen.height, 1.0f);
			// The UIWidget gives the collider a widget for NGUI's input handling.
			TapBlocker.AddComponent<UIWidget>();

		}

        return obj;
    }

    /// <summary>
    /// メンテナンスページのURLを取得する
    /// </summary>
    public static String GetMaintenancePageURL() {
        // The server URL and the system text are joined directly, with no separator added.
        return CustomPreference.GetApplicationServerURL() + Toolbox.SystemText.Get("sys_msg_0038");
    }

    /// <summary>
    /// メンテナンスページを開く
    /// </summary>
    public static void OpenMaintenancePage() {
        Application.OpenURL(GetMaintenancePageURL());
    }

    /// <summary>
    /// ストアページを開く
    /// </summary>
    public static void OpenAppStore()
    {
        // The store URL is read from the server system parameter of type google_play_url.
        Application.OpenURL(Static.ServerSystemParam.getParam(ServerSystemParam.Type.google_play_url));
    }
}
