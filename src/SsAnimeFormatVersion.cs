/// アニメーションデータのバージョン情報
public enum SsAnimeFormatVersion
{
	/// <summary>
	/// Values rise with each version, so numeric comparison orders the formats.
	/// </summary>
	V100	= 0x00010070,	///< バージョン1.0.0
	V199	= 0x00019900,	///< バージョン1.9.0(beta)
	V200	= 0x00020000,	///< バージョン2.0.0
	V300	= 0x00030000,	///< バージョン3.0.0
	V315	= 0x00031500,	///< バージョン3.1.5	カスタムプロパティ 追加
	V320	= 0x00032000,	///< バージョン3.2.0	weightKeyフラグを使用するように仕様変更
	V332	= 0x00033200,	///< バージョン3.3.2	ステータスキーにp2,p3追加
	V400	= 0x00040000,	///< バージョン4.0.0
};
