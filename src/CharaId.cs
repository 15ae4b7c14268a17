/// <summary>
/// キャラクターのマスターID (characterparam の id)
/// </summary>
public enum CharaId : int
{
	RiMay009_004	= 4,	// チュートリアルの4人目
}
