/// <summary>
/// レイドランキングの一行
/// </summary>
public class RaidRankingInfo
{
	public RaidRankingInfo()
	{
	}

	public int Rank { get; set; }
	public int Score { get; set; }
	public string UserID { get; set; }
	public string UserName { get; set; }

	/// <summary>
	/// プレイヤーランク
	/// </summary>
	public int UserRank { get; set; }

	/// <summary>
	/// リーダーキャラ
	/// </summary>
	public CharaId CharaId { get; set; }
}
