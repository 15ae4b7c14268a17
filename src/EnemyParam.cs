/// <summary>
/// エネミー パラメータ（雑魚）
/// </summary>
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Master data for a regular enemy. It mirrors BossParam but has two attack slots, adds Skill and
/// FriendshipCombo, and has no warp, anger type or speed-clear turn.
/// </summary>
public class EnemyParam : System.ICloneable
{
	public EnemyParam()
	{
		// Each of the five schedule arrays is allocated with AttackNum (2) entries, so indices 0
		// and 1 are usable straight away.
		EnemyAttackIDList = new EnemyAttackID[AttackNum];
		EnemyAttackTurnList = new int[AttackNum];
		EnemyAttackPowerList = new int[AttackNum];
		DamageWallDirList = new DamageWallDir[AttackNum];
		DamageWallTurnList = new int[AttackNum];


		// The defaults match BossParam's: VOICE_0001, every appearance id set to 1, and motion
		// "0600_000". This lets an unfilled instance still produce bundle names.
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
	}

	//--------------------------------------------------
	public const int AttackNum = 2;
	public const int DesignBody_ZakoKemono = 4;

	//--------------------------------------------------
	public EnemyId EnemyId{ get; set; }
	public string Name{ get; set; }
	public string Kana{ get; set; }
	public RarityId RarityId{ get; set; }
	public AttributeId AttributeId{ get; set; }
	public ReflectType ReflectType{ get; set; }
	public int Attach{ get; set; }

	//お宝
	public string Item{ get; set; }

	//攻撃
	public EnemyAttackID[] EnemyAttackIDList{ get; set; }
	public int[] EnemyAttackTurnList{ get; set; }
	public int[] EnemyAttackPowerList{ get; set; }

	//バリア
	public DamageWallDir[] DamageWallDirList{ get; set; }
	public int[] DamageWallTurnList{ get; set; }

	//防御ポイント
	public int DefencePoint{ get; set; }

	//HP
	public int HitPoint{ get; set; }

	//速さ
	public float Speed{ get; set; }

	//シールドの形状 シールドの回数? デフォは1
	public int ShieldCount;

	//シールドの形状 シールドの数値 ボスでだいぶ違う
	public int ShieldHp;

	//HPバーの長さ
	public float GravityBarrierSize;

	//スキルと画像
	public int ImageId{ get; set; }
	public Skill Skill{ get; set; }

	public AbilityId AbilityId{ get; set; }
	public Ability Ability{ get; set; }

	//絆情報
	public FriendshipCombo FriendshipCombo{ get; set; }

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

	// モーション

	public string WaitMotion{ get; set; }
	public string AttackMotion{ get; set; }

	/// <summary>
	/// This is a shallow copy. The five arrays, Skill, Ability and FriendshipCombo are shared with
	/// the original, so editing an attack schedule through a clone also changes the source.
	/// </summary>
	public object Clone()
	{
		return this.MemberwiseClone();
	}
}
