/// <summary>
/// The status of a multiplay touch data. Receivers acknowledge a positive status, and read 2 as
/// a turn skipped by time-out.
/// </summary>
public enum MultiReleaseStatus : int
{
	Hold		= 0,	// 移動中
	Release		= 1,	// 射出状態
	TimeOver	= 2,	// 時間切れ
}
