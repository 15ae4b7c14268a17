/// <strong>マテリアルカラーブレンド 演算</strong><br>
/// <small>親子でカラー演算モードが違った場合+アルファブレンドが無効な時にのみ使用し<br>
/// カラー演算モードが混合の場合、親アルファとブレンド率を合成して表示できます</small><br>
public enum SsMaterialColorBlendOperation
{
	Non = 0,	/// なし
	Mul,		/// 乗算
	/// <summary>
	/// Num is 2, since only Non and Mul exist.
	/// </summary>
	Num,
};
