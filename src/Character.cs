/*
 * Represents one owned player character: its slot, master CharaId, base and bonus stats, level,
 * experience and flags. getCharacterParam finds the master CharacterParam in the shared static
 * list. IsUsedDeck scans the user's decks for this slot. MakeCollectionData builds a level-1 copy
 * from master stats for collection display. Clone makes a shallow copy.
 */
using UnityEngine;
using JsonFx.Json;
using System.Collections.Generic;
using static Mirabex.Data;

/// <summary>
/// プレイヤー キャラクター データ
/// </summary>
public class Character : BaseItem, System.ICloneable
{
	public Character()
	{
	}

	//--------------------------------------------------
	public int SlotId{ get; set; }
	public int CharaId{ get; set; }			// マスターデータのCharaId
	public int HitPoint{ get; set; }		// 生命力
	public int AttackPoint{ get; set; }		// 攻撃力
	public float SpeedPoint{ get; set; }	// 移動量
	public int LuckPoint{ get; set; }		// 幸運

	public int HitPointBonusPoint{ get; set; }		// 生命力ボーナス
	public int AttackBonusPoint{ get; set; }		// 攻撃力ボーナス
	public float SpeedBonusPoint{ get; set; }		// 移動量ボーナス
	public int LuckBonusPoint{ get; set; }		// 幸運ボーナス

	public int Level{ get; set; }
	public int Exp{ get; set; }
	public bool IsLock{ get; set; }

	public bool IsNew{ get; set; }			// 新規獲得フラグ
	public long TimeStamp{ get; set; }			// Charaにアクセスされた時間

	//--------------------------------------------------

	/// <summary>
	/// Mstのデータを取得
	/// </summary>
	public CharacterParam getCharacterParam()
	{
		// An id that is absent from the master list yields null rather than a failed lookup.
		if ( Static.CharacterParamList.List.ContainsKey( (CharaId)CharaId ) == true ) {
			return Static.CharacterParamList.List[ (CharaId)CharaId ];
		}
		return null;
	}

	public object Clone()
	{
		return this.MemberwiseClone();
	}

	public bool IsUsedDeck()
	{
		// Each deck's three slots are compared against this SlotId, and the method returns true on
		// the first match. It returns false when no deck holds the slot.
		foreach (Deck deck in UserDeck.DeckList) {
			if (deck.SlotId1 == SlotId || deck.SlotId2 == SlotId || deck.SlotId3 == SlotId) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// コレクション用データ生成
	/// </summary>
	/// <returns></returns>
	public static Character MakeCollectionData(CharaId CharaId)
	{

		Character chara = new Character();
		chara.SlotId = (int)CharaId;
		chara.CharaId = (int)CharaId;
		// getCharacterParam looks up CharaId, so CharaId must be assigned before this call. When
		// the master list lacks the id, the method returns null and the partly filled object is
		// dropped.
		CharacterParam param = chara.getCharacterParam();
		if (param != null) {
			chara.HitPoint = param.HitPoint;
			chara.AttackPoint = param.AttackPoint;
			chara.SpeedPoint = param.SpeedPoint;
			// The stats start from a fixed baseline: luck 1, no bonuses, level 1, zero Exp,
			// unlocked, not new and timestamp 0. Only HP, attack and speed come from master data.
			chara.LuckPoint = 1;
			chara.HitPointBonusPoint = 0;
			chara.AttackBonusPoint = 0;
			chara.SpeedBonusPoint = 0;
			chara.LuckBonusPoint = 0;
			chara.Level = 1;
			chara.Exp = 0;
			chara.IsLock = false;
			chara.IsNew = false;
			chara.TimeStamp = 0;
			return chara;
		}
		return null;
	}
}
