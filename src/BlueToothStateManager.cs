/*
 * Front end for Bluetooth multiplayer state: game code calls it and it forwards each call to
 * either the host state (BlueToothServerState) or the client state (BlueToothClientState), chosen
 * by the connector's role. StartConnect writes that role to the connector and sets stateFunc,
 * which Unity's per-frame Update runs, to the matching state's Update; IsWaiting and Clear drop
 * stateFunc again. Host-only starters return early on a client and host-only queries return false
 * there; client-only starters return early on a host and client "received" queries return true
 * there, so waiting code written for both roles does not stall. It also keeps the latest payloads
 * passed in for other code to read.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Mirabex;
using static Mirabex.Data;

public class BlueToothStateManager : MonoBehaviour, IManager
{
   
    // アップデートで管理する関数
    private Action stateFunc;

    /// <summary>
    /// These starting instances are replaced in Start by InitVarbs, so anything done to them before
    /// Start is lost.
    /// </summary>
    private BlueToothClientState clientState = new BlueToothClientState();
    private BlueToothServerState serverState = new BlueToothServerState();

    /// <summary>
    /// クライアントの送信データ
    /// </summary>
    public MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> MultiplayBattleSyncData
    {
        // InitVarbs sets an empty instance, so IsPlayerMe can read Player right after Start or
        // Clear; StartBattleSync replaces it with the host's data.
        get;
        set;
    }
    /// <summary>
    /// クライアントのタップデータ
    /// </summary>
    public MultiplayBattlePlayerTouchData MultiplayBattlePlayerTouchData
    {
        get;
        set;
    }
    /// <summary>
    /// クライアントの目千ビームデータ
    /// </summary>
    public MultiplayMenchiBeamData MultiplayMenchiBeamData
    {
        get;
        set;
    }
    /// <summary>
    /// クライアントの短歌バトルデータ
    /// </summary>
    public MultiplayTankaData MultiplayTankaData
    {
        get;
        set;
    }
    /// <summary>
    /// クライアントの死亡フラグデータ
    /// </summary>
    public MultiplayDeadFlagData MultiplayDeadFlagData
    {
        get;
        set;
    }
    /// <summary>
    /// クライアントの戦闘継続データ
    /// </summary>
    public MultiplayContinueData MultiplayContinueData
    {
        get;
        set;
    }
    /// <summary>
    /// Bluetoothで最初にスクロールの移動が開始されたかどうかを判定するフラグ
    /// </summary>
    public bool IsStartMove
    {
        // This class only ever sets it to false: in InitVarbs, StartBattleSync and
        // StartSyncReceived.
        get;
        set;
    }
    /// <summary>
    /// Bluetoothでプレイヤー番可となるMultiPlayerの値が自身の番号か
    /// </summary>
    public bool IsPlayerMe
    {
        get
        {
            // Looks up MultiPlayers at the stored sync data's Player and compares that entry's
            // UserId with the local user's; Player must be a valid index into MultiPlayers.
            return Mirabex.Data.Multiplay.MultiPlayers[this.MultiplayBattleSyncData.Player].UserId == Mirabex.Data.UserStatus.UserId;
        }
    }
    /// <summary>
    /// 戦闘中か
    /// </summary>
    public bool IsBattle
    {
        get
        {
            // Under ConnectType None IsServer is false, so the client state answers.
            if (Toolbox.BlueToothConnector.IsServer)
            {
                return this.serverState.IsBattle;
            }
            else
            {
                return this.clientState.IsBattle;
            }
        }
    }
    public System.Action BattleStartCallback
    {
        // InitVarbs sets this and the two client callbacks to null, so any registration is dropped
        // by Start and by Clear and must be made again afterwards.
        get;
        set;
    }
    public System.Action ClientLobbyStartCallback
    {
        get;
        set;
    }
    public System.Action ClientDisconnectCallback
    {
        get;
        set;
    }

    // Use this for initialization
    private void Start()
    {
        // Registered before the state is built; other code reaches this object through
        // Toolbox.BlueToothStateManager.
        Toolbox.BlueToothStateManager = this;

        this.InitVarbs();
    }

    // Update is called once per frame
    private void Update()
    {
        if (this.stateFunc != null)
        {
            // stateFunc is null before StartConnect and after Clear or a disconnected IsWaiting
            // check, so no state Update runs in those periods.
            this.stateFunc();
        }
    }

    // クライアント更新処理
    private void ClientUpdate()
    {
        // Chosen by StartConnect for any role other than Server.
        this.clientState.Update();
    }

    // サーバー更新処理
    private void ServerUpdate()
    {
        // Chosen by StartConnect only when the connector's role is Server.
        this.serverState.Update();
    }

    /// <summary>
    /// 各種変数初期化
    /// </summary>
    private void InitVarbs()
    {
        // New state objects throw away the host status, the wait tallies and all client state.
        this.clientState = new BlueToothClientState();
        this.serverState = new BlueToothServerState();
        this.IsStartMove = false;

        this.MultiplayBattleSyncData = new MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData>();
        this.MultiplayBattlePlayerTouchData = null;
        this.MultiplayMenchiBeamData = null;
        this.MultiplayTankaData = null;
        this.MultiplayDeadFlagData = null;
        this.MultiplayContinueData = null;

        // Callbacks are cleared along with the data, so every Clear needs a fresh registration.
        this.BattleStartCallback = null;

        this.ClientLobbyStartCallback = null;
        this.ClientDisconnectCallback = null;
    }

    /// <summary>
    /// マルチプレイのステータスをクリア
    /// </summary>
    public void Clear()
    {
        // Both states are cleared and then replaced by new objects in InitVarbs; dropping
        // stateFunc stops per-frame updates until the next StartConnect.
        this.serverState.Clear();
        this.clientState.Clear();
        this.stateFunc = null;

        // クライアントの送信データ
        this.InitVarbs();
    }

    /// <summary>
    /// ウェイト中か
    /// </summary>
    /// <returns>ウェイト中ならTrue</returns>
    public bool IsWaiting()
    {
        // The connected check comes first; when it fails neither state is consulted.
        if (Toolbox.BlueToothConnector.IsConnected)
        {
            if (Toolbox.BlueToothConnector.IsServer)
            {
                return this.serverState.IsWaiting;
            }
            else
            {
                return this.clientState.IsWaiting;
            }
        }
        else
        {
            // Side effect of a check: once the connector reports no connection, per-frame state
            // updates stop and resume only after StartConnect.
            this.stateFunc = null;
            return false;
        }
    }

    /// <summary>
    /// 戦闘可能な状態にしたら呼ぶ
    /// </summary>
    /// <param name="connectType"></param>
    public void StartConnect(BlueToothConnector.ConnectTypes connectType)
    {
        // The role is written to the connector first because the IsServer test below, and every
        // role guard in this class, read it back from there.
        Toolbox.BlueToothConnector.ConnectType = connectType;

        if (Toolbox.BlueToothConnector.IsServer)
        {
            this.stateFunc = this.ServerUpdate;
            this.serverState.StartConnect();
        }
        else
        {
            // Any role other than Server, None included, takes the client path.
            this.stateFunc = this.ClientUpdate;
            this.clientState.StartConnect();
        }
    }

    /// <summary>
    /// Lobbyシーンからの開始処理
    /// </summary>
    public void StartBattleStart()
    {
        // Host-only methods test IsClient rather than IsServer, so with ConnectType None they
        // still run; the same guard is repeated in each host-only method below.
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        this.serverState.StartBattleStart();
    }

    /// <summary>
    /// 再開後同期待ち開始
    /// </summary>
    public void StartBattleSyncBeginWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        // The host counts itself here, so for N connected players N−1 AddAllSyncBeginWait calls
        // complete the tally.
        this.serverState.StartBattleSyncBeginWait();
    }
    /// <summary>
    /// 再開後同期待ち開始
    /// </summary>
    public void StartContinueSyncBeginWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        this.serverState.StartContinueSyncBeginWait();
    }

    /// <summary>
    /// ターン毎の処理終了判定を追加
    /// </summary>
    public void AddAllTurnProcWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        // Each call appends one entry to the host's turn-process tally, counting as one more
        // player report.
        this.serverState.AddAllTurnProcWait = true;
    }

    /// <summary>
    /// ターン毎の処理終了判定を開始
    /// </summary>
    public void StartTurnProcWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        // Moves the host to TurnProcWait and adds the host's own entry; reports from other players
        // come through AddAllTurnProcWait.
        this.serverState.StartTurnProcWait();
    }
    /// <summary>
    /// 敵の攻撃までの処理終了判定を追加
    /// </summary>
    public void AddAllEnemyAttackWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        this.serverState.AddAllEnemyAttackWait = true;
    }

    /// <summary>
    /// 敵の攻撃までの処理終了判定を開始
    /// </summary>
    public void StartEnemyAttackWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        this.serverState.StartEnemyAttackWait();
    }
    /// <summary>
    /// 敵の攻撃終了までの処理終了判定を追加
    /// </summary>
    public void AddAllEnemyAttackEndWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        this.serverState.AddAllEnemyAttackEndWait = true;
    }

    /// <summary>
    /// 敵の攻撃終了までの処理終了判定を開始
    /// </summary>
    public void StartEnemyAttackEndWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        this.serverState.StartEnemyAttackEndWait();
    }

    /// <summary>
    /// 戦闘中の状態同期処理をしているか
    /// インターナル専用。クライアントなら必ずfalse。
    /// </summary>
    /// <returns></returns>
    public bool IsBattleSync()
    {
        
        // On a client the answer is always false, so client code does not see host sync states.
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return false;
        }

        // True only while the host status is exactly BattleSync; any later Start* moves it off.
        return this.serverState.IsBattleSync;
    }
    /// <summary>
    /// 戦闘中の状態同期処理をしているか
    /// インターナル専用。クライアントなら必ずfalse。
    /// </summary>
    /// <returns></returns>
    public bool IsContinueSync()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return false;
        }

        return this.serverState.IsContinueSync;
    }
    /// <summary>
    /// バトル以降に全員の同期が終わったか
    /// </summary>
    /// <returns></returns>
    public bool IsContinueLose()
    {
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return false;
        }

        return this.serverState.IsContinueLose;
    }

    /// <summary>
    /// ターン毎の処理終了判定をしているか
    /// </summary>
    /// <returns></returns>
    public bool IsBattleSyncEnd()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return false;
        }

        // True while the host status is BattleSendTouch.
        return this.serverState.IsBattleSyncEnd;
    }

    /// <summary>
    /// ターン毎の処理終了判定をしているか
    /// </summary>
    /// <returns></returns>
    public bool IsTurnProcSyncEnd()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return false;
        }

        // Reads IsTurnProcSyncEnd, which checks for BattleStopWait; the two enemy-attack queries
        // below read the same status.
        return this.serverState.IsTurnProcSyncEnd;
    }
    /// <summary>
    /// 敵の攻撃までの処理終了判定をしているか
    /// </summary>
    /// <returns></returns>
    public bool IsEnemyAttackSyncEnd()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return false;
        }

        return this.serverState.IsEnemyAttackSyncEnd;
    }
    /// <summary>
    /// 敵の攻撃終了までの処理終了判定をしているか
    /// </summary>
    /// <returns></returns>
    public bool IsEnemyAttackEndSyncEnd()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return false;
        }

        return this.serverState.IsEnemyAttackEndSyncEnd;
    }

    /// <summary>
    /// 戦闘中の状態を同期する
    /// </summary>
    /// <param name="gameData"></param>
    /// <param name="player"></param>
    public void StartBattleSync(MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> gameData, bool player)
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        // The host state can ignore the call (not connected or status below BattleStart), but the
        // copy below is stored either way.
        this.serverState.StartBattleSync(gameData, player);

        // Kept here so IsPlayerMe and other readers see the latest sync data.
        this.MultiplayBattleSyncData = gameData;

        // isStartMoveをfalseにする
        this.IsStartMove = false;
    }

    /// <summary>
    /// 戦闘後の状態を同期する
    /// </summary>
    /// <param name="contiData"></param>
    public void StartContinueDataSend(MultiplayContinueData contiData)
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        // StartContinueSync runs the host state's Update immediately, before the data is stored
        // here.
        this.serverState.StartContinueSync(contiData);

        this.MultiplayContinueData = contiData;
    }
    /// <summary>
    /// 再開後同期開始の確認作業を追加する
    /// </summary>
    public void AddAllSyncBeginWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        // Adds one report to the host's sync-begin tally; the value written is ignored and only
        // the count matters.
        this.serverState.AddAllSyncBeginWait = true;
    }

    /// <summary>
    /// comp後再開開始の確認作業を追加する
    /// </summary>
    public void AddAllContinueSyncBeginWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        this.serverState.AddAllContinueSyncBeginWait = true;
    }
    /// <summary>
    /// comp後の順位同期終了確認作業を追加する
    /// </summary>
    public void AddAllContinueLoseSyncWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        // Despite the method name, this feeds the continue-sync tally.
        this.serverState.AddAllContinueSyncWait = true;
    }

    /// <summary>
    /// 戦闘開始同期の確認作業を追加する
    /// </summary>
    public void AddAllSyncWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        this.serverState.AddAllSyncWait = true;
    }

    /// <summary>
    /// タッチ状態の確認作業を追加する
    /// </summary>
    public void AddAllTouchStateChangeWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        this.serverState.AddAllTouchStateChangeWait = true;
    }

    /// <summary>
    /// 停止状態の確認作業を追加する
    /// </summary>
    public void AddAllStopWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        // Adds a report to the stop tally; StartBattleStopWait adds the host's own entry.
        this.serverState.AddAllStopWait = true;
    }

    /// <summary>
    /// 停止状態の確認作業を開始する
    /// </summary>
    public void StartBattleStopWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        this.serverState.StartBattleStopWait();
    }

	/// <summary>
	/// タッチ状態送信
	/// </summary>
	/// <param name="touchData"></param>
	public void StartServerBattleSendTouch(MultiplayBattlePlayerTouchData touchData)
	{
		// クライアントなら戻る。
		if (Toolbox.BlueToothConnector.IsClient)
		{
			return;
		}

		// Moves the host to BattleSendTouch and stores the touch data there; nothing is kept in
		// MultiplayBattlePlayerTouchData.
		this.serverState.StartBattleSendTouch(touchData);
	}

    /// <summary>
    /// 戦闘中の死亡状態を同期する
    /// </summary>
    /// <param name="deadCharacter"></param>
    public void StartDeadFlag(MultiplayDeadFlagData deadCharacter)
    {
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        // The host state sends the dead-flag data right away through the connector's Command, with
        // no status change.
        this.serverState.StartDeadFlag(deadCharacter);

        // Stored here even if the host state skipped the send because it was not connected or not
        // in battle.
        this.MultiplayDeadFlagData = deadCharacter;
    }

    /// <summary>
    /// 全プレイヤーが死亡通知完了しているかどうかを確認する
    /// </summary>
    /// <returns></returns>
    public bool IsAllMoveStop()
    {
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return false;
        }

        // True only when the host status is BattleStop; StartBattleStopWait adds a report but does
        // not set that status.
        return this.serverState.IsBattleStop;
    }

    /// <summary>
    /// 目千ビーム実行開始
    /// </summary>
    /// <param name="menchiData"></param>
    public void StartServerMenchiBeam(MultiplayMenchiBeamData menchiData)
    {
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        // StartMenchiBeam runs the host state's Update in the same call.
        this.serverState.StartMenchiBeam(menchiData);

        this.MultiplayMenchiBeamData = menchiData;
    }

    /// <summary>
    /// 目千ビーム終了待ち設定
    /// </summary>
    public void AddAllMenchiBeamWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        this.serverState.AddAllMenchiWait = true;
    }

    /// <summary>
    /// 目千ビーム終了待ち開始
    /// </summary>
    public void StartServerMenchiBeamWait()
    {
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        // Moves the host to MenchiBeamWait and adds the host's own entry to the menchi tally.
        this.serverState.StartMenchiBeamWait();
    }

    /// <summary>
    /// 目千ビーム終了したかを確認する
    /// </summary>
    /// <returns></returns>
    public bool IsAllMenchiBeamWait()
    {
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return false;
        }

        // Reads IsMenchiBeamWaitEnd, which checks for the TankaBattle status.
        return this.serverState.IsMenchiBeamWaitEnd;
    }

    /// <summary>
    /// 短歌バトル開始
    /// </summary>
    /// <param name="tankaData"></param>
    public void StartServerTankaBattle(MultiplayTankaData tankaData)
    {
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        this.serverState.StartTankaBattle(tankaData);

        // Kept for readers of MultiplayTankaData; the host state keeps its own reference too.
        this.MultiplayTankaData = tankaData;
    }

    /// <summary>
    /// 短歌バトル終了待ち設定
    /// </summary>
    public void AddAllTankaBattleWait()
    {
        // クライアントなら戻る。
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        this.serverState.AddAllTankaWait = true;
    }

    /// <summary>
    /// 短歌バトル終了待ち開始
    /// </summary>
    public void StartServerTankaBattleWait()
    {
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        // Moves the host to TankaBattleWait and adds the host's own entry to the tanka tally.
        this.serverState.StartTankaBattleWait();
    }

    /// <summary>
    /// 短歌バトル終了したかを確認する
    /// </summary>
    /// <returns></returns>
    public bool IsAllTankaBattleWait()
    {
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return false;
        }

        // Reads IsTankaBattleWaitEnd, which checks for the BattleStopWait status.
        return this.serverState.IsTankaBattleWaitEnd;
    }

    /// <summary>
    /// 短歌バトル接続タイムオーバー
    /// </summary>
    public void StartServerTankaTimeOver()
    {
        if (Toolbox.BlueToothConnector.IsClient)
        {
            return;
        }

        // Moves the host to TankaTimeOver without changing any tally.
        this.serverState.StartTankaTimeOver();
    }

    /// <summary>
    /// サーバー検索開始
    /// </summary>
    public void StartServerSearch()
    {
        // サーバーの場合は戻る。
        if (Toolbox.BlueToothConnector.IsServer)
        {
            // Client-only methods test IsServer, so under ConnectType None they run as well; the
            // same guard repeats in each client-only method below.
            return;
        }

        this.clientState.StartSearch();
    }

    /// <summary>
    /// サーバー検索が終了したかどうか
    /// </summary>
    /// <returns>見つけるか、タイムオーバーしたらTrue</returns>
    public bool IsServerSearchEnd()
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            // On a host the search is reported as not finished.
            return false;
        }

        return this.clientState.IsSearchEnd;
    }

    /// <summary>
    /// ユーザーデータ送信開始
    /// </summary>
    public void StartSendUserData()
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        this.clientState.StartSendUserData();
    }

    /// <summary>
    /// バトル開始待ち開始
    /// </summary>
    public void StartBattleWait()
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        this.clientState.StartBattleWait();
    }

    public void StartSyncBeginWait()
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        this.clientState.StartSyncBeginWait();
    }
    public void StartSyncContinueWait()
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        this.clientState.StartSyncContinueWait();
    }
    /// <summary>
    /// 戦闘中の状態同期待ち開始
    /// </summary>
    public void StartSyncWait()
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        this.clientState.StartSyncWait();
    }

    /// <summary>
    /// 戦闘中のタッチ状態を同期する
    /// </summary>
    /// <param name="touchData"></param>
    public void StartBattleSendTouch(MultiplayBattlePlayerTouchData touchData)
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        this.clientState.StartBattleSendTouch(touchData);
    }

    /// <summary>
    /// サーバーから受信した目千ビーム状態送信を実行する。
    /// </summary>
    /// <param name="memchibeamData"></param>
    public void StartClientMenchiBeam(MultiplayMenchiBeamData memchibeamData)
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        this.clientState.StartMenchiBeam(memchibeamData);

        // Stored after forwarding to the client state, whatever that call does with it.
        this.MultiplayMenchiBeamData = memchibeamData;
    }

    /// <summary>
    /// 短歌バトル情報送信
    /// </summary>
    /// <param name="tankaData"></param>
    public void StartClientTankaBattle(MultiplayTankaData tankaData)
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        // Unlike the host path, the tanka data is not stored in MultiplayTankaData here.
        this.clientState.StartTankaBattle(tankaData);
    }

    /// <summary>
    /// サーバーから受信した初回の配置情報を受信した
    /// </summary>
    public void StartSyncReceived()
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        this.clientState.StartSyncReceived();

        // サーバーからBlueToothで送られて来た情報をもとにスクロール移動の開始位置を決めるフラグの初期化
        this.IsStartMove = false;
    }

    /// <summary>
    /// サーバーから受信したComp後の配置情報を受信した
    /// </summary>
    public void StartContinueSyncReceived()
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        this.clientState.StartContinueSyncReceived();
    }

    /// <summary>
    /// サーバーにターン終了通知が届いているかを確認する
    /// </summary>
    public void StartTurnProcSyncReceived()
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        this.clientState.StartTurnProcSyncReceived();
    }
    /// <summary>
    /// サーバーから受信した敵の攻撃開始を受信した
    /// </summary>
    public void StartEnemyAttackSyncReceived()
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        this.clientState.StartEnemyAttackSyncReceived();
    }
    /// <summary>
    /// サーバーから受信した敵の攻撃終了を受信した
    /// </summary>
    public void StartEnemyAttackEndSyncReceived()
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        this.clientState.StartEnemyAttackEndSyncReceived();
    }
    /// <summary>
    /// 自プレイヤーの配置同期処理が完了しているか
    /// </summary>
    public bool IsBattleSyncReceived()
    {
        // サーバーならば常にtrueを返す
        if (Toolbox.BlueToothConnector.IsServer)
        {
            // A host has no placement to receive, so it reports done and shared waiting code moves
            // on.
            return true;
        }

        return this.clientState.IsBattleSyncReceived;
    }
    /// <summary>
    /// 自プレイヤーの配置同期処理が完了しているか
    /// </summary>
    public bool IsContinueSyncReceived()
    {
        // サーバーならば常にtrueを返す
        if (Toolbox.BlueToothConnector.IsServer)
        {
            // Host reports done, as for the other received checks.
            return true;
        }

        return this.clientState.IsContinueSyncReceived;
    }

    /// <summary>
    /// 自プレイヤーの処理が完了しているか
    /// </summary>
    public bool IsTurnProcSyncReceived()
    {
        // サーバーならば常にtrueを返す
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return true;
        }

        return this.clientState.IsTurnProcSyncReceived;
    }
    /// <summary>
    /// 自プレイヤーの敵の攻撃処理が完了しているか
    /// </summary>
    public bool IsEnemyAttackSyncReceived()
    {
        // サーバーならば常にtrueを返す
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return true;
        }

        return this.clientState.IsEnemyAttackSyncReceived;
    }
    /// <summary>
    /// 自プレイヤーの敵の攻撃終了処理が完了しているか
    /// </summary>
    public bool IsEnemyAttackEndSyncReceived()
    {
        // サーバーならば常にtrueを返す
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return true;
        }

        // Reads the client's IsEnemyAttackSyncEndReceived flag.
        return this.clientState.IsEnemyAttackSyncEndReceived;
    }

	/// <summary>
    /// 戦闘中のタッチ状態を同期する
    /// </summary>
    /// <param name="touchData"></param>
    public void StartClientBattleSendTouch(MultiplayBattlePlayerTouchData touchData)
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        // Same forwarding as StartBattleSendTouch, under a client-specific name.
        this.clientState.StartBattleSendTouch(touchData);
    }

    /// <summary>
    /// 停止状態を送信する
    /// </summary>
    public void StartBattleStop(MultiplayBattleStopData stopData)
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        // Only the client forwards stop data; the host tracks stopping through the stop tally
        // instead.
        this.clientState.StartBattleStop(stopData);
    }

    /// <summary>
    /// 接続経過で敵の攻撃開始
    /// </summary>
    public void StartEnemyAttack()
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        this.clientState.StartEnemyAttack();
    }
    /// <summary>
    /// 接続経過で敵の攻撃終了
    /// </summary>
    public void StartEnemyAttackEnd()
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        this.clientState.StartEnemyAttackEnd();
    }

    /// <summary>
    /// タイムオーバー送信
    /// </summary>
    public void StartClientTankaTimeOver()
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        this.clientState.StartTankaTimeOver();
    }
    /// <summary>
    /// ターン処理待ち開始
    /// </summary>
    public void StartClientTurnProc()
    {
        if (Toolbox.BlueToothConnector.IsServer)
        {
            return;
        }

        this.clientState.StartTurnProc();
    }

    /// <summary>
    /// サーバーの現在のステータスを取得
    /// </summary>
    /// <returns>サーバーの現在のステータス</returns>
    public BlueToothServerState.Status GetServerStatus()
    {
        // No role check: on a client this returns the untouched host state's status, which is Wait
        // after InitVarbs.
        return this.serverState.GetCurrentStatus();
    }

    /// <summary>
    /// クライアントの現在のステータスを取得
    /// </summary>
    /// <returns>クライアントの現在のステータス</returns>
    public BlueToothClientState.Status GetClientStatus()
    {
        // No role check either; on a host it returns the unused client state's status.
        return this.clientState.GetCurrentStatus();
    }

    /// <summary>
    /// 戦闘同期フラグのクリア
    /// </summary>
    public void ClearBattleSyncReceived()
    {
        // Clears the client flag whatever the role; on a host it changes only the client state
        // object, which host queries do not read.
        this.clientState.BattleSyncReceived = false;
    }
}
