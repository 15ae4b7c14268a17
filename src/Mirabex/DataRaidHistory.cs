namespace Mirabex
{
	/// <summary>
	/// レイドの戦闘履歴
	/// </summary>
	public class DataRaidHistory
	{
		public DataRaidHistory()
		{
			RaidHistoryList = null;
			CheckRaidId = 0;
			IsBadgeEnable = false;
		}

		public RaidHistory[] RaidHistoryList { get; set; }

		/// <summary>
		/// 前回読んだ履歴の先頭のレイド id (0 はまだ読んでいない)
		/// </summary>
		public int CheckRaidId { get; set; }

		public bool IsBadgeEnable { get; set; }
	}
}
