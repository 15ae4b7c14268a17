/// 補間カーブ
/// 各値ごとの補間方法を指定する
public enum SsInterpolationType {
	None = 0,	///< なし
	Linear,		///< 直線
	Hermite,	///< HERMITE
	Bezier,		///< BEZIER
	/// <summary>
	/// Num is 4, the count of curve types.
	/// </summary>
	Num,
};
