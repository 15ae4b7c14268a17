using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ボス基本データ
/// </summary>
public abstract class BasicBossData : MonsterData , BossData
{
	/// <summary>敵定義ID</summary>
	protected int id;
	
	/// <summary>進化種別</summary>
	protected AdvanceType advanceType;
	
	/// <summary>文字列名</summary>
	protected string name;
	
	/// <summary>攻撃力</summary>
	protected int atatck;
	
	/// <summary>最大HP</summary>
	protected int maxHp;
	
	/// <summary>現在のHP</summary>
	protected int currentHp;
	
	/// <summary>攻撃順</summary>
	protected int turn;
	
	/// <summary>体ID</summary>
	protected int bodyId;
	
	/// <summary>顔ID</summary>
	protected int headId;
	
	/// <summary>body tex</summary>
	protected string  bodyColorTexture;
	
	/// <summary>head tex</summary>
	protected string  headColorTexture;
	
	/// <summary>声ID</summary>
	protected int voiceType;
	
	/// <summary>体種類</summary>
	protected int bodyType;
	
	/// <summary>体上半身の海パン</summary>
	protected int modelSp;
	
	/// <summary>アタッチメント（アクセサリ）</summary>
	protected int  modelAccessory;
	
	/// <summary>移動速度</summary>
	protected double speed;

	/// <summary>アニメーション格納  体</summary>
	protected Dictionary<AnimationNameEnemyBody, string> animBodyDict;
	
	/// <summary>アニメーション格納  顔</summary>
	protected Dictionary<AnimationNameEnemyHead, string> animHeadDict;

	/// <summary>体スケール</summary>
	protected float bodyScale;
	
	/// <summary>顔スケール</summary>
	protected float headScale;
	
	/// <summary>怒る敵かどうか</summary>
	protected bool anger;
	
	/// <summary>重力場 半径</summary>
	protected float gravityRadius;

	/// <summary>ワープ</summary>
	protected int warpNum;

	/// <summary>属性</summary>
	protected int attribute;

	/// <summary>属性[id]</summary>
	protected AttributeId  attributeId;

	/// <summary>敵攻撃Turn情報</summary>
	protected EnemyAttackTurn enemyAttackTurn;

	/// <summary>敵持つシールドの数</summary>
	protected int shieldNum;
	
	/// <summary>敵持つシールドの体力</summary>
	protected int shieldHp;
	
	/// <summary>怒りタイプ</summary>
	protected int angerType;
	
	/// <summary>攻撃モーション</summary>
	protected string attackMotion;
	
	/// <summary>待機モーション</summary>
	protected string idleMotion;

	/// <summary>ability</summary>
	protected Ability ability;
	
	/// <summary>attach</summary>
	protected int attach;

	/// <summary>強制復活か</summary>
	protected bool forceRevived;

	/// <summary>強制死亡か</summary>
	protected bool forceDead;

	/// <summary>
	/// パラメータをセットします
	/// </summary>
	protected abstract void initParam();
	
	/// <summary>
	/// アニメーションアセット名をセットします
	/// </summary>
	protected abstract void setAnim();

	/// <summary>
	/// コンストラクタ
	/// </summary>
	protected BasicBossData()
	{
		// initParam is virtual and runs before the subclass constructor body, so an override sees
		// only default field values; real data arrives later through SetParameter.
		initParam();
	}

	#region User Functions
	/// <summary>
	/// 定義IDを取得。設定
	/// </summary>
	public int Id
	{
		set
		{
			id = value;
		}
		get
		{
			return id;
		}
	}
	
	/// <summary>
	/// 進化種別を取得・設定
	/// </summary>
	public AdvanceType AdvanceType
	{
		set
		{
			advanceType = value;
		}
		get
		{
			return advanceType;
		}
	}
	
	/// <summary>
	/// 名前を取得・設定
	/// </summary>
	public string Name
	{
		set
		{
			name = value;
		}
		get
		{
			return name;
		}
	}
	
	/// <summary>
	/// 攻撃力を取得・設定
	/// </summary>
	public int Attack
	{
		set
		{
			// The backing field is spelled atatck; subclasses write to it directly, so a rename
			// has to reach every SetParameter.
			atatck = value;
		}
		get
		{
			return atatck;
		}
	}
	
	/// <summary>
	/// 最大ヒットポイントを取得・設定
	/// </summary>
	public int MaxHp
	{
		set
		{
			maxHp = value;
		}
		get
		{
			return maxHp;
		}
	}
	
	/// <summary>
	/// 現在の体力を取得・設定
	/// </summary>
	public int CurrentHp
	{
		set
		{
			// No clamp is applied; values below zero or above maxHp are stored as given.
			currentHp = value;
		}
		get
		{
			return currentHp;
		}
	}
	
	/// <summary>
	/// スキル順を取得・設定
	/// </summary>
	public int Turn
	{
		set
		{
			turn = value;
		}
		get
		{
			return turn;
		}
	}
	
	/// <summary>
	/// 服のモデルIDを取得・設定
	/// </summary>
	public int BodyId
	{
		set
		{
			bodyId = value;
		}
		get
		{
			return bodyId;
		}
	}
	
	/// <summary>
	/// 顔のモデルIDを取得・設定
	/// </summary>
	public int HeadId
	{
		set
		{
			headId = value;
		}
		get
		{
			return headId;
		}
	}
	
	/// <summary>
	/// body tex
	/// </summary>
	public string BodyColorTexture
	{
		get { return bodyColorTexture; }
		set { bodyColorTexture = value; }
	}

	/// <summary>
	/// head tex
	/// </summary>
	public string HeadColorTexture		
	{
		get { return headColorTexture; }
		set { headColorTexture = value; }	
	}
	
	/// <summary>
	/// ボイスタイプのIDを取得・設定
	/// </summary>
	public int VoiceType
	{
		set
		{
			voiceType = value;
		}
		get
		{
			return voiceType;
		}
	}
	
	/// <summary>
	/// 体の種類のIDを取得・設定
	/// </summary>
	public int BodyType
	{
		set
		{
			bodyType = value;
		}
		get
		{
			return bodyType;
		}
	}    

	/// <summary>
	/// SpパーツのモデルIDを取得・設定
	/// </summary>
	public int ModelSp
	{
		set
		{
			modelSp = value;
		}
		get
		{
			return modelSp;
		}
	}

	/// <summary>
	/// アタッチメントパーツのモデルIDを取得・設定
	/// </summary>
	public int ModelAccessory
	{
		set
		{
			modelAccessory = value;
		}
		get
		{
			return modelAccessory;
		}
	}
    
	/// <summary>
	/// 指定アニメーション名を取得
	/// </summary>
	public string GetBodyAnimationName(AnimationNameEnemyBody name)
	{
		// Throws if setAnim has not run yet, because animBodyDict is still null; a key that
		// setAnim did not add returns an empty string instead of throwing.
		if (! animBodyDict.ContainsKey(name))
		{
			return string.Empty;
		}

		return animBodyDict[name];
	}
	
	/// <summary>
	/// 指定アニメーション名を取得
	/// </summary>
	public string GetHeadAnimationName(AnimationNameEnemyHead name)
	{
		// Throws if setAnim has not run yet, because animHeadDict is still null; a key that
		// setAnim did not add returns an empty string.
		if (! animHeadDict.ContainsKey(name))
		{
			return string.Empty;
		}
		
		return animHeadDict[name];
	}
	
	/// <summary>
	/// アニメーションが保有している数を取得
	/// </summary>
	public int GetBodyAnimationNameNum()
	{
		// Unlike the name lookup, this null check lets callers ask for a count before setAnim has
		// filled the dictionary.
		if (animBodyDict == null)
		{
			return 0;
		}

		return animBodyDict.Count;
	}
	
	/// <summary>
	/// 頭アニメーションが保有している数を取得
	/// </summary>
	public int GetHeadAnimationNameNum()
	{
		// Reports zero while the head dictionary is still null, before setAnim runs.
		if (animHeadDict == null)
		{
			return 0;
		}

		return animHeadDict.Count;
	}

	/// <summary>
	/// 体スケールを取得・設定
	/// </summary>
	public float BodyScale
	{
		set
		{
			bodyScale = value;
		}
		get
		{
			return bodyScale;
		}
	}

	/// <summary>
	/// 頭スケールを取得・設定
	/// </summary>
	public float HeadScale
	{
		set
		{
			headScale = value;
		}
		get
		{
			return headScale;
		}
	}
	
	/// <summary>
	/// スピードを取得・設定
	/// </summary>
	public double Speed		
	{
		get { return speed; }
		set { speed = value; }	
	}
	
	/// <summary>
	/// 怒るかどうかを取得・設定
	/// </summary>
	public bool Anger
	{
		set
		{
			anger = value;
		}
		get
		{
			return anger;
		}
	}
	
	/// <summary>
	/// 重力場影響範囲を取得・設定
	/// </summary>
	public float GravityRadius
	{
		get	{	return gravityRadius;	}
		set	{	gravityRadius = value;}
	}
	
	/// <summary>
	/// ワープが使用できる回数を取得・設定
	/// </summary>
	public int WarpNum
	{
		set
		{
			warpNum = value;
		}
		get
		{
			return warpNum;
		}
	}
	
	/// <summary>
	/// 属性を取得・設定
	/// </summary>
	public int Attribute
	{
		set
		{
			attribute = value;
		}
		get
		{
			return attribute;
		}
	}

	/// <summary>
	/// Boss攻撃情報リストの取得・設定
	/// </summary>
	public EnemyAttackTurn EnemyAttackTurn
	{
		// A boss holds exactly one attack cycle, and callers change its index and turn counters in
		// place through this reference.
		get { return enemyAttackTurn; }
		set { enemyAttackTurn = value; }
	}
	
	/// <summary>
	/// シールドの数を取得・設定
	/// </summary>
	public int ShieldNum
	{
		get { return shieldNum; }
		set { shieldNum = value; }
	}
	
	/// <summary>
	/// シールドの体力を取得・設定
	/// </summary>
	public int ShieldHp
	{
		get { return shieldHp; }
		set { shieldHp = value; }
	}
	
	/// <summary>
	/// 怒りタイプを取得・設定
	/// </summary>
	public int AngerType
	{
		// BossYankee reads angerType inside setAnim, so it must be assigned before setAnim runs.
		get { return angerType; }
		set { angerType = value; }
	}
	
	/// <summary>
	/// 攻撃モーションを取得・設定
	/// </summary>
	public string AttackMotion
	{
		get { return attackMotion; }
		set { attackMotion = value; }
	}
	
	/// <summary>
	/// 待機モーションを取得・設定
	/// </summary>
	public string IdleMotion
	{
		get { return idleMotion; }
		set { idleMotion = value; }
	}

	/// <summary>
	/// ability取得・設定
	/// </summary>
	public Ability Ability		
	{
		get { return ability; }
		set { ability = value; }	
	}

	/// <summary>
	/// attach取得・設定
	/// </summary>
	public int Attach		
	{
		get { return attach; }
		set { attach = value; }	
	}

	/// <summary>
	/// 属性[id]取得・設定
	/// </summary>
	public AttributeId AttributeId		
	{
		get { return attributeId; }
		set { attributeId = value; }	
	}

	/// <summary>
	/// 強制復活か設定・取得
	/// </summary>
	public bool ForceRevived
	{
		// Only stored here; nothing in this class reads forceRevived or forceDead.
		get { return forceRevived; }
		set { forceRevived = value; }
	}

	/// <summary>
	/// 強制死亡か設定・取得
	/// </summary>
	public bool ForceDead
	{
		get { return forceDead; }
		set { forceDead = value; }
	}
	#endregion
}
