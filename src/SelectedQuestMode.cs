// クエスト選択時に行う部屋作成、探す処理に渡すモード
public enum SelectedQuestMode
{
	/// <summary>
	/// Single is 0, the default value.
	/// </summary>
	Single,				// シングル(オフラインマルチ)
	MultiRecruit,		// オフラインマルチ参加者募集(以下、オフラインマルチ ホスト)
	MultiSearch,		// オフラインマルチ参加者探す(以下、オフラインマルチ ゲスト)
	NetworkMultiRecruit,// ネットワークマルチホスト
	NetworkMultiSearch,	// ネットワークマルチゲスト
}
