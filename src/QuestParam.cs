/*
 * Indexes quest definitions by string ID and by numeric ID and groups them by chapter.
 * getPlayableQuestParamDicByChapterId turns one chapter into a map numbered from stage 1, putting
 * one special zero-stamina stage first and another last, depending on clear state and the selected
 * quest mode. Each QuestParamUnit decides whether it can be played from its event and bonus flags
 * and the player's stored progress, and reads that progress from the regular or event progress
 * table.
 */
using System;
using System.Collections.Generic;
using static Mirabex.Data;
using System.Linq;

public class QuestParam
{
	public QuestParam()
	{
		this.QuestParamList = new Dictionary<string, QuestParamUnit>();
		this.QuestParamListNumber = new Dictionary<QuestId, QuestParamUnit>();
	}

	public Dictionary<string, QuestParamUnit> QuestParamList { get; set; }
	public Dictionary<QuestId, QuestParamUnit> QuestParamListNumber { get; set; }

	public void ClearList()
	{
		this.QuestParamList.Clear();
		this.QuestParamListNumber.Clear();
	}

	/// <summary>
	/// Writes to both maps, so a unit whose string or numeric ID already exists replaces the old
	/// entry in that map.
	/// </summary>
	public void Add(QuestParamUnit data)
	{
		this.QuestParamList[ data.QuestId ] = data;
		this.QuestParamListNumber[ data.Id ] = data;
	}

	public QuestParamUnit getQuestParam(string quest_id)
	{
 		if (this.QuestParamList.ContainsKey( quest_id )) {
			return this.QuestParamList[ quest_id ];
		} else {
			return null;
		}
	}
	public QuestParamUnit getQuestParam(QuestId quest_id)
	{
 		if (this.QuestParamListNumber.ContainsKey( quest_id )) {
			return this.QuestParamListNumber[ quest_id ];
		} else {
			return null;
		}
	}

	/// <summary>
	/// Ignores playability; a later unit with the same StageId overwrites an earlier one.
	/// </summary>
	public Dictionary<QuestStageId, QuestParamUnit> getQuestParamDicByChapterId(ChapterId chapter_id)
	{
		Dictionary<QuestStageId, QuestParamUnit>	dictionary = new Dictionary<QuestStageId, QuestParamUnit>();
		
		foreach( QuestParamUnit data in this.QuestParamList.Values ) {
			if ( data.ChapterId == chapter_id ) {
				dictionary[data.StageId] = data;
			}
		}
		return dictionary;
	}

	public Dictionary<QuestStageId, QuestParamUnit> getPlayableQuestParamDicByChapterId(ChapterId chapter_id)
	{
		Dictionary<QuestStageId, QuestParamUnit>	dictionary = new Dictionary<QuestStageId, QuestParamUnit>();
		
		QuestStageId stageId = (QuestStageId)1;
		QuestParamUnit bossStageUnit = null;
		QuestParamUnit secretStageUnit = null;

		var stageList = this.QuestParamList.Values.Where( p => p.ChapterId == chapter_id ).ToList();

		//チャプター内にクリアしていない戦闘クエストなし
		bool is_all_clear = ! stageList.Any( p => p.NeedStamina > 0 && ! ( p.GetQuestProgressType() == QuestProgressType.Clear ));
		if( is_all_clear ) {
			// The secret stage is the first zero-stamina quest with a post-boss story; it is
			// removed before the boss search so that a stage which also has a start story is not
			// taken as the boss.
			secretStageUnit = stageList.Find( p => p.NeedStamina == 0 && 0 < (int)p.StoryIdBossAfter );
			if( secretStageUnit != null ) {
				stageList.Remove(secretStageUnit);
			}
		}

		// The boss stage is a zero-stamina quest with a start story; it is always removed from the
		// list and only shown, as stage 1, in Single mode.
		bossStageUnit = stageList.Find( p => p.NeedStamina == 0 && 0 < (int)p.StoryIdStart );
		if( bossStageUnit != null ) {
			stageList.Remove(bossStageUnit);
			if( UserStatus.QuestMode == SelectedQuestMode.Single ) {
				dictionary [stageId] = bossStageUnit;
				stageId++;
			}
		}

		// Remaining quests get the next stage numbers only if playable. In Single mode with boss
		// A, cleared quests B and C and secret S, the result is 1 A, 2 B, 3 C, 4 S; in another
		// mode it is 1 B, 2 C.
		foreach( QuestParamUnit data in stageList ) {
			if ( data.IsPlayable() ) {
				dictionary[stageId] = data;
				stageId++;
			}
		}

		// Neither the boss nor the secret stage is checked with IsPlayable.
		if ( secretStageUnit != null && UserStatus.QuestMode == SelectedQuestMode.Single ) {
			dictionary [stageId] = secretStageUnit;
			stageId++;
		}

		return dictionary;
	}


}

public class QuestParamUnit
{
	public QuestParamUnit()
	{
	}

	public bool IsEvent{ get; set; }
	public QuestId Id{ get; set; }
	public string QuestId{ get; set; }
	public ChapterId ChapterId{ get; set; }	
	public QuestStageId StageId{ get; set; }
	public string StageName { get; set; }
	public int NeedStamina{ get; set; }
	public int RewardExp{ get; set; }	
	public bool IsBonus{ get; set; }
	public string Comment{ get; set; }
	public int ItemTuen { get; set; }		//ドロップ上昇
	public int ItemRate{ get; set; }		//ドロップ上昇
	public int SpeedTuen{ get; set; }		//敵の行動が速くなるターン数
	public StoryId StoryIdStart{ get; set; }		//ステージ開始前ストーリー
	public StoryId StoryIdBossBefor{ get; set; }	//ボス戦前ストーリー
	public StoryId StoryIdBossAfter{ get; set; }	//ボス戦後ストーリー
	public string FieldId{ get; set; }		//背景ID
	public int BattleCount{ get; set; }		//かくしゅ戦闘する数（かくしゅ４とか）
	public string BgmName{ get; set; }
	public int SpreadMoney{ get; set; }
	public bool IsExp{ get; set; }
	public QuestProgressType PreviousProgress { get; set; }
	#region Method

	/// <summary>
	/// Checks in order: the debug open-all flag, a cleared bonus quest (never playable), event
	/// quests (always playable), then an Id at or below QuestProgress; with QuestProgress 5, Id 3
	/// and Id 5 pass and Id 6 does not.
	/// </summary>
	public bool IsPlayable()
	{
		if (GarbezaUIDebugMenu.IsOpenAllQuest) {
			return true;
		}	

		QuestProgressType progress_type = this.GetQuestProgressType();
		if (this.IsBonus && progress_type == QuestProgressType.Clear) {
			return false;	//進化クエストはクリアしていたらプレイできない
		}
		
		if (this.IsEvent){ //イベントクエストはいつでもプレイ可能
			return true;
		}
	
		if( (int)this.Id < UserStatus.QuestProgress ) {	//今までクリアしたクエストは常にプレイ可能
			return true;
		}

		if( (int)this.Id == UserStatus.QuestProgress ) {	//現在プレイ可能なクエスト
			return true;
		}
		
		return false;
	}

	public QuestProgressType GetQuestProgressType()
	{
		User.UserQuestProgress.UserQuestProgressUnit unit;

		// Event quests read the event progress table; a missing entry means None.
		if( this.IsEvent ) {
			unit = UserEventQuestProgress.get( this.Id );
		} else {
			unit = UserQuestProgress.get( this.Id );
		}
		
		if( null == unit ) {
			return QuestProgressType.None;
		}

		return unit.Progress;
	}

	/// <summary>
	/// Returns the open raid event only when its chapter matches this quest's chapter, otherwise
	/// null.
	/// </summary>
	public RaidEventParamUnit GetRaidEventQuest() {
		RaidEventParamUnit r = DataRaidEventInfo.GetOpenEvent();
		if( null == r ) {
			return null;
		}
		if( r.ChapterId == (int)this.ChapterId ) {
			return r;
		}
		return null;
	}


	#endregion Method


}
