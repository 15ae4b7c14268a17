/*
 * Builds an experience table keyed by rarity and level. It is prefilled with empty units for
 * levels 1 to MaxLevel under every rarity below RarityId.Max. SetParam fills a unit in place and
 * GetParam reads one. GetLevel walks the TotalExp thresholds to find the level a total experience
 * reaches, capped by the rarity's maximum level.
 */
using System.Collections.Generic;


public class CharacterLevelupExpParam
{
	public const int MaxLevel = 100;

	public CharacterLevelupExpParam()
	{
		//仕組みとしては最大レベルの数値が入る。次レベルが無い時は現在参照してる値の総計EXPを入れる。

		List = new Dictionary<string, CharacterLevelupExpParamUnit>();

		// Every rarity and level pair gets a unit up front, so other methods can index without
		// checking. A level above 100 or a rarity outside the range makes the lookup throw.
		for (int i = 1; i <= MaxLevel; ++i) {
			for (RarityId k = RarityId.N; k < RarityId.Max; ++k) {
				CharacterLevelupExpParamUnit a = new CharacterLevelupExpParamUnit();
				List.Add(GetKey(k, i), a);
			}
		}
	}

	//--------------------------------------------------
	public Dictionary<string, CharacterLevelupExpParamUnit> List { get; set; }

	/// <summary>
	/// The four lookups of the same key all update one shared unit object.
	/// </summary>
	public void SetParam(RarityId rare, int level, int next, int total)
	{
		List[GetKey(rare, level)].RarityId = rare;
		List[GetKey(rare, level)].Level = level;
		List[GetKey(rare, level)].NextExp = next;
		List[GetKey(rare, level)].TotalExp = total;
	}

	private string GetKey(RarityId rare, int level)
	{
		// The key is the enum name followed by the level, so RarityId.N at level 5 gives "N-5".
		return rare + "-" + level;
	}

	public CharacterLevelupExpParamUnit GetParam(RarityId rare, int level)
	{
		return List[GetKey(rare, level)];
	}

	/// <summary>
	/// レベル取得
	/// </summary>
	/// <param name="currentLevel">現在のレベル</param>
	/// <param name="currentExp">現在の総計Exp</param>
	/// <param name="addExp">増減Exp</param>
	/// <returns>レベル</returns>
	public CharacterLevelupExpParamUnit GetLevel(RarityId rare, int currentLevel, int currentExp, int addExp)
	{
		int RARE_MAX_LEVEL = Mirabex.Data.Static.GetMaxLevel(rare);
		// The search starts at currentLevel and returns the first level i whose next level's
		// TotalExp exceeds the sum. Example: TotalExp values of 0, 100 and 250 for levels 1 to 3,
		// starting at level 1 with a sum of 120, return level 2 because 120 < 250. A negative
		// addExp never lowers the result below currentLevel.
		for (int i = currentLevel; i < RARE_MAX_LEVEL; ++i) {
			if ((currentExp + addExp) < List[GetKey(rare, i + 1)].TotalExp) { //わり切れた
				return List[GetKey(rare, i)];
			}
		}
		return List[GetKey(rare, RARE_MAX_LEVEL)];
	}
}
