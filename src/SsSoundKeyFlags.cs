/// <strong>サウンドキーフラグ</strong><br>
/// 特殊キーの有効判定に使用します
[System.FlagsAttribute]	// 複数選択可能
public enum SsSoundKeyFlags {
	/// <summary>
	/// Each flag is one bit; all three together give 7.
	/// </summary>
	Note = 1 << 0,				///< サウンドノートの特殊キー
	Volume = 1 << 1,			///< ボリュームの特殊キー
	UserData = 1 << 2,			///< ユーザーデータの特殊キー
};
