/*
 * Computes battle damage as a base attack multiplied by independent coefficients. These are a
 * killer bonus when an ability targets the opponent's Attach, an attribute advantage or
 * disadvantage, a skill multiplier for special attacks, and the global AttackUp or Shield
 * statuses. Player, friendship and enemy damage each combine a different subset of these, and
 * tanka failure damage is a share of max HP.
 */
using UnityEngine;
using static Mirabex.Data;

public class DamageManager  {

	private readonly float AttributeAdvantage = 1.3f;
	private readonly float AttributeDisadvantage = 0.7f;

	private DamageManager(){}

	private static DamageManager instance = new DamageManager();

	public static DamageManager GetInstance()
	{
		return instance;
	}


	/// <summary>
	/// Gives 1.5, 2 or 3 for killer, killerL or killerXL when the ability's TargetAttach is set and
	/// equals the target's Attach number. A null ability, none, a mismatch or any other type gives
	/// 1.
	/// </summary>
	private float CalcKillerCoefficient(Ability attacker,int targetAttach)
	{
		if(attacker!=null&&attacker.TargetAttach!=Attach.none&&((int)attacker.TargetAttach)==targetAttach){
			switch(attacker.Type){
			case Ability.nType.killer:
				return 1.5f;
			case Ability.nType.killerL:
				return 2f;
			case Ability.nType.killerXL:
				return 3f;
			}
		}
		return 1f;
	}

	/// <summary>
	/// Red beats green, green beats blue and blue beats red at 1.3, with 0.7 the other way round.
	/// Yellow and purple each get 1.3 against the other, with no penalty. Every other pairing,
	/// including the same attribute, stays 1.
	/// </summary>
	private float CalcAttributeCoefficient(AttributeId attackerAttribute,AttributeId targetAttribute)
	{
		float coefficient = 1f;
		switch(attackerAttribute){
		case AttributeId.red:
			if(targetAttribute==AttributeId.blue)
				coefficient = AttributeDisadvantage;
			if(targetAttribute==AttributeId.green)
				coefficient = AttributeAdvantage;
			break;
		case AttributeId.blue:
			if(targetAttribute==AttributeId.green)
				coefficient = AttributeDisadvantage;
			if(targetAttribute==AttributeId.red)
				coefficient = AttributeAdvantage;
			break;
		case AttributeId.green:
			if(targetAttribute==AttributeId.red)
				coefficient = AttributeDisadvantage;
			if(targetAttribute==AttributeId.blue)
				coefficient = AttributeAdvantage;
			break;
		case AttributeId.yellow:
			if(targetAttribute==AttributeId.purple)
				coefficient = AttributeAdvantage;
			break;
		case AttributeId.purple:
			if(targetAttribute==AttributeId.yellow)
				coefficient = AttributeAdvantage;
			break;
		}
		return coefficient;
	}

	private float CalcSkillAtackCoefficient(BasicCharacterData playerData,bool isSpecial)
	{
		float coefficient = 1f;
		if(isSpecial) {
			// The cast to float happens before dividing, so SkillAttack 150 gives 1.5 rather than
			// the integer 1.
			if(IsEnableSkillCoefficient(playerData))
				coefficient = (float)playerData.SkillAttack/100;
		}
		return coefficient;
	}

	private float CalcGlobalAtackCoefficient()
	{
		float coefficient = 1f;
		if(GlobalStatusManager.Instance.Contains(GlobalStatusType.AttackUp)){
			// An AttackUp coefficient of 20 gives 1.2.
			coefficient = coefficient + GlobalStatusManager.Instance.GetCoefficient(GlobalStatusType.AttackUp)/100f;
		}
		return coefficient;
	}

	private float CalcGlobalShieldCoefficient()
	{
		float coefficient = 1f;
		if(GlobalStatusManager.Instance.Contains(GlobalStatusType.Shield)){
			coefficient = coefficient - GlobalStatusManager.Instance.GetCoefficient(GlobalStatusType.Shield)/100f;
		}
		// A Shield of 30 gives 0.7; 100 or more clamps to 0, so enemy damage becomes zero rather
		// than negative.
		if(coefficient<0)
			coefficient = 0f;
		return coefficient;
	}

	public float CalcPlayerDamage(BasicCharacterData playerData ,MonsterData enemyData,bool isSpecial = false)
	{
		float playerCoefficient = CalcKillerCoefficient(playerData.Ability,enemyData.Attach);
		// The single Ability sets the start value and entries in Abilitys can only raise it, so
		// the strongest matching killer bonus wins and bonuses never stack.
		if(playerData.Abilitys!=null){
			foreach(Ability ability in playerData.Abilitys){
				if(playerCoefficient<CalcKillerCoefficient(ability,enemyData.Attach))
					playerCoefficient = CalcKillerCoefficient(ability,enemyData.Attach);
			}
		}
		float attributeCoefficient = CalcAttributeCoefficient(playerData.AttributeId,enemyData.AttributeId);
		float skillCoefficient = CalcSkillAtackCoefficient(playerData,isSpecial);
		float global = CalcGlobalAtackCoefficient();
		// Example: Attack 1000, killerL match 2, red against green 1.3, special with SkillAttack
		// 150, AttackUp 20 gives 1000 × 2 × 1.3 × 1.5 × 1.2 = 4680.
		return playerData.Attack * playerCoefficient * attributeCoefficient * skillCoefficient * global;
	}

	public float CalcPlayerFriendshipDamage(BasicCharacterData playerData,MonsterData enemyData)
	{
		float playerCoefficient = CalcKillerCoefficient(playerData.Ability,enemyData.Attach);
		if(playerData.Abilitys!=null){
			foreach(Ability ability in playerData.Abilitys){
				if(playerCoefficient<CalcKillerCoefficient(ability,enemyData.Attach))
					playerCoefficient = CalcKillerCoefficient(ability,enemyData.Attach);
			}
		}
		float attributeCoefficient = CalcAttributeCoefficient(playerData.AttributeId,enemyData.AttributeId);
		float damage = 0f;
		// FriendshipAttack is a percentage, and the skill and AttackUp coefficients are skipped;
		// Attack 1000 at 50 against a neutral target gives 500.
		damage = playerData.Attack * ((float)playerData.FriendshipAttack/100) * playerCoefficient * attributeCoefficient;
		return damage;
	}
	
	public float CalcEnemyDamage(MonsterData enemyData,BasicCharacterData playerData)
	{
		// The enemy side uses only its single Ability, and the shield coefficient takes the place
		// of AttackUp.
		float enemyCoefficient = CalcKillerCoefficient(enemyData.Ability,playerData.Attach);
		float attributeCoefficient = CalcAttributeCoefficient(enemyData.AttributeId,playerData.AttributeId);
		float shield = CalcGlobalShieldCoefficient();
		float damage = enemyData.Attack * enemyCoefficient * attributeCoefficient * shield;
		Debug.Log("shield"+shield+"attack"+enemyData.Attack+"damage"+damage);
		return damage;
	}

	public int CalcTankaFailedDamage()
	{
		float maxHP = HpManager.GetInstance().GetMaxHp();
		// Five percent of max HP, truncated toward zero by the int cast: 1999 gives 99.
		float damage = maxHP * 0.05f;
		return (int)damage;
	}

	private bool IsEnableSkillCoefficient(BasicCharacterData playerData)
	{
		// These six skill types keep the coefficient at 1 even for special attacks; every other
		// type scales by SkillAttack.
		switch(playerData.SkillType){
		case SkillType.LaserSingle:
		case SkillType.LaserCross:
		case SkillType.AttackUp:
		case SkillType.Shield:
		case SkillType.EnemyDelay:
		case SkillType.AdditionalAttack:
			return false;
		}
		return true;
	}
}
