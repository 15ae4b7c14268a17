/// <summary>
/// クエストで獲得したパーツ (同じ id はまとめて Count)
/// </summary>
public class QuestResultGetPartsInfo
{
	public QuestResultGetPartsInfo()
	{
		Count = 0;
	}

	public PartsId id { get; set; }

	public int Count { get; set; }

	/// <summary>
	/// ラックで取ったプレイヤー番号
	/// </summary>
	public int UserIndex { get; set; }
}
