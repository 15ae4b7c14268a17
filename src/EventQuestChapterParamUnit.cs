using System;
using UnityEngine;
using JsonFx.Json;
using static Mirabex.Data;


/// <summary>
///  イベントクエスト 章情報
/// </summary>
public class EventQuestChapterParamUnit
{
	/// <summary>
	/// Holds a TimeFlag built from an empty string until replaced.
	/// </summary>
	public EventQuestChapterParamUnit()
	{
		TimeFlag = new TimeFlag(string.Empty);
	}

	//--------------------------------------------------
	public ChapterId ChapterId{ get; set; }
	public string ChapterName{ get; set; }
	public string Comment{ get; set; }
	public string BannerName{ get; set; }
	public string BannerComment{ get; set; }
	public TimeFlag TimeFlag{ get; set; }
	//ガチャに飛ぶための名前
	public string GachaBannerName{ get; set; }
	/// <summary>
	/// プレイ可能か
	/// </summary>
	/// <returns><c>true</c>, if playable was ised, <c>false</c> otherwise.</returns>
	public bool IsPlayable()
	{
		// The debug menu flag makes every chapter playable, whatever its time window.
		if (GarbezaUIDebugMenu.IsOpenAllQuest == true)
		{
			return true;
		}
		return TimeFlag.IsEnable();
	}

	/// <summary>
	/// クエストプロジェス状態を取得する
	/// 一つでもプレイして無ければ未プレイ
	/// 未クリアがあればクリア挑戦中
	/// 全ステージクリアしていれば全クリア
	/// </summary>
	/// <returns>The quest progress type.</returns>
	public QuestProgressType GetQuestProgressType()
	{
		QuestProgressType progress_type = QuestProgressType.Clear;

		var quest_list = Static.EventQuestParam.getPlayableQuestParamDicByChapterId(ChapterId);
		foreach (var quest in quest_list.Values)
		{
			if (quest.GetQuestProgressType() < progress_type)
			{
				progress_type = quest.GetQuestProgressType();
			}
		}

		return progress_type;
	}

	/// <summary>
	/// 終了までの残り時間を表すコメントを取得する
	/// </summary>
	/// <returns>The remaining time comment.</returns>
	public string GetRemainingTimeComment()
	{
		// Shows days when at least one is left, then hours, then minutes. Under a minute, or past
		// the end, shows 0 or a negative count.
		TimeSpan remaining = TimeFlag.GetRemainingTimeSpan();

		if( 0 < remaining.Days )
		{
			return "あと " + remaining.Days + "日";
		}
		else if( 0 < remaining.Hours )
		{
			return "あと " + remaining.Hours + "時間";
		}else{
			return "あと " + remaining.Minutes + "分";
		}
	}

	public QuestBannerInfo GetBannerInfo()
	{
		var info = new QuestBannerInfo
		{
			Name = BannerName,
			Text = BannerComment,
		};

		return info;
	}

	/// <summary>
	/// 雑魚狩りイベントクエストか
	/// </summary>
	/// <returns><c>true</c>, if raid event quest was ised, <c>false</c> otherwise.</returns>
	public bool IsRaidEventQuest()
	{
		//入れ物だけですからね
		foreach(var param in Static.RaidEventParam.DataList)
		{
			if (param.ChapterId == (int)ChapterId)
			{
				return true;
			}
		}

		return false;
	}
}

/// <summary>
/// クエスト画面のバナー情報
/// </summary>
public class QuestBannerInfo
{
	public string Name;
	public string Text;

	/// <summary>
	/// Fields default to empty strings, never null.
	/// </summary>
	public QuestBannerInfo()
	{
		Name = string.Empty;
		Text = string.Empty;
	}
}
