/*
 * Laser skill using effect "e503", set before base OnInit runs. It damages every enemy whose x
 * lies within LaserWidth of the holder's x, at any z.
 */
using UnityEngine;
using System.Collections.Generic;
using static Mirabex.Data;

public abstract class FriendlyFireSkillLaserVertical: AFriendlyFireSkillLaser
{
    protected override void OnInit()
    {
        FXName = "e503";
        base.OnInit();
    }

    protected override void SendDamageToEnemies()
    {
        List<EnemyBean> enemyBeanList = MonsterModelManager.GetInstance().GetEnemyBeanList();
        foreach (EnemyBean bean in enemyBeanList)
        {
            if (Mathf.Abs((float)bean.Position.x - Holder.transform.position.x) <= LaserWidth)
            {
                SendDamageToEnemy(bean);
            }
        }
    }
}
