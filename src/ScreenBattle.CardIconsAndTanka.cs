/*
 * Drives three parts of the battle screen: the row of up to four player card icons, the character
 * data window opened from those icons, and the tanka phase (start banner, hand cursors, word
 * bubbles with hit or miss effects, the slide-in text and the result banner). Every UI piece is
 * reached through PartsRootDictionary by prefab name, and numbered copies use an "_N" suffix such
 * as BattleCardIcon_2. Sprite animations are chained by playing a one-shot frame range whose
 * finish callback rewrites the sprite into a looping range. characterList is filled by
 * SetCardIconPosition and later indexed with the 1-based pushedCharacterNum by
 * CharaDataWindowCallBack. Tanka dictionaries use key 0 for the whole underscore-joined text and
 * keys from 1 for the bubble words.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using static Mirabex.Data;

public partial class ScreenBattle : ScreenControllerBase
{
	/// <summary>
	/// プレイヤーカードアイコンの位置調整
	/// </summary>
	public void SetCardIconPosition(){
		// Reloads the player characters on every call; the loop below reads characterList[0] to
		// [3], so the list must hold at least four entries or indexing throws.
		characterList = DataConverter.GetInstance().GetPlayerCharacter();
		string AttachedPrefabName = ScreenBattle.AttachedPrefabName.BattleMain.ToString();
		if (PartsRootDictionary.ContainsKey (AttachedPrefabName)) {
			// Each slot i uses the layout dummy "CardDummy{i+1}" in BattleMain and the separate
			// root "BattleCardIcon_{i+1}", so slot 0 pairs CardDummy1 with BattleCardIcon_1.
			for (int i = 0; i < 4; i++) { // 最大4体
				string SpriteName = "CardIcon";
				Transform dummy = PartsRootDictionary [AttachedPrefabName].GetUIParts ("CardDummy" + (i + 1)).transform;
				string PrefabName = ScreenBattle.PrefabName.BattleCardIcon + "_" + (i + 1);
				GarbezaUIParts icon = PartsRootDictionary [PrefabName].GetUIParts(SpriteName);
				SsPart ssParts = icon.SsAnim.GetPart("cardicon");
				ssParts.SetPartsFixedHide(false);
				// Only x and y come from the dummy; z is forced to -11 so the icon root sits in
				// front of the battle layout.
				PartsRootDictionary [PrefabName].gameObject.transform.localPosition = new Vector3 (dummy.localPosition.x, dummy.localPosition.y, -11);
				PartsRootDictionary [PrefabName].SetActive ();
				// The character icon lives on a new child named playerIcon_N under the card root,
				// created at the "CardIcon" part's local position and scale so it lines up with
				// the card frame.
				GameObject RelatedIcon = GarbezaUIUtility.AddChild (PartsRootDictionary [PrefabName].gameObject, null);
				RelatedIcon.name = "playerIcon_" + (i + 1);
				MirabexBundleIconSprite spriteIcon = MirabexBundleIconSprite.CreateBundleIconParts ("icon", icon.transform.localPosition, icon.transform.localScale, RelatedIcon);
				spriteIcon.SetIconFromCharacter(characterList[i]);
				// iconObj gains one entry per slot on each call, in slot order.
				iconObj.Add(spriteIcon);
				// Input is taken on the invisible dummy, not on the icon: an 85x85 box collider
				// makes it hittable and the button routes tap, press-in-progress and press-release
				// to the three MainMenuCardIcon handlers.
				BoxCollider col = dummy.gameObject.AddComponent<BoxCollider> ();
				col.size = new Vector3 (85, 85, 1);
				GarbezaUICommonButton btn = dummy.gameObject.AddComponent<GarbezaUICommonButton> ();
				btn.TapAnimation = false;
				btn.OnTapDelegate = TappedMainMenuCardIcon;
				btn.pressedProc = MainMenuCardIconPressing;
				btn.OnPressDelegate = MainMenuCardIconPressedOff;
				btn.isPlaySound = false;
				// Starts the card sprite's animation once the icon and input wiring are in place.
				PartsRootDictionary [PrefabName].PlaySpriteAnimation (SpriteName, false);
			}
		}
	}

	/// <summary>
	/// カードアイコンプレイヤー名の設定
	/// </summary>
	/// <param name="playerName">プレイヤー名</param>
	/// <param name="playerNumber">プレイヤー数</param>
	public void SetCardIconPlayerName(string playerName, int playerNumber){
		string AttachedPrefabName = ScreenBattle.AttachedPrefabName.BattleMain.ToString();
		if (PartsRootDictionary.ContainsKey (AttachedPrefabName)) {
			// The label name is built from the number, so playerNumber 2 writes into
			// "PlayerName2"; nothing happens when BattleMain is not loaded.
			PartsRootDictionary [AttachedPrefabName].SetChildText ("PlayerName" + playerNumber.ToString (), playerName);
		}
	}

	/// <summary>
	/// カードアイコン点滅表示
	/// </summary>
	/// <param name="isStart">「False:カードアイコンのサイズが小さくなるアニメーション」「True:カードアイコンのサイズが大きくなるアニメーション」</param>
	public void BlinkCardIcon(bool isStart, int PrefabNumber = 0)
	{
		// Frames 56 to 174 are the enlarge-and-blink part of the shared "CardIcon" animation, and
		// 174 to 185 the shrink; they follow straight after the 0 to 56 range used by
		// LambentCardIcon.
		float startFrame = 56;
		float endFrame = 174;
		int playCount = 1;

		if( !isStart ){
			startFrame = 174;
			endFrame = 185;
		}

		string SpriteName = "CardIcon";
		// A PrefabNumber of 1 or more targets one card, BattleCardIcon_N; the default 0, or any
		// lower value, runs the same setup on all four cards. Keys are not checked first, so a
		// missing card root throws.
		if (1 <= PrefabNumber) {
			string PrefabName = ScreenBattle.PrefabName.BattleCardIcon + "_" + PrefabNumber.ToString();
			PartsRootDictionary [PrefabName].SetSpriteAnimationFrameRange (SpriteName, startFrame, endFrame);
			PartsRootDictionary [PrefabName].SetSpriteAnimationLoopNum (SpriteName, playCount);
			if (isStart) {
				// Starting plays the range once and then hands over to BlinkCardIconCallBack,
				// which switches to the looping idle blink; stopping clears that callback so a
				// finished shrink does not restart the loop.
				PartsRootDictionary [PrefabName].SetSpriteAnimationFinishCallBack (SpriteName, BlinkCardIconCallBack);
			} else {
				PartsRootDictionary [PrefabName].SetSpriteAnimationFinishCallBack (SpriteName, null);
			}
			PartsRootDictionary [PrefabName].PlaySpriteAnimation (SpriteName, false);
		} else {
			for (int i = 1; i <= 4; i++) { // 4人固定
				string assigned = ScreenBattle.PrefabName.BattleCardIcon + "_" + i.ToString();

				PartsRootDictionary[assigned].SetSpriteAnimationFrameRange(SpriteName, startFrame, endFrame);
				PartsRootDictionary[assigned].SetSpriteAnimationLoopNum(SpriteName, playCount);
				if (isStart) {
					PartsRootDictionary[assigned].SetSpriteAnimationFinishCallBack(SpriteName, BlinkCardIconCallBack);
				} else PartsRootDictionary[assigned].SetSpriteAnimationFinishCallBack(SpriteName, null);
				PartsRootDictionary[assigned].PlaySpriteAnimation(SpriteName , false);
			}
		}
	}

	/// <summary>
	/// 点滅から点滅待機への変更
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	public void BlinkCardIconCallBack(SsSprite sprite){
		// Called when the one-shot blink range ends: the sprite is rewritten to loop frames 87 to
		// 174, the tail of that range, so the icon keeps blinking without replaying the enlarge
		// frames 56 to 86.
		float startFrame = 87;
		float endFrame = 174;
		int playCount = 0;

		// The frames are whole numbers, so CeilToInt yields exactly 87 and 174.
		sprite._startAnimeFrame = Mathf.CeilToInt(startFrame);
		sprite._endAnimeFrame = Mathf.CeilToInt(endFrame);
		sprite._animeFrame = startFrame; // 開始フレーム
		// Clearing the finish handler keeps this callback from firing again on every loop pass.
		sprite.AnimationFinished = null;
		sprite.PlayCount = playCount; // ループアニメーション
		sprite.Play();
	}

	/// <summary>
	/// カードアイコン上に乗っているLambentを表示
	/// </summary>
	/// <param name="isStart">isStart.</param>// 「False:縮小して消えるアニメーション」// 「True:大きくなってから消えるアニメーション」
	public void LambentCardIcon(bool isStart, int PrefabNumber = 0){
		// Frames 0 to 50 play the lambent overlay growing in, and 50 to 56 the short fade-out;
		// both sit before the blink ranges of the same card animation.
		float startFrame = 0;
		float endFrame = 50;
		int playCount = 1;

		if (!isStart) {
			startFrame = 50;
			endFrame = 56;
		}

		// Unlike BlinkCardIcon there is no all-cards branch: the number is always appended, so the
		// default 0 builds BattleCardIcon_0, a key none of the other methods here use, and the
		// lookup below has no key check.
		string PrefabName = ScreenBattle.PrefabName.BattleCardIcon + "_" + PrefabNumber;

		string SpriteName = "CardIcon";
		PartsRootDictionary[PrefabName].SetSpriteAnimationFrameRange(SpriteName, startFrame, endFrame);
		PartsRootDictionary[PrefabName].SetSpriteAnimationLoopNum(SpriteName, playCount);
		if (isStart) {
			// Same hand-over pattern as the blink: after the one-shot range,
			// LambentCardIconCallBack loops part of it; the stop path removes the callback.
			PartsRootDictionary[PrefabName].SetSpriteAnimationFinishCallBack(SpriteName, LambentCardIconCallBack);
		} else PartsRootDictionary[PrefabName].SetSpriteAnimationFinishCallBack(SpriteName, null);
		PartsRootDictionary[PrefabName].PlaySpriteAnimation(SpriteName , false);
	}

	/// <summary>
	/// 大きくなってから消えるアニメーションから点滅待機アニメーション
	/// </summary>
	/// <param name="sprite">Sprite</param>
	public void LambentCardIconCallBack(SsSprite sprite){
		// Loops frames 6 to 50, skipping the first six frames of the grow-in so the overlay stays
		// visible while it repeats.
		float startFrame = 6;
		float endFrame = 50;
		int playCount = 0;

		sprite._startAnimeFrame = Mathf.CeilToInt(startFrame);
		sprite._endAnimeFrame = Mathf.CeilToInt(endFrame);
		sprite._animeFrame = startFrame; // 開始フレーム
		sprite.AnimationFinished = null;
		sprite.PlayCount = playCount; // ループアニメーション
		sprite.Play();
	}

	/// <summary>
	/// キャラクターデータウィンドウの開閉
	/// </summary>
	/// <param name="isOpen">「true:開く」「false:閉じる」</param>
	public void ChangeCharaDataWindowState(bool isOpen)
	{
		string PrefabName = ScreenBattle.PrefabName.BattleCharadata.ToString();
		GarbezaUIParts charadata = PartsRootDictionary[PrefabName].GetUIParts("BattleCharadata");
		// A missing "BattleCharadata" part makes the whole call a no-op, including the ShowPrefab
		// at the end.
		if (charadata != null) {

			// 以前の状態を保持するために、必ずcharadataを一旦UIPartを取って初期化すること

			GarbezaUIParts tmp = PartsRootDictionary[PrefabName].GetUIParts("BattleCharadata");

			//パーツを指定した引数によって大きさ調整
			if (!isOpen) {
				// On close the finish list is emptied before the reverse tween plays, so the
				// text-filling callback cannot run while the window shrinks, and the labels are
				// blanked at once.
				tmp.GetComponent<TweenScale>().onFinished.Clear();
				tmp.GetComponent<TweenScale>().PlayReverse();
				TextClearOnCharaDataWindowClose();
			} else {
				// On open the finish list is reset and refilled with a single delegate, so
				// repeated opens never stack several fills. The delegate names the method by
				// string, so renaming CharaDataWindowCallBack breaks the link without a compile
				// error.
				tmp.GetComponent<TweenScale>().PlayForward();
				tmp.GetComponent<TweenScale>().onFinished.Clear();
				EventDelegate del = new EventDelegate(this, "CharaDataWindowCallBack");
				tmp.GetComponent<TweenScale>().onFinished.Add(del);
			}

			// ウィンドウに表示する初めのプレイヤーの友情コンボアイコンを消す
			GarbezaUIParts ffskillicon = PartsRootDictionary[PrefabName].GetUIParts("FriendlyFireSkillIcon");
			// The friendship-combo icon is hidden on both paths; only the open callback turns it
			// back on when the character has a combo sprite.
			ffskillicon.gameObject.SetActive(false);

			// ShowPrefab runs for close as well as open; the scale tween, not the prefab
			// visibility, is what closes the window.
			ShowPrefab(ScreenBattle.PrefabName.BattleCharadata, 0);
		}
	}

	/// <summary>
	/// キャラデータウィンドウの開閉コールバック設定
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	public void CharaDataWindowCallBack(SsSprite sprite) {
		string PrefabName = ScreenBattle.PrefabName.BattleCharadata.ToString();
		// pushedCharacterNum is 1-based, and 0 means no card is selected, so the window stays
		// empty; a value of 2 reads characterList[1].
		if(pushedCharacterNum != 0){
			PartsRootDictionary[PrefabName].SetChildTextId("Text1", "screen_battle_info01");
			PartsRootDictionary[PrefabName].SetChildText("Text2", Static.CharacterParamList.List[(CharaId)characterList[pushedCharacterNum -1].CharaId].SkillName);
			// The skill turn count is inserted into the localised "screen_battle_info02" format
			// string.
			PartsRootDictionary[PrefabName].SetChildText("Text3", string.Format(Toolbox.SystemText.Get("screen_battle_info02"), Static.CharacterParamList.List[(CharaId)characterList[pushedCharacterNum -1].CharaId].SkillTurn));	// 発動距離
			PartsRootDictionary[PrefabName].SetChildText("Text4", Static.CharacterParamList.List[(CharaId)characterList[pushedCharacterNum -1].CharaId].SkillInfomation);
			PartsRootDictionary[PrefabName].SetChildTextId("Text5", "screen_battle_info03");
			PartsRootDictionary[PrefabName].SetChildText("Text6", Static.CharacterParamList.List[(CharaId)characterList[pushedCharacterNum -1].CharaId].CharaName);
			PartsRootDictionary[PrefabName].SetChildText("Text7", Static.AttachParamManager.DataList[Static.CharacterParamList.List[(CharaId)characterList[pushedCharacterNum -1].CharaId].Attach].Name);
			// Text8 first gets the single ability name, or empty for ABILITY_ZERO; when the
			// AbilityIds list is present it is overwritten below.
			PartsRootDictionary[PrefabName].SetChildText("Text8", Static.CharacterParamList.List[(CharaId)characterList[pushedCharacterNum -1].CharaId].AbilityId == AbilityId.ABILITY_ZERO ? string.Empty : Static.AbilityParam.DataList[Static.CharacterParamList.List[(CharaId)characterList[pushedCharacterNum -1].CharaId].AbilityId].AbilityName);
			if(Static.CharacterParamList.List[(CharaId)characterList[pushedCharacterNum -1].CharaId].AbilityIds != null) {
				string str = string.Empty;
				// Every listed ability name is followed by one space, so abilities named A and B
				// give "A B " with a trailing space, and an empty list gives an empty string.
				foreach(AbilityId index in Static.CharacterParamList.List[(CharaId)characterList[pushedCharacterNum -1].CharaId].AbilityIds)
					str += Static.AbilityParam.DataList[index].AbilityName + " ";
				PartsRootDictionary[PrefabName].SetChildText("Text8", str);
			}
			GarbezaUIParts ffskillicon = PartsRootDictionary[PrefabName].GetUIParts("FriendlyFireSkillIcon");
			string filename = Static.CharacterParamList.List[(CharaId)characterList[pushedCharacterNum -1].CharaId].FriendshipCombo.FrienshipComboSpriteName;
			// The combo icon is shown only when the character names a combo sprite; an empty name
			// hides it so no icon from an earlier character stays visible.
			if(filename != string.Empty) {
				ffskillicon.Sprite.spriteName = filename;
				ffskillicon.gameObject.SetActive(true);
			} else {
				ffskillicon.gameObject.SetActive(false);
			}
			string FFSkillName = Static.CharacterParamList.List[(CharaId)characterList[pushedCharacterNum -1].CharaId].FriendshipCombo.FriendshipComboName;
			string FFSkillInfo = Static.CharacterParamList.List[(CharaId)characterList[pushedCharacterNum -1].CharaId].FriendshipCombo.FrienshipComboInfo;
			PartsRootDictionary[PrefabName].SetChildText("FFSkillName", FFSkillName);
			PartsRootDictionary[PrefabName].SetChildText("FFSkillInfo", FFSkillInfo);
			PartsRootDictionary[PrefabName].SetChildTextId("FFSkillText", "screen_battle_info04");
		}
	}

	/// <summary>
	/// キャラデータウィンドウを閉じたときにキャラデータウィンドウの文字を全て削除する
	/// </summary>
	public void TextClearOnCharaDataWindowClose()
	{
		string PrefabName = ScreenBattle.PrefabName.BattleCharadata.ToString();
		// Blanks every label that CharaDataWindowCallBack can fill, including the three
		// friendship-combo labels, so the next open never flashes an earlier character's data.
		PartsRootDictionary[PrefabName].SetChildText("Text1", string.Empty);
		PartsRootDictionary[PrefabName].SetChildText("Text2", string.Empty);
		PartsRootDictionary[PrefabName].SetChildText("Text3", string.Empty);
		PartsRootDictionary[PrefabName].SetChildText("Text4", string.Empty);
		PartsRootDictionary[PrefabName].SetChildText("Text5", string.Empty);
		PartsRootDictionary[PrefabName].SetChildText("Text6", string.Empty);
		PartsRootDictionary[PrefabName].SetChildText("Text7", string.Empty);
		PartsRootDictionary[PrefabName].SetChildText("Text8", string.Empty);
		PartsRootDictionary[PrefabName].SetChildText("FFSkillInfo", string.Empty);
		PartsRootDictionary[PrefabName].SetChildText("FFSkillText", string.Empty);
		PartsRootDictionary[PrefabName].SetChildText("FFSkillName", string.Empty);
		GarbezaUIParts ffskillicon = PartsRootDictionary[PrefabName].GetUIParts("FriendlyFireSkillIcon");
		ffskillicon.gameObject.SetActive(false);
	}

	/// <summary>
	/// 短歌ゲージ用カーソルの位置設定
	/// </summary>
	/// <param name="PlayerNumber">Player number.</param>
    public void SetTankaGaugeCursorPosition(int PlayerNumber)
	{
		string AttachedPrefabName = ScreenBattle.AttachedPrefabName.BattleMain.ToString();
		if (PartsRootDictionary.ContainsKey (AttachedPrefabName)) {

			Transform trans = PartsRootDictionary [AttachedPrefabName].GetUIParts ("SpCursor").transform;
			float set_x = 0f;
			// Only players 1 to 4 have a slot x position; any other number moves the cursor to x
			// 0. The y and z values are kept as they are.
			switch (PlayerNumber) {
			case 1:
				set_x = -278f;
				break;
			case 2:
				set_x = -167f;
				break;
			case 3:
				set_x = -55f;
				break;
			case 4:
				set_x = 53.7f;
				break;
			default:
				break;
			}

			trans.localPosition = new Vector3(set_x, trans.localPosition.y, trans.localPosition.z);
		}
	}

	/// <summary>
	/// 短歌吹き出しの表示
	/// </summary>
	/// <param name="tankaWords">短歌の文字列</param>
	/// <param name="tankaPositions">吹き出しの位置をセットした配列</param>
	public void SetTankaFukidashi(Dictionary<int, string> tankaWords, Vector3[] tankaPositions)
	{
		// The words are kept in tankaWordsTemp for code that runs after this call.
		tankaWordsTemp = tankaWords;

		GameObject uiRoot = GameObject.Find ("UI_Root");
		Transform trans = uiRoot.transform;

		// Bubbles are numbered from 1, and the loop stops before key Count-1. With keys 0 to 4
		// (Count 5), len is 4 and bubbles 1 to 3 are set up; key 0 never gets a bubble.
		int len = tankaWords.Count - 1;
		for (int i = 1; i < len; i++) {

			string PrefabName = ScreenBattle.PrefabName.BattleTankaFukidashi + "_" + i.ToString ();
			Transform obj = GarbezaUIUtility.FindChildRecursively(trans, PrefabName).transform;

			if (obj != null) {
				GarbezaUIText ss = (GarbezaUIUtility.FindChildRecursively (obj, "TankaFukidashiText")).GetComponent<GarbezaUIText>();
				if (ss != null) {

					ss.SystemID = "default";

					string PrefabName2 = ScreenBattle.PrefabName.BattleTankaFukidashiEff + "_" + i.ToString ();
					// Bubble i takes tankaPositions[i-1]; the effect root gets the same x and y
					// but z -12, while the bubble stays at z 0.
					PartsRootDictionary [PrefabName2].transform.localPosition = new Vector3 (tankaPositions [i - 1].x, tankaPositions [i - 1].y, -12);
					PartsRootDictionary [PrefabName].transform.localPosition = new Vector3 (tankaPositions [i - 1].x, tankaPositions [i - 1].y, 0);

					// Shrinking the label to 1x1 and then calling MakePixelPerfect after setting
					// the text makes the label resize to fit the new words.
					ss.Label.overflowMethod = UILabel.Overflow.ClampContent;
					ss.Label.SetDimensions (1, 1);
					ss.Label.text = tankaWords [i];
					ss.Label.MakePixelPerfect ();

					GarbezaUIParts tankaSprite = PartsRootDictionary [PrefabName].GetUIParts ("TankaFukidashi");
					// The bubble background tracks the text: width is label width plus 130 and
					// height equals label height, so a 200-pixel-wide label gives a 330-pixel
					// bubble.
					tankaSprite.Sprite.width = ss.Label.width + 130;
					tankaSprite.Sprite.height = ss.Label.height;

					// Resets the colour to white in case an earlier tutorial pass grayed the
					// bubble, and re-enables its button for the normal tap handler.
					GarbezaUIUtility.SetColor (tankaSprite.gameObject, Color.white);
					GarbezaUICommonButton btn = tankaSprite.GetComponent<GarbezaUICommonButton>();
					btn.AnimStartFunc = TappedBattleTankaFukidashi;
					btn.Disable = false;
					btn.isPlaySound = false;
					btn.TapAnimation = true;

					ShowPrefab (ScreenBattle.PrefabName.BattleTankaFukidashi, i);
				}
			}
		}
	}

	/// <summary>
	/// チュートリアル用短歌吹き出しの表示
	/// </summary>
	/// <param name="tankaWords">Tanka words.</param>
	/// <param name="tankaPositions">Tanka positions.</param>
	public void SetTutorialTankaFukidashi(Dictionary<int, string> tankaWords, Vector3[] tankaPositions)
	{
		GameObject uiRoot = GameObject.Find ("UI_Root");
		Transform trans = uiRoot.transform;

		// Same bubble range as SetTankaFukidashi, and the same sizing and placement, but without
		// storing tankaWordsTemp.
		int len = tankaWords.Count - 1;
		for (int i = 1; i < len; i++) {
			
			string PrefabName = ScreenBattle.PrefabName.BattleTankaFukidashi + "_" + i.ToString ();
			Transform obj = GarbezaUIUtility.FindChildRecursively(trans, PrefabName).transform;
			
			if (obj != null) {
				GarbezaUIText ss = (GarbezaUIUtility.FindChildRecursively (obj, "TankaFukidashiText")).GetComponent<GarbezaUIText>();
				if (ss != null) {

					ss.SystemID = "default";

					string PrefabName2 = ScreenBattle.PrefabName.BattleTankaFukidashiEff + "_" + i.ToString ();
					PartsRootDictionary [PrefabName2].transform.localPosition = new Vector3 (tankaPositions [i - 1].x, tankaPositions [i - 1].y, -12);
					PartsRootDictionary [PrefabName].transform.localPosition = new Vector3 (tankaPositions [i - 1].x, tankaPositions [i - 1].y, 0);

					ss.Label.overflowMethod = UILabel.Overflow.ClampContent;
					ss.Label.SetDimensions (1, 1);
					ss.Label.text = tankaWords [i];
					ss.Label.MakePixelPerfect ();
					
					GarbezaUIParts tankaSprite = PartsRootDictionary [PrefabName].GetUIParts ("TankaFukidashi");
					tankaSprite.Sprite.width = ss.Label.width + 130;
					tankaSprite.Sprite.height = ss.Label.height;
					
					// In the tutorial only bubble 1 starts live: later bubbles are tinted gray,
					// and only bubble 1 gets the tutorial tap handler and the hand cursor. The
					// other buttons are left in whatever state they already had.
					if (i > 1) {
						GarbezaUIUtility.SetColor (tankaSprite.gameObject, Color.gray);
					}

					if (i == 1) {
						GarbezaUICommonButton btn = tankaSprite.GetComponent<GarbezaUICommonButton>();
						btn.AnimStartFunc = TappedBattleTutorialTankaFukidashi;
						btn.Disable = false;
						btn.isPlaySound = false;
						btn.TapAnimation = true;

						SetTankaFukidashiHandCursor (i, PartsRootDictionary [PrefabName].transform.localPosition);
					}

					ShowPrefab (ScreenBattle.PrefabName.BattleTankaFukidashi, i);
				}
			}
		}
	}

	/// <summary>
	/// チュートリアル用のハンドカーソルの表示設定
	/// </summary>
	/// <param name="no">No.</param>
	/// <param name="position">Position.</param>
	public void SetTankaFukidashiHandCursor(int no, Vector3 position) {

		GameObject uiRoot = GameObject.Find ("UI_Root");
		Transform trans = uiRoot.transform;

		string PrefabName = ScreenBattle.PrefabName.BattleTankaFukidashi + "_" + no.ToString();
		Transform tankaFukidashiObj = GarbezaUIUtility.FindChildRecursively(trans, PrefabName).transform;

		if (tankaFukidashiObj != null) {
			GarbezaUIText ss = (GarbezaUIUtility.FindChildRecursively (tankaFukidashiObj, "TankaFukidashiText")).GetComponent<GarbezaUIText>();
			if (ss != null) {

				Vector3 handPos = Vector3.zero;
				// The offset is relative to the bubble because the cursor is re-parented to it
				// below: bubble 1 puts the hand 120 above, bubbles 2 and 3 put it 120 below, and
				// any other number puts it at the bubble's centre.
				switch (no) {
				case 1:
					handPos = new Vector3 (0, 120, 0);
					break;
				case 2:
					handPos = new Vector3 (-20, -120, 0);
					break;
				case 3:
					handPos = new Vector3 (0, -120, 0);
					break;
				default:
					break;
				}

				string SpriteName = "BattleHandCursor";
				string HandCursorPrefabName = ScreenBattle.PrefabName.BattleHandCursor.ToString();
				Transform trans2 = PartsRootDictionary [HandCursorPrefabName].GetUIParts (SpriteName).transform;
				// The shared cursor sprite is moved under the chosen bubble's root, so it follows
				// that bubble and leaves whichever bubble held it before.
				trans2.transform.parent = PartsRootDictionary [PrefabName].transform;
				trans2.transform.localPosition = handPos;
				if (no == 2) {
					// Bubble 2 turns the hand 180 degrees so it points up at the bubble from
					// below.
					trans2.localEulerAngles = new Vector3 (0, 0, -180);
				}

				PartsRootDictionary [HandCursorPrefabName].SetSpriteAnimationFrameRange (SpriteName, 0, -1);
				// Loop count 0 is the same value the card callbacks above use to loop an
				// animation.
				PartsRootDictionary [HandCursorPrefabName].SetSpriteAnimationLoopNum (SpriteName, 0);
				PartsRootDictionary [HandCursorPrefabName].SetActive ();
				PartsRootDictionary [HandCursorPrefabName].PlaySpriteAnimation (SpriteName, false);
			}
		}
	}

	/// <summary>
	/// チュートリアルの説明によって対象の吹きだしを表示して、それ以外を灰色でしかも押せない状態にさせる
	/// </summary>
	/// <param name="total">Total.</param>
	/// <param name="no">No.</param>
	public void HideGrayOutTutorialTankaFukidashi(int total, int no) {

		GameObject uiRoot = GameObject.Find ("UI_Root");
		Transform trans = uiRoot.transform;

		// Walks bubbles 1 to total; calling again with the next no moves the white highlight, the
		// live button and the hand cursor to that bubble.
		for (int i = 1; i <= total; i++) {
			string PrefabName = ScreenBattle.PrefabName.BattleTankaFukidashi + "_" + i.ToString();
			Transform obj = GarbezaUIUtility.FindChildRecursively(trans, PrefabName).transform;

			if (obj != null) {
				GarbezaUIText ss = (GarbezaUIUtility.FindChildRecursively (obj, "TankaFukidashiText")).GetComponent<GarbezaUIText>();
				if (ss != null) {
					GarbezaUIParts tankaSprite = PartsRootDictionary [PrefabName].GetUIParts ("TankaFukidashi");
					// Only the bubble numbered no gets the tutorial tap handler and the cursor.
					// The others are grayed and their buttons disabled here.
					if (i == no) {
						GarbezaUICommonButton btn = tankaSprite.GetComponent<GarbezaUICommonButton>();
						btn.AnimStartFunc = TappedBattleTutorialTankaFukidashi;
						btn.Disable = false;
						btn.isPlaySound = false;
						
						GarbezaUIUtility.SetColor (tankaSprite.gameObject, Color.white);
						SetTankaFukidashiHandCursor (i, PartsRootDictionary [PrefabName].transform.localPosition);
					} else {
						GarbezaUIUtility.SetColor (tankaSprite.gameObject, Color.gray);
						tankaSprite.GetComponent<GarbezaUICommonButton>().Disable = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// 短歌吹き出しの非表示
	/// </summary>
	/// <param name="tankaWords">Tanka words.</param>
	public void HideTankaFukidashi(Dictionary<int, string> tankaWords)
	{
		int len = tankaWords.Count - 1;
		// Hides bubbles 1 to Count-1 and their effect roots. That is one number past the last
		// bubble the show methods set up, so with Count 5 it hides 1 to 4.
		for (int i = 1; i <= len; i++) {
			HidePrefab (ScreenBattle.PrefabName.BattleTankaFukidashi, i);
			HidePrefab (ScreenBattle.PrefabName.BattleTankaFukidashiEff, i);
		}
	}

	/// <summary>
	/// 短歌吹き出しエフェクトの表示（正解OR不正解）
	/// </summary>
	/// <param name="PrefabNumber">吹き出し番号</param>
	/// <param name="isSuccess">「true:当たり」「false:外れ」</param>
	public void ShowTankaFukidashiEffect(int PrefabNumber, bool isSuccess)
	{
		// Frames 0 to 25 of "TankaFukidashiEff" are the hit effect and 28 to 60 the miss effect;
		// the finish callback is cleared so the effect just plays once.
		float start = 0;
		float end = 25;
		if (!isSuccess) {
			start = 28;
			end = 60;
		}

		string PrefabName = ScreenBattle.PrefabName.BattleTankaFukidashiEff + "_" + PrefabNumber.ToString ();
		PartsRootDictionary[PrefabName].SetSpriteAnimationFrameRange("TankaFukidashiEff", start, end);
		PartsRootDictionary[PrefabName].SetSpriteAnimationFinishCallBack("TankaFukidashiEff", null);
		PartsRootDictionary[PrefabName].SetActive();
		PartsRootDictionary[PrefabName].PlaySpriteAnimation("TankaFukidashiEff", false);
	}

	/// <summary>
	/// 短歌の数を取得
	/// </summary>
	public int GetTankaWordsNum() {
		return DataTango.GetTankaWordsNum();
	}

	/// <summary>
	/// 短歌の文字列を取得
	/// </summary>
	/// <param name="id">短歌ID</param>
	public Dictionary<int, string> GetTankaWord(int id) {
		return DataTango.GetTankaWord(id);
	}

	/// <summary>
	/// 短歌吹き出しの位置をランダムに入れ替えて取得
	/// </summary>
	/// <param name="tankaWords">Tanka words.</param>
	public Vector3[] GetTankaPosition(Dictionary<int, string> tankaWords) {
		// The positions list is chosen by word count, keyed the same way as len in the bubble
		// methods.
		int len = tankaWords.Count - 1;
		List<Vector3> positions = TankaPos[len];
		System.Random rand = new System.Random();
		// The stored list in TankaPos is changed in place: each pass swaps a randomly chosen slot
		// with slot 0, and the result is copied out with ToArray. Later calls for the same count
		// start from the order left by the last call.
		for (int i = 0; i < positions.Count; i++) {
			int index = rand.Next(positions.Count);
			Vector3 tmp = positions[index];
			positions[index] = positions[0];
			positions[0] = tmp;
		}
		return positions.ToArray();
	}

	/// <summary>
	/// チュートリアル用短歌吹き出しの位置を取得
	/// </summary>
	/// <param name="tankaWords">Tanka words.</param>
	public Vector3[] GetTutorialTankaPosition(Dictionary<int, string> tankaWords) {
		int len = tankaWords.Count - 1;
		List<Vector3> positions = TankaPos[len];
		// Rotates the stored list right by one in place: [A,B,C] becomes [C,A,B] and [A,B,C,D]
		// becomes [D,A,B,C]. The shared TankaPos list keeps that order afterwards.
		for (int i = 0; i < positions.Count; i++) {
			Vector3 tmp = positions[i];
			positions[i] = positions[0];
			positions[0] = tmp;
		}
		return positions.ToArray();
	}

	public void ShowTankaSlideIn(Dictionary<int, string> tankaWords) {
		// Runs only when no slide-in exists, so a second call before DestroyTankaSlideIn does
		// nothing.
		if(textInMngr == null && slideInObj == null) {
			// Key 0 holds the whole tanka with "_" between parts, and each part becomes one
			// slide-in piece: "ab_cd_ef" gives three parts.
			string w = tankaWords[0];
			Regex reg = new Regex("_");
			string[] arr = reg.Split(w);

			// The slide-in root is built at runtime under the "GUI" panel and gets a scaler plus
			// the manager that runs the animation.
			GameObject parent = Toolbox.UIManager.GetPanel("GUI");
			slideInObj = GarbezaUIUtility.AddChild(parent, null);
			slideInObj.name = "TextInRoot";
			slideInObj.AddComponent<GarbezaUIScaler>();
			textInMngr = slideInObj.AddComponent<TextInManager>();
	
			textInMngr.InitializeTextInParts(arr);
			// The finish callback is set before the animation starts so the end of the slide-in is
			// always reported.
			textInMngr.AnimationFinishCallBack = this.TankaSlideInFinishCallBack;
			textInMngr.ResetTextIn();
			textInMngr.StartTextIn();
		}
	}

	public void TankaSlideInFinishCallBack() {
		// The end of the slide-in is sent as the "HideTankaSlideIn" message to the tanka
		// controller; this class does not remove the slide-in here.
		Container.TankaController.SendMessage("HideTankaSlideIn");
	}

	public void DestroyTankaSlideIn() {
		// Clearing both references is what lets ShowTankaSlideIn build a new slide-in next time;
		// if either one is already null, nothing is destroyed.
		if(textInMngr != null && slideInObj != null) {
			textInMngr = null;
			Destroy(slideInObj);
			slideInObj = null;
		}
	}

	/// <summary>
	/// 短歌の結果を表示するもの
	/// </summary>
	/// <param name="name">Name.</param>
	public void ShowTankaKekka(string name)
	{
		string PrefabName = ScreenBattle.PrefabName.BattleTankaKekka.ToString();

		if (PartsRootDictionary.ContainsKey(PrefabName)) {
			// A null name is shown as an empty result text instead of being passed on.
			if (name == null) {
				PartsRootDictionary [PrefabName].SetChildText ("TextKekka", string.Empty);
			} else {
				PartsRootDictionary[PrefabName].SetChildText("TextKekka", name);
			}

			GarbezaUIParts tankaKekka = PartsRootDictionary[PrefabName].GetUIParts("TankaKekka");
			if (tankaKekka != null) {
				// The result sprite is set to a fixed scale on every show, overwriting any scale
				// left by earlier plays.
				tankaKekka.transform.localScale = new Vector3 (1.59f, 1.66f, 1.00f);
			}
			PartsRootDictionary[PrefabName].PlaySpriteAnimation("TankaKekka", false);
			PartsRootDictionary[PrefabName].SetActive();
		}
	}

	/// <summary>
	/// 短歌の結果を表示するものを非表示
	/// </summary>
	public void HideTankaKekka() {
		string PrefabName = ScreenBattle.PrefabName.BattleTankaKekka.ToString();
		if (PartsRootDictionary.ContainsKey (PrefabName)) {
			PartsRootDictionary[PrefabName].SetChildText("TextKekka", string.Empty);
			PartsRootDictionary[PrefabName].SetActive(false);
		}
	}

	/// <summary>
	/// 「短歌スタート」を表示する
	/// </summary>
	public void ShowTankaStart() 
	{
	    string prefabName = ScreenBattle.PrefabName.BattleTankaStart.ToString();

		if (PartsRootDictionary.ContainsKey (prefabName)) {

			// The first play shows frames 0 to 20 of every sprite in the banner; when that ends,
			// the sprites switch to the start and end frames stored in PartsRootInitInfo for this
			// prefab, play once, and only then get the "screen_battle_tanka01" text.
			PartsRootDictionary[prefabName].SetSpritesAnimationFinishCallBack((SsSprite sprite) => { // 短歌スタートが表示され終わったら
				PartsRootDictionary[prefabName].SetSpritesAnimationLoopNum(1);
				PartsRootDictionary[prefabName].SetSpritesAnimationFrameRange(PartsRootInitInfo[ScreenBattle.PrefabName.BattleTankaStart]["startFrame"], PartsRootInitInfo[ScreenBattle.PrefabName.BattleTankaStart]["endFrame"], false);
				PartsRootDictionary[prefabName].PlaySpriteAnimation("TankaStart", false);
				PartsRootDictionary[prefabName].SetChildTextId("TankaStartText", "screen_battle_tanka01");
			});

			PartsRootDictionary[prefabName].SetSpritesAnimationFrameRange(0, 20);
			GarbezaUICommonButton btn = PartsRootDictionary[prefabName].GetComponent<GarbezaUICommonButton>();
			// Tapping anywhere on the banner's button calls TappedTankaStart, and the tap plays no
			// sound.
			btn.ButtonTapFunc = TappedTankaStart;
			btn.isPlaySound = false;

			ShowPrefab (ScreenBattle.PrefabName.BattleTankaStart, 0);
		}
	}

	/// <summary>
	/// 短歌スタートを表示するハンドカーソル設定
	/// </summary>
	public void SetTankaStartHandCursor() {
		
		string ScreenBattlePrefabName = ScreenBattle.PrefabName.BattleHandCursor.ToString();
		if (PartsRootDictionary.ContainsKey(ScreenBattlePrefabName)) {
			
			string battleRulePrefabName = ScreenBattle.PrefabName.BattleTankaStart.ToString();
			if (PartsRootDictionary.ContainsKey (battleRulePrefabName)) {
				
				// The hand cursor is placed 85 units above the TankaStart banner and at z -72; it
				// needs both the cursor and the banner roots to be loaded.
				Vector3 pos = PartsRootDictionary [battleRulePrefabName].transform.localPosition;
				Transform trans = PartsRootDictionary [ScreenBattlePrefabName].GetUIParts ("BattleHandCursor").transform;
				trans.localPosition = new Vector3 (pos.x, pos.y + 85, -72);
				
				string SpriteName = "BattleHandCursor";
				
				PartsRootDictionary [ScreenBattlePrefabName].SetSpriteAnimationFrameRange (SpriteName, 0, 60);
				PartsRootDictionary [ScreenBattlePrefabName].SetSpriteAnimationLoopNum (SpriteName, 0);
				PartsRootDictionary [ScreenBattlePrefabName].SetActive ();
				PartsRootDictionary [ScreenBattlePrefabName].PlaySpriteAnimation (SpriteName, false);
				
			}
		}
	}

	/// <summary>
	/// 「短歌スタート」が押された時
	/// </summary>
	/// <param name="obj">Object.</param>
	public void TappedTankaStart(GameObject obj) {

		string prefabName = ScreenBattle.PrefabName.BattleTankaStart.ToString();

			// Frames 100 to 120 are the banner's tap response. They play once, and their end
			// triggers TappedTankaStartFinishCallBack.
			float start = 100;
			float end = 120;

			PartsRootDictionary[prefabName].SetSpritesAnimationLoopNum(1);
			PartsRootDictionary[prefabName].SetSpriteAnimationFrameRange("TankaStart", start, end);
			PartsRootDictionary[prefabName].PlaySpriteAnimation("TankaStart", false);
			// アニメーションが終了したらコールバックする関数を登録
			PartsRootDictionary[prefabName].SetSpriteAnimationFinishCallBack("TankaStart", TappedTankaStartFinishCallBack);
	}

	public void TappedTankaStartFinishCallBack(SsSprite sprite) {
		
		// Card icon taps are locked before the tanka starts, so a card cannot be opened during the
		// sequence.
		SetCardIconTapLockFlag (true);
		BattleAudioManager.Play(BattleAudioManager.BattleSE.TankaOK);
		
		string prefabName = ScreenBattle.PrefabName.BattleTankaStart.ToString();
		PartsRootDictionary [prefabName].SetChildText ("TankaStartText", string.Empty);
		// The finish callback is removed and the banner hidden, so replaying this sprite later
		// does not restart the tanka.
		PartsRootDictionary [prefabName].SetSpriteAnimationFinishCallBack("TankaStart", null);
		PartsRootDictionary [prefabName].SetActive (false);
		
		// In a Photon or Bluetooth match where this device is the active player, the attacking
		// player's countdown is stopped. Photon is checked first, and solo play skips both.
		if (Toolbox.PhotonConnector.IsMultiplay && Toolbox.PhotonConnector.PhotonStateManager.IsPlayerMe) {
			NetworkMultiTurnManager.GetInstance ().GetAttackPlayer ().SendMessage ("StopCountDown");
		} else if (Toolbox.BlueToothConnector.IsMultiplay && Toolbox.BlueToothStateManager.IsPlayerMe) {
			MultiTurnManager.GetInstance ().GetAttackPlayer ().SendMessage ("StopCountDown");
		}
		
		/**
		 * Cutin
		 */
		Container.MenchiController.SendMessage ("StartShowTanka");
	}

	/// <summary>
	/// 「短歌スタート」を表す文字列を非表示にする
	/// </summary>
	public void HideTankaStart() {
		string prefabName = ScreenBattle.PrefabName.BattleTankaStart.ToString();

		if (PartsRootDictionary.ContainsKey (prefabName)) {
			// Clears the text and the finish callback before hiding, matching the clean-up done
			// after a tap.
			PartsRootDictionary [prefabName].SetChildText ("TankaStartText", string.Empty);
			PartsRootDictionary [prefabName].SetSpriteAnimationFinishCallBack("TankaStart", null);
			HidePrefab (ScreenBattle.PrefabName.BattleTankaStart);
		}
	}
}
