/*
 * Holds one character's master data: identity, rarity, stats and caps, compose flags, skill,
 * friendship combo, abilities, appearance and motions. The CharaId constructor fills placeholder
 * values, which CharacterParamList uses to seed its entries. ResourceId joins EvolveId with the
 * numeric EvolveLevel, and ResourceIdInt strips every "C" from that and parses the rest.
 * GetEvolveCharaParam and GetSellMoney consult shared static data. Clone is shallow.
 */
using System.Collections.Generic;
using JsonFx.Json;
using static Mirabex.Data;
using UnityEngine;


public class CharacterParam : System.ICloneable
{
	public CharacterParam()
	{
	}

	/// <summary>
	/// ダミーデータ用
	/// </summary>
	/// <param name="id"></param>
	public CharacterParam(CharaId id)
	{
		CharaId = id;
		// Both the name and the reading embed id.ToString(), so each placeholder can be told
		// apart.
		CharaName = "ダミーキャラ" + id.ToString();
		Kana = "ダミーキャラ" + id.ToString();
		RarityId = global::RarityId.N;
		// Every stat and cap is 1000 and every appearance id is 1. This gives DataCharacterUtility
		// valid inputs for bundle names.
		HitPoint = 1000;
		AttackPoint = 1000;
		SpeedPoint = 1000f;
		MaxHitPoint = 1000;
		MaxAttack = 1000;
		MaxSpeed = 1000f;
		SkillName = "ダミースキル";
		SkillAttackPoint = 12;
		SkillMotion = "0600_000";
		SkillType = 1;
		SkillTurn = 1;
		SkillInfomation = "ダミースキル紹介";
		SkillDuration = 1;
		SkillHp = 12;
		Voice = (int)CharacterVoiceId.VOICE_0001;
		DesignHead = 1;
		DesignHeadColor = 1;
		DesignSkinColor = 1;
		DesignAccessory = 1;
		DesignClothes = 1;
		DesignClothesColor = 1;
		DesignBody = 1;
		DesignSp = 1;
		WaitMotion = "0600_000";
		AttackMotion = "0600_000";
		IsEnableDeck = true;
	}

	//--------------------------------------------------
	public CharaId CharaId{ get; set; }
	public string CharaName{ get; set; }
	public string Kana{ get; set; }
	public RarityId RarityId{ get; set; } //レア度
	public AttributeId AttributeId{ get; set; } //属性
	public ReflectType ReflectType{ get; set; } //反射
	public AttackStyle AttackStyle{ get; set; } //攻撃方向指定
	public int Attach{ get; set; } //特性
	public string EvolveId{ get; set; }	//Mustキャラのリソース生成に使う
	public EvolveLevel EvolveLevel{ get; set; }	//0の時は既にMustキャラに対応してしまってるのでtrueで返す

	public int HitPoint{ get; set; } //生命力
	public int AttackPoint{ get; set; } //攻撃力

	public float SpeedPoint{ get; set; } //移動量
	public int MaxHitPoint{ get; set; } //生命力
	public int MaxAttack{ get; set; } //攻撃力
	public float MaxSpeed{ get; set; } //移動量
	public int MaxHitPointBonusPoint{ get; set; }		// 生命力ボーナス
	public int MaxAttackBonusPoint{ get; set; }		// 攻撃力ボーナス
	public float MaxSpeedBonusPoint{ get; set; }		// 移動量ボーナス

	public bool ComposeHitPoint{ get; set; }		// 統合可能なパラメータをフラグで保持
	public bool ComposeAttackPoint{ get; set; }		// 統合可能なパラメータをフラグで保持
	public bool ComposeSpeedPoint{ get; set; }		// 統合可能なパラメータをフラグで保持

	public string SkillName{ get; set; }
	public int SkillAttackPoint{ get; set; }
	public string SkillMotion{ get; set; }
	public int SkillType{ get; set; } //1それ以外(通常スコアが加算されるタイプ) 2霊力増加 3生命力増加かな？今の
	public int SkillTurn{ get; set; } //スキル支援3とか？そういう
	public int SkillDuration{ get; set; }
	public string SkillInfomation{ get; set; }
	public int SkillHp{ get; set; }

	public FriendComboId FriendComboId{ get; set; } //fcomboの方でラウンドに必要、パラメータは別のとこで必要な時は取る
	public int FriendshipAttackPoint{ get; set; } //パラメータなくてもラウンドに必要

	public AbilityId AbilityId{ get; set; }
	/// <summary>
	/// 特技情報
	/// ※オトモダチ用　作りかけ
	/// </summary>
	public Ability Ability{ get; set; }
	public AbilityId[] AbilityIds{ get; set; }
	public Ability[] Abilitys{ get; set; }

	public int ImageId{ get; set; } //ない

	/// <summary>
	/// スキル情報
	/// </summary>
	public Skill Skill{ get; set; }

	/// <summary>
	/// 絆情報
	/// </summary>
	public FriendshipCombo FriendshipCombo{ get; set; }

	public CharaId EvolveCharaId{ get; set; } //進化先キャラ

	public int Voice{ get; set; } //ボイス
	public int DesignHead{ get; set; } //頭
	public int DesignHeadColor{ get; set; } //頭色
	public int DesignSkinColor{ get; set; } //素体
	public int DesignAccessory{ get; set; } //頭のアクセ
	public int DesignClothes{ get; set; } //服
	public int DesignClothesColor{ get; set; } //服色
	public int DesignBody{ get; set; } //スタイル
	public int DesignSp{ get; set; } //デフォルメ２

	public string WaitMotion{ get; set; }
	public string AttackMotion{ get; set; }

	public bool IsEnableDeck{ get; set; } //デッキに編成出来るか

	public object Clone()
	{
		// This is a shallow copy. Skill, Ability, Abilitys, AbilityIds and FriendshipCombo stay
		// shared with the original.
		return this.MemberwiseClone();
	}

	/// <summary>
	/// リソースを生成する
	/// BGにも使いまわす。ので、event_exchangeと表示用の時は一緒にして大丈夫
	/// </summary>
	/// <returns></returns>
	public string ResourceId()
	{
		//専用のMustキャラに戻した
		return EvolveId + (int)EvolveLevel;
	}

	/// <summary>
	/// Int用に
	/// </summary>
	/// <returns></returns>
	public int ResourceIdInt()
	{
		// Every "C" anywhere in the string is removed, not only a leading one, before parsing. For
		// example, EvolveId "C012" with EvolveLevel 1 gives "C0121", which becomes 121. Any other
		// non-digit character left over makes int.Parse throw.
		string idStr = ResourceId().Replace("C", string.Empty);
		return int.Parse(idStr);
	}

	/// <summary>
	/// Mstのデータを取得
	/// </summary>
	public CharacterParam GetEvolveCharaParam()
	{
		// Returns null when EvolveCharaId has no entry in the shared master list.
		if (Static.CharacterParamList.List.ContainsKey(EvolveCharaId) == true) {
			return Static.CharacterParamList.List[EvolveCharaId];
		}
		return null;
	}

	/// <summary>
	/// キャラ売却価格を取得する
	/// </summary>
	/// <returns>The sell money.</returns>
	public int GetSellMoney()
	{
		// The price rule itself lives in Static.SellRateParam. This method only passes the whole
		// param to it.
		return Static.SellRateParam.GetSellMoney(this);
	}

	private Character GetCharaInfo()
	{
		return new Character();
	}

}
