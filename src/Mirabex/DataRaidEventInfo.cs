using System;

namespace Mirabex
{
	/// <summary>
	/// レイドイベントの状態: 自分のレイド、救援依頼、ランキング
	/// </summary>
	public class DataRaidEventInfo
	{
		public DataRaidEventInfo()
		{
			// MinValue is before the base date that raid_help_list compares, so the first list read
			// counts as the first fetch.
			CheckHelpRaidDate = DateTime.MinValue;
			IsHelpBadgeEnable = false;
		}

		/// <summary>
		/// 自分が発見したレイド
		/// </summary>
		public UserRaidInfo MyRaidInfo { get; set; }

		/// <summary>
		/// 救援依頼の一覧
		/// </summary>
		public UserRaidInfo[] HelpRaidInfo { get; set; }

		/// <summary>
		/// 救援一覧で選んだレイド
		/// </summary>
		public UserRaidInfo SelectHelpRaidInfo { get; set; }

		/// <summary>
		/// 開始したクエストのレイド (quest_start)
		/// </summary>
		public UserRaidInfo SelectQuestRaidInfo { get; set; }

		public RaidRankingInfo[] TopRankingList { get; set; }
		public RaidRankingInfo[] MyRankingList { get; set; }
		public RaidRankingInfo MyRankingInfo { get; set; }

		/// <summary>
		/// 確認済みの一番新しい救援依頼の作成日時
		/// </summary>
		public DateTime CheckHelpRaidDate { get; set; }
		public bool IsHelpBadgeEnable { get; set; }

		/// <summary>
		/// 開催中のレイドイベント、無ければ null
		/// </summary>
		public RaidEventParamUnit GetOpenEvent()
		{
			return Data.Static.RaidEventParam.GetAvailableEvent();
		}

		/// <summary>
		/// 0 while the player has no ranking row
		/// </summary>
		public int GetMyRankingRank()
		{
			return MyRankingInfo == null ? 0 : MyRankingInfo.Rank;
		}

		public int GetMyRankingScore()
		{
			return MyRankingInfo == null ? 0 : MyRankingInfo.Score;
		}

		/// <summary>
		/// 未確認の救援依頼があるか
		/// </summary>
		public bool IsNewHelp()
		{
			return IsHelpBadgeEnable;
		}

		/// <summary>
		/// 未確認のレイド履歴があるか
		/// </summary>
		public bool IsNewLog()
		{
			return Data.DataRaidHistory.IsBadgeEnable;
		}
	}
}
