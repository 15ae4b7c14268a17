/*
 * One raid reward: its type, its id, its count and, for characters, level and luck. GetRewardName
 * turns it into the label of the reward list by looking the id up in the parts or character
 * master.
 */
using static Mirabex.Data;

/// <summary>
/// レイド報酬一つ
/// </summary>
public class DataRaidReward
{
	public DataRaidReward()
	{
		// Until a type is set, GetRewardName falls through the switch and gives an empty string.
		RewardType = DropItemType.non;
	}

	public DropItemType RewardType { get; set; }

	/// <summary>
	/// parts: PartsId, character: CharaId
	/// </summary>
	public int RewardId { get; set; }

	public int Num { get; set; }

	// キャラ報酬だけが持つ値
	public int Level { get; set; }
	public int Luck { get; set; }

	/// <summary>
	/// 一覧に出す報酬名: "500 coins", "name x3"
	/// </summary>
	public string GetRewardName()
	{
		switch (RewardType) {
		case DropItemType.money:
			return string.Format(Toolbox.SystemText.Get("screen_characterbox_10"), Num);
		case DropItemType.parts:
			// RewardId is used as a PartsId key here and as a CharaId key below, so its meaning
			// depends on RewardType.
			return Static.PartsParam.DataList[(PartsId)RewardId].Name + " x" + Num;
		case DropItemType.character:
			return Static.CharacterParamList.List[(CharaId)RewardId].CharaName + " x" + Num;
		}
		return string.Empty;
	}
}
