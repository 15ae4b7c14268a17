/// <summary>
/// Idle is 0; MoveReady comes before Move.
/// </summary>
public enum StageState
{
	Idle,		// 待機状態
	Begin,		// ミッション初期状態
	BeginMove,	// ミッション初期移動中
	MoveReady,	// 移動状態
	Move,		// 移動状態
}
