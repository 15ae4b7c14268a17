/*
 * Shows the evolved character's card icon and stats, then sends the player to the character box,
 * the home screen or wherever the global menu leads. FuncInitialize first creates the
 * CharaEvolutionResult prefab. It then adds the parts roots of the scene's attached prefabs to the
 * same PartsRootDictionary, so later lookups find both kinds by name. The top-menu setup is
 * skipped when no HomeTitle root was collected, while the OK button, its label and the stats
 * always index the created prefab. Each exit path calls DestroyUIPrefabInstance before requesting
 * the next screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ScreenEvolutionResult
/// </summary>
public class ScreenEvolutionResult : ScreenControllerBase
{
	/// <summary>
	/// 使用する画面が、最下部のViewごと使われる場合は
	/// Attachedを使用
	/// </summary>
	public enum AttachedPrefabName {HomeBg,HomeTitle}

	/// <summary>
	/// 使用するPrefab名を指定
	/// </summary>
	public enum PrefabName{CharaEvolutionResult}
	
	/// <summary>
	/// Holds both the created prefab, keyed "CharaEvolutionResult", and the scene-attached roots,
	/// keyed by their scene storage keys. The HomeTitle lookups succeed only when a storage key
	/// equals that enum name.
	/// </summary>
	Dictionary<string,MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager> ();
	
	//PrefabへのInit値変更がある場合使用
	Dictionary<PrefabName,Dictionary<string,float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	
	public void SetPrefabInitParams()
	{
		// Adds an empty init dictionary, so the prefab is created with no overridden values. Add
		// throws if this is called again before DestroyUIPrefabInstance.
		PartsRootInitInfo.Add(PrefabName.CharaEvolutionResult,new Dictionary<string, float>());
	}

	/// <summary>
	/// Name of the scene object that SetScreenAttachedPrefabsPartsRoot searches for.
	/// </summary>
	readonly string SCREEN_NAME = "ScreenEvolutionResult_screen";

	//各パーツへの値の直接変更
	//経験値の%とスタミナの%を変更
	public const float EXP_GAUGE_FRAME = 99f;
	
	public const float STAMINA_GAUGE_FRAME = 99f;

	public const float BOTTOM_TEXT_SLIDE_SPEED = 1f;

	void SetEvolveCharaParam()
	{
		var attachedPrefabName = PrefabName.CharaEvolutionResult.ToString();

		var evolveCharaSlotId = Mirabex.Data.UserStatus.SelectedIconSlotId;
		var charaData = Mirabex.Data.UserCharacter.getSlotId(evolveCharaSlotId);
		var charaBaseData = Mirabex.Data.Static.CharacterParamList.List[(CharaId)charaData.CharaId];
		
		// The card icon is created as a child of the "target" part, at the position of the "icon"
		// part.
		var stage = PartsRootDictionary[attachedPrefabName].GetUIParts("target").gameObject;

		ChangeCardIconGraphic(stage,"icon",charaData);

		// HP and attack are formatted with "f0" and speed with "f1", each passing the base value
		// from the static table and the bonus from the character data.
		string param_hp = ScreenComposeConfirm.MakeParamaterString(charaBaseData.HitPoint,charaData.HitPointBonusPoint,charaData.HitPointBonusPoint,"f0");
		string param_atk = ScreenComposeConfirm.MakeParamaterString(charaBaseData.AttackPoint,charaData.AttackBonusPoint,charaData.AttackBonusPoint,"f0");
		string param_speed = ScreenComposeConfirm.MakeParamaterString(charaBaseData.SpeedPoint,charaData.SpeedBonusPoint,charaData.SpeedBonusPoint,"f1");
		// Luck is the sum of the base and bonus points inserted into the localized template. For
		// example, 10 and 5 give 15.
		var param_luck = string.Format(Toolbox.SystemText.Get("screen_evolution_14"),charaData.LuckPoint+charaData.LuckBonusPoint);
		
		// A character with no ability shows the fallback text instead of dereferencing a null
		// Ability.
		var abilityName = charaBaseData.Ability == null ? Toolbox.SystemText.Get("screen_evolution_17") : charaBaseData.Ability.AbilityName;
		var param_ss = string.Format(Toolbox.SystemText.Get("screen_evolution_16"),charaBaseData.SkillTurn);
		var skillName = charaBaseData.SkillName;
		var skillInfo = charaBaseData.SkillInfomation;

		// SetChildTextId sets the fixed captions from text ids, while SetChildText below writes
		// the computed strings directly.
		PartsRootDictionary[attachedPrefabName].SetChildTextId("HP","screen_evolution_11");
		PartsRootDictionary[attachedPrefabName].SetChildTextId("ATK","screen_evolution_12");
		PartsRootDictionary[attachedPrefabName].SetChildTextId("SPEED","screen_evolution_13");
		PartsRootDictionary[attachedPrefabName].SetChildTextId("SsText","screen_evolution_15");

		PartsRootDictionary[attachedPrefabName].SetChildText("paramHp",param_hp);
		PartsRootDictionary[attachedPrefabName].SetChildText("paramAtk",param_atk);
		PartsRootDictionary[attachedPrefabName].SetChildText("paramSpeed",param_speed);
		PartsRootDictionary[attachedPrefabName].SetChildText("Ssturn",param_ss);
		
		PartsRootDictionary[attachedPrefabName].SetChildText("AbilityName",abilityName);
		PartsRootDictionary[attachedPrefabName].SetChildText("SsExplain",skillInfo);
		PartsRootDictionary[attachedPrefabName].SetChildText("SsName",skillName);
		PartsRootDictionary[attachedPrefabName].SetChildText("Luck",param_luck);
	}

	/// <summary>
	/// 指定パーツの位置にキャラクターのカードアイコンを生成する
	/// </summary>
	/// <param name="root">Root.</param>
	/// <param name="partsName">Parts name.</param>
	/// <param name="chara">Character.</param>
	public void ChangeCardIconGraphic(GameObject root,string partsName ,Character chara)
	{
		var prefabName = PrefabName.CharaEvolutionResult.ToString();

		// Does nothing when the result prefab is not registered.
		if(PartsRootDictionary.ContainsKey(prefabName))
		{
			var org = PartsRootDictionary[prefabName].GetUIParts(partsName);

			var tmp = GarbezaUIUtility.AddChild(root);

			// Keeps the x and y of the placeholder part but sets z to -30, and reuses its local
			// scale.
			var newPos = new Vector3(org.transform.localPosition.x,org.transform.localPosition.y,-30);

			var icon = MirabexBundleIconSprite.CreateBundleIconParts("icon",newPos,org.transform.localScale,tmp);

			icon.SetIconFromCharacter(chara,MirabexBundleIconSprite.IconLabelTextType.Lv);
		}
	}

	public override bool FuncInitialize()
	{
		CreateUIPrefabInstance();
		// Must follow CreateUIPrefabInstance, because the attached roots are added to the same
		// dictionary. A storage key equal to "CharaEvolutionResult" would collide and throw
		// ArgumentException.
		SetScreenAttachedPrefabsPartsRoot();
		//----------------初期化--------------

		//アタッチメントに必ず入っているグローバルメニューの戻るボタンは挙動を再定義
		SetGlobalMenuDelegate();
		
		//最上部のメニューの初期化
		SetTopMenuButtonText();
		SetTopMenuBackButton();
		SetTopMenuSwitchButtonVisible();
		SetRightButtonName();
		SetButtonFunction();

		var attachedPrefabName = PrefabName.CharaEvolutionResult.ToString();
		
		// The result prefab is activated before SetEvolveCharaParam fills its texts and builds the
		// icon.
		PartsRootDictionary[attachedPrefabName].SetActive(true);

		SetEvolveCharaParam();

		return true;
	}

	private void SetButtonFunction()
	{
		var attachedPrefabName = PrefabName.CharaEvolutionResult.ToString();
		var okBtn = PartsRootDictionary[attachedPrefabName].GetButtonComponent("OkButton");
		// The handler is attached only if the prefab has an "OkButton" button component.
		if(okBtn != null)
		{
			okBtn.OnTapDelegate = SetOkButton;
		}
	}

	private void SetRightButtonName()
	{
		var attachedPrefabName = PrefabName.CharaEvolutionResult.ToString();
		
		PartsRootDictionary[attachedPrefabName].SetChildText("UILabel","OK");
	}

	public void CreateUIPrefabInstance()
	{
		SetPrefabInitParams();

		
		var prefabKeys = PartsRootInitInfo.Keys.ToArray();
		
		foreach(var key in prefabKeys)
		{
			var prefabParam = key.ToString();
			
			MirabexUIUtility.CreateUIPrefabInstance(prefabParam,PartsRootInitInfo[key],PartsRootDictionary,false);
		}
	}
	
	public void DestroyUIPrefabInstance()
	{
		// Destroys every registered root, the scene-attached ones as well as the created prefab.
		// It then resets both dictionaries so that SetPrefabInitParams can add its key again.
		foreach(var parts in PartsRootDictionary)
		{
			MirabexUIPartsRootManager val = parts.Value;
			
			val.DestroyUIObject();
		}

		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	}

	#region Component

	/// <summary>
	/// 自動生成時にScreenAttachedに生成されるPaonSceneStorageにあるリストをMirabexUIPartsRootManagerにぶち込む
	/// </summary>
	public void SetScreenAttachedPrefabsPartsRoot()
	{
		// The search stops silently at any level that is missing: the scene object, its
		// GarbezaSceneConfig, a nested "PartsRoot" or its MirabexUIPartsRootManager.
		var sceneRoot = GameObject.Find(SCREEN_NAME);
		
		if(sceneRoot != null)
		{
			GarbezaSceneConfig sceneStorage = sceneRoot.GetComponent<GarbezaSceneConfig>();
			
			if(sceneStorage != null)
			{
				//プレーンオブジェクトを回して取ろうとする
				foreach(var obj in sceneStorage.objLists)
				{
					Transform tmp = GarbezaUIUtility.FindChildRecursively(obj.Value.transform,"PartsRoot");

					if(tmp != null)
					{
						MirabexUIPartsRootManager partsRoot = tmp.GetComponent<MirabexUIPartsRootManager>();
						
						if(partsRoot != null)
						{
							// Each found root is initialized with StartUpInit(true) before it is
							// registered under its storage key.
							partsRoot.StartUpInit(true);
							PartsRootDictionary.Add(obj.Key,partsRoot);
						}
					}
				}
			}
		}
	}

	public void SetGlobalMenuDelegate()
	{
		var globalMenuFactory = GlobalMenuFactory.instance;
		if (globalMenuFactory != null)
		{
			// Any global menu button tap now destroys this screen's prefab instances, including
			// the attached roots collected into the dictionary.
			globalMenuFactory.ButtonTappedDelegate = DestroyUIPrefabInstance;
		}
	}

	public void SetTopMenuButtonText()
	{
		var attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();
		
		if(PartsRootDictionary.ContainsKey(attachedPrefabName))
		{
			PartsRootDictionary[attachedPrefabName].SetChildTextId("TitleText","screen_evolution_02");
		}
	}

	public void SetTopMenuBackButton()
	{
		var attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();
		
		if(PartsRootDictionary.ContainsKey(attachedPrefabName))
		{
			var backButton = PartsRootDictionary[attachedPrefabName].GetButtonComponent("BackButton");
			
			if(backButton != null)
			{
				backButton.OnTapDelegate = TappedTopMenuBackButton;
			}
		}
	}
	
	public void TappedTopMenuBackButton(GameObject gameObject)
	{
		DestroyUIPrefabInstance();

		Toolbox.UIManager.SetNextScreen("ScreenHome",null,null,true,false);
	}

	public void SetTopMenuSwitchButtonVisible()
	{
		var attachedPrefabName = AttachedPrefabName.HomeTitle.ToString();
		
		if(PartsRootDictionary.ContainsKey(attachedPrefabName))
		{
			PartsRootDictionary[attachedPrefabName].SetActiveSpecifiedObject("SystemButton",false);
			PartsRootDictionary[attachedPrefabName].SetActiveSpecifiedObject("SystemButtonBg",false);
		}
	}
	#endregion

	#region Custom Component

	void SetOkButton(GameObject go)
	{
		// Stores the Compose menu index and clears the selected compose material slot in the
		// shared user status. This happens before the prefabs are destroyed and ScreenCharacterBox
		// is requested.
		Mirabex.Data.UserStatus.SelectedBoxMenuIndex = (int)ScreenBoxMenu.SelectedBoxMenu.Compose;
		Mirabex.Data.UserStatus.SelectedComposeMaterialSlotId = null;

		DestroyUIPrefabInstance();
		Toolbox.UIManager.SetNextScreen("ScreenCharacterBox",null,null,true,false);
	}

	#endregion
}
