/// <summary>
/// クエストで獲得したキャラ
/// </summary>
public class QuestResultGetCharacterInfo
{
	public QuestResultGetCharacterInfo()
	{
	}

	/// <summary>
	/// ラックで取ったプレイヤー番号
	/// </summary>
	public int UserIndex { get; set; }

	public int CharacterMId { get; set; }

	/// <summary>
	/// 図鑑に初登録か
	/// </summary>
	public bool IsNew { get; set; }
}
