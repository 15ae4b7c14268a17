/*
 * Shows the result of a compose. It builds the result prefab, registers the parts roots of objects
 * already placed in the scene, wires the title, back, OK and global menu buttons, then animates
 * the experience gauge level by level. Each UpdateGauge call plays one gauge segment and
 * increments upLevelCount. While level-ups remain, the segment's finish callback ShowGauge plays
 * the level-up sound and animation and calls UpdateGauge again; the last segment ends in GaugeEnd.
 * The back and OK buttons clear the material selection and return to the confirm screen, passing
 * DestroyUIPrefabInstance to the screen change.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using static Mirabex.Data;

/// <summary>
/// ScreenComposeResultの制御クラス
/// </summary>
public class ScreenComposeResult: ScreenControllerBase
{
	/// <summary>
	/// Names of objects already in the scene. Their parts roots are registered under the scene
	/// config's keys, and HomeTitle is looked up by this name.
	/// </summary>
	public enum AttachedPrefabName
	{
		HomeBg,
		HomeTitle,
	}

	public enum PrefabName
	{
		CharaComposeResult,
	}

	/// <summary>
	/// 基本PARTS情報
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo 
		= new Dictionary<PrefabName, Dictionary<string, float>>();
	/// <summary>
	/// Scene object whose GarbezaSceneConfig lists the attached prefabs.
	/// </summary>
	private readonly string SCREEN_NAME = "ScreenComposeResult_screen";
	/// <summary>
	/// Gauge fill is measured from 0 to 100. Animation frame numbers are derived as 100 minus a
	/// fill value.
	/// </summary>
	private readonly float GAUGE_MAX = 100;
	/// <summary>
	/// Number of gauge segments already played. It starts at zero as a field default and grows by
	/// one at the end of each UpdateGauge, so nextLevel advances by one per segment.
	/// </summary>
	private int upLevelCount;

	//--------------------------------------------------------------------
	/// <summary>
	/// コンストラクタ
	/// </summary>
	//--------------------------------------------------------------------
	public ScreenComposeResult()
	{
	}
	/// <summary>
	/// 初期化処理
	/// </summary>
	//--------------------------------------------------------------------
	public override bool FuncInitialize()
	{
		//PrefabインスタンスをURLから作る
		CreateUIPrefabInstance();

		//スクリーン付属のPrefabsのRootに入れる辞書
		SetScreenAttachedPrefabsPartsRoot();

		//グローバルメニューコールバック登録
		SetGlobalMenuDelegate();
		//タイトル名差し替え
		SetTopMenuButtonText();
		//戻るボタン挙動差し替え
		SetTopMenuBackButton();
		//強化と進化の切り替えボタン制御
		SetTopMenuSwitchButtonVisible();
		//ボタンの挙動制御
		SetButtonFunction();
		//右端ボタンの名前設定
		SetRightButtonName();

		//ゲージの制御
		SetGauge();

		//完了表示へ切り替え
		string prefabName = PrefabName.CharaComposeResult.ToString();
		// The indexer throws if prefab creation did not register this name. SetGauge above already
		// read the same entry.
		PartsRootDictionary[prefabName].SetActive(true);

		//伸ばされたキャラクターパラメータの取得
		SetCharacterParam();

		// Exactly one of the two level-up animations is switched off: IsSuccess 0 hides the super
		// one, and any other value hides the normal one.
		if (ComposeInfo.IsSuccess == 0) {
			PartsRootDictionary [prefabName].SetActiveSpecifiedObject ("LvupSucsessSuperAnim", false);
		} else {
			PartsRootDictionary [prefabName].SetActiveSpecifiedObject ("LvupSucsessNormalAnim", false);
		}

		// The material selection is cleared as soon as the result is shown. The back and OK
		// handlers clear it again before leaving.
		UserStatus.SelectedComposeMaterialSlotId = null;

		return true;
	}

	/// <summary>
	/// prefabsの初期化パラメータを行ないます
	/// </summary>
	public void SetPrefabInitParams()
	{
		// Add throws on a repeated key, so this runs once per DestroyUIPrefabInstance reset.
		PartsRootInitInfo.Add(PrefabName.CharaComposeResult, new Dictionary<string, float>(){{"loop",1},{"isClear",0},{"startFrame",-1},{"endFrame",-1}});
	}
	
	public void CreateUIPrefabInstance(){
		SetPrefabInitParams();
		
		PrefabName[] keys = PartsRootInitInfo.Keys.ToArray();
		foreach(PrefabName key in keys){
			string prefabName = key.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(prefabName,PartsRootInitInfo[key],PartsRootDictionary);
			
		}
	}
	/// <summary>
	/// Destroys every registered root, including the scene-attached ones, then resets both maps so
	/// initialization can run again.
	/// </summary>
	public void DestroyUIPrefabInstance(){
		foreach(KeyValuePair<string, MirabexUIPartsRootManager> kvp in PartsRootDictionary){
			kvp.Value.DestroyUIObject();
		}
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	}
	//--------------------------------------------------------------------
	/// <summary>
	/// ワールドスクリーンで最初から配置されているプレハブのパーツルートを辞書に登録し
	/// 初期化を行います
	/// </summary>
	//--------------------------------------------------------------------
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		//スクリーン名からスクリーンを取得し
		GameObject screen = GameObject.Find(SCREEN_NAME);
		if(screen != null)
		{
			//スクリーンのコンフィグレータを取得
			GarbezaSceneConfig config = screen.GetComponent<GarbezaSceneConfig>();
			if(config != null)
			{
				foreach(KeyValuePair<string, GameObject> item in config.objLists)
				{
					// Each config entry is searched for a descendant named PartsRoot with a
					// manager. Entries without one are skipped.
					Transform t = GarbezaUIUtility.FindChildRecursively(item.Value.transform,"PartsRoot");
					if(t != null){
						MirabexUIPartsRootManager pm = t.GetComponent<MirabexUIPartsRootManager>();
						if(pm != null)
						{
							pm.StartUpInit(true);
							// Add throws if the key is already registered, for example a config
							// key equal to a created prefab's name.
							PartsRootDictionary.Add(item.Key, pm);
						}
					}
				}
			}
		}
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// グローバルメニューのコールバックを登録
	/// </summary>
	//--------------------------------------------------------------------
	public void SetGlobalMenuDelegate()
	{
		GlobalMenuFactory	gmfRef = GlobalMenuFactory.instance;
		if(gmfRef != null){
			// Tapping a global menu button destroys this screen's UI objects. If the factory is
			// absent, nothing is registered.
			gmfRef.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// トップバーのタイトル文字列の設定
	/// </summary>
	//--------------------------------------------------------------------
	public void SetTopMenuButtonText() {
		
		string prefabName = AttachedPrefabName.HomeTitle.ToString();
		if(PartsRootDictionary.ContainsKey(prefabName))
		{
			PartsRootDictionary[prefabName].SetChildTextId("TitleText", "screen_composeconfirm_01");
		}
	}
	//--------------------------------------------------------------------
	/// <summary>
	/// ボタン設定
	/// </summary>
	//--------------------------------------------------------------------
	public void SetTopMenuBackButton() {
		string prefabName = AttachedPrefabName.HomeTitle.ToString();
		if(PartsRootDictionary.ContainsKey(prefabName))
		{
			// The back button handler is set only when both the HomeTitle root and its BackButton
			// exist.
			GarbezaUICommonButton button =  PartsRootDictionary[prefabName].GetButtonComponent("BackButton");
			if(button !=null){
				button.OnTapDelegate = TappedTopMenuBackButton;
			}
			
		}
	}
	
	/// <summary>
	/// 合成確認画面に戻る(戻るボタンを押したとき)
	/// </summary>
	/// <param name="gameObject">Game object.</param>
	public void TappedTopMenuBackButton(GameObject gameObject)
	{
		// Leaves for the confirm screen with the material selection cleared and
		// DestroyUIPrefabInstance passed to the screen change.
		UserStatus.SelectedComposeMaterialSlotId = null;
		//ScreenComposeConfirmへ遷移
		Toolbox.UIManager.SetNextScreen("ScreenComposeConfirm", DestroyUIPrefabInstance, null ,false ,true );
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// 強化と進化の切り替えボタンを非表示にする
	/// </summary>
	//--------------------------------------------------------------------
	public void SetTopMenuSwitchButtonVisible() {
		string prefabName = AttachedPrefabName.HomeTitle.ToString();
		if(PartsRootDictionary.ContainsKey(prefabName))
		{
			// Both the switch button and its background are hidden.
			PartsRootDictionary[prefabName].SetActiveSpecifiedObject("SystemButton", false);
			PartsRootDictionary[prefabName].SetActiveSpecifiedObject("SystemButtonBg", false);
		}
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// ボタンに機能を割り当てる
	/// </summary>
	//--------------------------------------------------------------------
	private void SetButtonFunction()
	{
		//右下のボタンは「OKボタン」の指定
		string prefabName = PrefabName.CharaComposeResult.ToString();
		GarbezaUICommonButton button = PartsRootDictionary[prefabName].GetButtonComponent("OkButton");
		if(button != null){
			button.OnTapDelegate = SetOkButton;
		}
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// SetOkButtonした時に動作します。
	/// </summary>
	//--------------------------------------------------------------------
	private void SetOkButton(GameObject go)
	{
		UserStatus.SelectedComposeMaterialSlotId = null;
		// Does the same as the back button.
		Toolbox.UIManager.SetNextScreen("ScreenComposeConfirm", DestroyUIPrefabInstance, null ,false ,true );
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// 右端のcomp2ボタンの名前設定
	/// </summary>
	//--------------------------------------------------------------------
	private void SetRightButtonName()
	{
		string prefabName = PrefabName.CharaComposeResult.ToString();
		PartsRootDictionary[prefabName].SetChildTextId("UILabel", "lbl_btn_0010");
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// アイコングラフィックの切り替え
	/// </summary>
	/// <param name="root">親のGameObject</param>
	/// <param name="partsName">置き換えるゲームオブジェクト</param>
	/// <param name="chara">セットするキャラクターデー種</param>
	//--------------------------------------------------------------------
	public void ChangeCardIconGraphic(GameObject root,string partsName,Character chara)
	{
		string prefabName = PrefabName.CharaComposeResult.ToString();
		//PartsRootクラスから置き換えたいパーツの位置・サイズを得る
		if(PartsRootDictionary.ContainsKey(prefabName))
		{
			// uiParts is used without a null check, so partsName must name an existing part.
			GarbezaUIParts uiParts = PartsRootDictionary[prefabName].GetUIParts(partsName);

			//新しいアイコンを作成
			GameObject newIcon = GarbezaUIUtility.AddChild(root);
			// The new icon takes the placeholder part's x and y, a fixed z of -30 and the part's
			// scale; it is built under a new child of root.
			Vector3 temp = new Vector3(uiParts.transform.localPosition.x,
			                           uiParts.transform.localPosition.y,
			                           -30f);
			MirabexBundleIconSprite icon = MirabexBundleIconSprite.CreateBundleIconParts("icon", 
			                                                                        temp, 
			                                                                        uiParts.transform.localScale,
			                                                                        newIcon);
			icon.SetIconFromCharacter(chara, MirabexBundleIconSprite.IconLabelTextType.None, null, 20);
		}
	}

	/// <summary>
	/// キャラクターパラメータの取得
	/// </summary>
	private void SetCharacterParam()
	{
		string prefabName = PrefabName.CharaComposeResult.ToString();
		
		//選択しているキャラクターを取得します
		Character character = UserCharacter.getSlotId(UserStatus.SelectedIconSlotId);

		// The icon is placed under the part named target, at the position of the part named icon.
		GameObject root = PartsRootDictionary [prefabName].GetUIParts ("target").gameObject;

		ChangeCardIconGraphic(root,"icon",character);
		//パーツ類の十字架のテキストセット
		PartsRootDictionary[prefabName].SetChildTextId("HP","screen_composeconfirm_12");
		PartsRootDictionary[prefabName].SetChildTextId("ATK","screen_composeconfirm_13");
		PartsRootDictionary[prefabName].SetChildTextId("SPEED","screen_composeconfirm_14");
		PartsRootDictionary[prefabName].SetChildTextId("reachLv","screen_composeconfirm_24");
		//ラック値のテキストセット
		PartsRootDictionary[prefabName].SetChildText("Luck", string.Format(Toolbox.SystemText.Get("screen_composeconfirm_11"), (character.LuckPoint + character.LuckBonusPoint)));
		
		// Finishes by filling the parameter labels from the source character with no comparison.
		// This empties the three addParam labels and overwrites what the first gauge segment wrote
		// during SetGauge.
		SetCharacterParam(ComposeInfo.SourceCharacter);
	}
	
	//--------------------------------------------------------------------
	/// <summary>
	/// 指定したレベルのキャラクターのパラメータ情報を変更します
	/// </summary>
	/// <param name="level">レベル</param>
	private void SetCharacterParam(int level, Character defaultChara)
	{
		//キャラクターパラメータの取得
		CharacterParam angel = Static.CharacterParamList.List[(CharaId)defaultChara.CharaId];
		// The max level for the character's rarity is the upper bound for the scaling below.
		int maxLevel = Static.GetMaxLevel(angel.RarityId);
		// Works on a clone, so the source character passed in is left unchanged.
		Character character = defaultChara.Clone() as Character;
		character.Level = level;
		// Attack and HP are floored (a scaled 152.7 becomes 152); speed keeps its fraction for
		// one-decimal display.
		character.AttackPoint = Mathf.FloorToInt(ScreenComposeConfirm.CalculateParam(angel.AttackPoint, angel.MaxAttack, level, maxLevel));
		character.HitPoint = Mathf.FloorToInt(ScreenComposeConfirm.CalculateParam(angel.HitPoint, angel.MaxHitPoint, level, maxLevel));
		character.SpeedPoint = ScreenComposeConfirm.CalculateParam(angel.SpeedPoint, angel.MaxSpeed, level, maxLevel);//小数点第1位までの表示

		// Passing the source as defaultChara makes the labels show the gain over it.
		SetCharacterParam(character, defaultChara);
	}
	
	//--------------------------------------------------------------------
	/// <summary>
	/// 指定したキャラクター情報から
	/// パーツ類に情報を与えていきます
	/// </summary>
	/// <param name="chara">Character.</param>
	private void SetCharacterParam(Character chara, Character defaultChara = null)
	{
		// Bonus points always come from the currently selected character, whatever chara is
		// passed.
		Character character = UserCharacter.getSlotId(UserStatus.SelectedIconSlotId);
		string prefabName = PrefabName.CharaComposeResult.ToString();

		if (defaultChara != null) {

			//残りのパーツ類にパラメータを与えていく
			PartsRootDictionary [prefabName].SetChildText ("paramAtk", ScreenComposeConfirm.MakeParamaterString (chara.AttackPoint, character.AttackBonusPoint, defaultChara.AttackBonusPoint, "f0"));
			PartsRootDictionary [prefabName].SetChildText ("paramHp", ScreenComposeConfirm.MakeParamaterString (chara.HitPoint, character.HitPointBonusPoint, defaultChara.HitPointBonusPoint, "f0"));
			PartsRootDictionary [prefabName].SetChildText ("paramSpeed", ScreenComposeConfirm.MakeParamaterString (chara.SpeedPoint, character.SpeedBonusPoint, defaultChara.SpeedBonusPoint, "f1"));

			// Gains are chara minus defaultChara. For example, attack 152 against 140 shows 12,
			// and speed is formatted to one decimal.
			var addParamATK = chara.AttackPoint - defaultChara.AttackPoint;
			var addParamHP = chara.HitPoint - defaultChara.HitPoint;
			var addParamSPEED = chara.SpeedPoint - defaultChara.SpeedPoint;
			PartsRootDictionary [prefabName].SetChildText ("addParamATK", string.Format(Toolbox.SystemText.Get("screen_composeconfirm_08"), addParamATK));
			PartsRootDictionary [prefabName].SetChildText ("addParamHP", string.Format(Toolbox.SystemText.Get("screen_composeconfirm_08"), addParamHP));
			PartsRootDictionary [prefabName].SetChildText ("addParamSPEED", string.Format(Toolbox.SystemText.Get("screen_composeconfirm_08"), addParamSPEED.ToString("f1")));

		} else {

			//残りのパーツ類にパラメータを与えていく
			PartsRootDictionary [prefabName].SetChildText ("paramAtk", ScreenComposeConfirm.MakeParamaterString (chara.AttackPoint, character.AttackBonusPoint, chara.AttackBonusPoint, "f0"));
			PartsRootDictionary [prefabName].SetChildText ("paramHp", ScreenComposeConfirm.MakeParamaterString (chara.HitPoint, character.HitPointBonusPoint, chara.HitPointBonusPoint, "f0"));
			PartsRootDictionary [prefabName].SetChildText ("paramSpeed", ScreenComposeConfirm.MakeParamaterString (chara.SpeedPoint, character.SpeedBonusPoint, chara.SpeedBonusPoint, "f1"));
			PartsRootDictionary [prefabName].SetChildText ("addParamATK", string.Empty);
			PartsRootDictionary [prefabName].SetChildText ("addParamHP", string.Empty);
			PartsRootDictionary [prefabName].SetChildText ("addParamSPEED", string.Empty);
		}
	}


	/// <summary>
	/// ゲージの初期化
	/// </summary>
	private void SetGauge()
	{
		//ゲージにイベントを仕込む
		UpdateGauge();

		//武将の画像に演出を設定
		string prefabName = PrefabName.CharaComposeResult.ToString();
		SsSprite ss = PartsRootDictionary[prefabName].GetUIParts("LvupAnim").gameObject.GetComponent<SsSprite>();
		if (ss != null) 
		{
			//レベル画像を非表示
			ss.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// 連番ゲージの制御
	/// </summary>
	private void UpdateGauge(){
		//ゲージにイベントを仕込む
		string prefabName = PrefabName.CharaComposeResult.ToString();
		string GaugeName = "ExpGage";
		
		//ベースにするキャラクター情報の取得
		Character character = UserCharacter.getSlotId(UserStatus.SelectedIconSlotId);
		//ベースキャラクターの経験値
		Character defaultCharacter = ComposeInfo.SourceCharacter;
		// Static rarity data of the current character drives both the level table lookups and the
		// max level.
		CharacterParam characterParam = Static.CharacterParamList.List[(CharaId)character.CharaId];
		
		//ベースキャラクターのレベルの経験値情報を取得
		CharacterLevelupExpParamUnit defaultUnit = Static.CharacterLevelupExpParam.GetParam(characterParam.RarityId, character.Level);
		
		// The level shown by this segment is OldComposeBaseCharacterLevel plus the segments
		// already played; an old level of 5 gives 5, 6, 7 on successive calls.
		int nextLevel = UserStatus.OldComposeBaseCharacterLevel + upLevelCount;
		int maxLevel = Static.GetMaxLevel(characterParam.RarityId);
		// Uses the Level of the table entry for the current character's level, or maxLevel when no
		// entry exists.
		int beforeLevel = (defaultUnit != null)?defaultUnit.Level:maxLevel;
		// The number of level-up segments. beforeLevel 7 with an old level of 5 gives 2, so calls
		// run with upLevelCount 0, 1 and 2, and only the third takes the final branch.
		int upMaxLevel = beforeLevel-UserStatus.OldComposeBaseCharacterLevel;
		
		// The meter sound plays for each segment below max level; GaugeEnd stops it.
		if(nextLevel < maxLevel){
			MenuAudioManager.Play(MenuAudioManager.MenuSE.ComposeMeter);
		}
		//成長後のレベルの経験値情報を取得
		CharacterLevelupExpParamUnit upUnit = Static.CharacterLevelupExpParam.GetParam(characterParam.RarityId, nextLevel);

		// Fill values run from 0 to 100 and become frames as 100 minus fill, so a fill from 30 to
		// 100 plays frames 0 to 70.
		float startValue = 0f;
		float endValue = GAUGE_MAX;
		// Only the first segment starts partway. Its fill is the source character's exp past
		// upUnit.TotalExp divided by upUnit.NextExp, clamped to 0..1; 250 past with 1000 needed
		// starts at 25. At max level it starts full, and later segments start at 0.
		if(upLevelCount <= 0) 
		{
			if(nextLevel >= maxLevel) 
			{
				startValue = GAUGE_MAX;
			}    
			else 
			{
				int nowExp = (defaultCharacter.Exp - upUnit.TotalExp);
				float nowGaugeParcent = (float)nowExp / (float)upUnit.NextExp;
				nowGaugeParcent = nowGaugeParcent < 0f ? 0f : nowGaugeParcent > 1f ? 1f : nowGaugeParcent;
				startValue = nowGaugeParcent * GAUGE_MAX; 
			}
		}

		// The final segment ends at the current character's progress within its level, or stays
		// full when beforeLevel is at max. Its finish callback becomes GaugeEnd, ending the chain.
		if(upLevelCount >= upMaxLevel) 
		{
			if(beforeLevel >= maxLevel) 
			{
				startValue = GAUGE_MAX;
				endValue = GAUGE_MAX;
			} 
			else 
			{
				
				if(defaultUnit != null)
				{
					int nowExp = (character.Exp - defaultUnit.TotalExp);
					float nowGaugeParcent = (float)nowExp / (float)defaultUnit.NextExp;
					nowGaugeParcent = nowGaugeParcent < 0f ? 0f : nowGaugeParcent > 1f ? 1f : nowGaugeParcent;
					endValue = nowGaugeParcent * GAUGE_MAX;
				}
				
			}
			// The end fill is at least 2, so an end of 0.5 becomes 2 and the range starts at frame
			// 98.
			endValue = endValue < 2f ? 2f : endValue;
			PartsRootDictionary[prefabName].SetSpriteAnimationFinishCallBack(GaugeName, GaugeEnd);
			if(upLevelCount <= 0) 
			{
				// With no level gained, the labels show the current character without gains;
				// otherwise they show gains over the source character.
				SetCharacterParam(character);
			}
			else
			{
				SetCharacterParam(character, defaultCharacter);
			}
		} 
		else 
		{
			// More level-ups remain, so ShowGauge will run this method again when the animation
			// finishes. Labels show the source character, or the source scaled to nextLevel.
			PartsRootDictionary[prefabName].SetSpriteAnimationFinishCallBack(GaugeName, ShowGauge);
			if(upLevelCount <= 0) 
			{
				SetCharacterParam(defaultCharacter);
			}
			else
			{
				SetCharacterParam(nextLevel, defaultCharacter);
			}
		}
		//アニメ開始
		PartsRootDictionary[prefabName].SetSpriteAnimationFrameRange(GaugeName, GAUGE_MAX - endValue, GAUGE_MAX - startValue, false);
		// Every segment plays at speed 1.5 over the range just set.
		PartsRootDictionary[prefabName].SetSpriteAnimationSpeed(GaugeName, 1.5f);
		PartsRootDictionary[prefabName].PlaySpriteAnimation(GaugeName, true);
		
		//表示部切り替え
		PartsRootDictionary[prefabName].SetChildText("Lv", nextLevel.ToString());
		PartsRootDictionary[prefabName].SetChildText("ExpNum", character.Exp.ToString());
		// At max level, the Lv and NextNum labels switch to text ids. Otherwise NextNum is the
		// total exp that completes upUnit's level.
		if(nextLevel >= maxLevel) 
		{
			//MAXのため必要経験値表示を極移動
			PartsRootDictionary[prefabName].SetChildTextId("Lv", "screen_composeconfirm_16");
			PartsRootDictionary[prefabName].SetChildTextId("NextNum", "screen_composeconfirm_17");
		} 
		else if(defaultUnit != null)
		{
			PartsRootDictionary[prefabName].SetChildText("NextNum", (upUnit.TotalExp + upUnit.NextExp).ToString());
		}
		// Level-up segments make the Lv label pulse red to green, adding the tween only once. The
		// first segment removes any tween and resets the colour to white.
		if(upLevelCount > 0){
			TweenColor tweenColor = PartsRootDictionary[prefabName].GetUIParts("Lv").GetComponent<TweenColor>();
			if(tweenColor == null){
				TweenColor component = PartsRootDictionary[prefabName].GetUIParts("Lv").gameObject.AddComponent<TweenColor>();
				component.from = Color.red;
				component.to = Color.green;
				component.duration = 0.3f;
				component.style = UITweener.Style.PingPong;
			}
		}else{
			TweenColor tweenColor = PartsRootDictionary[prefabName].GetUIParts("Lv").gameObject.GetComponent<TweenColor>();
			if(tweenColor != null){
				GameObject.Destroy(tweenColor);
				PartsRootDictionary[prefabName].GetUIParts("Lv").Label.TextColor = Color.white;
			}
		}
		// Increments after all reads, so the next call computes nextLevel one higher and may take
		// the final branch.
		upLevelCount++;


	}
	
	//--------------------------------------------------------------------
	/// <summary>
	/// 武将の画像を点灯させる
	/// ゲージ切替時に表示させる
	/// </summary>
	//--------------------------------------------------------------------
	private void ShowGauge(SsSprite sprite)
	{
		// Runs when a non-final segment finishes. It plays the level-up sound, starts the next
		// segment, then rewinds LvupAnim to frame 0 and replays it after SetGauge hid it.
		MenuAudioManager.Play(MenuAudioManager.MenuSE.ComposeLevelUp);
		//表示命令
		UpdateGauge();
		//武将の画像に演出を設定
		string prefabName = PrefabName.CharaComposeResult.ToString();
		SsSprite ss = PartsRootDictionary[prefabName].GetUIParts("LvupAnim").gameObject.GetComponent<SsSprite>();
		if (ss != null) {
			ss.gameObject.SetActive(true);
			ss.AnimFrame = 0;
			ss.Play();
		}
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// ゲージアニメの終了
	/// </summary>
	//--------------------------------------------------------------------
	private void GaugeEnd(SsSprite sprite)
	{
		// Stops the meter sound and clears finish callbacks on the result parts root, so no
		// further segment starts.
		MenuAudioManager.Stop(MenuAudioManager.MenuSE.ComposeMeter);

		//登録済コールバックの削除
		string prefabName = PrefabName.CharaComposeResult.ToString();
		if(PartsRootDictionary.ContainsKey(prefabName))
		{
			PartsRootDictionary[prefabName].SetSpritesAnimationFinishCallBack(null);
		}
	}
}
