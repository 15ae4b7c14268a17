using System;
using static Mirabex.Data;

/// <summary>
/// 発見されたレイドボス一体
/// </summary>
public class UserRaidInfo
{
	public UserRaidInfo()
	{
	}

	public int RaidId { get; set; }
	public int Level { get; set; }
	public int QuestId { get; set; }
	public DateTime createDate { get; set; }
	public DateTime EndDate { get; set; }
	public string HostUserId { get; set; }
	public string HostUserName { get; set; }
	public int HpNow { get; set; }
	public int HpMax { get; set; }
	public int Score { get; set; }
	public BossId BossId { get; set; }
	public bool IsNew { get; set; }

	/// <summary>
	/// クエストのイベントチャプター, 0 when the quest is not in the event master
	/// </summary>
	public int ChapterId
	{
		get {
			QuestParamUnit param = Static.EventQuestParam.getQuestParam((QuestId)QuestId);
			return param == null ? 0 : (int)param.ChapterId;
		}
	}

	/// <summary>
	/// ボスのマスター、無ければ null
	/// </summary>
	public BossParam GetRaidBossParam()
	{
		BossParam param;
		Static.BossParamList.List.TryGetValue(BossId, out param);
		return param;
	}

	/// <summary>
	/// 終了までの残り時間: days while a day is left, then hours, then minutes
	/// </summary>
	public string GetTimeText()
	{
		TimeSpan remaining = EndDate - DateTime.Now;
		if (remaining < TimeSpan.Zero) {
			remaining = TimeSpan.Zero;
		}

		if (0 < remaining.Days) {
			return "あと " + remaining.Days + "日";
		} else if (0 < remaining.Hours) {
			return "あと " + remaining.Hours + "時間";
		}
		return "あと " + remaining.Minutes + "分";
	}
}
