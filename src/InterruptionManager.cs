/*
 * Keeps one shared instance that saves and restores a suspended quest run through
 * Toolbox.SaveLoadManager. Saving builds a LocalSave snapshot from the stage, drop, HP, turn and
 * player-model managers and from the selected helper, then writes it. Loading reads the snapshot
 * into loadData and copies quest, chapter, deck and helper back into Mirabex.Data.UserStatus.
 * IsAfterStart, IsBossMap and RestoreDropItem all read loadData, so LoadLocalData has to run
 * before them. There are two save kinds: one taken at start with afterStart false and progress
 * zeroed, and one taken mid-run with afterStart true.
 */
using UnityEngine;
using System.Collections.Generic;

//インデントしない
public class InterruptionManager
{

    //プライベートな空のコンストラクタを作ることで、
    //他クラスからのインスタンスの生成を防ぐ
    private InterruptionManager()
    {
    }

    //唯一のインスタンスを静的メンバ変数として宣言して初期化
    private static InterruptionManager instance = new InterruptionManager();

    //静的メソッドとして、インスタンスを取得できるようにしておく
    public static InterruptionManager GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Last snapshot read by LoadLocalData. It is null until that method runs, and it stays null
    /// when no save was found.
    /// </summary>
    private LocalSave loadData;
    public LocalSave LoadData
    {
        get { return loadData; }
    }

    /// <summary>
    /// 冒険スタート後に中断ししました
    /// </summary>
    /// <returns><c>true</c>, if after start was ised, <c>false</c> otherwise.</returns>
    public bool IsAfterStart()
    {
        // A null snapshot means nothing has been loaded yet, so the run counts as not started.
        if (loadData == null)
        {
            return false;
        }
        return loadData.afterStart;
    }

	/// <summary>
	/// 中断ありかつ冒険スタート後
	/// </summary>
	/// <returns><c>true</c>, if interrupted was issed, <c>false</c> otherwise.</returns>
	public bool IsInterrupted()
	{
        // Both conditions must hold: a save file exists and the cached snapshot was written
        // mid-run. A save made by SaveStartLocalData alone gives false.
        return Toolbox.SaveLoadManager.IsExistsSaveData () && IsAfterStart ();
	}


    /// <summary>
    /// Acts only when 0 &lt;= loadData.areaId &lt; GetMapCount(). For the map whose index equals
    /// areaId, it inspects the unit fetched with areaId + 1 and returns true on any boss entry. For
    /// example, areaId 2 fetches getMapParamUnit(3). An areaId outside that range never matches, so
    /// the result is false.
    /// </summary>
    public bool IsBossMap()
    {
        // 現在のマップの次のマップを確認
        Mirabex.SelectQuestInfo info = Mirabex.Data.SelectQuestInfo;

        for(int mapCount = 0; mapCount < info.GetMapCount(); mapCount++)
        {

            if(  mapCount == loadData.areaId) {

                // マップユニット取得
                QuestMapParamUnit mapParamUnit = info.getMapParamUnit(mapCount + 1);
                QuestMapParamUnit.MapEnemyInfo[] enemyInfo = mapParamUnit.MapEnemyInfoList;
                foreach (QuestMapParamUnit.MapEnemyInfo mapEnemyInfo in enemyInfo)
                {
                    // Entries whose EnemyMId is 0 are skipped and cannot make the map a boss map.
                    if (mapEnemyInfo.EnemyMId != 0)
                    {
                        if (mapEnemyInfo.Type == QuestMapParamUnit.MapEnemyInfo.EnemyType.Type_Boss)
                        {
                            return true; // ボスマップ
                        }
                    }
                }
            }
        }

        return false;
    }


	/// <summary>
	/// ローカルセーブ
	/// </summary>
	public void SaveLocalData()
	{
		// The snapshot reflects manager state at the moment of the call, including the current
		// area, HP, turn and player positions.
		LocalSave localSave = this.MakeLocalSaveData ();
        Toolbox.SaveLoadManager.WriteSaveData (localSave);
	}


    /// <summary>
    /// スタートボタン押下直後のセーブ
    /// </summary>
    public void SaveStartLocalData()
    {
        // afterStart is false in this snapshot, so after a reload IsAfterStart and IsInterrupted
        // both report false.
        LocalSave localSave = this.MakeStartLocalSaveData();
        Toolbox.SaveLoadManager.WriteSaveData(localSave);
    }

    /// <summary>
    /// Rebuilds drop totals by replaying the enemy drop settings of every map before the saved
    /// area. It does not read the dropBox, dropCard1, dropCard2 and dropGold fields of the save.
    /// The results are added to DropItemManager rather than assigned, so each call adds the same
    /// amounts again.
    /// </summary>
    public void RestoreDropItem()
    {
        QuestId selectQuestId = Mirabex.Data.UserStatus.SelectQuestId;
        Mirabex.SelectQuestInfo info = Mirabex.Data.SelectQuestInfo;

        // シルバー宝箱数
        int silverBoxNum = 0;

        // ゴールド宝箱数 金の宝箱
        int goldBoxNum = 0;

        // 遺物数
        int partsNum = 0;

        // マルコ 所持金
        int money = 0;

        // The battle screen may be absent, so every UI update checks Instance first and is skipped
        // without it. Slot 1 holds parts, slot 2 silver boxes and slot 3 gold boxes, matching the
        // calls below.
        if(ScreenBattle.Instance) ScreenBattle.Instance.SetMainMenuMoney(0);
		if(ScreenBattle.Instance) ScreenBattle.Instance.SetMainMenuItemText (0, 1);
		if(ScreenBattle.Instance) ScreenBattle.Instance.SetMainMenuItemText (0, 2);
		if(ScreenBattle.Instance) ScreenBattle.Instance.SetMainMenuItemText (0, 3); 

        for(int mapCount = 0; mapCount < info.GetMapCount(); ++mapCount)
        {

            // Only maps with an index below areaId are counted. For example, areaId 2 counts the
            // units fetched for indexes 0 and 1. If areaId is at or beyond the map count, every
            // map is counted.
            if(  mapCount == loadData.areaId) {
                break;
            }

            // マップユニット取得
            QuestMapParamUnit mapParamUnit = info.getMapParamUnit(mapCount + 1);
            QuestMapParamUnit.MapEnemyInfo[] enemyInfo = mapParamUnit.MapEnemyInfoList;
            foreach (QuestMapParamUnit.MapEnemyInfo mapEnemyInfo in enemyInfo)
            {
                if (mapEnemyInfo.EnemyMId != 0)
                {

                    switch (mapEnemyInfo.DropItemType)
                    {
                        case DropItemType.character:

                            // A character drop is looked up by its id, and its rarity picks the
                            // box. RarityId 4 or higher becomes a gold box, so RarityId 3 gives
                            // silver and RarityId 5 gives gold.
                            if ((int)Mirabex.Data.Static.CharacterParamList.List[(CharaId)mapEnemyInfo.DropItemParam].RarityId >= 4)
                            {
                                goldBoxNum++;

                                if(ScreenBattle.Instance) ScreenBattle.Instance.SetMainMenuItemText (goldBoxNum, 3);
                            }
                            else
                            {
                                silverBoxNum++;

								if(ScreenBattle.Instance) ScreenBattle.Instance.SetMainMenuItemText (silverBoxNum, 2);
                            }
                            break;
                        case DropItemType.money:

                            // For money drops, DropItemParam is the amount, and it is summed
                            // across all counted maps.
                            money += mapEnemyInfo.DropItemParam;

                            if(ScreenBattle.Instance) ScreenBattle.Instance.SetMainMenuMoney(mapEnemyInfo.DropItemParam);
                            break;
                        case DropItemType.parts:
                            partsNum++;

							if(ScreenBattle.Instance) ScreenBattle.Instance.SetMainMenuItemText (partsNum, 1);

                            break;
                    }
                }
            }
        }

        // The totals are handed to DropItemManager only after the loop, so the counters above stay
        // local until then.
        DropItemManager.GetInstance().AddSilverNum(silverBoxNum);
        DropItemManager.GetInstance().AddGoldNum (goldBoxNum);
        DropItemManager.GetInstance().AddTreasureNum (partsNum);
        DropItemManager.GetInstance().AddMoney (money);

    }

	/// <summary>
	/// 中断データ読み込み
	/// </summary>
    /// <returns>中断時に保存したセーブデータ</returns>
    public LocalSave LoadLocalData() {

         // The result is cached in loadData even when it is null, which clears any earlier
         // snapshot.
         var saveData = Toolbox.SaveLoadManager.ReadSaveData();
        //最後に潜ったダンジョン情報の取得
        loadData = saveData;

        // When DebugSelectQuest is set, the current SelectQuestId is kept and the null check is
        // skipped, so in that mode a save has to exist before the fields below are read.
        if (RunningManager.GetInstance().DebugSelectQuest)
        {
        }
        else
        {
            if (loadData == null)
            {
                return null;
            }

            // The quest id is stored as an int and cast back to QuestId here.
            Mirabex.Data.UserStatus.SelectQuestId = (QuestId)saveData.selectQuestId;

        }

        Mirabex.Data.UserStatus.SelectQuestChapterId = saveData.selectChapterId;
        Mirabex.Data.UserStatus.UsingDeckId = saveData.deckId;
        // This uses the overload that takes the snapshot, so the save is not read a second time.
        Mirabex.Data.UserStatus.SelectHelper = RestoreHelperUserInfo(saveData);
        Mirabex.Data.UserStatus.IsSelectQuestEvent = saveData.isEventQuest;
        Mirabex.Data.UserStatus.QuestStartProgress = saveData.questStartProgress;

		return saveData;
    }

	/// <summary>
	/// ゲストキャラ作成
	/// </summary>
	public Character RestoreHelperCharacter() {
        // This overload re-reads the save through LoadLocalData, which also overwrites UserStatus
        // and loadData as a side effect. The character is created from its id, and each stat is
        // then set from the values stored by the save builders.
        LocalSave saveData = LoadLocalData ();
        Character character = Character.MakeCollectionData ((CharaId)saveData.helperCharacterId);
        character.Level = saveData.helperLevel;
        character.LuckPoint = saveData.helperLuck;
        character.LuckBonusPoint = saveData.helperLuckBonus;
        character.AttackBonusPoint = saveData.helperAttackBonus;
        character.AttackPoint = saveData.helperAttack;
        character.HitPoint = saveData.helperHp;
        character.HitPointBonusPoint = saveData.helperHpBonus;
        character.SpeedPoint = saveData.helperSpeed;
        character.SpeedBonusPoint = saveData.helperSpeedBonus;
        return character;
	}

    /// <summary>
    /// Builds the same character as the parameterless overload, but from the given snapshot, with
    /// no read and no changes to UserStatus.
    /// </summary>
    public Character RestoreHelperCharacter(LocalSave save)
    {
        Character character = Character.MakeCollectionData((CharaId)save.helperCharacterId);
        character.Level = save.helperLevel;
        character.LuckPoint = save.helperLuck;
        character.LuckBonusPoint = save.helperLuckBonus;
        character.AttackBonusPoint = save.helperAttackBonus;
        character.AttackPoint = save.helperAttack;
        character.HitPoint = save.helperHp;
        character.HitPointBonusPoint = save.helperHpBonus;
        character.SpeedPoint = save.helperSpeed;
        character.SpeedBonusPoint = save.helperSpeedBonus;
        return character;
    }

	/// <summary>
	/// ゲストユーザー情報取得
	/// </summary>
    /// <returns>ゲストユーザー情報</returns>
	public HelperUserInfo RestoreHelperUserInfo() {
        // Like RestoreHelperCharacter(), this re-reads the save and resets UserStatus before
        // building the helper.
        LocalSave saveData = LoadLocalData ();
		HelperUserInfo helperUserInfo = new HelperUserInfo () {
			Character = RestoreHelperCharacter(saveData),
			FriendPoint = saveData.helperFriendPoint,
			IsFavorites = saveData.helperIsFavorites,
			IsFriend = saveData.helperIsFriend,
			Name = saveData.helperName,
			Rank = saveData.helperRank,
			UserId = saveData.helperUserId
		};
        return helperUserInfo;
    }

    /// <summary>
    /// Pure conversion of the snapshot's helper fields. LoadLocalData uses it to fill SelectHelper.
    /// </summary>
    public HelperUserInfo RestoreHelperUserInfo(LocalSave save)
    {
        HelperUserInfo helperUserInfo = new HelperUserInfo()
        {
            Character = RestoreHelperCharacter(save),
            FriendPoint = save.helperFriendPoint,
            IsFavorites = save.helperIsFavorites,
            IsFriend = save.helperIsFriend,
            Name = save.helperName,
            Rank = save.helperRank,
            UserId = save.helperUserId
        };
        return helperUserInfo;
    }


	/// <summary>
	/// LocalSaveデータ生成
	/// </summary>
	/// <returns>The local save data.</returns>
	private LocalSave MakeLocalSaveData() {
		LocalSave localSave = new LocalSave ();
		localSave.areaId = StageManager.GetInstance().GetCurrentAreaId();
		localSave.deckId = Mirabex.Data.UserStatus.UsingDeckId;
		localSave.dropBox = DropItemManager.GetInstance().GetTreasureNum();
		localSave.dropCard1 = DropItemManager.GetInstance().GetSilverNum();
		localSave.dropCard2 = DropItemManager.GetInstance().GetGoldNum();
		localSave.dropGold = DropItemManager.GetInstance().GetMoney();
		localSave.hp = HpManager.GetInstance().GetCurrentHp ();
        localSave.selectQuestId = (int) Mirabex.Data.UserStatus.SelectQuestId;
		localSave.selectChapterId = Mirabex.Data.UserStatus.SelectQuestChapterId;
		localSave.turn = TurnManager.GetInstance ().GetCurrentTurn ();
        localSave.bossTurn = TurnManager.GetInstance().GetBossTurnNum();
		localSave.timeStamp = Mirabex.Data.QuestResultPostData.quest_start_timestamp;
        localSave.isEventQuest = Mirabex.Data.UserStatus.IsSelectQuestEvent;
        localSave.questStartProgress = Mirabex.Data.UserStatus.QuestStartProgress;

        // SelectHelper and its Character are read without null checks, so a helper must be
        // selected before saving.
        var helperUserInfo = Mirabex.Data.UserStatus.SelectHelper;
        Character character = helperUserInfo.Character;
		localSave.helperUserId = helperUserInfo.UserId;
		localSave.helperName = helperUserInfo.Name;
		localSave.helperRank = helperUserInfo.Rank;
		localSave.helperIsFavorites = helperUserInfo.IsFavorites;
		localSave.helperIsFriend = helperUserInfo.IsFriend;
		localSave.helperFriendPoint = helperUserInfo.FriendPoint;
		localSave.helperAttack = character.AttackPoint;
		localSave.helperAttackBonus = character.AttackBonusPoint;
		// CharaId is stored as is, and the restore methods cast helperCharacterId back to CharaId.
		localSave.helperCharacterId = character.CharaId;
		localSave.helperLevel = character.Level;
		localSave.helperLuck = character.LuckPoint;
		localSave.helperLuckBonus = character.LuckBonusPoint;
		localSave.helperHp = character.HitPoint;
		localSave.helperHpBonus = character.HitPointBonusPoint;
		localSave.helperSpeed = character.SpeedPoint;
		localSave.helperSpeedBonus = character.SpeedBonusPoint;

		// Adds one turn value per player model, in list order, but positions are stored only for
		// indexes 0 to 3. For example, five models give five turn entries and four stored
		// positions.
		List<int> playerSpendTurn = new List<int> ();
		var playerModels = UserModelManager.GetInstance ().GetPlayerModelList ();
		for (int index = 0; index < playerModels.Count; index++) {
			var model = playerModels [index];
			int turn = model.CharacterData.Turn;
			playerSpendTurn.Add (turn);
			switch (index) {
			case 0:
				localSave.player1x = model.Body.transform.position.x;
				localSave.player1y = model.Body.transform.position.y;
				localSave.player1z = model.Body.transform.position.z;
				break;
			case 1:
				localSave.player2x = model.Body.transform.position.x;
				localSave.player2y = model.Body.transform.position.y;
				localSave.player2z = model.Body.transform.position.z;
				break;
			case 2:
				localSave.player3x = model.Body.transform.position.x;
				localSave.player3y = model.Body.transform.position.y;
				localSave.player3z = model.Body.transform.position.z;
				break;
			case 3:
				localSave.player4x = model.Body.transform.position.x;
				localSave.player4y = model.Body.transform.position.y;
				localSave.player4z = model.Body.transform.position.z;
				break;
			}
		}
		localSave.playerSpendTurn = playerSpendTurn;
        // Marks the snapshot as taken after the start, which IsAfterStart reports once the save is
        // reloaded.
        localSave.afterStart = true;
        return localSave;
    }

    /// <summary>
    /// Mirrors MakeLocalSaveData but resets progress: hp and turn are 0, bossTurn is 1,
    /// playerSpendTurn is empty and the player positions are left at their LocalSave defaults. Drop
    /// counts are still taken from DropItemManager as they stand.
    /// </summary>
    private LocalSave MakeStartLocalSaveData()
    {
        LocalSave localSave = new LocalSave();
        localSave.areaId = StageManager.GetInstance().GetCurrentAreaId();
        localSave.deckId = Mirabex.Data.UserStatus.UsingDeckId;
        localSave.dropBox = DropItemManager.GetInstance().GetTreasureNum();
        localSave.dropCard1 = DropItemManager.GetInstance().GetSilverNum();
        localSave.dropCard2 = DropItemManager.GetInstance().GetGoldNum();
        localSave.dropGold = DropItemManager.GetInstance().GetMoney();
        localSave.hp = 0;
        localSave.selectQuestId = (int)Mirabex.Data.UserStatus.SelectQuestId;
        localSave.selectChapterId = Mirabex.Data.UserStatus.SelectQuestChapterId;
        localSave.turn = 0;
        localSave.bossTurn = 1;
        localSave.timeStamp = Mirabex.Data.QuestResultPostData.quest_start_timestamp;
        localSave.isEventQuest = Mirabex.Data.UserStatus.IsSelectQuestEvent;
        localSave.questStartProgress = Mirabex.Data.UserStatus.QuestStartProgress;

        var helperUserInfo = Mirabex.Data.UserStatus.SelectHelper;
        Character character = helperUserInfo.Character;
        localSave.helperUserId = helperUserInfo.UserId;
        localSave.helperName = helperUserInfo.Name;
        localSave.helperRank = helperUserInfo.Rank;
        localSave.helperIsFavorites = helperUserInfo.IsFavorites;
        localSave.helperIsFriend = helperUserInfo.IsFriend;
        localSave.helperFriendPoint = helperUserInfo.FriendPoint;
        localSave.helperAttack = character.AttackPoint;
        localSave.helperAttackBonus = character.AttackBonusPoint;
        localSave.helperCharacterId = character.CharaId;
        localSave.helperLevel = character.Level;
        localSave.helperLuck = character.LuckPoint;
        localSave.helperLuckBonus = character.LuckBonusPoint;
        localSave.helperHp = character.HitPoint;
        localSave.helperHpBonus = character.HitPointBonusPoint;
        localSave.helperSpeed = character.SpeedPoint;
        localSave.helperSpeedBonus = character.SpeedBonusPoint;
        List<int> playerSpendTurn = new List<int>();
        localSave.playerSpendTurn = playerSpendTurn;
        localSave.afterStart = false;
        return localSave;
    }
}
