/*
 * Maps sell-rate keys to rows; GetSellMoney tries three keys in turn and returns the Money of the
 * first row found.
 */
using System.Collections.Generic;

/// <summary>
/// キャラ売却価格 (sellrateparam)。キャラ指定の行は chara_id、それ以外はレア度 "R" + rare がキー
/// </summary>
public class SellRateParam
{
	public SellRateParam()
	{
		List = new Dictionary<string, SellRateParamUnit>();
	}

	//--------------------------------------------------
	public Dictionary<string, SellRateParamUnit> List { get; set; }

	/// <summary>
	/// キャラ指定 (キャラID、次にリソースID) があればそれ、無ければレア度の価格。どれも無ければ 0
	/// </summary>
	public int GetSellMoney(CharacterParam param)
	{
		SellRateParamUnit unit;
		// || stops at the first hit, leaving that row in unit: a character with CharaId 12 tries
		// "12", then its resource id, then "R" and its rarity number.
		if (List.TryGetValue(((int)param.CharaId).ToString(), out unit)
			|| List.TryGetValue(param.ResourceId(), out unit)
			|| List.TryGetValue("R" + (int)param.RarityId, out unit)) {
			return unit.Money;
		}
		return 0;
	}
}
