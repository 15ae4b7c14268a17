/// <summary>
/// 頭のアクセサリ (design_accessory)。0 はアクセサリ無し
/// </summary>
public enum CharacterAccessory : int
{
	None				= 0,
	A_Umimitsuge_Haye	= 1,	// 海蜜蜂はーや (ダウンロード)
	C_Streaker			= 3,	// テクスチャで描く
	D_AFT_Norimaki		= 4,	// ダウンロード
	HayeKamen			= 5,	// テクスチャで描く
}
