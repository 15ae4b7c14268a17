///
/// 統合演出制御
///
using UnityEngine;
using static Mirabex.Data;

/// <summary>
/// Holds compose tuning rates and works out the experience a material character grants.
/// </summary>
public class ComposeParamManager
{
	public ComposeParamManager()
	{
	}

	//--------------------------------------------------
	public float AttributeRate{ get; set; }
	public int MoneyBase{ get; set; }
	public float MoneyMaterialLuck{ get; set; }
	public float MoneySourceLevel{ get; set; }
	
	/// <summary>
	/// 経験値を取得
	/// </summary>
	/// <returns>経験値</returns>
	/// <param name="material_chara">Material_chara.</param>
	/// <param name="attributeId">Attribute identifier.</param>
	public int GetExp(CharacterParam material_chara, AttributeId attributeId)
	{
		int exp = GetExpBase(material_chara);
		// When the given attribute matches the material's attribute, the base exp is scaled by
		// AttributeRate and truncated. For example, 100 at a rate of 1.5 gives 150.
		if (attributeId == material_chara.AttributeId) {
			exp = (int)((float)exp * AttributeRate);
		}

		return exp;
	}

	//SP用
	public int GetExpBase(CharacterParam material_chara)
	{
		//キャラ指定があればキャラ指定
		string key = "compose_exp_" + ((int)material_chara.CharaId).ToString();
		// Keys are checked in this order: per-character key, then ResourceId key, then rarity key,
		// and the first one present wins. For example, CharaId 12 checks "compose_exp_12" first. A
		// non-numeric stored value makes int.Parse throw.
		if (Static.ServerSystemParam.DataList.ContainsKey(key) == true) {
			return int.Parse(Static.ServerSystemParam.DataList[key]);
		}
		
		//MustID指定があればMustID指定（似たような事やってるのはDataCharacterと同様)
		key = "compose_exp_" + material_chara.ResourceId();
		if (Static.ServerSystemParam.DataList.ContainsKey(key) == true) {
			return int.Parse(Static.ServerSystemParam.DataList[key]);
		}


		//キャラ指定がなければレア度指定
		key = "compose_exp_rare" + ((int)material_chara.RarityId).ToString();
		if (Static.ServerSystemParam.DataList.ContainsKey(key) == true) {
			return int.Parse(Static.ServerSystemParam.DataList[key]);
		}

		// When none of the three keys is configured, the material grants 0 exp.
		return 0;
	}
}
