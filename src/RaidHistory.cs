/// <summary>
/// レイド履歴の一行
/// </summary>
public class RaidHistory
{
	/// <summary>
	/// Nothing is set here, so the strings start null, the numbers 0 and isBeatDown false until
	/// filled.
	/// </summary>
	public RaidHistory()
	{
	}

	public string RaidBossName { get; set; }
	public int RaidBossLevel { get; set; }
	public int GetPoint { get; set; }
	public string PlayerId { get; set; }
	public string PlayerName { get; set; }

	/// <summary>
	/// 撃破したか
	/// </summary>
	public bool isBeatDown { get; set; }
}
