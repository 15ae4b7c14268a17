/*
 * Holds one boss's master settings for quests: stats, shield and warp values, per-slot attack and
 * barrier schedules, appearance ids and motion names. The constructor sizes the five attack and
 * barrier arrays to AttackNum and sets voice, appearance and motion defaults, so a fresh instance
 * has no null arrays. DataCharacterUtility reads the Design fields to build texture bundle names.
 * Clone returns a shallow copy.
 */
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// クエスト用ボス データ
/// </summary>
public class BossParam : System.ICloneable
{
	public BossParam()
	{
		// All five arrays get the same length, AttackNum (3), so indices 0 to 2 are valid in each
		// of them.
		EnemyAttackIDList = new EnemyAttackID[AttackNum];
		EnemyAttackTurnList = new int[AttackNum];
		EnemyAttackPowerList = new int[AttackNum];
		DamageWallDirList = new DamageWallDir[AttackNum];
		DamageWallTurnList = new int[AttackNum];

		Voice = (int)CharacterVoiceId.VOICE_0001;
		DesignHead = 1;
		DesignHeadColor = 1;
		DesignSkinColor = 1;
		DesignAccessory = 1;
		DesignClothes = 1;
		DesignClothesColor = 1;
		DesignBody = 1;
		DesignSp = 1;

		AngerType = 1;

		WaitMotion = "0600_000";
		AttackMotion = "0600_000";
	}

	//--------------------------------------------------
	public const int AttackNum = 3;

	//--------------------------------------------------
	public BossId BossId{ get; set; }
	public string Name{ get; set; }
	public string Kana{ get; set; }
	public RarityId RarityId{ get; set; }
	public AttributeId AttributeId{ get; set; }
	public ReflectType ReflectType{ get; set; }
	public int Attach{ get; set; }
	//お宝
	public string Item{ get; set; }
	//防御ポイント
	public int DefencePoint{ get; set; }
	//HP
	public int HitPoint{ get; set; }
	//HPバーの長さ
	public float GravityBarrierSize;
	//速さ
	public float Speed{ get; set; }
	public int SpeedClearTurn{ get; set; }
	//ワープ
	public int WarpNum;
	//シールドの形状 シールドの回数? デフォは1
	public int ShieldCount;
	//シールドの形状 シールドの数値 ボスでだいぶ違う
	public int ShieldHp;
	//攻撃
	public EnemyAttackID[] EnemyAttackIDList{ get; set; }
	public int[] EnemyAttackTurnList{ get; set; }
	public int[] EnemyAttackPowerList{ get; set; }
	//バリア
	public DamageWallDir[] DamageWallDirList{ get; set; }
	public int[] DamageWallTurnList{ get; set; }
	//スキルと画像
	public int ImageId{ get; set; }
	public AbilityId AbilityId{ get; set; }
	public Ability Ability{ get; set; }
	// セリフ
	public int Voice{ get; set; }
	// 外見
	public int DesignHead{ get; set; }		//頭
	public int DesignHeadColor{ get; set; }		//頭
	public int DesignSkinColor{ get; set; }	//素体
	public int DesignAccessory{ get; set; }	//頭のアクセ
	public int DesignClothes{ get; set; }	//服
	public int DesignClothesColor{ get; set; }	//服
	public int DesignBody{ get; set; }		//スタイル
	public int DesignSp{ get; set; }		//デフォルメ２
	//はあことはあばーは3点シールド
	//怒
	public int AngerType;

	// モーション

	public string WaitMotion{ get; set; }
	public string AttackMotion{ get; set; }

	/// <summary>
	/// MemberwiseClone copies fields shallowly. The five arrays, Ability and the strings are shared
	/// with the original, so changing an array element through a clone also changes the source.
	/// </summary>
	public object Clone()
	{
		return this.MemberwiseClone();
	}

}
