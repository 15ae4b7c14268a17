/// <summary>
/// Player is 0, Enemy is 1, EnemyBullet is 2.
/// </summary>
public enum Tag
{
	Player,
	Enemy,
	EnemyBullet
}
