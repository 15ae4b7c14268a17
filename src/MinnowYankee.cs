/*
 * Fills a minor enemy's stats and animation table from an EnemyParam record. SetParameter copies
 * the record into inherited fields and builds an EnemyAttackTurn from the attack and damage-wall
 * lists. It calls setAnim last, because setAnim picks clips from bodyType, attackMotion and
 * idleMotion. Unlike the boss classes, it sets no warp count, shield values or anger data.
 */
using System.Collections.Generic;

/// <summary>
/// ヤンキーオタク雑魚敵パラメータクラス
/// </summary>
public class MinnowYankee : BasicMinnowData
{
	#region Constructor and Destructor

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public MinnowYankee()
	{
	}
	#endregion
	#region Override Functions

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void initParam()
	{
		//DesignCsvUtilityによって上書きされる
	}
    
	/// <summary>
	/// アニメーション名をセット
	/// </summary>
	protected override void setAnim()
	{
		// The table is created fresh on each call, and each branch below adds every key exactly
		// once.
		animBodyDict = new Dictionary<AnimationNameEnemyBody, string>();

		//体の種類でやっていけおりをかえる
		string baseNum	= "m01";		//体の種類の基本値
		// The prefix is chosen in this order. bodyType 2 gives "m02", and a bodyType equal to
		// EnemyParam.DesignBody_ZakoKemono gives "m04" with its own table. Anything else, such as
		// 1 or 3, stays "m01".
		if (bodyType == 2)
		{
			baseNum = "m02";		//体の種類の基本値
		}
		else if (bodyType == EnemyParam.DesignBody_ZakoKemono)
		{
			baseNum = "m04";		//体の種類の基本値

			// Attack4 and Idle still come from the configured motions, prefixed "m04_". The
			// entries after them are fixed literals and are not built from baseNum.
			animBodyDict.Add(AnimationNameEnemyBody.Attack4, baseNum + "_" + attackMotion);
			animBodyDict.Add(AnimationNameEnemyBody.Idle, baseNum + "_" + idleMotion);
			animBodyDict.Add(AnimationNameEnemyBody.Damage, "m04_0004_000");
			animBodyDict.Add(AnimationNameEnemyBody.Dead, "m04_0005_000");
			animBodyDict.Add(AnimationNameEnemyBody.Run, "m04_0002_000");
			// Reversal and the five entries after it all map to one clip name, so these actions
			// play the same animation for this body type.
			animBodyDict.Add(AnimationNameEnemyBody.Reversal, "m04_0001_000");
			animBodyDict.Add(AnimationNameEnemyBody.BossIdle, "m04_0001_000");
			animBodyDict.Add(AnimationNameEnemyBody.Anger, "m04_0001_000");
			animBodyDict.Add(AnimationNameEnemyBody.Explosion, "m04_0001_000");
			animBodyDict.Add(AnimationNameEnemyBody.Menchi, "m04_0001_000");
			animBodyDict.Add(AnimationNameEnemyBody.Throw, "m04_0001_000");

			//顔
			animHeadDict = new Dictionary<AnimationNameEnemyHead, string>();

			// Every head entry in this branch maps to the same clip.
			animHeadDict.Add(AnimationNameEnemyHead.Attack4, "m03_0001_000");
			animHeadDict.Add(AnimationNameEnemyHead.Idle, "m03_0001_000");
			animHeadDict.Add(AnimationNameEnemyHead.Damage, "m03_0001_000");
			animHeadDict.Add(AnimationNameEnemyHead.Dead, "m03_0001_000");
			animHeadDict.Add(AnimationNameEnemyHead.Run, "m03_0001_000");
			animHeadDict.Add(AnimationNameEnemyHead.Reversal, "m03_0001_000");
			animHeadDict.Add(AnimationNameEnemyHead.BossIdle, "m03_0001_000");
			animHeadDict.Add(AnimationNameEnemyHead.Anger, "m03_0001_000");
			animHeadDict.Add(AnimationNameEnemyHead.Explosion, "m03_0001_000");
			animHeadDict.Add(AnimationNameEnemyHead.Menchi, "m03_0001_000");
			animHeadDict.Add(AnimationNameEnemyHead.Throw, "m03_0001_000");	
			// Returning here keeps the shared table below from running. That code would call Add
			// again on keys already in animBodyDict and throw, and it would also replace
			// animHeadDict.
			return;
		}
		
		// This is reached for the "m01" and "m02" prefixes. Here bodyType 2 gives Dead as
		// "m02_0450_000".
		animBodyDict.Add(AnimationNameEnemyBody.Attack4, baseNum + "_" + attackMotion);
		animBodyDict.Add(AnimationNameEnemyBody.Idle, baseNum + "_" + idleMotion);
		animBodyDict.Add(AnimationNameEnemyBody.Damage, baseNum + "_0400_000");
		animBodyDict.Add(AnimationNameEnemyBody.Dead, baseNum + "_0450_000");
		animBodyDict.Add(AnimationNameEnemyBody.Run, baseNum + "_0200_000");
		animBodyDict.Add(AnimationNameEnemyBody.Reversal, baseNum + "_0450_001");
		animBodyDict.Add(AnimationNameEnemyBody.BossIdle, baseNum + "_0050_000");
		animBodyDict.Add(AnimationNameEnemyBody.Anger, baseNum + "_0055_000");
		animBodyDict.Add(AnimationNameEnemyBody.Explosion, baseNum + "_0505_000");
		animBodyDict.Add(AnimationNameEnemyBody.Menchi, baseNum + "_0060_000");
		animBodyDict.Add(AnimationNameEnemyBody.Throw, baseNum + "_0506_000");

		//顔
		animHeadDict = new Dictionary<AnimationNameEnemyHead, string>();
		
		// Head clips use "m03" with the same suffixes as the body entries, except Attack4 and
		// Idle, which are fixed here.
		animHeadDict.Add(AnimationNameEnemyHead.Attack4, "m03_0501_000");
		animHeadDict.Add(AnimationNameEnemyHead.Idle, "m03_0001_000");
		animHeadDict.Add(AnimationNameEnemyHead.Damage, "m03_0400_000");
		animHeadDict.Add(AnimationNameEnemyHead.Dead, "m03_0450_000");
		animHeadDict.Add(AnimationNameEnemyHead.Run, "m03_0200_000");
		animHeadDict.Add(AnimationNameEnemyHead.Reversal, "m03_0450_001");
		animHeadDict.Add(AnimationNameEnemyHead.BossIdle, "m03_0050_000");
		animHeadDict.Add(AnimationNameEnemyHead.Anger, "m03_0055_000");
		animHeadDict.Add(AnimationNameEnemyHead.Explosion, "m03_0505_000");
		animHeadDict.Add(AnimationNameEnemyHead.Menchi, "m03_0060_000");
		animHeadDict.Add(AnimationNameEnemyHead.Throw, "m03_0506_000");
	}
	
	/// <summary>
	/// EnemyParamの情報をセット
	/// </summary>
	/// <param name="param">
	/// EnemyParam型のEnemyParam
	/// </param>
    public void SetParameter(EnemyParam param)
	{
        // The record's EnemyId is cast to int. The attack power and turn below read index 0 of the
        // raw lists, so those lists need at least one element.
        id = (int)param.EnemyId;

		// 名前をセットする
	    name = param.Name;

		// 攻撃力をセットする
	    atatck = param.EnemyAttackPowerList[0];

    	// 体力をセットする
		maxHp = param.HitPoint;

		// 現在の体力をセットする
		currentHp = maxHp;
		
		// ターン順をセットする
		turn = param.EnemyAttackTurnList[0];

		// 服のモデルをセットする
		bodyId = param.DesignClothes;

		// 顔のモデルをセットする
		headId = param.DesignHead;

		//体色
		bodyColorTexture = param.DesignClothesColor > 0 ? "b" + DataCharacterUtility.GetTextureBodyBundleString(param) : "";

		//顔色
		headColorTexture = param.DesignHeadColor > 0 ? "h" + DataCharacterUtility.GetTextureHeadBundleString(param) : "";

		voiceType = param.Voice;
		bodyType = param.DesignBody;
		modelSp = param.DesignSp;
		modelAccessory = param.DesignAccessory;
		// Body and head get the same fixed scale, whatever the record holds.
		bodyScale = 1.645f;
		headScale = 1.645f;
		speed = param.Speed;
		advanceType = (AdvanceType)param.ReflectType;
		gravityRadius = param.GravityBarrierSize;	//重力フィールドで使用する
		// attribute and attributeId come from the same AttributeId, so the int and enum forms
		// agree when this method returns.
		attribute = (int)param.AttributeId;
		attributeId = param.AttributeId;

		//攻撃モーション
		attackMotion = param.AttackMotion;

		//待機モーション
		idleMotion = param.WaitMotion;

		// ability
		ability = param.Ability;

		// atach
		attach = param.Attach;

		// 攻撃情報のセット
		enemyAttackTurn = new EnemyAttackTurn(param.EnemyAttackIDList,
		                                      param.EnemyAttackPowerList,
		                                      param.EnemyAttackTurnList,
		                                      param.DamageWallTurnList,
		                                      param.DamageWallDirList
		);

		//アニメのセットをおこなう
		setAnim();
	}
	#endregion
}
