/// <summary>
/// 一つの順位帯 (例: 1位～10位) の報酬
/// </summary>
public class DataRaidRewardCategory
{
	public DataRaidRewardCategory()
	{
		DataRaidRewardList = null;
	}

	public string CategoryName { get; set; }

	public DataRaidReward[] DataRaidRewardList { get; set; }
}
