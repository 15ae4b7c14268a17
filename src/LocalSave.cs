/*
 * A plain snapshot of a quest in progress: turn counts, drops, the selected quest, chapter, area
 * and deck, HP and points at boss start, the helper at that moment, spent turns per player, and
 * four players' positions.
 */
using System.Collections.Generic;

public class LocalSave {
    public bool afterStart;
    /// <summary>
    /// ボス戦開始時のターン
    /// </summary>
    public int turn;
    /// <summary>
    /// ボスをサーチ開始したときのターン
    /// </summary>
    public int bossTurn;
    public int dropGold;
    public int dropBox;
    public int dropCard1;
    public int dropCard2;
    public int selectQuestId;
    public int selectChapterId;
    public int areaId;
    public int deckId;
    /// <summary>
    /// ボス戦開始時のHP
    /// </summary>
    public int hp;
    /// <summary>
    /// イベントクエストフラグ
    /// </summary>
    public bool isEventQuest;
    /// <summary>
    /// タイムスタンプ
    /// </summary>
    public int timeStamp;
    /// <summary>
    /// ボス戦開始時のクエストで貯めたポイント
    /// </summary>
    public int questStartProgress;

    /// <summary>
    /// ボス戦開始時点での助っ人
    /// </summary>
    public string helperUserId;
    /// <summary>
    /// The helper fields flatten the HelperUserInfo values and its character's stats into primitive
    /// fields.
    /// </summary>
    public string helperName;
    public int helperRank;
    public int helperFriendPoint;
    public bool helperIsFriend;
    public bool helperIsFavorites;
    public int helperCharacterId;
    public int helperLevel;
    public int helperLuck;
    public int helperLuckBonus;
    public int helperHp;
    public int helperAttack;
    public float helperSpeed;
    public int helperHpBonus;
    public int helperAttackBonus;
    public float helperSpeedBonus;


    public List<int> playerSpendTurn;

    /// <summary>
    /// Each player's position is kept as three separate floats rather than as a vector.
    /// </summary>
    public float player1x, player1y, player1z;
    public float player2x, player2y, player2z;
    public float player3x, player3y, player3z;
    public float player4x, player4y, player4z;
}
