/// オブジェクトタイプ
public enum SsSourceObjectType
{
	Anim = 0,	///< アニメオブジェクト
	Root,		///< ルート座標
	Null,		///< ヌルオブジェクト
	/// <summary>
	/// Num is 3, the count of object types.
	/// </summary>
	Num,
};
