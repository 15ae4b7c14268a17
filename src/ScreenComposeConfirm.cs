/*
 * Builds a confirmation screen for combining material characters into a chosen base character. It
 * previews the cost, the experience gained, the resulting level, the stat gains and the luck, and
 * then either moves on to the effect screen or explains why it cannot. FuncInitialize runs setup
 * in a fixed order: it creates its own prefabs and collects the scene's attached parts into one
 * name-keyed dictionary, wires the top menu, copies the nonzero material slot ids from UserStatus,
 * then sets the buttons and fills both panels. The static helpers compute money, experience, luck
 * and stat text from UserCharacter and Static tables. Each screen change passes a teardown
 * callback, and only the back button and global menu also clear the compose selection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using static Mirabex.Data;
using UnityEngine;

public class ScreenComposeConfirm : ScreenControllerBase {
	/// <summary>
	/// Names of the scene's attached prefabs; their ToString values are the keys looked up in
	/// PartsRootDictionary.
	/// </summary>
	public enum AttachedPrefabName {
		HomeBg,
		HomeTitle
	}

	/// <summary>
	/// Names of the prefabs this screen creates itself; their ToString values are both the prefab
	/// names and the dictionary keys.
	/// </summary>
	public enum PrefabName {
		CharaComposeConfirm,
		TapBlocker
	}

	/// <summary>
	/// Side length used for the square tap collider added to each material icon slot.
	/// </summary>
	public const int ICON_SIZE = 96;
	/// <summary>
	/// The currently open message box, or null; DestroyPopupWindow destroys it and clears this
	/// field.
	/// </summary>
	private MirabexCommonMessageBox popupWindow;

	/// <summary> 公開パーツルート </summary>
	Dictionary <string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	/// <summary>
	/// Keys decide which prefabs CreateUIPrefabInstance builds; each value is a map of init
	/// settings, such as depth for the tap blocker.
	/// </summary>
	Dictionary <PrefabName ,Dictionary <string, float>> PartsRootInitInfo = new Dictionary <PrefabName, Dictionary<string,float>>();

	/// <summary>
	/// Name of the scene GameObject whose GarbezaSceneConfig lists the attached prefabs.
	/// </summary>
	private readonly string SCREEN_NAME = "ScreenComposeConfirm_screen";
	/// <summary>
	/// Full pixel width of both experience bars; a fill ratio of 1 maps to this width.
	/// </summary>
	readonly int MAX_WEIDTH = 467;
	/// <summary>
	/// Selected material slot ids with zeros removed, rebuilt on each initialize; every cost,
	/// experience and luck calculation on this screen reads it.
	/// </summary>
	List<int> MATERIAL_SLOTID_LIST = new List<int>();

	/// <summary> 初期化とＵＩパーツの配置 </summary>
	public override bool FuncInitialize() {

		// ＵＩパーツ座標定義
		CreateUIPrefabInstance();

		// グローバルメニュー公開パーツ
		SetScreenAttachedPrefabsPartsRoot();
		// グローバルメニューデリゲート
		SetGlobalMenuDelegate();
		// タイトル文字
		SetTopMenuButtonText();
		// 戻るボタン
		SetTopMenuBackButton();
		// 切替えボタン非表示
		SetTopMenuSwitchButtonVisible();

		// Clearing first keeps a re-initialized screen from keeping the previous selection's ids.
		MATERIAL_SLOTID_LIST.Clear();
		// SelectedComposeMaterialSlotId is a fixed-size array where 0 marks an empty slot. For
		// example, {12, 0, 7, 0, 0} becomes the list [12, 7].
		if(UserStatus.SelectedComposeMaterialSlotId != null)
		{
			for(int i = 0; i < UserStatus.SelectedComposeMaterialSlotId.Length; i++)
			{
				var slot_id = UserStatus.SelectedComposeMaterialSlotId[i];
				if(slot_id != 0)
				{
					MATERIAL_SLOTID_LIST.Add(slot_id);
				}
			}
		}

		// ボタン
		SetButtonFunction();
		//キャラ選択
		var obj_name = PrefabName.CharaComposeConfirm.ToString();
		// Must follow CreateUIPrefabInstance, since the indexer throws if the key was never added.
		PartsRootDictionary[obj_name].SetActive(true);
		// Both panel fills run after the list is built, because they compute totals from
		// MATERIAL_SLOTID_LIST.
		SetBaseCharacterParam();
		SetMaterialCharacterParam();

		return(true);
	}



	/* ============================================================= */
	/// <summary>PartsRootの初期パラメータ設定</summary>
	public void SetPrefabInitParams()
	{
		// Dictionary.Add throws on a duplicate key, so this only works on a fresh dictionary;
		// DestroyUIPrefabInstance replaces both dictionaries for that reason.
		PartsRootInitInfo.Add(PrefabName.CharaComposeConfirm, new Dictionary<string, float>());
		// The tap blocker gets depth 1 so it can sit in front of the screen while a popup is
		// shown.
		PartsRootInitInfo.Add(PrefabName.TapBlocker, new Dictionary<string, float>(){{"depth", 1}});
	}
	/* ============================================================= */
	/// <summary>PartsRootの作成</summary>
	public void CreateUIPrefabInstance()
	{
		SetPrefabInitParams();
		// Keys are copied to an array before the loop; the creation call fills
		// PartsRootDictionary, not this map.
		var key_array = PartsRootInitInfo.Keys.ToArray();

		foreach(var key in key_array){
			var obj_name = key.ToString();
			MirabexUIUtility.CreateUIPrefabInstance(obj_name, PartsRootInitInfo[key], this.PartsRootDictionary);
		}
	}
	/* ============================================================= */
	/// <summary>PartsRootの破棄</summary>
	public void DestroyUIPrefabInstance()
	{
		// Each part root destroys its own UI objects before the dictionaries are swapped for empty
		// ones.
		foreach(var partroot_item in PartsRootDictionary)
		{
			partroot_item.Value.DestroyUIObject();
		}

		// New instances rather than Clear, so a later SetPrefabInitParams can Add its keys again
		// without throwing.
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float> >();

		// Also closes any open popup, so a screen change never leaves a message box behind.
		DestroyPopupWindow();
	}
	/* ============================================================= */
	/// <summary>グローバルメニュー公開パーツの取得</summary>
	public void SetScreenAttachedPrefabsPartsRoot() {
		// If the scene object or its config is missing, nothing is added and every later HomeTitle
		// lookup is skipped by its ContainsKey check.
		var obj_root = GameObject.Find( this.SCREEN_NAME );

		if (obj_root != null) {
			var config = obj_root.GetComponent<GarbezaSceneConfig>();
			if (config != null) {
				foreach (var x in config.objLists) {
					// Only attached prefabs that have a child named PartsRoot with a manager are
					// registered, under the config's own key.
					var part_root = GarbezaUIUtility.FindChildRecursively(x.Value.transform, "PartsRoot");
					if(part_root != null) {
						var comp = part_root.GetComponent<MirabexUIPartsRootManager>();
						if( comp != null ) {
							comp.StartUpInit(true);
							this.PartsRootDictionary.Add(x.Key, comp);
						}
					}
				}
			}
		}
	}
	
	/* ============================================================= */
	/// <summary>グローバルメニューデリゲート</summary>
	public void SetGlobalMenuDelegate() {
		var global_menu = GlobalMenuFactory.instance;
		if(global_menu != null){
			// A global menu tap then tears down the parts and also resets the compose data in
			// UserStatus.
			global_menu.ButtonTappedDelegate = this.DestroyUIPrefabInstanceAndDeleteData;
		}
	}
	/* ============================================================= */
	/// <summary>グローバルメニューのボタンのテキストIDを変更</summary>
	public void SetTopMenuButtonText() {
		var attached_pront_name = AttachedPrefabName.HomeTitle.ToString();
		if(this.PartsRootDictionary.ContainsKey(attached_pront_name)){
			this.PartsRootDictionary[attached_pront_name].SetChildTextId("TitleText", "screen_composeconfirm_01");
		}
	}
	/* ============================================================= */
	/// <summary>戻るボタン</summary>
	public void SetTopMenuBackButton() {
		var attached_pront_name = AttachedPrefabName.HomeTitle.ToString();
		if(this.PartsRootDictionary.ContainsKey(attached_pront_name)){
			var backbutton = this.PartsRootDictionary[attached_pront_name].GetButtonComponent("BackButton");
			if(backbutton != null) {
				backbutton.OnTapDelegate = TappedTopMenuBackButton;
			}
		}
	}
	/* ============================================================= */
	/// <summary>グローバルメニューのボタン(戻る)タップイベント</summary>
	public void TappedTopMenuBackButton(GameObject gameObject) {
		// All three origin flags are cleared before leaving for the box menu, unlike the
		// change-base path, which sets one of them.
		UserStatus.FromComposeBaseSelect = false;
		UserStatus.FromComposeMaterialSelect = false;
		UserStatus.FromComposeCharaBoxPopup = false;
		// Uses the full teardown, so the material selection and the totals are reset on this
		// route.
		Toolbox.UIManager.SetNextScreen("ScreenBoxMenu", DestroyUIPrefabInstanceAndDeleteData, null, false, true);
	}
	/* ============================================================= */
	/// <summary>切替えボタンの表示切り替え</summary>
	public void SetTopMenuSwitchButtonVisible()
	{
		var attached_pront_name = AttachedPrefabName.HomeTitle.ToString();
		if(this.PartsRootDictionary.ContainsKey(attached_pront_name)){
			// Both the button and its background are hidden, and nothing on this screen turns them
			// back on.
			this.PartsRootDictionary[attached_pront_name].SetActiveSpecifiedObject("SystemButton", false);
			this.PartsRootDictionary[attached_pront_name].SetActiveSpecifiedObject("SystemButtonBg", false);
		}
	}
	/* ============================================================= */
	/// <summary>終了時の処理</summary>
	public void DestroyUIPrefabInstanceAndDeleteData() {
		DestroyUIPrefabInstance();

		UserStatus.FromComposeBaseSelect = false;
		// A fresh array of five zeros marks every material slot empty, which matches the five icon
		// slots shown on this screen.
		UserStatus.SelectedComposeMaterialSlotId  = new int[5];
		UserStatus.SelectedIconSlotId = 0;
		UserStatus.TotalComposeExp     = 0;
		UserStatus.TotalComposeNeedMoney = 0;
		UserStatus.TotalSaleAddMoney    = 0;
	}
	/* ============================================================= */
	/// <summary>ボタンのイベント</summary>

	private void SetButtonFunction(){
		// 選択キャラ
		var obj_name = PrefabName.CharaComposeConfirm.ToString();

		// The NG button leads back to base character selection.
		var ng_button = PartsRootDictionary[obj_name].GetButtonComponent("NgButton");
		if(ng_button != null){
			ng_button.OnTapDelegate = SetChangeBaseButton;
		}

		var ok_button = PartsRootDictionary[obj_name].GetButtonComponent("OkButton");
		if(ok_button != null){
			// The OK handler is set even when composing is not possible. A tap then runs the same
			// checks again and shows a message instead of starting.
			ok_button.OnTapDelegate = SetComposeStartButton;

			// The missing-material check comes first, so with no materials the money label is
			// never shown, even if money is also short.
			if(!CanComposeMaterial())
			{
				PartsRootDictionary[obj_name].SetChildTextId("UILabelOk", "screen_composeconfirm_03");
				// The sprite is swapped only in these two failing cases; the prefab's own sprite
				// stays when both checks pass.
				PartsRootDictionary[obj_name].GetUIParts("OkButton").Sprite.spriteName = "button_01";
			}
			else if(!HaveEnoughMoney())
			{
				PartsRootDictionary[obj_name].SetChildTextId("UILabelOk", "screen_composeconfirm_02");
				PartsRootDictionary[obj_name].GetUIParts("OkButton").Sprite.spriteName = "button_01";
			}
		}
	}
	/* ============================================================= */
	/// <summary>ベースキャラの変更ボタンイベント</summary>
	private void SetChangeBaseButton(GameObject go){
		// Only the base-select flag is set; presumably the box screen reads it to decide what to
		// pick.
		UserStatus.FromComposeBaseSelect = true;
		UserStatus.FromComposeMaterialSelect = false;
		UserStatus.FromComposeCharaBoxPopup = false;
		// ベース選言画面に遷移
		Toolbox.UIManager.SetNextScreen("ScreenCharacterBox", this.DestroyUIPrefabInstance, null, true);
	}
	
	/* ============================================================= */
	/// <remarks>強化に使用する素材があるか</remarks>
	private bool CanComposeMaterial()
	{
		// MATERIAL_SLOTID_LIST holds only nonzero ids, so in practice this returns true exactly
		// when the list is not empty.
		if(MATERIAL_SLOTID_LIST == null){
			return false;
		}

		foreach(var id in MATERIAL_SLOTID_LIST)
		{
			if(id != 0){
				return true;
			}
		}

		return false;
	}

	/* ============================================================= */
	/// <summary>お金が足りているか</summary>
	private bool HaveEnoughMoney(){
		// 該当キャラを取得
		var chara = UserCharacter.getSlotId(UserStatus.SelectedIconSlotId);

		// 消費額から判定
		UserStatus.TotalComposeNeedMoney = CalcComposeTotalMoney(chara.Level, MATERIAL_SLOTID_LIST.ToArray());
		// Cost equal to GameMoney passes; only a strictly higher cost fails.
		if(UserStatus.TotalComposeNeedMoney > UserStatus.GameMoney){
			return(false);
		}
		return(true);
	}

	/* ============================================================= */
	/// <summary>強化ボタンイベント</summary>
	private void SetComposeStartButton(GameObject go){
		// 必要お金も満たしてるか
		if(CanComposeMaterial() == false){
			// Repeats the checks from SetButtonFunction at tap time, using the first argument as
			// the title id and the second as the message id.
			ShowMessage("screen_composeconfirm_03", "screen_composeconfirm_05");
			return;
		}
		if(HaveEnoughMoney() == false){
			ShowMessage("screen_composeconfirm_02", "screen_composeconfirm_04");
			return;
		}

		var chara = UserCharacter.getSlotId(UserStatus.SelectedIconSlotId);
		var chara_param = Static.CharacterParamList.List[(CharaId)chara.CharaId];
		// Experience is computed here so UserStatus holds both TotalComposeExp and, from
		// HaveEnoughMoney, TotalComposeNeedMoney before the screen change.
		UserStatus.TotalComposeExp = CalcComposeTotalExp(chara_param.AttributeId, MATERIAL_SLOTID_LIST.ToArray());
		
		
		// Relies on Unity's implicit bool conversion of the object, so a missing or destroyed
		// network manager means the tap does nothing.
		if(Toolbox.NetworkManager) {
			StartCoroutine(SendData());
		}
	}
	/* ============================================================= */
	/// <summary>送信</summary>
	private IEnumerator SendData() {
		// Waits one frame before the screen change.
		yield return 0;

		UserStatus.FromComposeBaseSelect = false;
		UserStatus.FromComposeMaterialSelect = false;
		UserStatus.FromComposeCharaBoxPopup = false;
		// Uses the parts-only teardown, so the selection and totals stay in UserStatus when the
		// effect screen is requested.
		Toolbox.UIManager.SetNextScreen("ScreenComposeEffect", this.DestroyUIPrefabInstance, null, true, false);
	}

	/// <summary>送信失敗</summary>
	private void SendResultErrorHandler(NetworkTaskBase.EndCode code) {
		//通信エラーは無視
		if(code == NetworkTaskBase.EndCode.ErrorConnect){
		}
	}

	/* ============================================================= */
	/// <summary>素材から取得する経験値を計算する</summary>
	public static int CalcComposeExp(CharacterParam material_chara, AttributeId attributeId ) {
		// The amount depends on both the material's parameters and the base character's attribute,
		// as looked up by ComposeParamManager.
		return Static.ComposeParamManager.GetExp(material_chara, attributeId);
	}
	
	/// <summary>素材数で取得する経験値の算出</summary>
	public static int CalcComposeTotalExp(AttributeId attribute, int[] materialsSlotId){
		// Zero entries are skipped, so an array of only zeros also yields 0.
		if(materialsSlotId == null || materialsSlotId.Length == 0){
			return(0);
		}
		int exp = 0;
		foreach(var item in materialsSlotId){
			if(item == 0){
				continue;
			}
			var chara = UserCharacter.getSlotId(item);
			// The material's CharaId is cast to CharaId to index the static parameter list, and
			// the base attribute is passed through for every material.
			var chara_param = Static.CharacterParamList.List[(CharaId)chara.CharaId];
			
			exp += CalcComposeExp(chara_param, attribute);
		}
		
		return(exp);
	}

	/* ============================================================= */
	/// <summary>必要お金の算出</summary>
	public static int CalcComposeMoney(int luck, int level){
		// Each product is truncated to int separately. For example, with factors of 2.5 and 3.5,
		// luck 3 and level 10 give 7 + 35 = 42.
		return (int)(luck * Static.ComposeParamManager.MoneyMaterialLuck) + ((int)(level * Static.ComposeParamManager.MoneySourceLevel));
	}
	
	/// <summary>必要お金の算出</summary>
	public static int CalcComposeTotalMoney(int baseLevel, int[] materialsSlotId){
		// The per-material cost always uses the base character's level, not the material's.
		if(materialsSlotId == null || materialsSlotId.Length == 0){
			return(0);
		}
		int money = 0;
		foreach(var item in materialsSlotId){
			if(item == 0){
				continue;
			}
			var chara = UserCharacter.getSlotId(item);

			// The cost uses luck plus luck bonus of each material. For example, with factors 2 and
			// 3, a base level of 10 and materials of luck 3 and 5, the sum is (6 + 30) + (10 + 30)
			// = 76.
			money += CalcComposeMoney(chara.LuckPoint + chara.LuckBonusPoint, baseLevel);
		}
		// MoneyBase is added once, and only when some cost was summed, so an empty selection costs
		// 0, not the base fee.
		if(money > 0)
		{
			money += Static.ComposeParamManager.MoneyBase;
		}
		
		return(money);
	}

	/* ============================================================= */
	/// <summary>キャラステータスの計算</summary>
	public static float CalculateParam(float basePoint, float maxPoint, int level, int maxLevel)
	{
		// Linear interpolation from basePoint at level 1 to maxPoint at maxLevel. For example,
		// base 100, max 300, level 6 and maxLevel 11 give 100 + 200 * 5 / 10 = 200. The division
		// is floating point, so a maxLevel of 1 yields infinity or NaN rather than an exception.
		return (basePoint + (maxPoint - basePoint) * (level - 1) / (maxLevel - 1));
	}

	/* ============================================================= */
	/// <summary>進化ツリー素材分のラックの計算</summary>
	public static int CalcilateAddLuck(string baseEvolveId, int[] slotIdArray)
	{
		int plusLock = 0;
		// Unlike the Calc total helpers, zero ids are not skipped here; callers pass the filtered
		// MATERIAL_SLOTID_LIST.
		foreach(var materialSlotId in slotIdArray)
		{
			var chara = UserCharacter.getSlotId(materialSlotId);
			var chara_param = Static.CharacterParamList.List[(CharaId)chara.CharaId];
			if(chara_param.EvolveId == baseEvolveId)
			{
				// Only LuckPoint counts, not LuckBonusPoint, and only for materials in the base
				// character's evolve tree.
				plusLock += chara.LuckPoint;
			}
		}
		return plusLock;
	}

	/* ============================================================= */
	/// <summary>Luckの表示数値計算</summary>
	public static int CalcilateLuck(int luck, RarityId rare)
	{
		//表示ラック
		var display_luck = luck;
		//最大ラック補正
		if(display_luck >= Static.GetMaxLuck(rare)){
			// Once luck reaches the rarity's maximum, the shown value jumps to maximum plus bonus.
			// For example, with max 20 and bonus 5, luck 22 shows 25, while luck 19 shows 19.
			display_luck = Static.GetMaxLuck(rare) + Static.GetMaxLuckBonus(rare);
		}
		return display_luck;
	}

	/* ============================================================= */
	/// <summary>パラメータ表示用文字列生成</summary>
	public static string MakeParamaterString(float baseParam, float bonusParam, float preBonus, string format = "f0")
	{
		string rev_string = string.Empty;

		// A zero bonus adds no suffix, so only the formatted base value is shown.
		if(bonusParam != 0)
		{
			// The bonus is formatted with the same format string as the base value, such as "f1"
			// for speed.
			rev_string = string.Format(Toolbox.SystemText.Get("screen_composeconfirm_08"), bonusParam.ToString(format));

			// The bonus text gets the extra wrap only when it beats preBonus, which callers set to
			// the character's current bonus, so only increases are marked.
			if(bonusParam > preBonus)
			{
				rev_string = string.Format(Toolbox.SystemText.Get("screen_composeconfirm_07"), rev_string);
			}
		}

		// The base value and the optional bonus text are joined first, then placed in the outer
		// template.
		return string.Format(Toolbox.SystemText.Get("screen_composeconfirm_06"), baseParam.ToString(format) + rev_string);
	}
	
	
	// =====================================
	// ベースキャラ
	// =====================================
	/// <summary>データ反映</summary>
	private void SetBaseCharacterParam() {
		var obj_name = PrefabName.CharaComposeConfirm.ToString();
		var chara = UserCharacter.getSlotId(UserStatus.SelectedIconSlotId);
		var chara_param = Static.CharacterParamList.List[(CharaId)chara.CharaId];

		// The level before composing is stored in UserStatus; nothing on this screen reads it
		// back.
		UserStatus.OldComposeBaseCharacterLevel = chara.Level;
		
		var icon_root = PartsRootDictionary[obj_name].GetUIParts("target").gameObject;
		// The base icon is placed under the "target" part at the position and scale of the
		// "iconBase" part.
		ChangeCardIconGraphic(icon_root, "iconBase", chara);

		//次回レベルまでの経験値を計算
		var nextExpParam = Static.CharacterLevelupExpParam.GetParam(chara_param.RarityId, chara.Level);
		int currentExp = chara.Exp;
		int nextExp = nextExpParam.NextExp;

		int max_level = Static.GetMaxLevel(chara_param.RarityId);

		int need_money = CalcComposeTotalMoney(chara.Level, MATERIAL_SLOTID_LIST.ToArray());
		int total_exp = CalcComposeTotalExp(chara_param.AttributeId, MATERIAL_SLOTID_LIST.ToArray());

		int plusLock = CalcilateAddLuck(chara_param.EvolveId, MATERIAL_SLOTID_LIST.ToArray());

		// 消費
		PartsRootDictionary[obj_name].SetChildTextId("spendGold", "screen_composeconfirm_09");
		PartsRootDictionary[obj_name].SetChildText("paramGold", need_money.ToString());
		// 獲得

		PartsRootDictionary[obj_name].SetChildTextId("getExp", "screen_composeconfirm_10");
		PartsRootDictionary[obj_name].SetChildText("paramExp", total_exp.ToString());

		// Experience already earned inside the current level. For example, 230 total with a level
		// start of 200 gives 30.
		int diff_exp = currentExp - nextExpParam.TotalExp;

		// With no progress into the level the base bar is hidden, not drawn at its 2-pixel
		// minimum.
		if(diff_exp == 0)
		{
			// 非表示
			PartsRootDictionary[obj_name].SetActiveSpecifiedObject("ExpBar", false);
		}
		else
		{
			// At max level the bar is drawn full. Otherwise, with 30 of 100, the ratio is 0.3,
			// giving floor(0.3 * 467) = 140 pixels.
			float dy = (chara.Level >= max_level) ? 1f : ((float)(diff_exp) / (float)nextExp);
			dy = dy < 0f ? 0f : dy > 1f ? 1f : dy; 
			var width = UnityEngine.Mathf.Floor(dy * MAX_WEIDTH);
			// A 2-pixel minimum keeps a tiny but nonzero progress visible.
			width = width < 2 ? 2 : width;

			var tmp = PartsRootDictionary[obj_name].GetUIParts("ExpBar");
			tmp.Sprite.SetDimensions((int)width, 10);
		}

		// The preview bar only appears when composing adds experience and the base can still level
		// up.
		if(total_exp == 0 || chara.Level >= max_level)
		{
			// 非表示
			PartsRootDictionary[obj_name].SetActiveSpecifiedObject("ExpBarAdd", false);
		}
		else
		{
			// Current progress plus the gain, capped at one level's span. For example, 30 + 50
			// over 100 gives floor(0.8 * 467) = 373 pixels; any overflow past one level still
			// draws a full bar.
			float dy = (float)(diff_exp + total_exp) / (float)nextExp;
			dy = dy < 0f ? 0f : dy > 1f ? 1f : dy; 

			var width = UnityEngine.Mathf.Floor(dy * MAX_WEIDTH);
			width = width < 2 ? 2 : width;
			width = width > MAX_WEIDTH ? MAX_WEIDTH : width;

			var tmp = PartsRootDictionary[obj_name].GetUIParts("ExpBarAdd");
			tmp.Sprite.SetDimensions((int)width, 10);
		}

		// A null result is treated as reaching the rarity's max level.
		var level = Static.CharacterLevelupExpParam.GetLevel(chara_param.RarityId, chara.Level, currentExp, total_exp);
		int next_level = (level == null) ? Static.GetMaxLevel(chara_param.RarityId) : level.Level;

		// パラメータ 固定値と　ボーナスの引き継ぎ
		var up_hp = chara.AttackBonusPoint;
		var up_atk = chara.HitPointBonusPoint;
		var up_spd = chara.SpeedBonusPoint;

		// Materials from the base's evolve tree pass on all three bonuses; others pass on only
		// those their Compose flags allow.
		foreach(var materialSlotId in MATERIAL_SLOTID_LIST)
		{
			var comp_chara = UserCharacter.getSlotId(materialSlotId);
			var comp_param = Static.CharacterParamList.List[(CharaId)comp_chara.CharaId];

			if(chara_param.EvolveId == comp_param.EvolveId )
			{
				// ツリー一致の場合は全て引き継ぎ
				up_hp += comp_chara.AttackBonusPoint;
				up_atk += comp_chara.HitPointBonusPoint;
				up_spd += comp_chara.SpeedBonusPoint;
			}else{
				// 共通パラメータの確認
				if(comp_param.ComposeAttackPoint){
					up_hp += comp_chara.AttackBonusPoint;
				}
				if(comp_param.ComposeHitPoint){
					up_atk += comp_chara.HitPointBonusPoint;
				}
				if(comp_param.ComposeSpeedPoint){
					up_spd += comp_chara.SpeedBonusPoint;
				}
			}
		}

		// Each summed bonus is capped at the base's own maximum for that stat.
		if(up_hp > chara_param.MaxAttackBonusPoint)
		{
			up_hp = chara_param.MaxAttackBonusPoint;
		}
		if(up_atk > chara_param.MaxHitPointBonusPoint)
		{
			up_atk = chara_param.MaxHitPointBonusPoint;
		}
		if(up_spd > chara_param.MaxSpeedBonusPoint)
		{
			up_spd = chara_param.MaxSpeedBonusPoint;
		}

		// The current bonus is passed as preBonus, so the text marks a stat only when composing
		// would raise its bonus.
		string rev_atk = MakeParamaterString(chara.AttackPoint, up_hp, chara.AttackBonusPoint);
		string rev_hp = MakeParamaterString(chara.HitPoint, up_atk, chara.HitPointBonusPoint);
		string rev_spd = MakeParamaterString(chara.SpeedPoint, up_spd, chara.SpeedBonusPoint, "f1");

		// 固定ラックの確認
		var rev_luck = string.Format(Toolbox.SystemText.Get("screen_composeconfirm_11"), CalcilateLuck(chara.LuckPoint + plusLock, chara_param.RarityId));

		// ラベル
		PartsRootDictionary[obj_name].SetChildTextId("HP", "screen_composeconfirm_12");
		PartsRootDictionary[obj_name].SetChildTextId("ATK", "screen_composeconfirm_13");
		PartsRootDictionary[obj_name].SetChildTextId("SPEED", "screen_composeconfirm_14");

		// パラメータ
		PartsRootDictionary[obj_name].SetChildText("paramHp", rev_hp);
		PartsRootDictionary[obj_name].SetChildText("paramAtkTar", rev_atk);
		PartsRootDictionary[obj_name].SetChildText("paramSpeed", rev_spd);
		PartsRootDictionary[obj_name].SetChildText("Luck", rev_luck);

		//現在レベル
		PartsRootDictionary[obj_name].SetChildText("ExpNum",  currentExp.ToString());

		if(chara.Level >= max_level){
			PartsRootDictionary[obj_name].SetChildTextId("NextNum", "screen_composeconfirm_17");	//－－－
		}else{
			// Experience still needed for the next level. For example, a span of 100 with 30
			// earned shows 70.
			PartsRootDictionary[obj_name].SetChildText("NextNum", (nextExp - diff_exp).ToString());
		}

		PartsRootDictionary[obj_name].SetChildTextId("reachLv", "screen_composeconfirm_15");
		PartsRootDictionary[obj_name].SetChildText("MaxLvText", string.Format(Toolbox.SystemText.Get("screen_composeconfirm_25"), max_level));

		// レベル表示
		if(next_level > chara.Level)
		{
			if(next_level >= max_level)
			{
				PartsRootDictionary[obj_name].SetChildTextId("Lv", "screen_composeconfirm_16");	//MAX
			}else{
				PartsRootDictionary[obj_name].SetChildText("Lv",  next_level.ToString());
			}

			// 次の計算
			var hp_add = UnityEngine.Mathf.FloorToInt(CalculateParam(chara_param.AttackPoint, chara_param.MaxAttack, next_level, max_level) - chara.AttackPoint);
			var atk_add = UnityEngine.Mathf.FloorToInt(CalculateParam(chara_param.HitPoint, chara_param.MaxHitPoint, next_level, max_level) - chara.HitPoint);
			// Speed is not floored, and is shown with one decimal place.
			var spd_add = CalculateParam(chara_param.SpeedPoint, chara_param.MaxSpeed, next_level, max_level) - chara.SpeedPoint;
			
			if(atk_add > 0){
				PartsRootDictionary[obj_name].SetChildText("addParamHP", string.Format(Toolbox.SystemText.Get("screen_composeconfirm_08"), atk_add));
			}else{
				PartsRootDictionary[obj_name].SetActiveSpecifiedObject("addParamHP", false);
			}
			
			if(hp_add > 0){
				PartsRootDictionary[obj_name].SetChildText("addParamATK", string.Format(Toolbox.SystemText.Get("screen_composeconfirm_08"), hp_add));
			}else{
				PartsRootDictionary[obj_name].SetActiveSpecifiedObject("addParamATK", false);
			}
			
			if(spd_add > 0){
				PartsRootDictionary[obj_name].SetChildText("addParamSPEED", string.Format(Toolbox.SystemText.Get("screen_composeconfirm_08"), spd_add.ToString("f1")));
			}else{
				PartsRootDictionary[obj_name].SetActiveSpecifiedObject("addParamSPEED", false);
			}
		}else{
			PartsRootDictionary[obj_name].SetChildTextId("Lv", "screen_composeconfirm_17");	//－－－
			// If the Lv label carries a color tween, it is removed and the text color reset to
			// white, so the placeholder shows without the animation.
			var tween = PartsRootDictionary[obj_name].GetUIParts("Lv").gameObject.GetComponent<TweenColor>();
			
			if(tween != null){
				GameObject.Destroy(tween);
				PartsRootDictionary[obj_name].GetUIParts("Lv").Label.TextColor = Color.white;
			}
			
			PartsRootDictionary[obj_name].SetActiveSpecifiedObject("addParamHP", false);
			PartsRootDictionary[obj_name].SetActiveSpecifiedObject("addParamATK", false);
			PartsRootDictionary[obj_name].SetActiveSpecifiedObject("addParamSPEED", false);
		}

		// 連結したのでフラッシュさせる
		if(plusLock > 0){
			var tween = PartsRootDictionary[obj_name].GetUIParts("Luck").GetComponent<TweenColor>();
			if(tween == null){
				var add_tween = PartsRootDictionary[obj_name].GetUIParts("Luck").gameObject.AddComponent<TweenColor>();
				add_tween.from = Color.red;
				add_tween.to = Color.green;
				add_tween.duration = 0.3f;
				add_tween.style = UITweener.Style.PingPong;
			}
		}

	}

	// =====================================
	// 素材キャラ
	// =====================================
	/// <summary>データ反映</summary>
	private void SetMaterialCharacterParam() {
		var obj_name = PrefabName.CharaComposeConfirm.ToString();

		// All five slots get a tap area, including empty ones, so any slot opens material
		// selection.
		for(int i = 0; i < 5; i++)
		{
			var icon_str = "icon" + (i+1).ToString();
			var icon_go = PartsRootDictionary[obj_name].GetUIParts(icon_str).gameObject;
			var cmp = icon_go.AddComponent<GarbezaUICommonButton>();
			cmp.TapAnimation = false;
			var box_collider = icon_go.gameObject.AddComponent<BoxCollider>();
			// The collider is ICON_SIZE square with zero depth.
			box_collider.size = new Vector3(ICON_SIZE, ICON_SIZE, 0);
			cmp.OnTapDelegate = TappedCharacterIcon;
		}

		// Slot i shows the i-th material, so materials fill icon1, icon2 and onward with no gaps.
		for(int i = 0; i < MATERIAL_SLOTID_LIST.Count; i++)
		{
			var chara = UserCharacter.getSlotId(MATERIAL_SLOTID_LIST[i]);
			// Material icons are added under the "material" part, while their position comes from
			// the matching iconN part.
			var icon_root = PartsRootDictionary[obj_name].GetUIParts("material").gameObject;
			ChangeCardIconGraphic(icon_root, "icon" + (i+1).ToString(), chara);
		}
	}

	/* ============================================================= */
	/// <summary>キャラクターアイコンのタップイベント</summary>
	public void TappedCharacterIcon(GameObject obj) {
		UserStatus.FromComposeBaseSelect = false;
		// Unlike the other transitions, this leaves FromComposeCharaBoxPopup unchanged.
		UserStatus.FromComposeMaterialSelect = true;
		// 素材選択画面に遷移
		Toolbox.UIManager.SetNextScreen("ScreenCharacterBox", this.DestroyUIPrefabInstance, null, true);
	}

	/* ============================================================= */
	/// <summary>キャラアイコンのグラフィック設定</summary>
	public void ChangeCardIconGraphic(GameObject root, string partsName, Character chara) {
		// パーツ取得
		// ＵＩパーツ操作
		var obj_name = PrefabName.CharaComposeConfirm.ToString();
		// Does nothing if the confirm prefab is not registered, so calls before creation or after
		// teardown are skipped.
		if(PartsRootDictionary.ContainsKey(obj_name) == true){
			// 公開パーツを取得
			var icon = PartsRootDictionary[obj_name].GetUIParts(partsName);

			// チャイルド追加とバンドルプレハブを配置
			// 親の子として追加する
			var icon_child = GarbezaUIUtility.AddChild(root);
			// The named part supplies only the x and y position and the scale; z is fixed at -30,
			// presumably to order the icon against its neighbours.
			var local_pos = new Vector3(icon.transform.localPosition.x, icon.transform.localPosition.y, -30);
			var icon_parts = MirabexBundleIconSprite.CreateBundleIconParts("icon", local_pos, icon.transform.localScale, icon_child);
			icon_parts.SetIconFromCharacter(chara, MirabexBundleIconSprite.IconLabelTextType.Lv);
		}
	}

	/// <summary>タップブロッカーの表示切替</summary>
	public void EnableTapBlocker(bool enable)
	{
		var blocker_name = PrefabName.TapBlocker.ToString();
		if(PartsRootDictionary.ContainsKey(blocker_name))
		{
			// Missing blocker means no-op, so popups still open without blocking taps.
			PartsRootDictionary[blocker_name].SetActive(enable);
		}
	}

	#region メッセージウィンドウ

    /// <summary>メッセージウィンドウの生成</summary>
	private void CreatePopup(string popupTitleText, string popupMessageText, List<MirabexCommonMessageBox.MirabexMessageButtonState> buttons)
	{
		// The popup is parented to the FrontGUI panel, and all texts are given as ids resolved by
		// the message box.
		popupWindow = MirabexCommonMessageBox.CreateCommonMessageBox("Popup", Toolbox.UIManager.GetPanel("FrontGUI") );
		popupWindow.SetMessageBoxMessageFromID(popupMessageText);
		popupWindow.SetMessageBoxTitleFromID(popupTitleText);
		popupWindow.SetMessageBoxButtonFromID(buttons.ToArray());
		
		// The popup is registered with the slide manager so it takes part in screen fades.
		Toolbox.ScreenSlideManager.AddFadeParts(popupWindow.gameObject);
	}

	/// <summary>メッセージウィンドウの破棄</summary>
	private void DestroyPopupWindow()
	{
		if(popupWindow != null)
		{
			// Only the popup's GameObject is destroyed; clearing the field makes a second call a
			// no-op.
			GameObject.Destroy(popupWindow.gameObject);
			popupWindow = null;
		}
	}

	/// <summary> メッセージ生成 </summary>
	private void ShowMessage(string popupTitleText, string popupMessageText)
	{
		// The blocker goes up before the popup and comes down only in HideMessage, so the screen
		// below ignores taps while the message is open.
		this.EnableTapBlocker(true);
		var message_button_array = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();

		var message_button = new MirabexCommonMessageBox.MirabexMessageButtonState();
		// A single button whose tap closes the message; there is no second choice.
		message_button.buttonText = "lbl_btn_0010";
		message_button.buttonTap = HideMessage;
		
		message_button_array.Add(message_button);

		CreatePopup(popupTitleText, popupMessageText, message_button_array);
	}
	
	/// <summary> メッセージ破棄 </summary>
	private void HideMessage(GameObject obj, MirabexCommonMessageBox messageBox)
	{
		DestroyPopupWindow();

		// The blocker is turned off after the popup is destroyed, restoring taps on the screen.
		this.EnableTapBlocker(false);
	}

	#endregion
}
