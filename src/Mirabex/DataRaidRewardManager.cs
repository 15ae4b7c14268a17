namespace Mirabex
{
	/// <summary>
	/// レイドイベントの報酬一覧 (raid_reward_list)
	/// </summary>
	public class DataRaidRewardManager
	{
		public DataRaidRewardManager()
		{
			DataRaidRewardList = null;
		}

		/// <summary>
		/// 順位帯ごとの報酬
		/// </summary>
		public DataRaidRewardCategory[] DataRaidRewardList { get; set; }
	}
}
