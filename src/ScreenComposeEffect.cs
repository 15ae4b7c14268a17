/*
 * Runs the compose effect screen. On initialization it builds one UI prefab, hides the global menu
 * and starts the effect on a component found above that prefab's parts root, passing the selected
 * base character and the chosen material characters. When the effect reports completion, the
 * prefab is destroyed and the result screen is requested; that request's callback fades in white
 * and shows the global menu again. PartsRootDictionary, keyed by the prefab enum's name string, is
 * the state every method reads, so CreateUIPrefabInstance must run before ShowCompose. A separate
 * level-up panel path ends in a tap that returns to the home screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using static Mirabex.Data;

/// <summary>
/// ScreenComposeEffectの制御クラス
/// </summary>
public class ScreenComposeEffect: ScreenControllerBase
{

	/// <summary>
	/// Each member's ToString() is both the prefab name handed to the UI utility and the key later
	/// used to read PartsRootDictionary.
	/// </summary>
	public enum PrefabName
	{
		YankeeEvolution,
	}

	/// <summary>
	/// 基本PARTS情報
	/// </summary>
	private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
	/// <summary>
	/// Float parameters per prefab, passed to the UI utility at creation. DestroyUIPrefabInstance
	/// resets this map, but FuncInitialize does not.
	/// </summary>
	private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo 
		= new Dictionary<PrefabName, Dictionary<string, float>>();

	//--------------------------------------------------------------------
	/// <summary>
	/// コンストラクタ
	/// </summary>
	//--------------------------------------------------------------------
	public ScreenComposeEffect()
	{

	}

	/// <summary>
	/// prefabsの初期化パラメータを行ないます
	/// </summary>
	public void SetPrefabInitParams()
	{
		// Dictionary.Add throws if the key is already present. This can therefore run only once
		// between the resets done by DestroyUIPrefabInstance; a second CreateUIPrefabInstance
		// without a destroy in between fails here.
		PartsRootInitInfo.Add(PrefabName.YankeeEvolution, new Dictionary<string, float>(){{"loop",1},{"isClear",0},{"startFrame",-1},{"endFrame",-1}});
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// 初期化処理
	/// </summary>
	//--------------------------------------------------------------------
	public override bool FuncInitialize()
	{
		//フェードイン停止
		m_isAutoFadeIn = false;
		//辞書初期化
		PartsRootDictionary.Clear();

		//PrefabインスタンスをURLから作る
		CreateUIPrefabInstance();

		// The menu stays hidden for the whole effect and is shown again only in the fade-in
		// callback after the result screen is requested.
		SetGlobalMenuOff();

		//演出スタート
		ShowCompose();

		// Success is reported unconditionally. If the prefab entry was not registered, the
		// dictionary indexer in ShowCompose throws before this point.
		return true;
	}
	public void CreateUIPrefabInstance(){
		SetPrefabInitParams();

		PrefabName[] keys = PartsRootInitInfo.Keys.ToArray();
		foreach(PrefabName key in keys){
			string prefabName = key.ToString();
			// Every later lookup uses key.ToString(), so the utility is expected to store the
			// created parts root in PartsRootDictionary under that same name.
			MirabexUIUtility.CreateUIPrefabInstance(prefabName,PartsRootInitInfo[key],PartsRootDictionary);

		}
	}
	public void DestroyUIPrefabInstance(){
		// Every registered parts root destroys its UI object before both maps are replaced.
		foreach(KeyValuePair<string, MirabexUIPartsRootManager> kvp in PartsRootDictionary){
			kvp.Value.DestroyUIObject();
		}
		// Both maps are empty afterwards, so CreateUIPrefabInstance can run again without a
		// duplicate-key failure in SetPrefabInitParams.
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// 合成演出の開始
	/// </summary>
	//--------------------------------------------------------------------
	public void ShowCompose()
	{
		string prefabName = PrefabName.YankeeEvolution.ToString();
		// The effect component sits three transform levels above the registered parts root.
		// GetComponent returns null if it is not on that object.
		PartsYankeeEvolution component = PartsRootDictionary[prefabName].transform.parent.parent.parent.GetComponent<PartsYankeeEvolution>();
		Character character = UserCharacter.getSlotId(UserStatus.SelectedIconSlotId);
		//素材武将の配列を作成
		List<Character> sources = new List<Character>();
		// Only slot ids above zero become material characters. For example, [12, 0, 7] gives the
		// effect the characters in slots 12 and 7, in that order.
		for (int i = 0; i < UserStatus.SelectedComposeMaterialSlotId.Length; ++i)
		{
			int slotId = UserStatus.SelectedComposeMaterialSlotId[i];
			if(slotId > 0){
				sources.Add(UserCharacter.getSlotId(slotId));
			}
		}

		// This lambda runs when the effect reports completion. The prefab is torn down first; then
		// the result screen is requested with a callback that fades in white over one second and
		// shows the global menu.
		component.StartCompose(sources.ToArray(), character, () => {

			//ScreenComposeEffectのvisibleをoffにする
			DestroyUIPrefabInstance();

			//ScreenComposeResultを起動したい
			Toolbox.UIManager.SetNextScreen("ScreenComposeResult",
				null,
				()=>{
					//フェードイン突入
					Toolbox.UIManager.FadeIn(1f, Color.white, "FadeGUI", null, false, UITweener.Method.Linear);
					SetGlobalMenuOn();
				},
				false, false);
		});
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// グローバルメニューのオフ
	/// </summary>
	//--------------------------------------------------------------------
	public void SetGlobalMenuOff()
	{
		// GlobalMenuFactory.instance may be null, in which case the hide is skipped.
		GlobalMenuFactory	gmfRef = GlobalMenuFactory.instance;
		if(gmfRef != null){
			gmfRef.HideGlobalMenu();
		}
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// グローバルメニューのオン
	/// </summary>
	//--------------------------------------------------------------------
	public void SetGlobalMenuOn() {
		// Same null guard as the hide path. Here it is reached from the fade-in callback after the
		// result screen is requested.
		GlobalMenuFactory	gmfRef = GlobalMenuFactory.instance;
		if(gmfRef != null){
			gmfRef.ShowGlobalMenu();
		}
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// 漢の器Lvパネルの演出開始
	/// </summary>
	/// <param name="sprite">制御対象Sprite</param>
	//--------------------------------------------------------------------
	public void AnimationChainLevelUp(SsSprite sprite)
	{
		// The panel is deactivated before its texts and finish callback change and reactivated at
		// the end of the method.
		string prefabName = PrefabName.YankeeEvolution.ToString();
		if (PartsRootDictionary.ContainsKey(prefabName))
		{
			PartsRootDictionary[prefabName].SetActive(false);
		}

		//LvUpパネルを出現しLv表記を変更する処理
		prefabName = PrefabName.YankeeEvolution.ToString();
		if(PartsRootDictionary.ContainsKey(prefabName))
		{
			//漢の器のレアリティに応じたたパラメータを取得
			UserParamUnit unit = Static.UserParam.get(UserStatus.Rank);

			//テキストの更新
			PartsRootDictionary[prefabName].SetChildText("ResultText1", "漢の器" + UserStatus.BeforeRank + "  →  " + "漢の器" + UserStatus.Rank);
			// Stamina and friend limit come from the user parameter unit for the current rank. The
			// first text shows the rank before and after.
			PartsRootDictionary[prefabName].SetChildText("ResultText2", "スタミナ最大値" + unit.Stamina + "に上昇\nスタミナが全回復！\n最大" + unit.Friend + "人までフレンドを作れるぞ");

			//適当な技スプライトのアニメーション終了コールバックを指定
			PartsRootDictionary[prefabName].SetSpriteAnimationFinishCallBack("ResultLvUp", ShowScreenTouch);

			//LvUpパネルを表示する
			PartsRootDictionary[prefabName].SetActive(true);
		}
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// 画面タッチアクティブ処理
	/// </summary>
	/// <param name="sprite">制御対象Sprite</param>
	//--------------------------------------------------------------------
	private void ShowScreenTouch(SsSprite sprite)
	{
		string prefabName = PrefabName.YankeeEvolution.ToString();
		// Runs when the ResultLvUp animation finishes. Only then does the ScreenTouch button get
		// its tap handler; if the button is missing, nothing changes.
		if (PartsRootDictionary.ContainsKey(prefabName))
		{
			GarbezaUICommonButton button=  PartsRootDictionary[prefabName].GetButtonComponent("ScreenTouch");
			if(button!= null){
				//タッチしたらホームに画面遷移
				button.OnTapDelegate = TappedScreenTouch;
				PartsRootDictionary[prefabName].SetActive(true);
			}
		}
	}

	//--------------------------------------------------------------------
	/// <summary>
	/// 画面タッチ処理
	/// </summary>
	/// <param name="obj">ボタンパーツ</param>
	//--------------------------------------------------------------------
	private void TappedScreenTouch(GameObject obj){
		// The UI objects are destroyed before the home screen is requested.
		DestroyUIPrefabInstance();
		//ホーム画面へ
		Toolbox.UIManager.SetNextScreen("ScreenHome", null, null, true, false);
	}


	/// <summary>
	/// Sets the box menu index to 1 and builds an evolve item table of five fixed entries, N
	/// through SR. Each entry has a money cost and a count for each of six part ids.
	/// </summary>
	private void MakeDummyData()
	{
		UserStatus.SelectedBoxMenuIndex = 1;

		Dictionary<RarityId, EvolveItemParam> list = new Dictionary<RarityId, EvolveItemParam>();

		EvolveItemParam unit = new EvolveItemParam();
		unit.Money = 3000;
		unit.PartsNumList = new Dictionary<PartsId, int>();
		unit.PartsNumList.Add(PartsId.P0001, 5);
		unit.PartsNumList.Add(PartsId.P0002, 1);
		unit.PartsNumList.Add(PartsId.P0003, 0);
		unit.PartsNumList.Add(PartsId.P0004, 0);
		unit.PartsNumList.Add(PartsId.P0005, 0);
		unit.PartsNumList.Add(PartsId.P0006, 0);
		
		EvolveItemParam unit2 = new EvolveItemParam();
		unit2.Money = 5000;
		unit2.PartsNumList = new Dictionary<PartsId, int>();
		unit2.PartsNumList.Add(PartsId.P0001, 10);
		unit2.PartsNumList.Add(PartsId.P0002, 5);
		unit2.PartsNumList.Add(PartsId.P0003, 1);
		unit2.PartsNumList.Add(PartsId.P0004, 0);
		unit2.PartsNumList.Add(PartsId.P0005, 0);
		unit2.PartsNumList.Add(PartsId.P0006, 0);
		
		EvolveItemParam unit3 = new EvolveItemParam();
		unit3.Money = 20000;
		unit3.PartsNumList = new Dictionary<PartsId, int>();
		unit3.PartsNumList.Add(PartsId.P0001, 30);
		unit3.PartsNumList.Add(PartsId.P0002, 10);
		unit3.PartsNumList.Add(PartsId.P0003, 5);
		unit3.PartsNumList.Add(PartsId.P0004, 1);
		unit3.PartsNumList.Add(PartsId.P0005, 0);
		unit3.PartsNumList.Add(PartsId.P0006, 0);

		EvolveItemParam unit4 = new EvolveItemParam();
		unit4.Money = 20000;
		unit4.PartsNumList = new Dictionary<PartsId, int>();
		unit4.PartsNumList.Add(PartsId.P0001, 0);
		unit4.PartsNumList.Add(PartsId.P0002, 30);
		unit4.PartsNumList.Add(PartsId.P0003, 10);
		unit4.PartsNumList.Add(PartsId.P0004, 5);
		unit4.PartsNumList.Add(PartsId.P0005, 1);
		unit4.PartsNumList.Add(PartsId.P0006, 0);

		EvolveItemParam unit5 = new EvolveItemParam();
		unit5.Money = 50000;
		unit5.PartsNumList = new Dictionary<PartsId, int>();
		unit5.PartsNumList.Add(PartsId.P0001, 0);
		unit5.PartsNumList.Add(PartsId.P0002, 0);
		unit5.PartsNumList.Add(PartsId.P0003, 30);
		unit5.PartsNumList.Add(PartsId.P0004, 10);
		unit5.PartsNumList.Add(PartsId.P0005, 5);
		unit5.PartsNumList.Add(PartsId.P0006, 1);
		
		list.Add(RarityId.N, unit);
		list.Add(RarityId.Np, unit2);
		list.Add(RarityId.R, unit3);
		list.Add(RarityId.Rp, unit4);
		list.Add(RarityId.SR, unit5);

		// The whole evolve item table is replaced, not merged.
		Static.EvolveItemParamList.DataList = list;

		
	}

}
