/// <summary>
/// Values start at 1; 0 is not a defined type.
/// </summary>
public enum EnemyAttackType : int
{
	Diffusion		= 1,	//拡散
	VLaser			= 2,	//Vレーザー
	XLaser			= 3,	//Xレーザー
	Homing			= 4,	//ホーミング
	Explosion		= 5		//爆発
}
