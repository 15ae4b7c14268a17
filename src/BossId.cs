/// <summary>
/// ボスのマスターID (bossparam の id)
/// </summary>
public enum BossId : int
{
	_invalid	= -1,	// ボスの盾の枠
}
