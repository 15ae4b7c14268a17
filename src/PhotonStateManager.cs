/*
 * Routes Photon multiplayer state work to one of two state objects, the server one or the client
 * one, by checking Toolbox.PhotonConnector on every call. StartConnect chooses which per-frame
 * delegate Update runs, and that delegate ticks the chosen state object once per frame.
 * Server-side methods return early on a client, and their queries return false there. Client-side
 * methods return early on the server, and their "received" queries return true there. Some start
 * methods also keep the payload they were given in public properties, and Clear resets both state
 * objects, these properties and the callbacks.
 */
using static Mirabex.Data;
using UnityEngine;


public class PhotonStateManager : MonoBehaviour, IManager
{
    /// <summary>
    /// Per-frame handler chosen by StartConnect (ClientUpdate or ServerUpdate); Update skips it
    /// while null, and Clear and a disconnected IsWaiting call set it back to null, which stops the
    /// ticking until StartConnect runs again.
    /// </summary>
    private delegate void StateFunc();
    private StateFunc stateFunc;
    /// <summary>
    /// These initial instances are replaced by InitVarbs when Start runs, so only the ones created
    /// there onward are used for the component's lifetime.
    /// </summary>
    private PhotonClientState clientState = new PhotonClientState();
    private PhotonServerState serverState = new PhotonServerState();

    public System.Action BattleStartCallback { get; set; }
    public System.Action ClientLobbyStartCallback { get; set; }
    public System.Action ClientDisconnectCallback { get; set; }
    /// <summary>
    /// Never left null by InitVarbs (it gets a fresh empty object), and StartBattleSync later swaps
    /// in the server's payload; IsPlayerMe indexes player data through it.
    /// </summary>
    public MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> MultiplayBattleSyncData { get; set; }
    public MultiplayBattlePlayerTouchData MultiplayBattlePlayerTouchData { get; set; }
    public MultiplayMenchiBeamData MultiplayMenchiBeamData { get; set; }
    public MultiplayTankaData MultiplayTankaData { get; set; }
    public MultiplayDeadFlagData MultiplayDeadFlagData { get; set; }
    public MultiplayContinueData MultiplayContinueData { get; set; }
    public bool IsStartMove { get; set; }
    /// <summary>
    /// Uses MultiplayBattleSyncData.Player as the index into NetworkMultiPlay.PlayerCharacters and
    /// compares that entry's UserId with the local UserStatus.UserId.
    /// </summary>
    public bool IsPlayerMe {
        get {
            return NetworkMultiPlay.PlayerCharacters[MultiplayBattleSyncData.Player].UserId == UserStatus.UserId;
        }
    }
    /// <summary>
    /// Any role that is not server, including neither role, reads the client state's flag.
    /// </summary>
    public bool IsBattle {
        get {
            return Toolbox.PhotonConnector.IsServer ? serverState.IsBattle : clientState.IsBattle;
        }
    }

    /// <summary>
    /// Registers this component in Toolbox before resetting, so other managers reach it through
    /// Toolbox.PhotonStateManager.
    /// </summary>
    void Start()
    {
        Toolbox.PhotonStateManager = this;
        InitVarbs();
    }

    void Update()
    {
        if (stateFunc != null) {
            stateFunc();
        }
    }

    void ClientUpdate()
    {
        clientState.Update();
    }

    void ServerUpdate()
    {
        serverState.Update();
    }

    /// <summary>
    /// Builds new state objects without calling Clear on the old ones; Clear does that for the
    /// current role before calling here. All three callbacks are dropped, so subscribers must
    /// assign them again after a Clear.
    /// </summary>
    private void InitVarbs()
    {
        clientState = new PhotonClientState();
        serverState = new PhotonServerState();
        IsStartMove = false;

        MultiplayBattleSyncData = new MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData>();
        MultiplayBattlePlayerTouchData = null;
        MultiplayMenchiBeamData = null;
        MultiplayTankaData = null;
        MultiplayDeadFlagData = null;
        MultiplayContinueData = null;

        BattleStartCallback = null;
        ClientLobbyStartCallback = null;
        ClientDisconnectCallback = null;
    }

    /// <summary>
    /// Only the active role's state is cleared; if the connector reports neither server nor client,
    /// no Clear is called, but InitVarbs still replaces both objects.
    /// </summary>
    public void Clear()
    {
        if (Toolbox.PhotonConnector.IsServer) {
            serverState.Clear();
        } else if (Toolbox.PhotonConnector.IsClient) {
            clientState.Clear();
        }

        stateFunc = null;
        InitVarbs();
    }

    /// <summary>
    /// Besides answering, this has a side effect: when PhotonNetwork is not connected it nulls
    /// stateFunc, so a poll after a disconnect stops per-frame updates and returns false.
    /// </summary>
    public bool IsWaiting()
    {
        if (PhotonNetwork.connected) {
            if (Toolbox.PhotonConnector.IsServer) {
                return serverState.IsWaiting;
            } else {
                return clientState.IsWaiting;
            }
        } else {
            stateFunc = null;
        }
        return false;
    }

    /// <summary>
    /// Anything not marked as server, including no role at all, falls through to the client state.
    /// </summary>
    public void InitPhoton()
    {
        if (Toolbox.PhotonConnector.IsServer) {
            serverState.InitPhoton();
        } else {
            clientState.InitPhoton();
        }
    }

    /// <summary>
    /// Any pending Photon operation is cancelled first. The new connect type is assigned before
    /// IsServer is read. stateFunc is set before the state's StartConnect, so ticking begins on the
    /// next Update after the connect has started.
    /// </summary>
    public void StartConnect(PhotonConnector.ConnectTypes connectType)
    {
        Toolbox.PhotonConnector.PhotonCancel();
        Toolbox.PhotonConnector.ConnectType = connectType;

        if (Toolbox.PhotonConnector.IsServer) {
            stateFunc = ServerUpdate;
            serverState.StartConnect();
        } else {
            stateFunc = ClientUpdate;
            clientState.StartConnect();
        }
    }

    /// <summary>
    /// Server-only section: every method down to StartServerTankaTimeOver returns immediately on a
    /// client, and its queries return false there, so a client polling one of them never sees
    /// completion.
    /// </summary>
    public void StartBattleStart()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        serverState.StartBattleStart();
    }

    public void StartBattleSyncBeginWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        Console.LogCurrentMethod();
        serverState.StartBattleSyncBeginWait();
    }

    public void StartContinueSyncBeginWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        Console.LogCurrentMethod();
        serverState.StartContinueSyncBeginWait();
    }

    /// <summary>
    /// Like the other AddAll methods, this only raises a flag on the server state; what the flag
    /// does is decided inside PhotonServerState.
    /// </summary>
    public void AddAllTurnProcWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        serverState.AddAllTurnProcWait = true;
    }

    public void StartTurnProcWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        Console.LogCurrentMethod();
        serverState.StartTurnProcWait();
    }

    public void AddAllEnemyAttackWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        serverState.AddAllEnemyAttackWait = true;
    }

    public void StartEnemyAttackWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        Console.LogCurrentMethod();
        serverState.StartEnemyAttackWait();
    }

    public void AddAllEnemyAttackEndWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        Console.LogCurrentMethod();
        serverState.AddAllEnemyAttackEndWait = true;
    }

    public void StartEnemyAttackEndWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        Console.LogCurrentMethod();
        serverState.StartEnemyAttackEndWait();
    }

    /// <summary>
    /// Read-only passthroughs of server sync-completion flags; a client always gets false.
    /// </summary>
    public bool IsBattleSync()
    {
        if (Toolbox.PhotonConnector.IsClient) return false;
        return serverState.IsBattleSync;
    }

    public bool IsContinueSync()
    {
        if (Toolbox.PhotonConnector.IsClient) return false;
        return serverState.IsContinueSync;
    }

    public bool IsContinueLose()
    {
        if (Toolbox.PhotonConnector.IsClient) return false;
        return serverState.IsContinueLose;
    }

    public bool IsBattleSyncEnd()
    {
        if (Toolbox.PhotonConnector.IsClient) return false;
        return serverState.IsBattleSyncEnd;
    }

    public bool IsTurnProcSyncEnd()
    {
        if (Toolbox.PhotonConnector.IsClient) return false;
        return serverState.IsTurnProcSyncEnd;
    }

    public bool IsEnemyAttackSyncEnd()
    {
        if (Toolbox.PhotonConnector.IsClient) return false;
        return serverState.IsEnemyAttackSyncEnd;
    }

    public bool IsEnemyAttackEndSyncEnd()
    {
        if (Toolbox.PhotonConnector.IsClient) return false;
        return serverState.IsEnemyAttackEndSyncEnd;
    }

    /// <summary>
    /// The payload is handed to the server state first and then kept here, replacing the empty
    /// object from InitVarbs, so IsPlayerMe reads the new Player afterward; IsStartMove is reset
    /// for the new sync.
    /// </summary>
    public void StartBattleSync(MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> gameData, bool player)
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        Console.LogCurrentMethod();
        serverState.StartBattleSync(gameData, player);
        MultiplayBattleSyncData = gameData;
        IsStartMove = false;
    }

    /// <summary>
    /// Kept in MultiplayContinueData after the server state starts the continue sync.
    /// </summary>
    public void StartContinueDataSend(MultiplayContinueData contiData)
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        Console.LogCurrentMethod();
        serverState.StartContinueSync(contiData);
        MultiplayContinueData = contiData;
    }

    public void AddAllSyncBeginWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        serverState.AddAllSyncBeginWait = true;
    }

    public void AddAllContinueSyncBeginWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        serverState.AddAllContinueSyncBeginWait = true;
    }

    /// <summary>
    /// Sets the server's AddAllContinueSyncWait flag.
    /// </summary>
    public void AddAllContinueLoseSyncWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        serverState.AddAllContinueSyncWait = true;
    }

    public void AddAllSyncWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        serverState.AddAllSyncWait = true;
    }

    public void AddAllTouchStateChangeWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        serverState.AddAllTouchStateChangeWait = true;
    }

    public void AddAllStopWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        serverState.AddAllStopWait = true;
    }

    public void StartBattleStopWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        Console.LogCurrentMethod();
        serverState.StartBattleStopWait();
    }

    public void StartServerBattleSendTouch(MultiplayBattlePlayerTouchData touchData)
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        Console.LogCurrentMethod();
        serverState.StartBattleSendTouch(touchData);
    }

    /// <summary>
    /// The dead-flag payload is stored after the server state starts sending it.
    /// </summary>
    public void StartDeadFlag(MultiplayDeadFlagData deadCharacter)
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        Console.LogCurrentMethod();
        serverState.StartDeadFlag(deadCharacter);
        MultiplayDeadFlagData = deadCharacter;
    }

    /// <summary>
    /// Answers from the server state's IsBattleStop flag.
    /// </summary>
    public bool IsAllMoveStop()
    {
        if (Toolbox.PhotonConnector.IsClient) return false;
        return serverState.IsBattleStop;
    }

    public void StartServerMenchiBeam(MultiplayMenchiBeamData menchiData)
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        Console.LogCurrentMethod();
        serverState.StartMenchiBeam(menchiData);
        MultiplayMenchiBeamData = menchiData;
    }

    public void AddAllMenchiBeamWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        serverState.AddAllMenchiWait = true;
    }

    public void StartServerMenchiBeamWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        Console.LogCurrentMethod();
        serverState.StartMenchiBeamWait();
    }

    public bool IsAllMenchiBeamWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return false;
        return serverState.IsMenchiBeamWaitEnd;
    }

    /// <summary>
    /// On the server the tanka payload is stored here; the client path, StartClientTankaBattle,
    /// passes it on without storing it.
    /// </summary>
    public void StartServerTankaBattle(MultiplayTankaData tankaData)
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        Console.LogCurrentMethod();
        serverState.StartTankaBattle(tankaData);
        MultiplayTankaData = tankaData;
    }

    public void AddAllTankaBattleWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        serverState.AddAllTankaWait = true;
    }

    public void StartServerTankaBattleWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        Console.LogCurrentMethod();
        serverState.StartTankaBattleWait();
    }

    public bool IsAllTankaBattleWait()
    {
        if (Toolbox.PhotonConnector.IsClient) return false;
        return serverState.IsTankaBattleWaitEnd;
    }

    /// <summary>
    /// Last server-only method; from here down to StartClientTurnProc the guards are reversed.
    /// </summary>
    public void StartServerTankaTimeOver()
    {
        if (Toolbox.PhotonConnector.IsClient) return;

        Console.LogCurrentMethod();
        serverState.StartTankaTimeOver();
    }


    /// <summary>
    /// Client-only section: each method returns at once on the server. This one starts the client
    /// state's search, and IsServerSearchEnd reports when it has ended.
    /// </summary>
    public void StartServerSearch()
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartSearch();
    }

    public bool IsServerSearchEnd()
    {
        if (Toolbox.PhotonConnector.IsServer) return false;

        return clientState.IsSearchEnd;
    }

    public void StartBattleWait()
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartBattleWait();
    }

    public void StartSyncBeginWait()
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartSyncBeginWait();
    }

    public void StartSyncContinueWait()
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartSyncContinueWait();
    }

    public void StartSyncWait()
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartSyncWait();
    }

    /// <summary>
    /// The client keeps the beam payload in the same property the server path uses, so readers see
    /// it on either role.
    /// </summary>
    public void StartClientMenchiBeam(MultiplayMenchiBeamData memchibeamData)
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartMenchiBeam(memchibeamData);
        MultiplayMenchiBeamData = memchibeamData;
    }

    public void StartClientTankaBattle(MultiplayTankaData tankaData)
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartTankaBattle(tankaData);
    }

    /// <summary>
    /// Clears IsStartMove when a battle sync arrives, mirroring StartBattleSync on the server.
    /// </summary>
    public void StartSyncReceived()
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartSyncReceived();
        IsStartMove = false;
    }

    public void StartContinueSyncReceived()
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartContinueSyncReceived();
    }

    public void StartTurnProcSyncReceived()
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartTurnProcSyncReceived();
    }

    public void StartEnemyAttackSyncReceived()
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartEnemyAttackSyncReceived();
    }

    public void StartEnemyAttackEndSyncReceived()
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartEnemyAttackEndSyncReceived();
    }

    /// <summary>
    /// These "received" queries return true on the server, so shared code waiting for them passes
    /// at once on the host and blocks only on the client.
    /// </summary>
    public bool IsBattleSyncReceived()
    {
        if (Toolbox.PhotonConnector.IsServer) return true;
        return clientState.IsBattleSyncReceived;
    }

    public bool IsContinueSyncReceived()
    {
        if (Toolbox.PhotonConnector.IsServer) return true;
        return clientState.IsContinueSyncReceived;
    }

    public bool IsTurnProcSyncReceived()
    {
        if (Toolbox.PhotonConnector.IsServer) return true;
        return clientState.IsTurnProcSyncReceived;
    }

    public bool IsEnemyAttackSyncReceived()
    {
        if (Toolbox.PhotonConnector.IsServer) return true;
        return clientState.IsEnemyAttackSyncReceived;
    }

    /// <summary>
    /// Reads the client state's IsEnemyAttackSyncEndReceived flag.
    /// </summary>
    public bool IsEnemyAttackEndSyncReceived()
    {
        if (Toolbox.PhotonConnector.IsServer) return true;
        return clientState.IsEnemyAttackSyncEndReceived;
    }

    public void StartClientBattleSendTouch(MultiplayBattlePlayerTouchData touchData)
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartBattleSendTouch(touchData);
    }

    public void StartBattleStop(MultiplayBattleStopData stopData)
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartBattleStop(stopData);
    }

    public void StartEnemyAttack()
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartEnemyAttack();
    }

    public void StartEnemyAttackEnd()
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartEnemyAttackEnd();
    }

    public void StartClientTankaTimeOver()
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartTankaTimeOver();
    }

    public void StartClientTurnProc()
    {
        if (Toolbox.PhotonConnector.IsServer) return;

        Console.LogCurrentMethod();
        clientState.StartTurnProc();
    }

    /// <summary>
    /// No role guard: returns the server state's status even when running as a client.
    /// </summary>
    public PhotonServerState.Status GetServerStatus()
    {
        return serverState.GetCurrentStatus();
    }

    /// <summary>
    /// No role guard: returns the client state's status even when running as the server.
    /// </summary>
    public PhotonClientState.Status GetClientStatus()
    {
        return clientState.GetCurrentStatus();
    }

    /// <summary>
    /// Writes the client state's BattleSyncReceived flag directly with no role check, so it runs on
    /// the server as well.
    /// </summary>
    public void ClearBattleSyncReceived()
    {
        clientState.BattleSyncReceived = false;
    }
}
