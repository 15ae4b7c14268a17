/*
 * Holds one raid event and finds its chapter: the using static brings in the shared master data,
 * whose event quest chapter table GetChapterParam searches by ChapterId.
 */
using static Mirabex.Data;

/// <summary>
/// レイドイベント一件。開催期間は TimeFlag、遊ぶ章はイベントクエストの章
/// </summary>
public class RaidEventParamUnit
{
	public RaidEventParamUnit()
	{
		TimeFlag = new TimeFlag();
	}

	public int EventId { get; set; }
	public string EventName { get; set; }
	public int ChapterId { get; set; }
	public string Description { get; set; }
	public TimeFlag TimeFlag { get; set; }

	/// <summary>
	/// イベントの章、マスターに無ければ null
	/// </summary>
	public EventQuestChapterParamUnit GetChapterParam()
	{
		return Static.EventQuestChapterParam.getChapterParam(ChapterId);
	}
}
