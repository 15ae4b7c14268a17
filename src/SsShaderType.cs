/// <strong>シェーダータイプ</strong><br>
/// ssリーダーで自動選択されます（解析には使用しない）<br>
[System.FlagsAttribute]	// 複数選択可能
public enum SsShaderType
{
	/// <summary>
	/// The low four bits hold the color operation, values 0 to 4.
	/// </summary>
	NonColor = 0,	///< アルファカラー演算なし
	MixColor,		///< アルファカラー演算混合
	MulColor,		///< アルファカラー演算乗算
	AddColor,		///< アルファカラー演算加算
	SubColor,		///< アルファカラー演算減算
	ColorMask	= 0x0f,

	AlphaShift	= 4,
	NonAlpha	= 0,
	/// <summary>
	/// Alpha operations sit in bits 4 to 7: MixAlpha 16 up to SubAlpha 64.
	/// </summary>
	MixAlpha	= 1<<AlphaShift,
	MulAlpha	= 2<<AlphaShift,
	AddAlpha	= 3<<AlphaShift,
	SubAlpha	= 4<<AlphaShift,
	AlphaMask	= 0xf0,

	MatColShift	= 8,
	NonMatColor	= 0,
	MulMatColor	= (1<<MatColShift),
	Mask		= 0x1ff,

	/// <summary>
	/// Num is 5 color times 5 alpha times 2 material-color choices, giving 50.
	/// </summary>
	Num = (4+1) * (4+1) * (1+1),
};
