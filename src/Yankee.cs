/*
 * Fills a player character's data from a character record and from the static parameter entry for
 * its id. Each stat is the base value plus a bonus. Model and skill fields are copied from the
 * parameter entry. A tutorial check may override the special turn, and setAnim runs last to build
 * the animation tables.
 */
using System.Collections.Generic;
using static Mirabex.Data;



public class Yankee : BasicCharacterData
{
	public Yankee ()
		: base()
	{
		
	}
	
	public void SetParameter (Character chara)
	{
		CharacterParam param = Static.CharacterParamList.List [(CharaId)chara.CharaId];
		
		this.id = chara.CharaId;
		
		this.name = param.CharaName;
		
		this.advanceType = (AdvanceType)(param.ReflectType);
		
		this.level = chara.Level;
		
		// Each stat is base plus bonus, so a speed of 300 with a bonus of 20 gives 320. Current HP
		// below starts equal to the computed maximum.
		this.speed = chara.SpeedPoint + chara.SpeedBonusPoint;
		
		this.atatck = chara.AttackPoint + chara.AttackBonusPoint;
		
		this.maxHp = chara.HitPoint + chara.HitPointBonusPoint;
		
		this.currentHp = this.maxHp;
		
		this.bodyId = param.DesignClothes;
		
		this.headId = param.DesignHead;
		
		this.bodyType = param.DesignBody;
		
		this.modelSp = param.DesignSp;
		
		this.modelAccessory = param.DesignAccessory;
		
		// A color value of 0 or less leaves the texture name empty; otherwise the bundle string
		// gets a "b" prefix, and the head texture uses "h" the same way.
		this.bodyColorTexture = param.DesignClothesColor>0?"b"+DataCharacterUtility.GetTextureBodyBundleString(param):string.Empty;
		
		this.headColorTexture = param.DesignHeadColor>0?"h"+DataCharacterUtility.GetTextureHeadBundleString(param):string.Empty;
		
		this.voiceType = param.Voice;
		
		this.skillType = (SkillType)param.SkillType;
		
		this.bodyScale = 1.645f;
		
		this.headScale = 1.645f;
		
		this.luck = chara.LuckPoint + chara.LuckBonusPoint;
		
		this.turn = 0;
		
		this.specialTurn = param.SkillTurn;
		
		this.specialAttack = param.SkillAttackPoint;
		
		this.skillMotion = param.SkillMotion;
		
		this.attribute = (int)param.AttributeId;

		this.attributeId = param.AttributeId;
		
		this.rarityId = (int)param.RarityId;
		
		this.evolveLevel = (int)param.EvolveLevel;
		
		this.abilityId = (int)param.AbilityId;
		
		this.ability = param.Ability;
		
		// When the entry has no ability ids, both abilityIds and abilitys keep their previous
		// values, which are null on a new object. abilitys is the entry's own array, not a copy.
		if(param.AbilityIds != null)
		{
			this.abilityIds = new int[param.AbilityIds.Length];
			for(int i = 0; i < param.AbilityIds.Length; i++)
			{
				this.abilityIds[i] = (int)param.AbilityIds[i];
			}
			
			this.abilitys=param.Abilitys;
		}
		
		this.attackMotion = param.AttackMotion;
		
		this.idleMotion = param.WaitMotion;
		
		this.attach = param.Attach;
		
		this.skillAttack = param.SkillAttackPoint;
		
		this.skillDuration = param.SkillDuration;
		
		this.skillHp = param.SkillHp;
		
		this.friendshipAttack = param.FriendshipAttackPoint;

		this.friendShipComboRate = (int)param.FriendComboId;
		
		this.FriendshipCombo = param.FriendshipCombo;

		// This runs after specialTurn is copied, so the value 4 takes effect during a tutorial
		// quest.
		if(TutorialManager.GetInstance().IsTutorialQuest()){
			this.specialTurn = 4;
		}
		
		// Must stay last, because setAnim reads bodyType and the three motion fields set above.
		this.setAnim();
	}
}
