/*
 * Tracks the host's side of a Bluetooth multiplayer session as one Status value plus per-phase
 * tallies of reports from players. Each Start* method checks the connector's connected flag
 * (StartConnect needs it false, the rest need it true) and an allowed status range, then moves the
 * status, clears isWaiting and, for some wait phases, adds the host's own entry to that phase's
 * list; the AddAll* setters add one entry per report from others. BlueToothStateManager owns one
 * instance, forwards host-only calls to it and polls the Is* getters to learn when a phase has
 * finished. Clear returns to the Wait status with every tally empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Mirabex;
using static Mirabex.Data;

public class BlueToothServerState
{
    /// <summary>
    /// サーバー側の接続時のステータス
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// Values below BattleStart are lobby steps and values from 100 up are battle steps;
        /// IsBattle and every battle-phase Start* test status &gt;= BattleStart, so a new battle
        /// status must be numbered 100 or above and a new lobby status below it.
        /// </summary>
        Disconnect = 0,       // 切断
        Wait = 1,             // 接続中
        Connect = 2,          // 接続完了
        SendUserData = 3, 　　// ユーザーデータ送信
        BattleStart = 100,      // 戦闘スタート
        BattleSyncBeginWait = 101, // backgroundに入った場合データが届かないので、参加人数確認できた時の再同期用
        BattleSync = 102,       // 戦闘前位置・HP同期
        BattleSyncWait = 103,   // backgroundに入った場合データが届かないので同期確定受信待ち
        BattleSendTouch = 104,  // 戦闘タッチ状態送信
        BattleTouchStateChangeWait = 105, // 次フェイズに行くのを確定する為の全端末からのタッチデータの受け取り待ち
        BattleStopWait = 106,      // 戦闘一時停止
        BattleStop = 107,       // 戦闘一時停止処理待ち終了
        MenchiBeam = 108,       // 受信した目千ビームの情報の送信
        MenchiBeamWait = 109,   // 目千ビーム終了後の同期を取る処理の開始
        TankaBattle = 110,      // 短歌バトル送信
        TankaBattleWait = 111,  // 短歌バトル終了後の同期を取る処理の開始
        TankaTimeOver = 112,    // 時間切れ通知
        ContinueSyncBeginWait = 113, // backgroundに入った場合データが届かないので、参加人数確認できた時の再同期用
        ContinueSync = 114,     // compロゴ後の位置同期と未HPがある場合の同期
        ContinueSyncWait = 115, // backgroundに入った場合データが届かないのでComp後同期
        ContinueLose = 116,     // 次のシーンをスルーする為のStatus
        TurnProcWait = 117,     // ターン毎の処理待ち
        TurnProcDone = 118,     // ターン毎の処理待ち終了
        EnemyAttackStartWait = 119, // 接続後初回の敵の攻撃に開始通知
        EnemyAttackStart = 120, // 敵の攻撃通知時の位置情報
        EnemyAttackEndWait = 121, // 通常乗り物の到達待ち
        EnemyAttackEnd = 122, // 通常乗り物の到達予約
    }

    // 多人数状態
    private Status multiStatus = Status.Wait;

    /// <summary>
    /// Every Start* call that passes its checks sets this false; Clear and InitVarbs leave it as it
    /// is.
    /// </summary>
    private bool isWaiting = false;
    /// <summary>
    /// Taken from StartBattleSync's player argument and reset to false by InitVarbs.
    /// </summary>
    private bool isPlayer = false;

    /// <summary>
    /// InitVarbs gives this a fresh empty instance rather than null, so it is non-null after Clear
    /// until StartBattleSync stores the caller's object.
    /// </summary>
    private MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> sendSyncData;
    /// <summary>
    /// This and the other send fields are null after InitVarbs and are filled by their Start*
    /// method: touch by StartBattleSendTouch, menchi by StartMenchiBeam, tanka by StartTankaBattle,
    /// continue by StartContinueSync.
    /// </summary>
    private MultiplayBattlePlayerTouchData sendTouchData;
    private MultiplayMenchiBeamData sendMenchiTapData;
    private MultiplayTankaData sendTankaData;
    private MultiplayContinueData sendContinueData;

    /// <summary>
    /// One list per phase the host waits on. Each entry records one player reporting for that
    /// phase; IsWaitFlags compares the count against the number of connected players. Entries are
    /// only removed by Clear.
    /// </summary>
    private List<bool> allSyncBeginWait = new List<bool>();
    private List<bool> allContinueSyncBeginWait = new List<bool>();
    private List<bool> allContinueSyncWait = new List<bool>();
    /// <summary>
    /// allSyncWait, allTouchStateChangeWait, allContinueSyncWait and allEnemySyncWait get entries
    /// only through their AddAll* setters; no Start* method here adds the host's own entry to them.
    /// </summary>
    private List<bool> allSyncWait = new List<bool>();
    private List<bool> allTouchStateChangeWait = new List<bool>();
    /// <summary>
    /// allStopWait is filled by StartBattleStopWait without any status change, unlike the other
    /// lists whose Start* method also moves the status.
    /// </summary>
    private List<bool> allStopWait = new List<bool>();
    private List<bool> allEnemySyncWait = new List<bool>();
    private List<bool> allMenchiWait = new List<bool>();
    private List<bool> allTankaWait = new List<bool>();
    private List<bool> allTurnProcWait = new List<bool>();
    private List<bool> allEnemyAttackWait = new List<bool>();
    private List<bool> allEnemyAttackEndWait = new List<bool>();

    /// <summary>
    /// マルチプレイの状態。
    /// </summary>
    public Status MultiStatus
    {
        get
        {
            return this.multiStatus;
        }
    }
    /// <summary>
    /// ウェイト中状態
    /// </summary>
    public bool IsWaiting
    {
        get
        {
            return this.isWaiting;
        }
    }
    /// <summary>
    /// 全プレイヤーが戦闘準備
    /// OK状態になるのを待つ
    /// </summary>
    public bool AddAllSyncBeginWait
    {
        set
        {
            // The value passed is appended as is, but IsWaitFlags reads only the list's Count, so
            // setting false still counts as one report.
            this.allSyncBeginWait.Add(value);
        }
    }
    /// <summary>
    /// 全プレイヤーが続きから戦闘準備
    /// OK状態になるのを待つ
    /// </summary>
    public bool AddAllContinueSyncBeginWait
    {
        set
        {
            this.allContinueSyncBeginWait.Add(value);
        }
    }
    /// <summary>
    /// 全プレイヤーが続きから戦闘OK状態になるのを待つ
    /// </summary>
    public bool AddAllContinueSyncWait
    {
        set
        {
            this.allContinueSyncWait.Add(value);
        }
    }
    
    /// <summary>
    /// 全プレイヤーが読み込みＯＫ状態になるのを待つ
    /// </summary>
    public bool AddAllSyncWait
    {
        set
        {
            this.allSyncWait.Add(value);
        }
    }

    /// <summary>
    /// 全プレイヤーがタッチ状態を正常返答するのを待つ
    /// </summary>
    public bool AddAllTouchStateChangeWait
    {
        set
        {
            this.allTouchStateChangeWait.Add(value);
        }
    }
    /// <summary>
    /// 全プレイヤーがストップ状態になるのを待つ
    /// </summary>
    public bool AddAllStopWait
    {
        set
        {
            this.allStopWait.Add(value);
        }
    }
    /// <summary>
    /// 全プレイヤーが読み込みＯＫ状態になるのを待つ
    /// </summary>
    public bool AddAllEnemySyncWait
    {
        set
        {
            this.allEnemySyncWait.Add(value);
        }
    }

    public bool AddAllMenchiWait
    {
        set
        {
            this.allMenchiWait.Add(value);
        }
    }

    public bool AddAllTankaWait
    {
        set
        {
            this.allTankaWait.Add(value);
        }
    }
    public bool AddAllTurnProcWait
    {
        set
        {
            this.allTurnProcWait.Add(value);
        }
    }
    public bool AddAllEnemyAttackWait
    {
        set
        {
            this.allEnemyAttackWait.Add(value);
        }
    }
    public bool AddAllEnemyAttackEndWait
    {
        set
        {
            this.allEnemyAttackEndWait.Add(value);
        }
    }

    /// <summary>
    /// 戦闘中かを返す
    /// </summary>
    public bool IsBattle
    {
        get
        {
            // Because battle statuses are numbered from 100, this is true for BattleStart through
            // EnemyAttackEnd and false for Disconnect, Wait, Connect and SendUserData.
            return this.multiStatus >= Status.BattleStart;
        }
    }
    /// <summary>
    /// 戦闘同期中かを返す
    /// </summary>
    public bool IsBattleSync
    {
        get
        {
            return this.multiStatus == Status.BattleSync;
        }
    }
    /// <summary>
    /// comp後戦闘同期中かを返す
    /// </summary>
    public bool IsContinueSync
    {
        get
        {
            return this.multiStatus == Status.ContinueSync;
        }
    }
    /// <summary>
    /// 全員状態送信完了したかを返す
    /// </summary>
    public bool IsBattleSyncEnd
    {
        get
        {
            // True only while the status is still BattleSendTouch, that is after
            // StartBattleSendTouch and before another Start* moves it on.
            return this.multiStatus == Status.BattleSendTouch;
        }
    }
    /// <summary>
    /// 全員停止したかを返す
    /// </summary>
    public bool IsBattleStop
    {
        get
        {
            // Needs the status to be BattleStop; StartBattleStopWait adds a report but does not
            // set this status.
            return this.multiStatus == Status.BattleStop;
        }
    }

    public bool IsMenchiBeamWaitEnd
    {
        get
        {
            // Checks for the TankaBattle status, which only StartTankaBattle sets.
            return this.multiStatus == Status.TankaBattle;
        }
    }

    public bool IsTankaBattleWaitEnd
    {
        get
        {
            // Compares against BattleStopWait, the same status read by IsTurnProcSyncEnd,
            // IsEnemyAttackSyncEnd and IsEnemyAttackEndSyncEnd, so all four turn true and false
            // together.
            return this.multiStatus == Status.BattleStopWait;
        }
    }
    /// <summary>
    /// 全員comp後からの戦闘同期が終わったかの確認
    /// </summary>
    public bool IsContinueLose
    {
        get
        {
            // True only when the status is ContinueLose.
            return this.multiStatus == Status.ContinueLose;
        }
    }
    /// <summary>
    /// ターン終了時の処理が終わったかの確認
    /// </summary>
    public bool IsTurnProcSyncEnd
    {
        get
        {
            return this.multiStatus == Status.BattleStopWait;
        }
    }
    /// <summary>
    /// 敵の攻撃状態が終わったかの確認
    /// </summary>
    public bool IsEnemyAttackSyncEnd
    {
        get
        {
            return this.multiStatus == Status.BattleStopWait;
        }
    }
    /// <summary>
    /// 敵の攻撃状態が終わったかの確認
    /// </summary>
    public bool IsEnemyAttackEndSyncEnd
    {
        get
        {
            return this.multiStatus == Status.BattleStopWait;
        }
    }

    /// <summary>
    /// 各種変数の初期化
    /// </summary>
    public void InitVarbs()
    {
        this.isPlayer = false;

        // A new empty sync object instead of null, so readers of sendSyncData need no null check
        // after a reset.
        this.sendSyncData = new MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData>();
        this.sendTouchData = null;
        this.sendMenchiTapData = null;
        this.sendTankaData = null;
        this.sendContinueData = null;
    }

    /// <summary>
    /// クリア
    /// </summary>
    public void Clear()
    {
        // The status is reset before InitVarbs, and the wait lists are emptied.
        this.multiStatus = Status.Wait;
        this.allSyncBeginWait.Clear();
        this.allContinueSyncBeginWait.Clear();
        this.allContinueSyncWait.Clear();
        this.allSyncWait.Clear();
        this.allTouchStateChangeWait.Clear();
        this.allStopWait.Clear();
        this.allEnemySyncWait.Clear();
        this.allMenchiWait.Clear();
        this.allTankaWait.Clear();
        this.allTurnProcWait.Clear();
        this.allEnemyAttackWait.Clear();
        this.allEnemyAttackEndWait.Clear();

        // Runs after the lists are emptied; it resets isPlayer and the send data but leaves the
        // status just set and isWaiting unchanged.
        this.InitVarbs();
    }

    /// <summary>
    /// 接続開始
    /// </summary>
    public void StartConnect()
    {
        // The opening connect is the one step that needs the connector to report not connected;
        // every later Start* needs IsConnected true.
        if (Toolbox.BlueToothConnector.IsConnected == false)
        {
            // Accepted only from Wait, the initial value and the one Clear restores; once the
            // status is Connect, repeat calls do nothing.
            if (this.multiStatus == Status.Wait)
            {
                this.multiStatus = Status.Connect;
                this.isWaiting = false;
            }
        }
    }

    /// <summary>
    /// 戦闘可能状態にする命令を送信する
    /// </summary>
    public void StartBattleStart()
    {
        if (Toolbox.BlueToothConnector.IsConnected)
        {
            // StartBattleStart and StartSendUserData both need Connect, so whichever runs first
            // moves the status and the other is then ignored until Clear.
            if (this.multiStatus == Status.Connect)
            {
                this.multiStatus = Status.BattleStart;
                this.isWaiting = false;
            }
        }
    }

    /// <summary>
    /// ユーザーデータ送信開始
    /// </summary>
    public void StartSendUserData()
    {
        if (Toolbox.BlueToothConnector.IsConnected)
        {
            if (this.multiStatus == Status.Connect)
            {
                this.multiStatus = Status.SendUserData;
                this.isWaiting = false;
            }
        }
    }

    /// <summary>
    /// 再開後同期開始
    /// </summary>
    public void StartBattleSyncBeginWait()
    {
        if (Toolbox.BlueToothConnector.IsConnected)
        {
            // Battle-phase guard: any status from BattleStart up is accepted, so battle phases can
            // be entered in any order and entered again.
            if (this.multiStatus >= Status.BattleStart)
            {
                // The host counts itself before other players' reports arrive through
                // AddAllSyncBeginWait; calling this twice adds two host entries.
                this.allSyncBeginWait.Add(true);
                this.multiStatus = Status.BattleSyncBeginWait;
                this.isWaiting = false;
            }
        }
    }
    /// <summary>
    /// 再開後同期開始
    /// </summary>
    public void StartContinueSyncBeginWait()
    {
        if (Toolbox.BlueToothConnector.IsConnected)
        {
            if (this.multiStatus >= Status.BattleStart)
            {
                this.allContinueSyncBeginWait.Add(true);
                this.multiStatus = Status.ContinueSyncBeginWait;
                this.isWaiting = false;
            }
        }
    }
    /// <summary>
    /// ターン開始前の全端末の処理終了判定開始
    /// </summary>
    public void StartTurnProcWait()
    {
        if (Toolbox.BlueToothConnector.IsConnected)
        {
            if (this.multiStatus >= Status.BattleStart)
            {
                this.allTurnProcWait.Add(true);
                // Example with three connected players: this call gives allTurnProcWait one entry,
                // and two AddAllTurnProcWait reports bring it to three, which matches the
                // connected count in IsWaitFlags.
                this.multiStatus = Status.TurnProcWait;
                this.isWaiting = false;
            }
        }
    }
    /// <summary>
    /// 敵の攻撃までの処理開始
    /// </summary>
    public void StartEnemyAttackWait()
    {
        if (Toolbox.BlueToothConnector.IsConnected)
        {
            if (this.multiStatus >= Status.BattleStart)
            {
                this.allEnemyAttackWait.Add(true);
                this.multiStatus = Status.EnemyAttackStartWait;
                this.isWaiting = false;
            }
        }
    }
    /// <summary>
    /// 敵の攻撃終了までの処理開始
    /// </summary>
    public void StartEnemyAttackEndWait()
    {
        if (Toolbox.BlueToothConnector.IsConnected)
        {
            if (this.multiStatus >= Status.BattleStart)
            {
                this.allEnemyAttackEndWait.Add(true);
                this.multiStatus = Status.EnemyAttackEndWait;
                this.isWaiting = false;
            }
        }
    }
    /// <summary>
    /// 戦闘中の同期状態
    /// </summary>
    public void StartBattleSync(MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> syncData, bool player)
    {
        if (Toolbox.BlueToothConnector.IsConnected)
        {
            if (this.multiStatus >= Status.BattleStart)
            {
                // The host state keeps the caller's sync object itself, and the player flag that
                // goes with it.
                this.isPlayer = player;
                this.sendSyncData = syncData;
                this.multiStatus = Status.BattleSync;
                this.isWaiting = false;
            }
        }
    }
    /// <summary>
    /// バトルシーン後の同期状態
    /// </summary>
    /// <param name="contiData"></param>
    public void StartContinueSync(MultiplayContinueData contiData)
    {
        if (Toolbox.BlueToothConnector.IsConnected)
        {
            if (this.multiStatus >= Status.BattleStart)
            {
                this.sendContinueData = contiData;
                this.multiStatus = Status.ContinueSync;
                this.isWaiting = false;

                // Update runs at once inside this call, not only on the next frame through the
                // state manager's ServerUpdate.
                this.Update();
            }
        }
    }
    /// <summary>
    /// 戦闘中のタップ状態同期
    /// </summary>
    /// <param name="touchData"></param>
    public void StartBattleSendTouch(MultiplayBattlePlayerTouchData touchData)
    {
        if (Toolbox.BlueToothConnector.IsConnected)
        {
            if (this.multiStatus >= Status.BattleStart)
            {
                this.sendTouchData = touchData;
                this.multiStatus = Status.BattleSendTouch;
                this.isWaiting = false;
            }
        }
    }
    /// <summary>
    /// 戦闘中の死亡状態同期
    /// </summary>
    /// <param name="deadChara"></param>
    public void StartDeadFlag(MultiplayDeadFlagData deadChara)
    {
        if (Toolbox.BlueToothConnector.IsConnected)
        {
            if (this.multiStatus >= Status.BattleStart)
            {
                // The dead flag goes straight out through the connector's Command; the status,
                // isWaiting and the wait lists stay as they are.
                Toolbox.BlueToothConnector.Command.SendServerDeadFlag(deadChara);
            }
        }
    }
    /// <summary>
    /// 死亡状態同期待ちを追加する
    /// </summary>
    public void StartBattleStopWait()
    {
        if (Toolbox.BlueToothConnector.IsConnected)
        {
            if (this.multiStatus >= Status.BattleStart)
            {
                // Adds the host's stop report without changing the status.
                this.allStopWait.Add(true);
                this.isWaiting = false;
            }
        }
    }
    /// <summary>
    /// 目千ビーム開始
    /// </summary>
    /// <param name="menchiData"></param>
    public void StartMenchiBeam(MultiplayMenchiBeamData menchiData)
    {
        if (Toolbox.BlueToothConnector.IsConnected)
        {
            if (this.multiStatus >= Status.BattleStart)
            {
                this.sendMenchiTapData = menchiData;
                this.multiStatus = Status.MenchiBeam;
                this.isWaiting = false;
                // As with the continue sync, Update runs at once after the menchi data is stored.
                this.Update();
            }
        }
    }
    /// <summary>
    /// 目千ビーム終了の同期
    /// </summary>
	public void StartMenchiBeamWait()
	{
		if (Toolbox.BlueToothConnector.IsConnected)
		{
			if (this.multiStatus >= Status.BattleStart)
			{
				this.multiStatus = Status.MenchiBeamWait;
				// Here the status is set before the host's entry is added; the other wait starters
				// add first, which makes no difference because nothing reads the list in between.
				this.allMenchiWait.Add(true);
				this.isWaiting = false;
			}
		}
	}
    /// <summary>
    /// 短歌バトル開始
    /// </summary>
    /// <param name="tankaData"></param>
    public void StartTankaBattle(MultiplayTankaData tankaData)
    {
        if (Toolbox.BlueToothConnector.IsConnected)
        {
            if (this.multiStatus >= Status.BattleStart)
            {
                this.sendTankaData = tankaData;
                this.multiStatus = Status.TankaBattle;
                this.isWaiting = false;
            }
        }
    }
    /// <summary>
    /// 短歌バトル時間制限通知
    /// </summary>
	public void StartTankaTimeOver()
	{
		if (Toolbox.BlueToothConnector.IsConnected)
		{
			if (this.multiStatus >= Status.BattleStart)
			{
				// Moves to TankaTimeOver without adding to any wait list or storing data.
				this.multiStatus = Status.TankaTimeOver;
				this.isWaiting = false;
			}
		}
	}
    /// <summary>
    /// 短歌バトル終了後の同期
    /// </summary>
	public void StartTankaBattleWait()
	{
		if (Toolbox.BlueToothConnector.IsConnected)
		{
			if (this.multiStatus >= Status.BattleStart)
			{
				this.multiStatus = Status.TankaBattleWait;
				// Host's own entry in the tanka tally; other players' reports come through
				// AddAllTankaWait.
				this.allTankaWait.Add(true);
				this.isWaiting = false;
			}
		}
	}
  
    /// <summary>
    /// 更新
    /// </summary>
    public void Update()
    {
    }

    /// <summary>
    /// listの値をチェックして全ての端末のフラグが立っているかを確認する
    /// </summary>
    private bool IsWaitFlags(List<bool> boolList)
    {
        // プレイヤーリストを確認
        int connectLength = 0;
        // Counts MatchingPlayers entries whose Connection is set; two entries for the same user
        // both count.
        foreach (var item in Mirabex.Data.Multiplay.MatchingPlayers)
        {
            if (item.Connection)
            {
                connectLength += 1;
            }
        }

        // 接続しているプレイヤーの数と受信して待っている端末が同じなら処理を抜ける。
        if (connectLength == boolList.Count)
        {
            // Example: 3 connected entries and 3 reports give true; 3 connected with 2 reports
            // falls through and, outside the special case below, returns false so waiting goes on.
            return true;
        }

        // 切断済のプレイヤーの数を除外して、同じサイズならtrue
        if (this.multiStatus == Status.BattleSyncBeginWait && connectLength < boolList.Count)
        {
            // ユーザーがキャラ選択に行ってしまった場合もMatchingPlayersの総数が前と同じ値になってしまう
            // 重複しているものを削除してやる
            // どうやっても重複してしまうときは接続が切れたと判断してシーンを開始してしまう
            List<string> distinctList = new List<string>();
            // Fallback used only in BattleSyncBeginWait when there are more reports than connected
            // entries: duplicate user IDs are collapsed before comparing again.
            foreach (var item in Mirabex.Data.Multiplay.MatchingPlayers)
            {
                if (!distinctList.Contains(item.UserId))
                {
                    distinctList.Add(item.UserId);
                }
            }
            if (distinctList.Count < boolList.Count)
            {
                List<string> connectDistinctList = new List<string>();
                foreach (var item in Mirabex.Data.Multiplay.MatchingPlayers)
                {
                    if (!connectDistinctList.Contains(item.UserId) && item.Connection)
                    {
                        connectDistinctList.Add(item.UserId);
                    }
                }
                if (connectDistinctList.Count < boolList.Count)
                {
                    // Example: MatchingPlayers holds A connected, B connected and A not connected,
                    // with 3 reports; connectLength is 2, distinct IDs are A and B (2 < 3),
                    // connected distinct IDs are A and B (2 < 3), so the wait ends with true.
                    return true;
                }
            }
        }

        // Any other mismatch returns false, including more connected players than reports.
        return false;
    }

    /// <summary>
    /// 現在のステータスを取得
    /// </summary>
    /// <returns>現在のステータス</returns>
    public Status GetCurrentStatus()
    {
        // Same value as the MultiStatus property.
        return this.multiStatus;
    }
}
