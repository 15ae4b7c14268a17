/// ソース データのタイプ
public enum SsPartType
{
	Normal = 0,			///< 通常のパーツ
	Root,				///< 親パーツ	（パーツのみ）
	Null,				///< ヌルオブジェクト
	Bound,				///< バウンディングボックス（頂点変形で使用）
	Sound,				///< サウンド

	/// <summary>
	/// Num is 5, the count of part types.
	/// </summary>
	Num,
};
