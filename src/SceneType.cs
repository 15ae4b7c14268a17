// シーンの種類
public enum SceneType
{
	None			= 0,	// 未定
	Entry			= 1,	// 設定画面
	Main			= 2,	// チュートリアル,マルチ
	Battle			= 3,	// クエスト画面
	Raid			= 4,	// レイド
	GAMESCENE_TYPE_MAX,
	/// <summary>
	/// GAMESCENE_TYPE_MAX is 5, so DebugMenu is 6 and TYPE_MAX is 9.
	/// </summary>
	DebugMenu		= GAMESCENE_TYPE_MAX + 1,	// デバッグメニュー
	ModelViewer,	// モデルビューア
	MapViewer,		// マップビューア
	TYPE_MAX,
}
