/*
 * Fires one cross-shaped laser fixed to the world axes at the holder's launch point. It damages
 * each enemy whose horizontal distance to either arm is within LaserWidth. OnInit sets the effect,
 * a width of 1.0, a single instance and a line width of 4.0 before the base class builds the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialSkillLaserCross : ASpecialSkillLaser
{
    #region CONSTRUCTORS
    public SpecialSkillLaserCross()
        : base()
    {
    }
    #endregion  // CONSTRUCTORS

    #region OVERRIDES
    protected override void OnInit()
    {
        FXName = "e506";
        LaserWidth = 1.0f;
        LaserInstanceToCreate = 1;
        LineRendererWidth = 4.0f;
        base.OnInit();
    }
    public override void SetLaunchPositionAndRotation()
    {
        launchPosition = Holder.transform.position + Vector3.up * Height;
        // The rotation is always identity, so the arms lie along world x and z whichever way the
        // holder faces.
        launchRotation = Quaternion.Euler(0, 0, 0);
    }


    protected override void SendDamageToEnemies()
    {
        List<EnemyBean> enemyBeanList = MonsterModelManager.GetInstance().GetEnemyBeanList();

        foreach (var item in enemyBeanList)
        {
            float distanceOffset = GetShortDistance(CurrentLaserTransform.position, item.Position);
            if (distanceOffset <= LaserWidth)
            {
                SendDamageToEnemy(item);
            }
        }
    }

    /// <summary>
    /// Returns the smaller of the x and z offsets, which is the distance to the nearer arm. Arm
    /// length is not checked. Example: an offset of (0.6, 3) gives 0.6, within the width of 1.0.
    /// </summary>
    private float GetShortDistance(Vector3 playerPos, Vector3 enemyPos)
    {
        float enemyShiftX = Mathf.Abs(enemyPos.x - playerPos.x);
        float enemyShiftZ = Mathf.Abs(enemyPos.z - playerPos.z);

        if (enemyShiftX < enemyShiftZ)
        {
            return enemyShiftX;
        }
        else
        {
            return enemyShiftZ;
        }
    }
    #endregion  // OVERRIDES
}
