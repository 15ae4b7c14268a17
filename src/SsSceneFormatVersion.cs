/// シーンデータのバージョン情報
public enum SsSceneFormatVersion
{
	/// <summary>
	/// Same values as the matching SsAnimeFormatVersion members.
	/// </summary>
	V300	= 0x00030000,	///< バージョン3.0.0
	V315	= 0x00031500,	///< バージョン3.1.5	カスタムプロパティ 追加
	V320	= 0x00032000,	///< バージョン3.2.0	weightKeyフラグを使用するように仕様変更
	V332	= 0x00033200,	///< バージョン3.3.2	ステータスキーにp2,p3追加

};
