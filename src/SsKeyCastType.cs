/// キーの数値表現
public enum SsKeyCastType
{
	Int = 0,					///< 整数
	Float,						///< 浮動小数点数
	Bool,						///< 論理値
	Hex,						///< 16進数
	Degree,						///< 度数(角度)
	Other,						///< その他

	/// <summary>
	/// Num is 6, the count of cast types.
	/// </summary>
	Num,
};
