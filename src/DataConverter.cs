/*
 * Turns the selected quest and the player's party, read from the shared Data store, into objects
 * the battle uses: character data lists of party members plus a helper, a StageBean with per-area
 * enemy lists, monster data by id, lists of enemy ids without duplicates, and BGM names. Single
 * play reads the deck chosen by UsingDeckId, local multiplayer reads Data.Multiplay, and network
 * play reads Data.NetworkMultiPlay, with the Toolbox connector flags choosing the source. The Set
 * methods pass four built entries to UserDataManager.InitUserData. The only state kept here is the
 * StageBean from the last MakeStageInfo call, which GetStageInfo hands back later.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Mirabex;

public class DataConverter
{
    /// <summary>
    /// Filled by MakeStageInfo; stays null until that method has run, so an earlier GetStageInfo
    /// returns null.
    /// </summary>
    private StageBean stageBean;

    private DataConverter()
    {

    }

    /// <summary>
    /// Created eagerly; with the private constructor, GetInstance is the only way to reach the
    /// object.
    /// </summary>
    private static DataConverter instance = new DataConverter();
    
    public static DataConverter GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// クエストパラメータユニット
    /// 選択しているクエストIDから割り出す。
    /// </summary>
    /// <returns></returns>
    public QuestParamUnit GetQuestParamUnit()
    {
		// Event quests and normal quests sit in separate static tables looked up with the same
		// QuestId, so IsSelectQuestEvent decides which table is read.
		QuestId questId = Data.UserStatus.SelectQuestId;
		QuestParamUnit questParamUnit = null;
		if (Data.UserStatus.IsSelectQuestEvent)
		{
			questParamUnit = Data.Static.EventQuestParam.getQuestParam(questId);
		}
		else
		{
			questParamUnit = Data.Static.QuestParam.getQuestParam(questId);
		}
		return questParamUnit;
    }

	//タラトラ用
    public List<BasicCharacterData> GetSinglePlayerDataList()
    {
        List<BasicCharacterData> list = new List<BasicCharacterData>();
        User.UserStatus userStatus = Data.UserStatus;
        User.UserDeck userDeck = Data.UserDeck;

	    
		// 選択しているデッキを利用
        Deck deck = userDeck.DeckList[userStatus.UsingDeckId - 1];
			
        // Deck ids are 1-based: UsingDeckId 1 reads DeckList[0]. When the second slot is empty,
        // only the leader is returned and no helper is added.
        BasicCharacterData character1 = MakeYankee(deck.DeckFirstCharacter);
		if(deck.DeckSecondCharacter == null)
		{
			list.Add(character1);
			return list;
		}
        BasicCharacterData character2 = MakeYankee(deck.DeckSecondCharacter);
        BasicCharacterData character3 = MakeYankee(deck.DeckThirdCharacter);

        list.Add(character1);
        list.Add(character2);
        list.Add(character3);

        BasicCharacterData helper;

        // Helper priority: the selected helper; if there is none, one restored from an interrupted
        // session; otherwise a clone of the leader's data, so the list still ends with a fourth
        // entry. Unlike GetPlayerCharacter, SelectHelper is left unchanged here.
        if (Data.UserStatus.SelectHelper == null)
        {
            if (InterruptionManager.GetInstance().IsInterrupted())
            {
                helper = MakeYankee(InterruptionManager.GetInstance().RestoreHelperCharacter());
            }
            else
            {
                helper = (BasicCharacterData)character1.Clone();
            }
        }
        else
        {
            helper = MakeYankee(Data.UserStatus.SelectHelper.Character);
        }

        // Runs after the helper choice above, so in a tutorial quest it replaces any chosen helper
        // with the fourth tutorial character (index 3).
        if (TutorialManager.GetInstance().IsTutorialQuest())
        {
            Character tutoChara = TutorialManager.GetInstance().GetTutorialCharacterList()[3];
            helper = MakeYankee(tutoChara);
        }

        list.Add(helper);

        return list;
    }



    //多人数プレイ
    public List<BasicCharacterData> GetMultiPlayerDataList()
    {
        // Indexes 0 to 3 are read without a count check, so this needs at least four characters;
        // any beyond the fourth are ignored.
        List<Character> characterList = Data.Multiplay.MultiCharacters;

        // データを四人分に拡張して、データをリストに入れる。
        List<BasicCharacterData> list = new List<BasicCharacterData>();

        BasicCharacterData character1 = MakeYankee(characterList[0]);
        BasicCharacterData character2 = MakeYankee(characterList[1]);
        BasicCharacterData character3 = MakeYankee(characterList[2]);
        BasicCharacterData helper = MakeYankee(characterList[3]);

        list.Add(character1);
        list.Add(character2);
        list.Add(character3);
        list.Add(helper);

        return list;
    }

    /// <summary>
    /// これに値を変換して返却する。
    /// </summary>
    /// <returns></returns>
    public List<BasicCharacterData> GetNetworkMultiPlayerDataList()
    {
        // Each network player's Character is taken in PlayerCharacters order.
        var characters = Data.NetworkMultiPlay.PlayerCharacters.Select(pc => pc.GetCharacter()).ToList();

		List<BasicCharacterData> list = new List<BasicCharacterData>();
		// With fewer than four players an empty list comes back, and callers get no entries;
		// players beyond the fourth are ignored.
		if(characters.Count < 4) return list;

		// データを四人分に拡張して、データをリストに入れる。
		BasicCharacterData character1 = MakeYankee(characters[0]);
		BasicCharacterData character2 = MakeYankee(characters[1]);
		BasicCharacterData character3 = MakeYankee(characters[2]);
		BasicCharacterData helper = MakeYankee(characters[3]);

		list.Add(character1);
		list.Add(character2);
		list.Add(character3);
		list.Add(helper);

		return list;
    }


    public void SetPlayerYankeeInfo()
    {
        // Reads indexes 0 to 3 directly, so it expects the four entries that a full deck produces.
        List<BasicCharacterData> list = GetSinglePlayerDataList();
                UserDataManager.GetInstance().InitUserData(list[0], list[1], list[2], list[3]);
    }

    /// <summary>
    /// プレイヤーの使うキャラクターを返す。
    /// </summary>
    /// <returns></returns>
    public List<Character> GetPlayerCharacter()
    {
        // multiで起動しているかどうかで返るキャラクタが変わる
    
        if (Toolbox.PhotonConnector.IsMultiplay)
        {
            // The Photon flag is checked before the Bluetooth flag, so if both are set the network
            // roster wins; here every player's character is returned, with no cap at four.
            return Data.NetworkMultiPlay.PlayerCharacters.Select(pc => pc.GetCharacter ()).ToList();
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay)
        {

            MultiPlay multiData = Data.Multiplay;
            return multiData.MultiCharacters;
        }
        else
        {
            // Tutorial quests rebuild the tutorial list and return it, skipping the deck and
            // helper handling.
            if (TutorialManager.GetInstance().IsTutorialQuest())
            {
                TutorialManager.GetInstance().MakeTutorialCharacterList();

                return TutorialManager.GetInstance().GetTutorialCharacterList();
            }
			
            User.UserStatus userStatus = Data.UserStatus;
            User.UserDeck userDeck = Data.UserDeck;
	        // 選択しているデッキを利用
            Deck deck = userDeck.DeckList[userStatus.UsingDeckId - 1];

            // データを四人分に拡張して、データをリストに入れる。
            List<Character> tmpList = new List<Character>();

            // Slots are added as they are, including an empty second or third slot; there is no
            // early return as in GetSinglePlayerDataList.
            tmpList.Add(deck.DeckFirstCharacter);
            tmpList.Add(deck.DeckSecondCharacter);
            tmpList.Add(deck.DeckThirdCharacter);

            if (Data.UserStatus.SelectHelper == null)
            {
                if (InterruptionManager.GetInstance().IsInterrupted())
                {
                    tmpList.Add(InterruptionManager.GetInstance().RestoreHelperCharacter());
                }
                else
                {
					// ヘルパーがnullだと圧倒的挑戦状が起動しなくなるため、
					// 1人目のキャラクターと同じものを入れておく（疑似的にフリーズを回避）
					Character c = Character.MakeCollectionData((CharaId)deck.DeckFirstCharacter.CharaId);

					// The placeholder helper holds collection data for the leader's CharaId and is
					// stored in SelectHelper. This call adds deck.DeckFirstCharacter, but later
					// calls take the else branch and add c instead; GetSinglePlayerDataList also
					// sees this helper from then on.
					HelperUserInfo hui = new HelperUserInfo();
					hui.UserId="1305";
					hui.Name="ダミー";
					hui.Rank=1;
					hui.FriendPoint=0;
					hui.IsFriend=false;
					hui.IsFavorites=false;
					hui.Character=c;
					Data.UserStatus.SelectHelper = hui;
					tmpList.Add(deck.DeckFirstCharacter);
                }
               
            }
            else
            {
                tmpList.Add(Data.UserStatus.SelectHelper.Character);
            }
            return tmpList;
        }
    }

    public void SetMultiPlayerYankeeInfo()
    {
        // Photon first, otherwise the Bluetooth list. Indexing 0 to 3 needs four entries, which
        // the network list does not give with fewer than four players.
        List<BasicCharacterData> list = Toolbox.PhotonConnector.IsMultiplay ? GetNetworkMultiPlayerDataList() : GetMultiPlayerDataList();
        UserDataManager.GetInstance().InitUserData(list[0], list[1], list[2], list[3]);
    }

    /// <summary>
    /// クエストパラメータユニットから、ステージ情報を取得する。
    /// </summary>
    public StageBean MakeStageInfo()
    {
        // クエストパラメータユニット
		QuestId questId = Data.UserStatus.SelectQuestId;
		QuestParamUnit questParamUnit = null;
		if (Data.UserStatus.IsSelectQuestEvent)
		{
			questParamUnit = Data.Static.EventQuestParam.getQuestParam(questId);
		}
		else
		{
			questParamUnit = Data.Static.QuestParam.getQuestParam(questId);
		}
		SelectQuestInfo selectQuestInfo = Data.SelectQuestInfo;

        List<AreaBean> areaList = new List<AreaBean>();
       
        // One AreaBean per map. Map numbers are 1-based, so a quest with 3 maps reads maps 1, 2
        // and 3.
        for (int i = 0; i < selectQuestInfo.GetMapCount(); i++)
        {
			//!!マップパラメタユニット作成
			QuestMapParamUnit mapParamUnit = selectQuestInfo.getMapParamUnit(i + 1);
            
            // フィールドユニットからエネミーの情報を取り出す。
            QuestMapParamUnit.MapEnemyInfo[] enemyInfoList = mapParamUnit.MapEnemyInfoList;

            List<StageEnemyBean> enemyList = new List<StageEnemyBean>();

            foreach (QuestMapParamUnit.MapEnemyInfo info in enemyInfoList)
            {
                // An EnemyMId of 0 marks an empty enemy slot and is skipped, as in the id list
                // methods below.
                if (info.EnemyMId == 0)
                {
                    continue;
                }

                // The map's 2D x and y become world x and z at height 0: x 5, y 8 gives (5, 0, 8).
                StageEnemyBean enemyBean = new StageEnemyBean(info,
                    new Vector3(info.x, 0, info.y),
                    Vector3.zero,
                    info.Hp, info.HpRate, info.AtkRate);

                enemyList.Add(enemyBean);
            }

            //エリアのデータを作成する。
            AreaBean bean = new AreaBean(questParamUnit.ItemTuen, questParamUnit.ItemRate, enemyList);

            // Every area gets the same ItemTuen and ItemRate from the quest unit; only the enemy
            // list differs from map to map.
            areaList.Add(bean);
        }

        StageBean stage = new StageBean(0, questParamUnit.FieldId, areaList);

        // Each call replaces the cached stage returned by GetStageInfo.
        stageBean = stage;

        return stage;
    }

    public StageBean GetStageInfo()
    {
        return stageBean;
    }

    private float DebugConv(float coord)
    {
        return coord / 300;
    }

    /// <summary>
    /// Builds a new Yankee on every call, so each list build yields new objects.
    /// </summary>
    private BasicCharacterData MakeYankee(Character chara)
    {
        Yankee yankee = new Yankee();
        yankee.SetParameter(chara);
        return yankee;
    }

    /// <summary>
    /// モンスターデータを生成
    /// </summary>
    /// <param name="enemyId"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public MonsterData MakeMonster(int enemyId, QuestMapParamUnit.MapEnemyInfo.EnemyType type)
    {
        // The default label shares the Type_Enemy case, so any unlisted type is built as a common
        // enemy; bosses and sub-bosses both look up BossParamList.
        switch (type)
        {
            default:
            case QuestMapParamUnit.MapEnemyInfo.EnemyType.Type_Enemy:

                return MakeMinnow((EnemyId)enemyId);

            case QuestMapParamUnit.MapEnemyInfo.EnemyType.Type_Boss:

                return MakeBoss((BossId)enemyId);

            case QuestMapParamUnit.MapEnemyInfo.EnemyType.Type_SubBoss:

                return MakeMiddleBoss((BossId)enemyId);
        }
    }

    public BasicMinnowData MakeMinnow(EnemyId enemyId)
    {
        Dictionary<EnemyId, EnemyParam> enemyList = Data.Static.EnemyParamList.List;

        // An id missing from the static table gives null rather than an exception, so callers must
        // check the result.
        if (!enemyList.ContainsKey(enemyId))
        {
            return null;
        }

        MinnowYankee yankee = new MinnowYankee();
        yankee.SetParameter(enemyList[enemyId]);

        return yankee;
    }

    public BasicMiddleBossData MakeMiddleBoss(BossId bossId)
    {
        Dictionary<BossId, BossParam> bossList = Data.Static.BossParamList.List;
        if (!bossList.ContainsKey(bossId))
        {
            return null;
        }
        // Building a sub-boss also sets WarpController's warp point count from it; whichever boss
        // or sub-boss is built last decides the value.
        MiddleBossYankee yankee = new MiddleBossYankee();
        yankee.SetParameter(bossList[bossId]);

		// ここでワーポ数を保存する。
		WarpController.Instance.SetWarpPointNum(yankee.WarpNum);

        return yankee;
    }

    public BasicBossData MakeBoss(BossId bossId)
    {
        Dictionary<BossId, BossParam> bossList = Data.Static.BossParamList.List;
        if (!bossList.ContainsKey(bossId))
        {
            return null;
        }
        // Same warp point side effect as MakeMiddleBoss, read from the boss parameters.
        BossYankee yankee = new BossYankee();
        yankee.SetParameter(bossList[bossId]);

		// ここでワーポ数を保存する。
		WarpController.Instance.SetWarpPointNum(yankee.WarpNum);

        return yankee;
    }


    /// <summary>
    /// エネミーIDリストを取得
    /// </summary>
    /// <returns></returns>
    public List<EnemyId> GetEnemyIdList()
    {
        List<EnemyId> idList = new List<EnemyId>();
        // Used as a set to drop repeats while idList keeps first-seen order across maps: enemy ids
        // 3, 5 on map 1 and 5, 3, 7 on map 2 give 3, 5, 7.
        Dictionary<EnemyId, EnemyId> check = new Dictionary<EnemyId, EnemyId>();
		SelectQuestInfo selectQuestInfo = Data.SelectQuestInfo;
        for (int i = 0; i < selectQuestInfo.GetMapCount(); i++)
        {
			QuestMapParamUnit mapParamUnit = selectQuestInfo.getMapParamUnit(i + 1);
			QuestMapParamUnit.MapEnemyInfo[] enemyList = mapParamUnit.MapEnemyInfoList;

            foreach (QuestMapParamUnit.MapEnemyInfo info in enemyList)
            {
                if (info.EnemyMId == 0)
                {
                    continue;
                }

                if (info.Type == QuestMapParamUnit.MapEnemyInfo.EnemyType.Type_Enemy)
                {
                    EnemyId e = (EnemyId)info.EnemyMId;
                    if (!check.ContainsKey(e))
                    {
                        check.Add(e, e);
                        idList.Add(e);
                    }
                }
            }
        }

        return idList;
    }

    /// <summary>
    /// ボスIDリストを取得
    /// </summary>
    /// <returns></returns>
    public List<BossId> GetBossIdList()
    {
        // Same walk as GetEnemyIdList, keeping only Type_Boss entries.
        List<BossId> idList = new List<BossId>();
        Dictionary<BossId, BossId> check = new Dictionary<BossId, BossId>();
		SelectQuestInfo selectQuestInfo = Data.SelectQuestInfo;
        for (int i = 0; i < selectQuestInfo.GetMapCount(); i++)
        {
			QuestMapParamUnit mapParamUnit = selectQuestInfo.getMapParamUnit(i + 1);
			QuestMapParamUnit.MapEnemyInfo[] enemyList = mapParamUnit.MapEnemyInfoList;

            foreach (QuestMapParamUnit.MapEnemyInfo info in enemyList)
            {
                if (info.EnemyMId == 0)
                {
                    continue;
                }
                if (info.Type == QuestMapParamUnit.MapEnemyInfo.EnemyType.Type_Boss)
                {
                    BossId e = (BossId)info.EnemyMId;
                    if (!check.ContainsKey(e))
                    {
                        check.Add(e, e);
                        idList.Add(e);
                    }
                }

            }
        }

        return idList;
    }

    /// <summary>
    /// 中ボスIDリストを取得
    /// </summary>
    /// <returns></returns>
    public List<BossId> GetMiddleBossIdList()
    {
        // Same walk again, keeping only Type_SubBoss entries; these share the BossId type with
        // bosses.
        List<BossId> idList = new List<BossId>();
        Dictionary<BossId, BossId> check = new Dictionary<BossId, BossId>();
		SelectQuestInfo selectQuestInfo = Data.SelectQuestInfo;
		for (int i = 0; i < selectQuestInfo.GetMapCount(); i++)
        {
			QuestMapParamUnit mapParamUnit = selectQuestInfo.getMapParamUnit(i + 1);
			QuestMapParamUnit.MapEnemyInfo[] enemyList = mapParamUnit.MapEnemyInfoList;

            foreach (QuestMapParamUnit.MapEnemyInfo info in enemyList)
            {
                if (info.EnemyMId == 0)
                {
                    continue;
                }
                if (info.Type == QuestMapParamUnit.MapEnemyInfo.EnemyType.Type_SubBoss)
                { 
                    BossId e = (BossId)info.EnemyMId;
                    if (!check.ContainsKey(e))
                    {
                        check.Add(e, e);
                        idList.Add(e);
                    }
                }

            }
        }

        return idList;
    }

    /// <summary>
    /// BGM名を取得
    /// </summary>
    /// <returns></returns>
    public string GetBgmName()
    {
		// Uses the same event or normal table choice as GetQuestParamUnit.
		QuestId questId = Data.UserStatus.SelectQuestId;
		string name = string.Empty;
		if (Data.UserStatus.IsSelectQuestEvent)
		{
			QuestParamUnit tmp = Data.Static.EventQuestParam.getQuestParam(questId);
			name = tmp.BgmName;
		}
		else
		{
			QuestParamUnit tmp = Data.Static.QuestParam.getQuestParam(questId);
			name = tmp.BgmName;
		}
        return name;
    }

    public string GetBossBgmName()
    {
        // The boss track name is the quest track name with its last character read as a digit and
        // raised by one: "bgm_1" gives "bgm_2", and a trailing 9 gives 10, as in "bgm_9" to
        // "bgm_10".
        string tmp = GetBgmName();
        string n = tmp.Substring(tmp.Length - 1, 1);
        // A last character that is not a digit makes int.Parse throw FormatException; an empty
        // name fails earlier in Substring.
        int number = int.Parse(n);
        number++;
        string bossName = tmp.Substring(0, tmp.Length - 1);

        return bossName + number.ToString();
    }

}
