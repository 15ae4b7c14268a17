namespace Mirabex
{
	/// <summary>
	/// レイドボス戦の結果 (raid_result)
	/// </summary>
	public class DataRaidResult
	{
		public DataRaidResult()
		{
			HelperList = null;
		}

		public bool IsWin { get; set; }

		/// <summary>
		/// 自分が発見したレイドか
		/// </summary>
		public bool IsHost { get; set; }

		public int RaidScore { get; set; }
		public int HostRaidScore { get; set; }
		public int RaidScoreTotal { get; set; }

		/// <summary>
		/// 結果反映後の順位
		/// </summary>
		public int RaidRanking { get; set; }

		/// <summary>
		/// 一緒に戦ったプレイヤー
		/// </summary>
		public Friend[] HelperList { get; set; }
	}
}
