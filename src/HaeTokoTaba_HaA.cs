/// <summary>
/// 海蜜蜂はーや (A_Umimitsuge_Haye): ダウンロードするアクセサリモデルの番号
/// </summary>
public enum HaeTokoTaba_HaA : int
{
	Head	= 1,
}
