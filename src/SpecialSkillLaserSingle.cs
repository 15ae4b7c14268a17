using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A beam along the holder's forward direction; hits are measured from the holder's position, not
/// from the possibly shifted beam instance.
/// </summary>
public class SpecialSkillLaserSingle : ASpecialSkillLaser
{
    #region CONSTRUCTORS
    public SpecialSkillLaserSingle()
        : base()
    {
    }
    #endregion  // CONSTRUCTORS

    #region OVERRIDES

    protected override void OnInit()
    {
        FXName = "e505";
        base.OnInit();
    }

    protected override void SendDamageToEnemies()
    {
        Vector3 monMoveDirection = Holder.transform.forward.normalized;
        Vector2 monMoveDirection2 = new Vector2(monMoveDirection.x, monMoveDirection.z);

        List<EnemyBean> enemyBeanList = MonsterModelManager.GetInstance().GetEnemyBeanList();

        foreach (var item in enemyBeanList)
        {
            Vector3 vecToEnemy = item.Position - this.Holder.transform.position;
            Vector2 vecToEnemy2 = new Vector2(vecToEnemy.x, vecToEnemy.z);

            // With a unit direction the magnitude of the 2D cross product is the sideways distance
            // to the beam line. Enemies behind the holder would also pass this test, because the line
            // runs both ways, so the dot product keeps only those ahead.
            float CrossZ = this.CrossProduct2D(vecToEnemy2, monMoveDirection2);
            if (Mathf.Abs(CrossZ) <= LaserWidth && Vector2.Dot(vecToEnemy2, monMoveDirection2) >= 0f)
            {
                this.SendDamageToEnemy(item);
            }
        }
    }

    private float CrossProduct2D(Vector2 v1, Vector2 v2)
    {
        return v1.x * v2.y - v1.y * v2.x;
    }
    #endregion
}
