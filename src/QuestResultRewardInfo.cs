/// <summary>
/// クエストリザルトの報酬一つ
/// </summary>
public class QuestResultRewardInfo
{
	public enum nRewardType
	{
		nNone = 0,
		nMoney,
		nParts,
		nCharacter,
	}

	public QuestResultRewardInfo()
	{
		Type = nRewardType.nNone;
		Id = 0;
	}

	public nRewardType Type { get; set; }

	/// <summary>
	/// money: amount, parts: PartsId, character: CharaId
	/// </summary>
	public int Id { get; set; }
}
