/// <strong>カラーブレンド 演算</strong><br>
/// パーツカラーの演算方法を指定（作成時と同等の演算のみ）<br>
public enum SsColorBlendOperation {
	Non = 0,	/// なし
	Mix,		/// 混合
	Mul,		/// 乗算
	Add,		/// 加算
	Sub,		/// 減算
	/// <summary>
	/// Num is 5, the same count as SsAlphaBlendOperation.
	/// </summary>
	Num,
};
