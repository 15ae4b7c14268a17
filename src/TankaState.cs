/// <summary>
/// Idle is 0, and Wait comes last at 8.
/// </summary>
public enum TankaState
{
	Idle,		// 初期化状態（出る前の状態）
	Show,		// 表示状態（表示演出が行われている状態）
	Tap,		// タップ待ち状態
	Success,	// 入力成功演出状態
	Failed,		// 入力失敗演出
	End,		// 終了演出
	WaitFailed,	// 入力失敗時終了待機
	WaitSuccess,// 入力成功時終了待機
	Wait		// 待機中
}
