/// <summary>
/// 引っ張り操作から見たプレイヤーの状態。値はプレイヤーの状態番号 (CharacterState) と同じ
/// </summary>
public enum PlayerState : int
{
	Pull_ready_wait	= CharacterState.Idle,	// 自分の番で引っ張られるのを待っている
	DragStarted		= CharacterState.Pull,	// 引っ張り中
	Release_wait	= CharacterState.Pull,	// 指を離すのを待っている
}
