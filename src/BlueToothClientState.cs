/// <summary>
/// Tracks one Bluetooth multiplayer client's progress as a Status value, a waiting flag, a
/// battle-sync flag and the last payload queued for sending. Each Start method first checks the
/// connector's connection state and the current status, and a call that fails either check changes
/// nothing. Setup goes from Wait to Connect while disconnected, then from SearchEnd to Search or
/// SendUserData; battle methods require BattleWait or higher. The Is properties let other code poll
/// for received sync events, and Clear returns everything to Wait.
/// </summary>
public class BlueToothClientState
{
    public enum Status
    {
        Disconnect         =  0,    // 切断中
        Wait               =  1 ,   // 待機中
        Connect            =  2 ,   // 接続開始
        Search             =  3 ,   // 検索中
        SearchEnd          =  4 ,   // 検索終了
        SendUserData       =  5 ,   // ゲーム開始(ユーザデータ送信)
        
        /// <summary>
        /// Battle states start at 100, and IsBattle and every battle method compare against this
        /// value, so new battle states must be numbered 100 or above and setup states below it.
        /// </summary>
        BattleWait           =  100, // 戦闘同期待ち
        BattleSyncBeginSend  =  101, // 戦闘同期開始
        BattleSyncReceived   =  102, // 戦闘同期受信

        BattleSendTouch      =  103, // タッチ送信

        BattleStop         =  104,   // 時間停止

        MenchiBeam         =  105,   // めんちビーム発射
        MenchiBeamRecieved =  106,   // めんちビーム受け取り

        TankaStart         =  107,   // 短歌戦闘開始
        TnakaEnd           =  108,   // 短歌戦闘終了
        TankaTimeOver      =  109,   // 短歌制限時間終了

        ContinueWait       =  110,   // 継続同期待ち
        ContinueSyncReceived = 111,  // 継続同期受信

        TurnProc               = 112,   // ターン処理
        TurnProcSyncReceived   = 113,   // ターン処理同期

        EnemyAttack            = 114,   // 敵攻撃
        EnemyAttackSyncReceived = 115,  // 敵攻撃同期

        EnemyAttackEnd         = 116,   // 敵攻撃終了
        EnemyAttackEndSyncReceived = 117,// 敵攻撃終了同期
    };

    // サーバ同期待ちタイマー
    public float SearchTimeMin = 3f;
    public float SearchTimeMax = 10f;
    private float timer;

    // マルチプレイの通信状況
    private Status multiStatus = Status.Wait;

    /// <summary>
    /// Cleared by most transitions, but the turn-process and enemy-attack sync received transitions
    /// set it to true.
    /// </summary>
    private bool isWaiting;
    /// <summary>
    /// Kept apart from multiStatus so a received battle sync does not replace the current status;
    /// Clear leaves it unchanged, and only the setter resets it.
    /// </summary>
    private bool battleSyncReceived;

    // 送信用データ
    private MultiplayBattlePlayerTouchData  sendTouchData;
    /// <summary>
    /// Each payload field holds the latest object passed to its Start method until a newer call or
    /// InitVarbs replaces it.
    /// </summary>
    private MultiplayBattleStopData         sendStopData;
    private MultiplayMenchiBeamData         sendMenchiData;
    private MultiplayTankaData              sendTankaData;

    // アクセッサ
    public Status MultiStatus
    {
        get { return multiStatus; }
    }

    public bool IsWaiting
    {
        get { return isWaiting; }
    }

    public bool BattleSyncReceived
    {
        get { return battleSyncReceived; }
        set { battleSyncReceived = value; }
    }

    public bool IsBattle
    {
        // Numeric test: SendUserData (5) gives false, while BattleWait (100) and
        // EnemyAttackEndSyncReceived (117) give true.
        get { return (int)multiStatus >= (int)Status.BattleWait; }
    }

    public bool IsBattleSyncReceived
    {
        get { return battleSyncReceived; }
    }

    /// <summary>
    /// True only while the status is exactly ContinueSyncReceived; the next transition makes it
    /// false, and the sibling properties behave the same way.
    /// </summary>
    public bool IsContinueSyncReceived
    {
        get { return multiStatus == Status.ContinueSyncReceived; }
    }

    public bool IsTurnProcSyncReceived
    {
        get { return multiStatus == Status.TurnProcSyncReceived; }
    }

    public bool IsEnemyAttackSyncReceived
    {
        get { return multiStatus == Status.EnemyAttackSyncReceived; }
    }

    public bool IsEnemyAttackSyncEndReceived
    {
        get { return multiStatus == Status.EnemyAttackEndSyncReceived; }
    }

    public bool IsSearchEnd
    {
        get { return multiStatus == Status.SearchEnd; }
    }

    /// <summary>
    /// Resets the timer and drops queued payloads but leaves the status as it is.
    /// </summary>
    public void InitVarbs()
    {
        timer = 0f;
        sendTouchData     = null;
        sendStopData      = null;
        sendMenchiData    = null;
        sendTankaData     = null;
    }

    /// <summary>
    /// Returns to Wait so StartConnect can run again; isWaiting and battleSyncReceived are not
    /// reset.
    /// </summary>
    public void Clear()
    {
        multiStatus = Status.Wait;
        InitVarbs();
    }

    // ウェイト状態から接続を開始する
    public void StartConnect()
    {
        // The only transition that requires the connector to be disconnected, and it runs only
        // from Wait.
        if( ! Toolbox.BlueToothConnector.IsConnected )
        {
            if( multiStatus == Status.Wait)
            {
                multiStatus = Status.Connect;
                isWaiting = false;
            }
        }
    }

    // 接続完了状態からサーバ検索を開始する
    public void StartSearch()
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            // Requires SearchEnd, the same state StartSendUserData needs, so whichever of the two
            // runs first decides the next step; it also starts the plugin search and restarts the
            // timer.
            if( multiStatus == Status.SearchEnd )
            {
                multiStatus = Status.Search;
                BlueToothPluginBinding.BlueToothSessionSearchStart();

                timer = 0;
                isWaiting = false;
            }
        }
    }

    // サーバマッチング完了状態からユーザデータ送信を開始する
    public void StartSendUserData()
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            if( multiStatus == Status.SearchEnd )
            {
                multiStatus = Status.SendUserData;
                isWaiting = false;
            }
        }
    }

    // 戦闘同期待ち開始
    public void StartBattleWait()
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            // Accepts SearchEnd or any later status, including battle states, so it can also
            // return a battle to BattleWait.
            if( (int)multiStatus >= (int)Status.SearchEnd )
            {
                multiStatus = Status.BattleWait;
                isWaiting = false;
            }
        }
    }

    // 戦闘同期受信
    public void StartSyncReceived()
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            // Only raises the flag; multiStatus is not changed.
            if( (int)multiStatus >= (int)Status.BattleWait )
            {
                battleSyncReceived = true;
                isWaiting = false;
            }
        }
    }

    // 継続同期待ち開始
    public void StartContinueSyncReceived()
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            if( (int)multiStatus >= (int)Status.BattleWait )
            {
                multiStatus = Status.ContinueSyncReceived;
                isWaiting = false;
            }
        }
    }

    // ターンプロセス同期受信
    public void StartTurnProcSyncReceived()
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            if( (int)multiStatus >= (int)Status.BattleWait )
            {
                multiStatus = Status.TurnProcSyncReceived;
                // Unlike the send transitions, the three sync received transitions leave isWaiting
                // true.
                isWaiting = true;
            }
        }
    }

    // 敵攻撃同期受信
    public void StartEnemyAttackSyncReceived()
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            if( (int)multiStatus >= (int)Status.BattleWait )
            {
                multiStatus = Status.EnemyAttackSyncReceived;
                isWaiting = true;
            }
        }
    }

    // 敵攻撃終了同期受信
    public void StartEnemyAttackEndSyncReceived()
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            if( (int)multiStatus >= (int)Status.BattleWait )
            {
                multiStatus = Status.EnemyAttackEndSyncReceived;
                isWaiting = true;
            }
        }
    }

    // 戦闘同期開始送信
    public void StartSyncBeginWait()
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            // Sends the message through the connector's command object without changing any state
            // here; StartSyncWait and StartSyncContinueWait do the same for their messages.
            if( (int)multiStatus >= (int)Status.BattleWait )
            {
                Toolbox.BlueToothConnector.Command.SendClientSyncBeginSend();
            }
        }
    }

    // 戦闘同期送信
    public void StartSyncWait()
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            if( (int)multiStatus >= (int)Status.BattleWait )
            {
                Toolbox.BlueToothConnector.Command.SendClientSyncWaitSend();
            }
        }
    }

    // 継続同期送信
    // スキルターン間の継続の同期通知
    public void StartSyncContinueWait()
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            if( (int)multiStatus >= (int)Status.BattleWait )
            {
                Toolbox.BlueToothConnector.Command.SendClientSyncContinueSend();
            }
        }
    }

    // 戦闘タップデータ送信
    public void StartBattleSendTouch(MultiplayBattlePlayerTouchData touchData)
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            if( (int)multiStatus >= (int)Status.BattleWait )
            {
                // Stores the payload and moves to BattleSendTouch; a later call replaces the
                // stored data.
                sendTouchData = touchData;
                multiStatus = Status.BattleSendTouch;
                isWaiting = false;
            }
        }
    }

    // 時間停止送信
    public void StartBattleStop(MultiplayBattleStopData stopData)
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            if( (int)multiStatus >= (int)Status.BattleWait )
            {
                sendStopData = stopData;
                multiStatus = Status.BattleStop;
                isWaiting = false;
            }
        }
    }

    // めんちビーム発射
    public void StartMenchiBeam(MultiplayMenchiBeamData menchiData)
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            if( (int)multiStatus >= (int)Status.BattleWait )
            {
                sendMenchiData = menchiData;
                multiStatus = Status.MenchiBeam;
                isWaiting = false;
            }
        }
    }

    // 短歌戦闘開始
    public void StartTankaBattle(MultiplayTankaData tankaData)
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            if( (int)multiStatus >= (int)Status.BattleWait )
            {
                sendTankaData = tankaData;
                multiStatus = Status.TankaStart;
                isWaiting = false;
            }
        }
    }

    // 短歌時間切れ
    public void StartTankaTimeOver()
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            if( (int)multiStatus >= (int)Status.BattleWait )
            {
                // Time-over carries no payload, so stored tanka data stays until InitVarbs.
                multiStatus = Status.TankaTimeOver;
                isWaiting = false;
            }
        }
    }

    // ターン処理
    public void StartTurnProc()
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            if( (int)multiStatus >= (int)Status.BattleWait )
            {
                // Battle actions can move between any statuses at or above BattleWait in any
                // order; only the connection and that threshold are checked.
                multiStatus = Status.TurnProc;
                isWaiting = false;
            }
        }
    }

    // 敵攻撃
    public void StartEnemyAttack()
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            if( (int)multiStatus >= (int)Status.BattleWait )
            {
                multiStatus = Status.EnemyAttack;
                isWaiting = false;
            }
        }
    }

    // 敵攻撃終了
    public void StartEnemyAttackEnd()
    {
        if( Toolbox.BlueToothConnector.IsConnected )
        {
            if( (int)multiStatus >= (int)Status.BattleWait )
            {
                multiStatus = Status.EnemyAttackEnd;
                isWaiting = false;
            }
        }
    }

    public void Update()
    {
    }

    // 現在のステータスを取得
    public Status GetCurrentStatus()
    {
        // Returns the same value as MultiStatus.
        return multiStatus;
    }
}
