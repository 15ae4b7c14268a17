/*
 * Laser skill using effect "e501", set before base OnInit runs. It damages enemies near either
 * diagonal through the holder in the x-z plane; subclasses set only DamageFactor.
 */
using UnityEngine;
using System.Collections.Generic;
using static Mirabex.Data;

public abstract class FriendlyFireSkillLaserDiagonal : AFriendlyFireSkillLaser
{
    public float HitCheckWidthFactor = 1.5f;
    
    protected override void OnInit()
    {
        FXName = "e501";
        base.OnInit();
    }

    protected override void SendDamageToEnemies()
    {
        List<EnemyBean> enemyBeanList = MonsterModelManager.GetInstance().GetEnemyBeanList();
        foreach (EnemyBean bean in enemyBeanList)
        {
            Vector3 vecFromCenter = (Vector3)bean.Position - Holder.transform.position;
            // An enemy is hit when |x| and |z| of its offset differ by at most LaserWidth *
            // HitCheckWidthFactor; offset (3, 0, 2.5) with width 1 gives 0.5 ≤ 1.5.
            if (Mathf.Abs(Mathf.Abs(vecFromCenter.x) - Mathf.Abs(vecFromCenter.z)) <= LaserWidth * HitCheckWidthFactor)
            {
                SendDamageToEnemy(bean);
            }
        }
    }
}
