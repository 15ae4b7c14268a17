/*
 * Holds event quest chapters keyed by int and decides which are playable and which one to feature.
 * GetPlayableChapterInfoList copies playable chapters into a new map, skipping raid-only chapters
 * when multiplayer is selected. GetImportantQuestChapterParam reads the multiplayer flag from
 * UserStatus and picks one chapter from that list.
 */
using System.Collections.Generic;
using UnityEngine;
using static Mirabex.Data;

public class EventQuestChapterParam
{
	public EventQuestChapterParam()
	{
		ChapterInfoList = new Dictionary<int, EventQuestChapterParamUnit>();
	}

	//--------------------------------------------------
	public Dictionary<int, EventQuestChapterParamUnit> ChapterInfoList{ get; set; }

	/// <summary>
	/// 章情報を取得する
	/// </summary>
	/// <returns>The chapter parameter.</returns>
	/// <param name="chapter_id">Chapter identifier.</param>
	public EventQuestChapterParamUnit getChapterParam(int chapter_id)
	{
		// Returns null for an unknown chapter id instead of throwing.
		if (ChapterInfoList.ContainsKey(chapter_id)) {
			return ChapterInfoList[chapter_id];
		}

		return null;
	}

	/// <summary>
	/// プレイ可能なイベント章の数を取得する
	/// </summary>
	/// <returns>The playable chapter count.</returns>
	public Dictionary<int, EventQuestChapterParamUnit> GetPlayableChapterInfoList(bool is_multi)
	{
		var play_info_list = new Dictionary<int, EventQuestChapterParamUnit>();
		// Keys are renumbered 1, 2, 3 and so on in the order ChapterInfoList.Values yields them,
		// so they differ from chapter ids. For example, playable chapters 5 and 9 become keys 1
		// and 2.
		int id = 1;
		foreach (var info in ChapterInfoList.Values) {
			if (info.IsPlayable()) {
				if (is_multi && info.IsRaidEventQuest()) { //雑魚狩りのみのイベントはマルチ禁止
					continue;
				}
				play_info_list.Add(id, info);
				++id;
			}
		}
		return play_info_list;
	}

	//重要な奴拾う
	public EventQuestChapterParamUnit GetImportantQuestChapterParam()
	{
		bool is_multi = UserStatus.IsSelectQuestMulti;
		var play_info_list = GetPlayableChapterInfoList(is_multi);
		EventQuestChapterParamUnit return_value = null;
		foreach(var info in play_info_list.Values)
		{
			// The first chapter with a BannerName other than the empty string wins, and a null
			// BannerName also passes this test. If no chapter qualifies, the first playable
			// chapter is kept. When nothing is playable the method returns null.
			if( info.BannerName != string.Empty )
			{
				return_value = info;
				break;
			}
			if (return_value == null)
			{
				return_value = info;
			}else{
				//何もなければ今の章
			}
		}
		return return_value;
	}
}
