using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// シールド基本データ
/// </summary>
public abstract class BasicShieldData : MonsterData , ShieldData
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
	protected int modelAccessory;
	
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
	
	/// <summary>重力場 半径</summary>
	protected float gravityRadius;
	
	/// <summary>属性</summary>
	protected int attribute;
	
	/// <summary>属性[id]</summary>
	protected AttributeId attributeId;
	
	/// <summary>ability</summary>
	protected Ability ability;
	
	/// <summary>attach</summary>
	protected int attach;

	/// <summary>強制復活か</summary>
	protected bool forceRevived;

	/// <summary>強制死亡か</summary>
	protected bool forceDead;

	/// <summary>敵Turn情報</summary>
	protected EnemyAttackTurn enemyAttackTurn;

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
	protected BasicShieldData()
	{
		//初期化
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
			currentHp = value;
		}
		get
		{
			return currentHp;
		}
	}
	
	/// <summary>
	/// ターン順を取得・設定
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
	/// Spパーツのモデルのを取得・設定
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
		// Returns empty while animBodyDict is null. Shield's setAnim adds no entries, so a Shield keeps
		// this null unless some other code assigns it.
		if (animBodyDict == null || ! animBodyDict.ContainsKey(name))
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
		// Returns empty while animHeadDict is null, which stays the case for a Shield because its setAnim
		// is empty.
		if (animHeadDict == null || ! animHeadDict.ContainsKey(name))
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
		// This is safe on a Shield, and it returns zero there.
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
		// Returns zero for a Shield, since its head dictionary is never built.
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
	/// 重力場影響範囲を取得・設定
	/// </summary>
	public float GravityRadius
	{
		get	{	return gravityRadius;	}
		set	{	gravityRadius = value;}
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
		// Shield.SetParameter never assigns this, so for a Shield it stays null until a caller
		// sets it.
		get { return enemyAttackTurn; }
		set { enemyAttackTurn = value; }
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
		// Shield.SetParameter leaves attach, ability and the force flags at their defaults.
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
