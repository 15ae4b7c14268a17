/// <summary>
/// 雑魚敵のマスターID (enemyparam の id)
/// </summary>
public enum EnemyId : int
{
	_invalid	= -1,	// ボスの盾の枠
}
