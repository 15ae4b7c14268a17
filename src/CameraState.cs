/// <summary>
/// WaitInit is 0, so a default-initialised field starts there.
/// </summary>
public enum CameraState
{
	WaitInit,	// クエスト初期化待ち
	Begin,		// クエスト初期化でカメラの遷移状態にある
	Normal,		// 通常カメラスイング状態
	Overlook,	// カメラ旋回状態
	Test,		// テスト用カメラ
	Hold		// 止まっているカメラステータス
}
