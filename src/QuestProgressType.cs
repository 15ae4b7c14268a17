/// <summary>
/// None is 0 and Clear is 3.
/// </summary>
public enum QuestProgressType
{
	None,	// 未着手
	New,	// 未クリアの解放済みチュートリアル
	Checked,	// クリアフラグを読んでいないチュートリアル
	Clear	// クリア済み
}
