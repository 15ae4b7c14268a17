/// <strong>アルファブレンド演算</strong><br>
/// 重ね合わせた時のパーツ同士のアルファブレンド演算を指定する（AE時と同等のモードのみ）<br>
public enum SsAlphaBlendOperation
{
	Non = 0,	/// なし
	Mix,		/// 混合
	Mul,		/// 乗算
	Add,		/// 加算
	Sub,		/// 減算
	/// <summary>
	/// Num is 5, the count of operations before it.
	/// </summary>
	Num,
};
