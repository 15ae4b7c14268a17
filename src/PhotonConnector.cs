/*
 * Connects this client to Photon, reacts to Photon lobby, room and player callbacks, and decides
 * what to do when a player drops, depending on whether this device is the server, a client or not
 * in multiplay. Start registers the component in Toolbox and adds the PhotonCommand,
 * PhotonConnectorReceiver and PhotonStateManager components; the methods that use command or
 * photonStateManager rely on Start having run. On the server, a player lost mid-game is queued by
 * user ID and handled by the DisconnectProc coroutine. That coroutine waits for a sync-safe turn
 * state, pauses input, updates the player data, notifies through command and shows a timed popup.
 * Every popup here shares the single photonMessageBox field, and a new one is built only while
 * that field is null.
 */
using UnityEngine;


using System.Collections;
using System.Collections.Generic;

using System;
using static Mirabex.Data;


/// <summary>
/// オンラインの通信クラス
/// </summary>
public class PhotonConnector : MonoBehaviour, IManager {

	/// <summary>
	/// None means not in multiplay; IsServer, IsClient and IsMultiplay are derived from this, and
	/// it picks the branches in OnJoinedLobby and PhotonForceDisconnect.
	/// </summary>
	public enum ConnectTypes
	{
		None,
		Server,
        Client
    }

    /// <summary>
    /// Set true in OnJoinedRoom and false in OnLeftRoom and Connect;
    /// OnPhotonPlayerPropertiesChanged ignores property updates while it is false.
    /// </summary>
    private bool isjoinedroom;

    /// <summary>
    /// NonSerialized keeps Unity from serializing these public delegate fields; other code assigns
    /// them, and the matching failure callbacks below invoke them only when set.
    /// </summary>
    [System.NonSerialized]
    public System.Action JoinedRoom = null;
    [System.NonSerialized]
    public System.Action JoinRoomFailed = null;
    [System.NonSerialized]
    public System.Action FailedToConnectToPhoton = null;

    private ConnectTypes connectType;
    private PhotonCommand command;
    private PhotonStateManager photonStateManager;

    /// <summary>
    /// Passed with authToken to AuthenticationValues.SetAuthParameters in Connect.
    /// </summary>
    private string authName = "usr";
    private string authToken = "usr";

    /// <summary>
    /// 版数
    /// </summary>
    private string lobbyVersion = "1.0.5";
    /// <summary>
    /// The one popup shared by all Create*Popup methods; each builds a new box only while this is
    /// null, and the disconnect popup's timer callback destroys the box and clears this field
    /// again.
    /// </summary>
    private MirabexCommonMessageBox photonMessageBox;

	/// <summary>
	/// User IDs queued on the server by PhotonForceDisconnect after the game started; entries are
	/// never removed here, only cleared by InitDisconnectProcVarbs.
	/// </summary>
	List<string> disconnectUserIdList = new List<string>();

	/// <summary>
	/// IDs DisconnectProc has already handled, so each queued ID is processed once until the lists
	/// are cleared.
	/// </summary>
	List<string> alreadyProcedUserIdList = new List<string>();

	/// <summary>
	/// Guards against starting a second DisconnectProc coroutine while one is running.
	/// </summary>
	private bool isStartedDisconnectProc = false;


    #region PhotonLobbyCallback

    /// <summary>
    /// エリアに参加
    /// </summary>
    public void OnJoinedLobby()
    {
        Console.LogCurrentMethod();
    
        // Photon state is reinitialised on every lobby join, before any room is created.
        PhotonStateManager.InitPhoton();

        // Only a non-client (server or None) that is not already in a room creates one; clients
        // instead join by name through PhotonConnectServer.
        if (!IsClient && PhotonNetwork.room == null)
        {
            NtMultiRoom room = new NtMultiRoom();
            // Rooms hold at most four players, and cleanupCacheOnLeave drops a leaving player's
            // cached events from the room.
            RoomOptions roomOptions = new RoomOptions() { maxPlayers = 4, cleanupCacheOnLeave = true, isOpen = true, isVisible = true };
            roomOptions.customRoomProperties = room.ToHashtable();
            roomOptions.customRoomPropertiesForLobby = NtMultiRoom.GetRoomKeysForLobby();
            // The name joins the room's UserId with the binary form of the current local time, so
            // rooms from the same user get distinct names.
            string roomName = room.UserId + ":" + DateTime.Now.ToBinary();
            PhotonNetwork.CreateRoom(roomName, roomOptions, null);
        }
    }

    /// <summary>
    /// キャラを決定するアクションが入ったら
    /// </summary>
    public void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) {
        if(NetworkMultiPlay.IsSettingOrder())
            return; //ルームから出る処理中はRPCの送受信の影響でこの処理が呼ばれることがあるので弾く

        Console.LogCurrentMethod();

        // Rebuilds the player list only once this device is in a room and properties are enabled;
        // !IsServer is also true for None, so the lobby callback fires for non-server devices.
        if (NetworkMultiPlay.IsPlayerPropertiesEnabled() && isjoinedroom)
        {
            NetworkMultiPlay.ResetPlayers();
            NetworkMultiPlay.IsUpdate = true;

            if (!IsServer && photonStateManager.ClientLobbyStartCallback != null)
            {
                photonStateManager.ClientLobbyStartCallback();
            }
        }
    }
    /// <summary>
    /// ユーザが切断したら
    /// </summary>
    public void OnPhotonPlayerDisconnected(PhotonPlayer player) {
        Console.LogCurrentMethod();

        if (ScreenBattle.Instance)
        {
            // Any "waiting for other players" box is closed on every disconnect, even for the
            // local player or after the game has ended.
            ScreenBattle.Instance.HideWaitOtherMessageBox();
        }

        // Ignores the local player's own ID and disconnects after the game has ended; everything
        // else goes through PhotonForceDisconnect.
        if (player != null && PhotonNetwork.player.ID != player.ID && !NetworkMultiPlay.IsGameEnd)
        {
            PhotonForceDisconnect(player);
        }
    }

    /// <summary>
    /// ルームに参加したら
    /// </summary>
    public void OnJoinedRoom() {
        Console.LogCurrentMethod();

        isjoinedroom = true;

        if (PhotonNetwork.room != null)
        {
            //プレイヤー順の作成
            NtPlayer player = new NtPlayer(PhotonNetwork.room.playerCount);
            PhotonNetwork.SetPlayerCustomProperties(player.ToHashtable());
        }
    }

    /// <summary>
    /// ルームを出たら
    /// </summary>
    public void OnLeftRoom() {
        Console.LogCurrentMethod();
        isjoinedroom = false;
    }

    /// <summary>
    /// 接続したら
    /// </summary>
    public void OnConnectedToPhoton() {
        Console.LogCurrentMethod();
        // Multiplay state is wiped on every new connection so data from an earlier session does
        // not carry over.
        NetworkMultiPlay.AllClear();
    }
    /// <summary>
    /// 接続が切れたら
    /// </summary>
    public void OnDisconnectedFromPhoton() {
        Console.LogCurrentMethod();
        // The cached room list is dropped because it is stale once the connection is gone.
        NetworkMultiPlay.Rooms.Clear();
    }

    /// <summary>
    /// ルームに参加出来なかったら
    /// </summary>
    public void OnPhotonJoinRoomFailed() {
        Console.LogCurrentMethod();

        if (JoinRoomFailed != null)
        {
            JoinRoomFailed();
        }
    }

    /// <summary>
    /// 何らかの形で接続出来なかったら
    /// </summary>
    public void OnFailedToConnectToPhoton() {
        Console.LogCurrentMethod();

        if (FailedToConnectToPhoton != null)
        {
            FailedToConnectToPhoton();
        }
    }

    /// <summary>
    /// ルームのサーバーを切り替えた際に呼ばれる
    /// </summary>
    public void OnMasterClientSwitched(PhotonPlayer player) {
        Console.LogCurrentMethod();
    }

    /// <summary>
    /// ルーム一覧が更新したら
    /// </summary>
    public void OnReceivedRoomListUpdate() {
        Console.LogCurrentMethod();
    }

    /// <summary>
    /// エリアを抜けたら
    /// </summary>
    public void OnLeftLobby() {
        Console.LogCurrentMethod();
    }

    /// <summary>
    /// ルーム作成失敗時
    /// </summary>
    public void OnPhotonCreateRoomFailed() {
        Console.LogCurrentMethod();
    }

    /// <summary>
    /// 接続失敗時
    /// </summary>
    public void OnConnectionFail() {
        Console.LogCurrentMethod();
    }

    /// <summary>
    /// ルーム情報が変更されたら
    /// </summary>
    public void OnPhotonCustomRoomPropertiesChanged() {
        Console.LogCurrentMethod();
    }

    /// <summary>
    /// ルームに誰かが入ってきた時
    /// </summary>
    public void OnPhotonPlayerConnected() {
        Console.LogCurrentMethod();
    }

    /// <summary>
    /// ルームが作成された時点で呼ばれるメソッド
    /// </summary>
    public void OnCreatedRoom() {
        Console.LogCurrentMethod();
    }

    /// <summary>
    /// ルームのランダムに参加できなかった時
    /// </summary>
    public void OnPhotonRandomJoinFailed() {
        Console.LogCurrentMethod();
    }

    /// <summary>
    /// サーバーに接続できた時
    /// </summary>
    public void OnConnectedToMaster() {
        Console.LogCurrentMethod();
    }

    /// <summary>
    /// 値？がシリアル化された時
    /// </summary>
    public void OnPhotonSerializeView() {
        Console.LogCurrentMethod();
    }

    /// <summary>
    /// photonInstantiateが起動した時
    /// </summary>
    public void OnPhotonInstantiate() {
        Console.LogCurrentMethod();
    }

    /// <summary>
    /// 同時接続数が上限に達した時
    /// </summary>
    public void OnPhotonMaxCccuReached() {
        Console.LogCurrentMethod();
    }

    /// <summary>
    /// ユーザーリストが更新した際に呼ばれるメソッド
    /// </summary>
    public void OnUpdatedFriendList() {
        Console.LogCurrentMethod();
    }

    /// <summary>
    /// 認証の問題がでたら
    /// </summary>
    public void OnCustomAuthenticationFailed() {
        Console.LogCurrentMethod();
    }

    /// <summary>
    /// WebRpcを呼んだ際に呼ばれる
    /// </summary>
    public void OnWebRpcResponse() {
        Console.LogCurrentMethod();
    }

    /// <summary>
    /// Owner状態の変化時に呼ばれる
    /// </summary>
    public void OnOwnershipRequest() {
        Console.LogCurrentMethod();
    }

    #endregion


    public ConnectTypes ConnectType
	{
		set{
			connectType = value;
		}
		get{
			return connectType;
		}
	}
	/// <summary>
	/// IsServer, IsClient and IsMultiplay are derived only from ConnectType and do not check the
	/// live Photon connection; IsConnected does that.
	/// </summary>
	public bool IsServer
	{
		get{
			return ConnectType == ConnectTypes.Server;
		}
	}
	public bool IsClient
	{
		get{
            return ConnectType == ConnectTypes.Client;
        }
	}
    public bool IsMultiplay
    {
        get
        {
            return ConnectType != ConnectTypes.None;
        }
    }
    public bool IsConnected
    {
        get
        {
            return PhotonNetwork.connected;
        }
    }

    public PhotonCommand Command {
		get {
			return command;
		}
	}
    public PhotonStateManager PhotonStateManager
    {
        get
        {
            return photonStateManager;
        }
    }

    /// <summary>
    /// Photonへの接続処理
    /// </summary>
    public void Connect()
	{
        // Connects only when not already connected; the version string passed to
        // ConnectUsingSettings is Photon's game version, which keeps clients with different
        // versions apart.
        if (!PhotonNetwork.connected)
        {
            PhotonNetwork.AuthValues = new AuthenticationValues();
            PhotonNetwork.AuthValues.SetAuthParameters(authName, authToken);
            PhotonNetwork.ConnectUsingSettings(lobbyVersion);
        }

        // Cleared even when already connected, so a later room join must set it again.
        isjoinedroom = false;
	}

	public void PhotonSendDataToAll(byte status, string content)
	{
        // status becomes the Photon event code and content the payload; the true argument sends it
        // reliably.
        PhotonNetwork.RaiseEvent(status, content, true, RaiseEventOptions.Default);
	}

    /// <summary>
    /// 一定時間タイマー
    /// </summary>
    private IEnumerator WaitCommand(Action callback)
    {
        // Waits one second of scaled time before invoking callback, which must be non-null.
        yield return new WaitForSeconds(1.0f);
        callback();
    }

    /// <summary>
    /// オンラインメニューに戻る
    /// </summary>
    public void PhotonCancel()
    {
        // Resets local multiplay state like PhotonDisconnect but leaves the Photon connection
        // open.
        Console.LogCurrentMethod ();
        photonStateManager.Clear();

		InitDisconnectProcVarbs();

        ConnectType = ConnectTypes.None;
    }

    /// <summary>
    /// 通信切断処理
    /// </summary>
    public void PhotonDisconnect()
	{
        Console.LogCurrentMethod();
        PhotonNetwork.Disconnect();

        photonStateManager.Clear();
		InitDisconnectProcVarbs();

        ConnectType = ConnectTypes.None;
    }

	void InitDisconnectProcVarbs(){
		// The string form of StopCoroutine matches the string form used by
		// StartCoroutine("DisconnectProc"); it stops the coroutine before the lists it reads are
		// cleared.
		StopCoroutine("DisconnectProc");
		disconnectUserIdList.Clear();
		alreadyProcedUserIdList.Clear();
		isStartedDisconnectProc = false;
	}

    /// <summary>
    /// Photonの切断(強制退室)
    /// </summary>
    public void PhotonForceDisconnect(PhotonPlayer pp)
	{
        Console.LogCurrentMethod();

        // Returns early for a null player, a player with no NtPlayer data, or when Photon is not
        // connected.
        if (pp == null)
        {
            return;
        }

        NtPlayer player = NtPlayer.GetPlayer(pp);
        if (player == null)
        {
            return;
        }

        if (!IsConnected)
        {
            return;
        }

        // Once the game has ended, a lost player just ends this device's session too.
        if (NetworkMultiPlay.IsGameEnd)
        {
            PhotonDisconnect();
            return;
        }

		if(IsServer)
		{
			// Before the game starts, the server drops all multiplay data and rebuilds the player
			// lists and order instead of handling each player.
			if (!NetworkMultiPlay.IsGameStart)
            {
				NetworkMultiPlay.AllClear();
				NetworkMultiPlay.ResetPlayers();
                NetworkMultiPlay.ResetPlayersOrder();
			}
			else
            {
                //切断されたユーザを切断リストに追加し、切断処理コルーチンを開始

				disconnectUserIdList.Add(player.UserId);

				// Later disconnects are only appended to the list, and the already running
				// coroutine picks them up on its next frame.
				if(!isStartedDisconnectProc)
				{
					isStartedDisconnectProc = true;
					StartCoroutine("DisconnectProc");
				}

			}
		}
		else
        {
            // Clients compare the lost player with the room owner's UserId to tell whether the
            // host left.
            NtMultiRoom room = NtMultiRoom.GetCurrentRoom();
            if (room == null)
            {
                return;
            }

            if (!NetworkMultiPlay.IsGameStart)
            {
                //フォーメーション設定時
                if (room.UserId == player.UserId)
                {
                    Toolbox.NowLoadingManager.StopNowLoading();

                    if (photonStateManager.ClientDisconnectCallback != null)
                    {
                        photonStateManager.ClientDisconnectCallback();
                    }

                    PhotonDisconnect();
                    photonStateManager.StartConnect(ConnectTypes.Client);
                    NetworkMultiPlay.AllClear();
                }
                else
                {                
                    // Another client leaving during setup only refreshes the player list and
                    // re-runs the client lobby callback.
                    NetworkMultiPlay.ResetPlayers();
                    NetworkMultiPlay.IsUpdate = true;

                    if (photonStateManager.ClientLobbyStartCallback != null)
                    {
                        photonStateManager.ClientLobbyStartCallback();
                    }
                }
            }
            else
            {
                //オンラインスタート後

                if (room.UserId == player.UserId) {
                    bool isLose = false;
                    // The result counts as a loss only when continue data exists and its Status is
                    // below NEXT_RAID; with no continue data, the finish popup is shown instead.
                    if (photonStateManager.MultiplayContinueData != null
                        && photonStateManager.MultiplayContinueData.Status < (int)MultiplayAttackResultStatus.NEXT_RAID)
	                {
	                    isLose = true;
                    }

                    if (isLose)
                    {
                        //リザルトの敗北画面を表示
                        if (ScreenBattle.Instance != null)
                        {
                            ScreenBattle.Instance.ShowBattleLose();
                        }
                    }
                    else
                    {
                        if (ScreenBattle.Instance)
                        {
                            ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable(false);
                        }

                        // The popup's single button finishes the battle over the network if the
                        // battle screen still exists, and otherwise resets the software.
                        CreatePopup(delegate (GameObject go, MirabexCommonMessageBox box) {
                            if (ScreenBattle.Instance != null)
                            {
                                Destroy(box.gameObject);
                                ScreenBattle.Instance.BattleFinishNetworkCall();
                            }
                            else
                            {
                                MirabexSystem.SoftwareReset();
                            }
                        });
                    }
                }


            }
		}
	}

    /// <summary>
    /// Photonの接続(選択画面で押下されたワープ装置とのコネクトメソッド)
    /// </summary>
    /// <param name="name">相手(ルーム)の名称</param>
    public void PhotonConnectServer(string name)
    {
        PhotonNetwork.JoinRoom(name);
    }


    private IEnumerator WaitSyncTurn(NetworkMultiTurnController cntrl){
		// Polls once per frame (yield return 0 waits a frame) until the turn controller reaches
		// one of these waiting or sync states, so disconnect handling never interrupts a turn in
		// progress.
		while(cntrl.GetCurrentStatus() != MultiTurnState.WaitAllClientSyncData &&
			cntrl.GetCurrentStatus() != MultiTurnState.WaitDisconnectProc &&
			cntrl.GetCurrentStatus() != MultiTurnState.WaitMenchi &&
			cntrl.GetCurrentStatus() != MultiTurnState.WaitMenchiTarget &&
			cntrl.GetCurrentStatus() != MultiTurnState.WaitEndStartHost &&
			cntrl.GetCurrentStatus() != MultiTurnState.WaitAllClientStartSync &&
			cntrl.GetCurrentStatus() != MultiTurnState.WaitAllClientEnemyAttackEnd && 
			cntrl.GetCurrentStatus() != MultiTurnState.WaitAllClientTurnProcEnd &&
			cntrl.GetCurrentStatus() != MultiTurnState.WaitAllClientEnemyAttackStartEnd &&
			cntrl.GetCurrentStatus() != MultiTurnState.WaitAllClientEnemyAttackEndEnd &&
			cntrl.GetCurrentStatus() != MultiTurnState.SyncTouchData )
        {
			yield return 0;
		}
	}

	/// <summary>
	/// Maps the turn manager's player index to a list index for smaller games: with 4 players it is
	/// unchanged; with 2, index 2 becomes 0 and 3 becomes 1; with 3, index 3 becomes 0; any other
	/// case returns the index unchanged.
	/// </summary>
	private int ConvertListIndex(){
		List<NtPlayer> playerlist = NetworkMultiPlay.PlayerCharacters;
		int serverindex = NetworkMultiTurnManager.GetInstance().GetCurrentPlayerIndex();

		if(playerlist.Count == 4){
			return serverindex;
		}
		if(playerlist.Count == 2){
			if(serverindex == 2){
				return 0;
			}
			else if(serverindex == 3){
				return 1;
			}
		}
		else if(playerlist.Count == 3){
			if(serverindex == 3){
				return 0;
			}
		}
		return serverindex;
	}

	/// <summary>
	/// 切断処理用コルーチン
	/// </summary>
	private IEnumerator DisconnectProc()
	{
		// Runs until InitDisconnectProcVarbs stops it, checking once per frame for queued IDs not
		// yet handled.
		while (true) {

			//すでに切断処理をしたかどうか
			List<string> subList = new List<string> ();
			foreach (string id in disconnectUserIdList) {
				if (!alreadyProcedUserIdList.Contains (id)) {
					subList.Add (id);
				}
			}

            if (subList.Count > 0) {

                NetworkMultiTurnController cntrl = (NetworkMultiTurnController)Container.Turn;

				// Battle input and state are touched only after the turn controller reaches a safe
				// state.
				yield return StartCoroutine (WaitSyncTurn (cntrl));

				//バトルタッチ無効
                Container.TouchController.SendMessage("DisableTouch");

                //メンチを隠す
                Container.MenchiController.DisableMenchiStart();

				//現在引っ張っているGameObjectを取得
				GameObject player = NetworkMultiTurnManager.GetInstance().GetAttackPlayer();
				// A player caught mid-pull (PullReady) has the pull cancelled, so the turn does
				// not continue from a half-finished drag.
				if(player != null){
					NetworkMultiPlayerController mcntrl = UserDataManager.GetInstance().GetNtMultiController(player.name);
					if(mcntrl.GetMyState() == States.PullReady){
                        Container.TouchController.SendMessage("CancelPull", player);
					}
				}

                // The current turn holder is read once, before any IDs are replaced in the loop
                // below.
                NtPlayer currentplayer = NetworkMultiPlay.PlayerCharacters[NetworkMultiTurnManager.GetInstance().GetCurrentPlayerIndex()];
                bool skipOther = false;
				foreach (string uid in subList) {

                    // Example: if it is B's turn on another device and B drops, forceCountDown is
                    // true and isServerTurn false, so skipOther is true; if C drops during B's
                    // turn, skipOther is false. It is overwritten on each pass, so after the loop
                    // it reflects the last ID handled.
                    bool isServerTurn = currentplayer.UserId == UserStatus.UserId;

                    //ポップアップによるタイマーのリセットを行うかどうか
                    bool forceCountDown = currentplayer.UserId == uid;

                    //切断されたのが現在のターンのキャラクターか
                    //他人のターンと重なって且つ自分のターンの場合はスキップしない。それ以外はスキップする
                    skipOther = forceCountDown && !isServerTurn;

					// Replaces the lost player's ID, rebuilds the player numbers and names, sends
					// the update through command, then marks the ID as handled.
					NtPlayer disUser = NetworkMultiPlay.ReplaceDisconnectedPlayerID (uid);
                    NetworkMultiPlayManager.GetInstance().InitPlayerNumberList();
                    NetworkMultiPlayManager.GetInstance().SetPlayerName();

                    command.SendServerUpdateFriendBattle(disUser);

                    CreateDisconnectPopup(disUser, skipOther);

					alreadyProcedUserIdList.Add (uid);
				}

				// After handling, a pending menchi with beam Status 1 is timed out, while a
				// skipped turn restarts the attacker's countdown during WaitMenchiTarget or
				// SyncTouchData.
				if(cntrl.GetCurrentStatus() == MultiTurnState.WaitMenchi && Toolbox.PhotonStateManager.MultiplayMenchiBeamData != null && Toolbox.PhotonStateManager.MultiplayMenchiBeamData.Status == 1){
					Container.TankaController.SendMessage ("TankaTimeOver");
				}else if(cntrl.GetCurrentStatus() == MultiTurnState.WaitMenchiTarget && skipOther){
                        NetworkMultiTurnManager.GetInstance().GetAttackPlayer().SendMessage ("StartCountDown");
				}
                if(skipOther && cntrl.GetCurrentStatus() == MultiTurnState.SyncTouchData)
                {
                    NetworkMultiTurnManager.GetInstance().GetAttackPlayer().SendMessage("StartCountDownForSkip");
                }

                //リストリセット
                subList = new List<string>();
			}

			yield return 0;
		}
    }

    public void CreateDisconnectPopup(NtPlayer disUser, bool skipOther)
    {
        // Shows the lost player's name for 3 seconds, then closes the box; unless skipOther, it
        // re-enables the touch and menchi input that DisconnectProc disabled. If a box is already
        // open, CreateTimerPopup builds nothing and starts no timer, so this callback does not
        // run.
        CreateTimerPopup(Toolbox.SystemText.Get("sys_msg_0017"), string.Format(Toolbox.SystemText.Get("sys_msg_0018"), disUser.UserName), 3f, () => {
            if (photonMessageBox != null)
            {
                DestroyObject(photonMessageBox.gameObject);
                photonMessageBox = null;
            }
            if (!skipOther)
            {
                Container.TouchController.SendMessage("EnableTouch");

                //メンチを再有効化
                Container.MenchiController.EnableMenchiStart();
            }
        });
    }

    /// <summary>
    /// コールバック
    /// </summary>
    private IEnumerator WaitMessageBox(float sec, Action callback = null)
    {
        // Waits sec seconds of scaled time, then runs callback only if one was given.
        yield return new WaitForSeconds(sec);

        if (callback != null)
        {
            callback();
        }

        yield return 0;
    }

    public void CreatePopup(Action<GameObject, MirabexCommonMessageBox> callback = null)
    {
        // Unlike CreateGiveUpPopup, this is skipped once the game has ended; the single button
        // passes its tap to callback, which must close the box itself.
        if (photonMessageBox == null && !NetworkMultiPlay.IsGameEnd)
        {
            photonMessageBox = MirabexCommonMessageBox.CreateCommonMessageBox("BluetoothError", Toolbox.UIManager.GetPanel("SystemGUI"));
            photonMessageBox.SetMessageBoxTitleFromID("sys_msg_0017");
            photonMessageBox.SetMessageBoxMessageFromID("sys_msg_0019");
            List<MirabexCommonMessageBox.MirabexMessageButtonState> bl = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
            bl.Add(new MirabexCommonMessageBox.MirabexMessageButtonState()
            {
                buttonText = Toolbox.SystemText.Get("lbl_btn_0010"),
                buttonTap = callback
            });
            photonMessageBox.SetMessageBoxButtonFromText(bl.ToArray());
        }
    }
    public void CreateTimerPopup(string popupTitleText, string popupMessageText, float timer, Action callback = null)
    {
        // The timer popup has no buttons, so it is closed only by the callback after the timer
        // runs out.
        if (photonMessageBox == null)
        {
            photonMessageBox = MirabexCommonMessageBox.CreateCommonMessageBox("BluetoothPopup", Toolbox.UIManager.GetPanel("SystemGUI"));
            photonMessageBox.SetMessageBoxMessageFromText(popupMessageText);
            photonMessageBox.SetMessageBoxTitleFromText(popupTitleText);
            StartCoroutine(WaitMessageBox(timer, callback));
        }
    }
    public void CreateGiveUpPopup(Action<GameObject, MirabexCommonMessageBox> callback = null)
    {
        if (photonMessageBox == null)
        {
            // The same title, message and single button as CreatePopup, but built from the
            // "BluetoothGiveUp" prefab and without the game-end check.
            photonMessageBox = MirabexCommonMessageBox.CreateCommonMessageBox("BluetoothGiveUp", Toolbox.UIManager.GetPanel("SystemGUI"));
            photonMessageBox.SetMessageBoxTitleFromID("sys_msg_0017");
            photonMessageBox.SetMessageBoxMessageFromID("sys_msg_0019");
            List<MirabexCommonMessageBox.MirabexMessageButtonState> bl = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
            bl.Add(new MirabexCommonMessageBox.MirabexMessageButtonState()
            {
                buttonText = Toolbox.SystemText.Get("lbl_btn_0010"),
                buttonTap = callback
            });
            photonMessageBox.SetMessageBoxButtonFromText(bl.ToArray());
        }
    }

    public void getBlueToothNativeSessionError(string nativeString)
    {
    }

    private void Start() {
        // command and photonStateManager stay null until this runs; they are created as components
        // on this same GameObject.
        Toolbox.PhotonConnector = this;
        command = gameObject.AddComponent<PhotonCommand>();
        gameObject.AddComponent<PhotonConnectorReceiver>();
        photonStateManager = gameObject.AddComponent<PhotonStateManager>();
        photonMessageBox = null;
        ConnectType = ConnectTypes.None;
    }
}
