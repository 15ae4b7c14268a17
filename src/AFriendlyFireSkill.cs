/*
 * Turns a friendship combo into a damage factor for a fire skill and applies scaled damage to one
 * enemy. Init looks up the holder's friendship attack, builds the factor and passes it to the base
 * Init. SendDamageToEnemy computes regular player damage for the enemy, scales it by
 * FriendshipDamageFactor and sends it to the enemy body by SendMessage.
 */
using UnityEngine;

public abstract class AFriendlyFireSkill : AFireSkill {

	protected FriendshipCombo FriendshipCombo;

    public void Init(GameObject holder, FriendshipCombo friendshipCombo) {
        FriendshipCombo = friendshipCombo;

        CharacterModelBean model = UserModelManager.GetInstance().GetCharacterModelBean(holder.name);
        int myFriendship = model.CharacterData.FriendshipAttack;

        // Both inputs act as percentages: combo 150 and friendship 80 give 1.5 × 0.8 = 1.2.
        float damageFactor = FriendshipCombo.FriendshipComboDamage / 100f * (myFriendship/100f);

        Init(holder, damageFactor, true);
    }

    protected override void SendDamageToEnemy(EnemyBean eBean)
    {
		if (eBean == null) {
			return;    // 敵すでに死んでた場合
		}

		EnemyModelBean enemyModel = MonsterModelManager.GetInstance().GetEnemyModelBean(eBean.ModelName);
		
		if (enemyModel == null) {
			return;             // 敵が既に死んでいるとき
		}
		
		CharacterModelBean model = UserModelManager.GetInstance().GetCharacterModelBean(Holder.name);
		float damage = DamageManager.GetInstance().CalcPlayerDamage(model.CharacterData, enemyModel.MonsterData, false);
		
		damage *= FriendshipDamageFactor;
		enemyModel.Body.SendMessage("Damage", damage);
    }
}
