/// <summary>
/// C_Streaker: 頭テクスチャに描くアクセサリの番号
/// </summary>
public enum HaeTokoTaba_HaC : int
{
	Head	= 1,
}
