/// <summary>
/// クエストの番号 (questparam の id)。進行度はこの番号で比べる
/// </summary>
public enum QuestId : int
{
	TUTORIAL_00	= 999,	// チュートリアルのクエスト
	QuestId1	= 1,	// 最初のクエスト
}
