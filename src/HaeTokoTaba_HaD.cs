/// <summary>
/// D_AFT_Norimaki: ダウンロードするアクセサリモデルの番号
/// </summary>
public enum HaeTokoTaba_HaD : int
{
	Head	= 2,
}
