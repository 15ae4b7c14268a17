/*
 * Keeps chapter definitions by chapter ID and works out from the quest table which chapters can be
 * played and how far the player has got. A chapter is playable when any of its quests is playable,
 * and its progress is the lowest progress value among its playable quests.
 */
using System.Collections.Generic;
using static Mirabex.Data;

public class QuestChapterParam
{
	public QuestChapterParam()
	{
		this.ChapterInfoList = new Dictionary<int, QuestChapterParamUnit>();
	}
	public Dictionary<int, QuestChapterParamUnit> ChapterInfoList{ get; set; }


	/// <summary>
	/// Returns null for an unknown ID instead of throwing.
	/// </summary>
	public QuestChapterParamUnit getChapterParam(int chapter_id)
	{
		if (this.ChapterInfoList.ContainsKey( chapter_id )) {
			return this.ChapterInfoList[ chapter_id ];
		} else {
			return null;
		}
	}

	public Dictionary<int, QuestChapterParamUnit> GetPlayableChapterInfoList()
	{
		// Renumbers playable chapters from 1 in dictionary enumeration order, so the keys are list
		// positions, not chapter IDs.
		Dictionary<int, QuestChapterParamUnit> list = new Dictionary<int, QuestChapterParamUnit>();
		int num = 1;
		foreach( QuestChapterParamUnit unit in this.ChapterInfoList.Values ) {
			if ( unit.IsPlayable() ) {
				list.Add (num, unit); 
				num++;
			}
		}
		return list;
	}
}

public class QuestChapterParamUnit
{
	public QuestChapterParamUnit()
	{
	}

	public ChapterId ChapterId{ get; set; }
	public string ChapterName{ get; set; }
	public string Comment{ get; set; }
	public string BannerName{ get; set; }
	public string BannerComment{ get; set; }
	public string GachaBannerName{ get; set; }
	
	public bool IsPlayable()
	{
		Dictionary<QuestStageId, QuestParamUnit> list = Mirabex.Data.Static.QuestParam.getQuestParamDicByChapterId(this.ChapterId);

		foreach (QuestParamUnit unit in list.Values) {
			if (unit.IsPlayable()) {
				return true;
			}
		}
		return false;
	}

	public QuestProgressType GetQuestProgressType()
	{
		// Starts at Clear, so a chapter with no playable quests reports Clear.
		QuestProgressType ret = QuestProgressType.Clear;
		Dictionary<QuestStageId, QuestParamUnit> list = Mirabex.Data.Static.QuestParam.getPlayableQuestParamDicByChapterId(this.ChapterId);
		foreach (QuestParamUnit unit in list.Values) {
			if (unit.GetQuestProgressType() < ret) {
				ret = unit.GetQuestProgressType();
			}
			
		}
		return ret;
	}
}
