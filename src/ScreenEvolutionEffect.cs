/*
 * Plays the evolution animation for the character in the selected icon slot, then hands off to the
 * result screen. FuncInitialize builds the YankeeEvolution prefab from the init values in
 * PartsRootInitInfo, hides the global menu and calls ShowEvolution. ShowEvolution reads the
 * character's rarity and attribute from the static tables to choose which part ids to animate.
 * When the animation's callback fires, the prefab instances are destroyed and
 * ScreenEvolutionResult is requested. Once that switch completes, the screen fades in from white
 * and the global menu is shown again.
 */
using UnityEngine;
using System.Collections.Generic;
using static Mirabex.Data;
using System.Linq;

public class ScreenEvolutionEffect : ScreenControllerBase
{
	/// <summary>
	/// 使用するPrefab名を指定
	/// </summary>
	public enum PrefabName
	{
		YankeeEvolution
	}

	/// <summary>
	/// Passed to the creation call, which fills it with parts roots keyed by the PrefabName text.
	/// ShowEvolution reads the "YankeeEvolution" entry, so a missing key there throws
	/// KeyNotFoundException.
	/// </summary>
	Dictionary<string,MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager> ();
	
	//PrefabへのInit値変更がある場合使用
	Dictionary<PrefabName,Dictionary<string,float>> PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();

	/// <summary>
	/// Uses Add, so a second call throws ArgumentException for the duplicate key unless
	/// DestroyUIPrefabInstance has reset the dictionary first.
	/// </summary>
	public void SetPrefabInitParams()
	{
		PartsRootInitInfo.Add(PrefabName.YankeeEvolution,new Dictionary<string, float>
		                                               {
			{"loop",1},
			{"isClear",0},
			{"startFrame", -1}, 
			{"endFrame", -1}
		});
	}

	public override bool FuncInitialize()
	{
		m_isAutoFadeIn = false;
		// Must run before ShowEvolution, which indexes the dictionary that this call fills.
		CreateUIPrefabInstance ();
		SetGlobalMenuOff();
		ShowEvolution ();
		return true;
	}

	/// <summary>
	/// 使用するUIPrefabをべた足し
	/// </summary>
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
		foreach(var parts in PartsRootDictionary)
		{
			MirabexUIPartsRootManager val = parts.Value;
			
			val.DestroyUIObject();
		}
		
		// Both dictionaries are replaced with empty ones so that a later CreateUIPrefabInstance
		// can add the same keys again without a duplicate-key error.
		PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
		PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
	}

	/// <summary>
	/// 受け取ったデータから進化を作る
	/// </summary>
	public void ShowEvolution()
	{
		var attachedPrefabName = PrefabName.YankeeEvolution.ToString();
		// The animation component is fetched from the object three levels above the parts root's
		// transform, not from the root itself.
		PartsYankeeEvolution evolutionEff = PartsRootDictionary[attachedPrefabName].transform.parent.parent.parent.GetComponent<PartsYankeeEvolution>();
		
		var charaData = UserCharacter.getSlotId(UserStatus.SelectedIconSlotId);

		int targetParts = 0;

		List<PartsId> evolItems = new List<PartsId>();

		// Rarity and attribute both come from the static character table, and the rarity selects
		// the per-rarity part counts.
		EvolveItemParam evolParam = Mirabex.Data.Static.EvolveItemParamList.DataList[Mirabex.Data.Static.CharacterParamList.List[(CharaId)charaData.CharaId].RarityId];
		AttributeId att = Mirabex.Data.Static.CharacterParamList.List[(CharaId)charaData.CharaId].AttributeId;
		foreach(var elem in evolParam.PartsNumList)
		{
			// Only parts with a positive count are animated. For counts {Parts1:30, Parts2:10,
			// Parts3:5, Parts4:1, Parts5:0, Parts6:0} the array holds Parts1, Parts2, Parts3 and
			// the id that GetItemId returns for Parts4.
			if(elem.Value > 0)
			{
				evolItems.Add(GetItemId(elem.Key,att));
				targetParts++;
			}
		}

		evolutionEff.StartEvolution(evolItems.ToArray(),charaData,
		                            delegate {
			DestroyUIPrefabInstance();
			Toolbox.UIManager.SetNextScreen("ScreenEvolutionResult",null,
			                                delegate {
				UI.FadeIn(1f,Color.white,"FadeGUI",null,false,UITweener.Method.Linear);
				SetGlobalMenuOn();
			},false,false);
		});
	}

	public void SetGlobalMenuOff()
	{
		var globalMenuFactory = GlobalMenuFactory.instance;
		// Does nothing when no global menu factory instance exists.
		if (globalMenuFactory != null)
		{
			globalMenuFactory.HideGlobalMenu ();
		}
	}

	public void SetGlobalMenuOn()
	{
		var globalMenuFactory = GlobalMenuFactory.instance;
		if (globalMenuFactory != null)
		{
			globalMenuFactory.ShowGlobalMenu();
		}
	}

	//ダミーデータ生産
	void MakeDummyData()
	{
		UserStatus.SelectedBoxMenuIndex = (int)ScreenBoxMenu.SelectedBoxMenu.Evolution;

		// Overwrites the shared static rarity table with five entries (N, Np, R, Rp, SR), each
		// listing all six part ids. ShowEvolution later skips the zero counts.
		Dictionary<RarityId,EvolveItemParam> dummyItemList = new Dictionary<RarityId, EvolveItemParam>();

		var ep1 = new EvolveItemParam();
		ep1.Money = 3000;
		ep1.PartsNumList = new Dictionary<PartsId, int>();
		ep1.PartsNumList.Add(PartsId.Parts1,5);
		ep1.PartsNumList.Add(PartsId.Parts2,1);
		ep1.PartsNumList.Add(PartsId.Parts3,0);
		ep1.PartsNumList.Add(PartsId.Parts4,0);
		ep1.PartsNumList.Add(PartsId.Parts5,0);
		ep1.PartsNumList.Add(PartsId.Parts6,0);

		var ep2 = new EvolveItemParam();
		ep2.Money = 5000;
		ep2.PartsNumList = new Dictionary<PartsId, int>();
		ep2.PartsNumList.Add(PartsId.Parts1,10);
		ep2.PartsNumList.Add(PartsId.Parts2,5);
		ep2.PartsNumList.Add(PartsId.Parts3,1);
		ep2.PartsNumList.Add(PartsId.Parts4,0);
		ep2.PartsNumList.Add(PartsId.Parts5,0);
		ep2.PartsNumList.Add(PartsId.Parts6,0);
		
		var ep3 = new EvolveItemParam();
		ep3.Money = 20000;
		ep3.PartsNumList = new Dictionary<PartsId, int>();
		ep3.PartsNumList.Add(PartsId.Parts1,30);
		ep3.PartsNumList.Add(PartsId.Parts2,10);
		ep3.PartsNumList.Add(PartsId.Parts3,5);
		ep3.PartsNumList.Add(PartsId.Parts4,1);
		ep3.PartsNumList.Add(PartsId.Parts5,0);
		ep3.PartsNumList.Add(PartsId.Parts6,0);
		
		var ep4 = new EvolveItemParam();
		ep4.Money = 20000;
		ep4.PartsNumList = new Dictionary<PartsId, int>();
		ep4.PartsNumList.Add(PartsId.Parts1,0);
		ep4.PartsNumList.Add(PartsId.Parts2,30);
		ep4.PartsNumList.Add(PartsId.Parts3,10);
		ep4.PartsNumList.Add(PartsId.Parts4,5);
		ep4.PartsNumList.Add(PartsId.Parts5,1);
		ep4.PartsNumList.Add(PartsId.Parts6,0);
		
		var ep5 = new EvolveItemParam();
		ep5.Money = 50000;
		ep5.PartsNumList = new Dictionary<PartsId, int>();
		ep5.PartsNumList.Add(PartsId.Parts1,0);
		ep5.PartsNumList.Add(PartsId.Parts2,0);
		ep5.PartsNumList.Add(PartsId.Parts3,30);
		ep5.PartsNumList.Add(PartsId.Parts4,10);
		ep5.PartsNumList.Add(PartsId.Parts5,5);
		ep5.PartsNumList.Add(PartsId.Parts6,1);

		dummyItemList.Add(RarityId.N,ep1);
		dummyItemList.Add(RarityId.Np,ep2);
		dummyItemList.Add(RarityId.R,ep3);
		dummyItemList.Add(RarityId.Rp,ep4);
		dummyItemList.Add(RarityId.SR,ep5);

		Mirabex.Data.Static.EvolveItemParamList.DataList = dummyItemList;
	}

	/// <summary>
	/// 属性に合ったパーツIDを返す
	/// </summary>
	/// <returns>The item identifier.</returns>
	/// <param name="index">Index.</param>
	/// <param name="attribute">Attribute.</param>
	PartsId GetItemId(PartsId index,AttributeId attribute)
	{
		// Parts4 and Parts5 are mapped through a six-entry table indexed by the attribute's
		// integer value, so a value outside 0 to 5 throws IndexOutOfRangeException. For example,
		// Parts4 with attribute value 2 gives ids[2] = 5, returned as (PartsId)5. Parts6 always
		// maps to 14, and any other id is returned unchanged.
		switch(index)
		{
		case PartsId.Parts4:
			int[] ids = new int[]{1,4,5,6,7,8};
			return (PartsId)ids[(int)attribute];
		case PartsId.Parts5:
			int[] ids2 = new int[]{1,9,10,11,12,13};
			return (PartsId)ids2[(int)attribute];
		case PartsId.Parts6:
			return (PartsId)14;
		default:
			break;
		}

		return index;
	}
}
