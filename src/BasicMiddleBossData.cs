/*
 * Holds a mid-boss enemy's stats, model settings, shield, warp and gravity values, and its
 * animation clip name tables, exposed through MonsterData and MiddleBossData. The base constructor
 * calls the derived initParam before the derived constructor body runs. Derived classes fill
 * animBodyDict and animHeadDict in setAnim. The name lookups return an empty string for a clip
 * that a table lacks, and the count methods return 0 while a table is still null.
 */
using System.Collections.Generic;
public abstract class BasicMiddleBossData : MonsterData, MiddleBossData
{
	protected int id;
	protected AdvanceType advanceType;
	protected string name;
	protected int atatck;
	protected int maxHp, currentHp;
	protected int turn;
	protected int bodyId, headId;
	protected string bodyColorTexture, headColorTexture;
	protected int voiceType;
	protected int bodyType;
	protected int modelSp;
	protected int modelAccessory;
	protected double speed;
	/// <summary>
	/// These are filled only by the derived setAnim. The lookups below check for keys but not for
	/// null, so setAnim must run before any name is requested.
	/// </summary>
	protected Dictionary<AnimationNameEnemyBody,string> animBodyDict;
	protected Dictionary<AnimationNameEnemyHead,string> animHeadDict;
	protected float bodyScale;
	protected float headScale;
	protected bool anger;
	protected float gravityRadius;
	protected int warpNum;
	protected int attribute;
	protected AttributeId attributeId;
	protected string attackMotion;
	protected string idleMotion;
	protected Ability ability;
	protected EnemyAttackTurn enemyAttackTurn;
	protected int shieldNum;
	protected int shieldHp;
	protected int attach;
	protected bool forceRevived;
	protected bool forceDead;
	
	protected abstract void initParam ();
	protected abstract void setAnim ();
	
	/// <summary>
	/// Because initParam runs here, any state that the derived constructor sets in its own body is
	/// not yet visible to it; only field initializers have run.
	/// </summary>
	protected BasicMiddleBossData ()
	{
		this.initParam ();
	}
	
	public int Id {
		get{ return this.id;}
		set{ this.id = value;}
	}

	public AdvanceType AdvanceType {
		get{ return this.advanceType;}
		set{ this.advanceType = value;}
	}
	
	public string Name {
		get{ return this.name;}
		set{ this.name = value;}
	}

	public int Attack {
		get{ return this.atatck;}
		set{ this.atatck = value;}
	}

	public int MaxHp {
		get{ return this.maxHp;}
		set{ this.maxHp = value;}
	}
	
	public int CurrentHp {
		get{ return this.currentHp;}
		set{ this.currentHp = value;}
	}
	
	public int Turn {
		get{ return this.turn;}
		set{ this.turn = value;}
	}

	public int BodyId {
		get{ return this.bodyId;}
		set{ this.bodyId = value;}
	}

	public int HeadId {
		get{ return this.headId;}
		set{ this.headId = value;}
	}
	
	public string BodyColorTexture {
		get{ return this.bodyColorTexture;}
		set{ this.bodyColorTexture = value;}
	}

	public string HeadColorTexture {
		get{ return this.headColorTexture;}
		set{ this.headColorTexture = value;}
	}
	
	public int VoiceType {
		get{ return this.voiceType;}
		set{ this.voiceType = value;}
	}

	public int BodyType {
		get{ return this.bodyType;}
		set{ this.bodyType = value;}
	}

	public int ModelSp {
		get{ return this.modelSp;}
		set{ this.modelSp = value;}
	}

	public int ModelAccessory {
		get{ return this.modelAccessory;}
		set{ this.modelAccessory = value;}
	}
	
	/// <summary>
	/// Returns string.Empty instead of throwing when the table has no entry for the name, so
	/// callers can test the result for emptiness.
	/// </summary>
	public string GetBodyAnimationName (AnimationNameEnemyBody name)
	{
		if (!this.animBodyDict.ContainsKey (name)) {
			return string.Empty;
		}
		return this.animBodyDict [name];
	}
	
	public string GetHeadAnimationName (AnimationNameEnemyHead name)
	{
		if (!this.animHeadDict.ContainsKey (name)) {
			return string.Empty;
		}
		return this.animHeadDict [name];
	}
	
	/// <summary>
	/// Counts the entries in the body table, or returns 0 while the table is null, for example
	/// before setAnim has run.
	/// </summary>
	public int GetBodyAnimationNameNum ()
	{
		if (this.animBodyDict == null) {
			return 0;
		}
		return this.animBodyDict.Count;
	}
	
	public int GetHeadAnimationNameNum ()
	{
		if (this.animHeadDict == null) {
			return 0;
		}
		return this.animHeadDict.Count;
	}
	
	public float BodyScale {
		get{ return this.bodyScale;}
		set{ this.bodyScale = value;}
	}
	
	public float HeadScale {
		get{ return this.headScale;}
		set{ this.headScale = value;}
	}
	
	public double Speed {
		get{ return this.speed;}
		set{ this.speed = value;}
	}
	
	public bool Anger {
		get{ return this.anger;}
		set{ this.anger = value;}
	}
	
	public float GravityRadius {
		get{ return this.gravityRadius;}
		set{ this.gravityRadius = value;}
	}

	public int WarpNum {
		get{ return this.warpNum;}
		set{ this.warpNum = value;}
	}
	
	public int Attribute {
		get{ return this.attribute;}
		set{ this.attribute = value;}
	}
	
	/// <summary>
	/// The attack-turn value is stored and returned as given; this class never advances or resets
	/// it.
	/// </summary>
	public EnemyAttackTurn EnemyAttackTurn {
		get{ return this.enemyAttackTurn;}
		set{ this.enemyAttackTurn = value;}
	}

	/// <summary>
	/// The shield count and shield HP are plain stored values; this class applies no damage or
	/// limits to them.
	/// </summary>
	public int ShieldNum {
		get{ return this.shieldNum;}
		set{ this.shieldNum = value;}
	}
	
	public int ShieldHp {
		get{ return this.shieldHp;}
		set{ this.shieldHp = value;}
	}

	public string AttackMotion {
		get{ return this.attackMotion;}
		set{ this.attackMotion = value;}
	}
	
	public string IdleMotion {
		get{ return this.idleMotion;}
		set{ this.idleMotion = value;}
	}
	
	public Ability Ability {
		get{ return this.ability;}
		set{ this.ability = value;}
	}
	
	public int Attach {
		get{ return this.attach;}
		set{ this.attach = value;}
	}
	
	public AttributeId AttributeId {
		get{ return this.attributeId;}
		set{ this.attributeId = value;}
	}
	
	public bool ForceRevived{get{return this.forceRevived;} set{this.forceRevived=value;}}
	public bool ForceDead{get{return this.forceDead;} set{this.forceDead=value;}}

}
