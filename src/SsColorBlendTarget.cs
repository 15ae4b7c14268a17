/// <strong>カラーブレンド 対象</strong><br>
/// パーツカラーの適用方法を指定<br>
public enum SsColorBlendTarget {
	None = 0,	/// パーツに適用しない
	Overall,	/// 全ての頂点に適用する
	Vertex,		/// 頂点ごとに適用する
	/// <summary>
	/// Num is 3, the count of targets.
	/// </summary>
	Num,
};
