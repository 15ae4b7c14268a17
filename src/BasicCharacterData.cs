/*
 * Holds a player character's stats, model settings, skill and ability data, and builds the
 * animation clip name tables for its body and head. A derived class fills the protected fields and
 * then calls setAnim, which reads bodyType, attackMotion, idleMotion and skillMotion, so those
 * must be set first. The lookup and count methods read the two dictionaries that setAnim creates.
 * Clone returns a shallow copy.
 */
using System.Collections.Generic;

public abstract class BasicCharacterData : System.ICloneable
{
	protected int id;
	protected string name;
	protected int level;
	protected AttributeId attributeId;
	protected AdvanceType advanceType;
	protected double speed;
	protected int atatck;
	/// <summary>
	/// CurrentHp is stored apart from MaxHp, and nothing in this class clamps one to the other.
	/// </summary>
	protected int maxHp, currentHp;
	/// <summary>
	/// Both tables stay null until setAnim runs; the count methods report 0 in that state, while
	/// the name lookups throw.
	/// </summary>
	protected Dictionary<AnimationNamePlayerBody,string> animBodyDict;
	protected Dictionary<AnimationNamePlayerHead,string> animHeadDict;
	protected int bodyId, headId;
	protected string headColorTexture;
	protected string bodyColorTexture;
	protected int voiceType;
	protected int bodyType;
	protected int modelSp;
	protected int modelAccessory;
	protected int luck;
	protected int attribute;
	protected int rarityId;
	protected int specialTurn;
	protected int turn;
	protected int evolveLevel;
	protected SkillType skillType;
	protected float headScale;
	protected float bodyScale;
	protected int abilityId;
	/// <summary>
	/// abilityIds and abilitys are filled together by Yankee.SetParameter and stay null when the
	/// source record has no ability ids.
	/// </summary>
	protected int[] abilityIds;
	protected int skillAttack;
	protected int skillDuration;
	protected int skillHp;
	protected int friendshipAttack;
	protected FriendshipCombo friendShipCombo;
	protected int specialAttack;
	protected string skillMotion;
	protected string attackMotion;
	protected string idleMotion;
	protected Ability ability;
	protected Ability[] abilitys;
	protected int attach;
	protected int friendShipComboRate;


	protected BasicCharacterData()
	{
	}
	
	/// <summary>
	/// Creates both tables anew on every call, so a second call discards the earlier entries
	/// instead of failing on duplicate keys from Add.
	/// </summary>
	protected void setAnim()
	{
		string bodyStr = "m01";
		// Any body type other than Type_A uses the m02 prefix; for example, a Type_A character's
		// idle clip is "m01_" followed by idleMotion.
		if (bodyType != (int)CharacterBodyType.Type_A)
		{
			bodyStr = "m02";
		}
		// One shared win motion feeds both the Win and WinIdle names, with suffixes _000 and _001,
		// for the body and the head alike.
		string wintName = DataCharacterUtility.GetCharacterWinMotion ();
		this.animBodyDict = new Dictionary<AnimationNamePlayerBody, string>();
		// Attack, Idle and Special take their middle part from per-character motion fields; the
		// other body clips use fixed codes after the prefix.
		this.animBodyDict.Add(AnimationNamePlayerBody.Attack1, bodyStr + "_" + this.attackMotion);
		this.animBodyDict.Add(AnimationNamePlayerBody.Idle, bodyStr + "_" + this.idleMotion);
		this.animBodyDict.Add(AnimationNamePlayerBody.Run, bodyStr + "_0200_000");
		this.animBodyDict.Add(AnimationNamePlayerBody.Damage, bodyStr + "_0400_000");
		this.animBodyDict.Add(AnimationNamePlayerBody.Dead, bodyStr + "_0450_000");
		this.animBodyDict.Add(AnimationNamePlayerBody.Pull, bodyStr + "_0100_000");
		this.animBodyDict.Add(AnimationNamePlayerBody.Special, bodyStr + "_" + this.skillMotion);
		this.animBodyDict.Add(AnimationNamePlayerBody.Win, bodyStr + "_" + wintName + "_000");
		this.animBodyDict.Add(AnimationNamePlayerBody.WinIdle, bodyStr + "_" + wintName + "_001");
		this.animBodyDict.Add(AnimationNamePlayerBody.Lose, bodyStr + "_0310_000");
		this.animBodyDict.Add(AnimationNamePlayerBody.LoseIdle, bodyStr + "_0310_001");
		this.animBodyDict.Add(AnimationNamePlayerBody.Menchi, bodyStr + "_0060_000");
		this.animBodyDict.Add(AnimationNamePlayerBody.Reversal, bodyStr + "_0450_001");
		this.animBodyDict.Add(AnimationNamePlayerBody.Bonds, bodyStr + "_0301_000");

		// Head clips always use the m03 prefix whatever the body type, and only Special, Win and
		// WinIdle vary by character.
		this.animHeadDict = new Dictionary<AnimationNamePlayerHead,string>();
		this.animHeadDict.Add(AnimationNamePlayerHead.Attack1, "m03_0501_000");
		this.animHeadDict.Add(AnimationNamePlayerHead.Idle, "m03_0001_000");
		this.animHeadDict.Add(AnimationNamePlayerHead.Run, "m03_0200_000");
		this.animHeadDict.Add(AnimationNamePlayerHead.Damage, "m03_0400_000");
		this.animHeadDict.Add(AnimationNamePlayerHead.Dead, "m03_0450_000");
		this.animHeadDict.Add(AnimationNamePlayerHead.Pull, "m03_0100_000");
		this.animHeadDict.Add(AnimationNamePlayerHead.Special, "m03_" + this.skillMotion);
		this.animHeadDict.Add(AnimationNamePlayerHead.Win, "m03_" + wintName + "_000");
		this.animHeadDict.Add(AnimationNamePlayerHead.WinIdle, "m03_" + wintName + "_001");
		this.animHeadDict.Add(AnimationNamePlayerHead.Lose, "m03_0310_000");
		this.animHeadDict.Add(AnimationNamePlayerHead.LoseIdle, "m03_0310_001");
		this.animHeadDict.Add(AnimationNamePlayerHead.Menchi, "m03_0060_000");
		this.animHeadDict.Add(AnimationNamePlayerHead.Reversal, "m03_0450_001");
		this.animHeadDict.Add(AnimationNamePlayerHead.Bonds, "m03_0301_000");
	}
	
	
	/// <summary>
	/// Returns the name stored by setAnim; a key not added there throws KeyNotFoundException, and a
	/// call made before setAnim fails on the null table.
	/// </summary>
	public string GetBodyAnimationName(AnimationNamePlayerBody name)
	{
		return this.animBodyDict[name];
	}

	/// <summary>
	/// Returns 0 before setAnim runs and 14 after it, since setAnim adds fourteen body entries.
	/// </summary>
	public int GetBodyAnimationNameNum()
	{
		if(this.animBodyDict == null)
		{
			return 0;
		}
		return this.animBodyDict.Count;
	}

	/// <summary>
	/// Behaves like the body lookup, but against the head table, which setAnim also fills with
	/// fourteen entries.
	/// </summary>
	public string GetHeadAnimationName(AnimationNamePlayerHead head)
	{
		return this.animHeadDict[head];
	}
	
	public int GetHeadAnimationNameNum()
	{
		if(this.animHeadDict == null)
		{
			return 0;
		}
		return this.animHeadDict.Count;
	}
	
	public int Id{get{return this.id;}set{this.id=value;}}
	public string Name{get{return this.name;}set{this.name=value;}}
	public AttributeId AttributeId{get{return this.attributeId;}set{this.attributeId=value;}}
	public AdvanceType AdvanceType{get{return this.advanceType;}set{this.advanceType=value;}}
	public double Speed{get{return this.speed;}set{this.speed=value;}}
	/// <summary>
	/// Attack reads and writes the atatck field, which Yankee.SetParameter fills from base plus
	/// bonus attack.
	/// </summary>
	public int Attack{get{return this.atatck;}set{this.atatck=value;}}
	public int MaxHp{get{return this.maxHp;}set{this.maxHp=value;}}
	public int CurrentHp{get{return this.currentHp;}set{this.currentHp=value;}}
	public int BodyId{get{return this.bodyId;}set{this.bodyId=value;}}
	public int HeadId{get{return this.headId;}set{this.headId=value;}}
	public string BodyColorTexture{get{return this.bodyColorTexture;}set{this.bodyColorTexture=value;}}
	public string HeadColorTexture{get{return this.headColorTexture;}set{this.headColorTexture=value;}}
	public int VoiceType{get{return this.voiceType;}set{this.voiceType=value;}}
	public int BodyType{get{return this.bodyType;}set{this.bodyType=value;}}
	public int ModelSp{get{return this.modelSp;}set{this.modelSp=value;}}
	public int ModelAccessory{get{return this.modelAccessory;}set{this.modelAccessory=value;}}
	public SkillType SkillType{get{return this.skillType;}set{this.skillType=value;}}
	public FriendshipCombo FriendshipCombo{get{return this.friendShipCombo;}set{this.friendShipCombo=value;}}
	public int SpecialTurn{get{return this.specialTurn;}set{this.specialTurn=value;}}
	public int Turn{get{return this.turn;}set{this.turn=value;}}
	public float HeadScale{get{return this.headScale;}set{this.headScale=value;}}
	public float BodyScale{get{return this.bodyScale;}set{this.bodyScale=value;}}
	public int SpecialAttack{get{return this.specialAttack;}set{this.specialAttack=value;}}
	public int Luck{get{return this.luck;}set{this.luck=value;}}
	public int Attribute{get{return this.attribute;}set{this.attribute=value;}}
	public int RarityId{get{return this.rarityId;}set{this.rarityId=value;}}
	public string SkillMotion{get{return this.skillMotion;}set{this.skillMotion=value;}}
	public int EvolveLevel{get{return this.evolveLevel;}set{this.evolveLevel=value;}}
	public int AbilityId{get{return this.abilityId;}set{this.abilityId=value;}}
	public int[] AbilityIds{get{return this.abilityIds;}set{this.abilityIds=value;}}
	public string AttackMotion{get{return this.attackMotion;} set{this.attackMotion=value;}}
	public string IdleMotion{get{return this.idleMotion;}set{this.idleMotion=value;}}
	public Ability Ability { get { return this.ability; }set { this.ability = value; } }
	public Ability[] Abilitys { get { return this.abilitys; }set { this.abilitys = value; } }
	public int Attach { get { return this.attach; }set { this.attach = value; } }
	
	public int SkillAttack { get { return this.skillAttack; }set { this.skillAttack = value; } }
	public int SkillDuration { get { return this.skillDuration; }set { this.skillDuration = value; } }
	public int SkillHp { get { return this.skillHp; }set { this.skillHp = value; } }
	public int FriendshipAttack { get { return this.friendshipAttack; }set { this.friendshipAttack = value; } }
	public int FriendshipComboRate { get { return this.friendShipComboRate; }set { this.friendShipComboRate = value; } }
	
	/// <summary>
	/// MemberwiseClone copies field values only, so the clone shares the animation dictionaries,
	/// the ability arrays and the Ability objects with the source. Assigning a new value to a field
	/// on one object leaves the other unchanged, but changing a shared collection's contents
	/// affects both.
	/// </summary>
	public object Clone()
	{
		return this.MemberwiseClone();
	}

}
