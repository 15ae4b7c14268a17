/*
 * Holds the collection state: a map from CharaId to a collection entry, and an array of owned
 * characters that starts out null. getCharaId walks that array in order and returns the first
 * character whose CharaId matches, or null. The array must be assigned before getCharaId is
 * called, or the foreach throws.
 */
using System.Collections.Generic;

namespace Mirabex
{
public class CharacterCollection
{
	public CharacterCollection()
	{
		DataList = new Dictionary<CharaId, CharacterCollectionUnit>();
		CharacterList = null;
	}

	//--------------------------------------------------
	public enum nStatus
	{
		none = 0,
		look = 1,
		have = 2,
	}

	public Dictionary<CharaId, CharacterCollectionUnit> DataList { get; set; }
	public Character[] CharacterList { get; set; }

	/// <summary>
	/// 対象のキャラIDを保有キャラの中から探す
	/// </summary>
	/// <returns>対象のCharacter</returns>
	/// <param name="charaId">検索対象のキャラID</param>
	public Character getCharaId(int charaId)
	{
		foreach (Character chara in CharacterList) {
			if (chara.CharaId == charaId) {
				return chara;
			}
		}
		return null;
	}
}
}
