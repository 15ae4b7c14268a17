/*
 * Fills a boss's stats and animation table from one BossParam record. SetParameter copies the
 * record's fields into the inherited BasicBossData fields and builds an EnemyAttackTurn from the
 * attack and damage-wall lists. It calls setAnim last, because setAnim reads bodyType,
 * attackMotion, idleMotion and angerType. The base constructor only calls initParam, which is
 * empty here, and nothing else calls setAnim. Until SetParameter runs, both animation dictionaries
 * stay null, and the animation counts report 0.
 */
using System.Collections.Generic;

/// <summary>
/// ヤンキーオタクボス敵パラメータクラス
/// </summary>
public class BossYankee : BasicBossData
{
	#region Constructor and Destructor

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public BossYankee()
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
		// A fresh dictionary is built on each call, so running setAnim again replaces the table
		// rather than adding keys a second time, which Dictionary.Add rejects with an exception.
		animBodyDict = new Dictionary<AnimationNameEnemyBody, string>();
		
		//体の種類でやっていけおりをかえる
		string baseNum	= "m01";		//体の種類の基本値
		// Only bodyType 1 keeps the "m01" prefix, and every other value, including 0 and 2,
		// selects "m02". With bodyType 3, for example, the Damage entry becomes "m02_0400_000".
		if (bodyType != 1)
		{
			baseNum = "m02";		//体の種類の基本値
		}
		
		// Attack4 and Idle take the whole remainder of the name from attackMotion and idleMotion,
		// with no suffix added. A null motion yields just the prefix and an underscore, such as
		// "m01_".
		animBodyDict.Add(AnimationNameEnemyBody.Attack4, baseNum + "_" + attackMotion);
		//通常待機
		animBodyDict.Add(AnimationNameEnemyBody.Idle, baseNum + "_" + idleMotion);
		// The remaining body entries join the chosen prefix to a fixed suffix, so only the prefix
		// changes between body types.
		animBodyDict.Add(AnimationNameEnemyBody.Damage, baseNum + "_0400_000");
		animBodyDict.Add(AnimationNameEnemyBody.Dead, baseNum + "_0450_000");
		animBodyDict.Add(AnimationNameEnemyBody.Run, baseNum + "_0200_000");
		//p2p向き替え用のモーション
		animBodyDict.Add(AnimationNameEnemyBody.Reversal, baseNum + "_0450_001");
		
		//怒る前のアニメーション
		animBodyDict.Add(AnimationNameEnemyBody.BossIdle, baseNum + "_" + DataCharacterUtility.GetBossAngerIdleMotion(angerType) + "_000");
		// The anger clip is drawn once, so the body and the head play the same one.
		string angerMotion = DataCharacterUtility.GetBossAngerMotion();
		animBodyDict.Add(AnimationNameEnemyBody.Anger, baseNum + "_" + angerMotion + "_000");
		animBodyDict.Add(AnimationNameEnemyBody.Explosion, baseNum + "_0505_000");
		animBodyDict.Add(AnimationNameEnemyBody.Menchi, baseNum + "_0060_000");
		animBodyDict.Add(AnimationNameEnemyBody.Throw, baseNum + "_0506_000");
		
		//顔
		animHeadDict = new Dictionary<AnimationNameEnemyHead, string>();
		
		// Head clips always use the "m03" prefix whatever bodyType is. Only BossIdle and Anger
		// vary, through angerType and the shared angerMotion.
		animHeadDict.Add(AnimationNameEnemyHead.Attack4, "m03_0501_000");
		animHeadDict.Add(AnimationNameEnemyHead.Idle, "m03_0001_000");
		animHeadDict.Add(AnimationNameEnemyHead.Damage, "m03_0400_000");
		animHeadDict.Add(AnimationNameEnemyHead.Dead, "m03_0450_000");
		animHeadDict.Add(AnimationNameEnemyHead.Run, "m03_0200_000");
		animHeadDict.Add(AnimationNameEnemyHead.Reversal, "m03_0450_001");
		
		//怒る前のアニメーション
		animHeadDict.Add(AnimationNameEnemyHead.BossIdle, "m03_" + DataCharacterUtility.GetBossAngerIdleMotion(angerType) + "_000");
		animHeadDict.Add(AnimationNameEnemyHead.Anger, "m03_" + angerMotion + "_000");
		animHeadDict.Add(AnimationNameEnemyHead.Explosion, "m03_0505_000");
		animHeadDict.Add(AnimationNameEnemyHead.Menchi, "m03_0060_000");
		animHeadDict.Add(AnimationNameEnemyHead.Throw, "m03_0506_000");
	}
	
	/// <summary>
	/// BossParamの情報をセット
	/// </summary>
	/// <param name="param">
	/// BossParam型のBossParam
	/// </param>
	public void SetParameter(BossParam param)
	{
		// IDのセットをおこなう
		id = (int)param.BossId;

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

		// 体のモデルIDをセットする
		bodyId = param.DesignClothes;

		// 顔のモデルIDをセットする
		headId = param.DesignHead;

		//体色
		bodyColorTexture = param.DesignClothesColor > 0 ? "b" + DataCharacterUtility.GetTextureBodyBundleString(param) : "";
		
		//顔色
		headColorTexture = param.DesignHeadColor > 0 ? "h" + DataCharacterUtility.GetTextureHeadBundleString(param) : "";

		// ボイスタイプのセットをおこなう
		voiceType = param.Voice;

		// 体の種類のセットをおこなう
		bodyType = param.DesignBody;

		// 体SPパーツのモデルIDをセットをする
		modelSp = param.DesignSp;

		// アタッチメントパーツのモデルＩＤをセットをする
		modelAccessory = param.DesignAccessory;

		// 体の大きさのセット
		bodyScale = 1.645f;

		// 頭の大きさのセット
		headScale = 1.645f;

		// 速さをセットする
		speed = param.Speed;

		// 進化する対象かをセット
		advanceType = (AdvanceType)param.ReflectType;

		// 重力影響範囲をセットする
		gravityRadius = param.GravityBarrierSize;

		// 移動可能ワープ回数をセット
		warpNum = param.WarpNum;
		
		//攻撃モーション
		attackMotion = param.AttackMotion;
		
		//待機モーション
		idleMotion = param.WaitMotion;
		
		// ability
		ability = param.Ability;

		// 属性をセットする
		attribute = (int)param.AttributeId;

		//属性[ID]をセットする
		attributeId = param.AttributeId;
		
		// atach
		attach = param.Attach;

		// 攻撃Turn情報
		enemyAttackTurn = new EnemyAttackTurn(param.EnemyAttackIDList,
		                                      param.EnemyAttackPowerList,
		                                      param.EnemyAttackTurnList,
		                                      param.DamageWallTurnList,
		                                      param.DamageWallDirList
		);

		// シールド体力の設定
		shieldHp = param.ShieldHp;

		// シールドの数の設定
		shieldNum = param.ShieldCount;

		// 怒りタイプの設定
		angerType = param.AngerType;

		//アニメのセットをおこなう
		setAnim();
	}
	#endregion
}
