/*
 * Tracks one client's multiplayer progress as a Status value and turns requests into network
 * sends. Public Start methods check the connection flag on Toolbox.PhotonConnector and the current
 * status, then record a new status, store any payload and clear isWaiting. Update, which this
 * class never calls itself, acts on that status once: it issues the matching send through
 * Toolbox.PhotonConnector.Command and then sets isWaiting so the send is not repeated. Before a
 * battle, Update also moves through Connect, Connected and Search by itself. InitPhoton routes
 * incoming server events to Toolbox.PhotonConnectorReceiver, and the Is properties let callers
 * poll for the sync states.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhotonClientState {

    /// <summary>
    /// Values below BattleWait cover the matchmaking phase. BattleWait is pinned at 100, and every
    /// later member counts up from it (BattleSyncBeginSend is 101, and so on), so all of them
    /// compare greater than or equal to it. IsBattle and every battle Start method rely on that
    /// ordering. A new state added after BattleWait falls in the battle range; one added before it
    /// does not.
    /// </summary>
    public enum Status {
        Disconnect = 0,		//切断
        Wait,				//待機状態
        Connect,			//接続開始
        Connected,		    //位置情報待機
        Search,				//通信相手を探す
        SearchEnd,			//通信相手が見つかった
        SendUserData,		//ユーザーデータ送信完了

        BattleWait = 100,			//バトル中の待機状態
        BattleSyncBeginSend,		//バトル情報送信要求
        BattleSyncReceived,			//バトル情報受信
        BattleSendTouch,			//プレイヤータッチ情報送信
        BattleStop,					//バトル処理一時停止

        MenchiBeam,					//めんちビーム
        MenchiBeamRecieved,			//めんちビーム受け取り
        TankaStart,					//短歌開始
        TnakaEnd,					//短歌終了
        TankaTimeOver,				//短歌制限時間オーバー

        ContinueWait,				//コンティニュー待機

        ContinueSyncReceived,		//コンティニュー同期

        TurnProc,					//ページめくり
        TurnProcSyncReceived,		//ページめくり同期

        EnemyAttack,				//前後攻撃
        EnemyAttackSyncReceived,	//前後攻撃同期

        EnemyAttackEnd,				//前後攻撃終了
        EnemyAttackEndSyncReceived,	//前後攻撃終了同期
    }

    /// <summary>
    /// Starts at Wait, the only state from which StartConnect begins a connection.
    /// </summary>
    private Status _multiStatus = Status.Wait;
    private Status multiStatus { get { return _multiStatus; } set { this._multiStatus = value; } }
    /// <summary>
    /// While true, Update skips its switch entirely. A status is therefore acted on only once,
    /// until a Start method or Update itself clears the flag.
    /// </summary>
    private bool isWaiting;
    /// <summary>
    /// Set by StartSyncReceived without any status change, so it is read separately from
    /// multiStatus through BattleSyncReceived and IsBattleSyncReceived.
    /// </summary>
    private bool battleSyncReceived;
    /// <summary>
    /// Payloads stored by the Start methods and sent on the next Update. A second Start call before
    /// that Update replaces the stored value, so only the latest one is sent.
    /// </summary>
    private MultiplayBattlePlayerTouchData sendTouchData;
    private MultiplayBattleStopData sendStopData;
	private MultiplayMenchiBeamData sendMenchiData;
	private MultiplayTankaData sendTankaData;

    /// <summary>
    /// In seconds. Room polling begins once both search timers pass SearchTimeMin, and the search
    /// ends at SearchTimeMax even if no rooms were found.
    /// </summary>
    public float SearchTimeMin = 1f;
    public float SearchTimeMax = 5f;
    /// <summary>
    /// timer measures the whole current search and is reset by StartSearch and InitVarbs.
    /// getroomstimer measures time since the last room poll and is reset only after a poll.
    /// </summary>
    private float timer;
    /// <summary>
    /// Set by the LocationFinder callback; the Connected step waits for it before connecting.
    /// </summary>
    private bool locationfound;
    private float getroomstimer;
    public bool IsWaiting { get { return this.isWaiting; } }
    public bool BattleSyncReceived { get { return this.battleSyncReceived; } set { this.battleSyncReceived = value; } }

    /// <summary>
    /// True for BattleWait and every state after it, because all battle states are numbered from
    /// 100 upward.
    /// </summary>
    public bool IsBattle { get { return ((int)Status.BattleWait <= (int)this.multiStatus); } }

    public bool IsBattleSyncReceived { get { return this.battleSyncReceived; } }

    /// <summary>
    /// These four each compare against one exact status, so they turn false as soon as a Start
    /// method moves the status on.
    /// </summary>
    public bool IsContinueSyncReceived { get { return (this.multiStatus == Status.ContinueSyncReceived); } }

    public bool IsTurnProcSyncReceived { get { return (this.multiStatus == Status.TurnProcSyncReceived); } }

    public bool IsEnemyAttackSyncReceived { get { return (this.multiStatus == Status.EnemyAttackSyncReceived); } }

    public bool IsEnemyAttackSyncEndReceived { get { return (this.multiStatus == Status.EnemyAttackEndSyncReceived); } }

    public bool IsSearchEnd { get { return (this.multiStatus == Status.SearchEnd); } }
    private static PhotonNetwork.EventCallback so;
    public void InitPhoton()
    {
        // Assigns the handler rather than adding one, so calling InitPhoton replaces any
        // OnEventCall handler already set. Each event code is read as a server status; ServerStart
        // and codes without a case are ignored. Cases that pass content.ToString() need content to
        // be non-null. TankaTimeOver, TurnProc, EnemyAttack and EnemyAttackEnd pass nothing on.
        PhotonNetwork.OnEventCall = (byte eventCode, object content, int senderId) =>
		{
			switch ((NetworkMultiplayServerStatus.Status)eventCode) {
			case NetworkMultiplayServerStatus.Status.ServerStart:
				break;
            case NetworkMultiplayServerStatus.Status.ServerGameStart:
                    // Only ever sets the flag to true; it is not cleared anywhere in this class.
                    if (!ChatSwitcher.screenTransition) {
                        ChatSwitcher.screenTransition = true;
                    }
                Toolbox.PhotonConnectorReceiver.ReceiveServerGameStart(content.ToString());
                break;
            case NetworkMultiplayServerStatus.Status.ServerSyncData:
                    Toolbox.PhotonConnectorReceiver.ReceiveServerSyncData(content.ToString());
                break;
            case NetworkMultiplayServerStatus.Status.ServerTouchData:
                    Toolbox.PhotonConnectorReceiver.ReceiveServerTouchData(content.ToString());
                break;
            case NetworkMultiplayServerStatus.Status.ServerStartMove:
                    Toolbox.PhotonConnectorReceiver.ReceiveServerStartMove(content.ToString());
                break;
            case NetworkMultiplayServerStatus.Status.ServerDeadFlagData:
                    Toolbox.PhotonConnectorReceiver.ReceiveServerDeadFlagData(content.ToString());
                break;
			case NetworkMultiplayServerStatus.Status.ServerMenchiBeamData:
					Toolbox.PhotonConnectorReceiver.ReceiveServerMenchiBeamData(content.ToString());
				break;
			case NetworkMultiplayServerStatus.Status.ServerTankaBattleData:
					Toolbox.PhotonConnectorReceiver.ReceiveServerTankaBattleData(content.ToString());
				break;
            case NetworkMultiplayServerStatus.Status.ServerTankaTimeOver:
                    Toolbox.PhotonConnectorReceiver.ReceiveServerTankaTimeOver();
                break;
            case NetworkMultiplayServerStatus.Status.ServerContinueData:
                    Toolbox.PhotonConnectorReceiver.ReceiveServerContinueData(content.ToString());
                break;
            case NetworkMultiplayServerStatus.Status.ServerUpdateFriendBattle:
                    Toolbox.PhotonConnectorReceiver.ReceiveServerUpdateFriendBattle(content.ToString());
                    break;
            case NetworkMultiplayServerStatus.Status.ServerTurnProc:
                    Toolbox.PhotonConnectorReceiver.ReceiveServerTurnProc();
                break;
            case NetworkMultiplayServerStatus.Status.ServerEnemyAttack:
                    Toolbox.PhotonConnectorReceiver.ReceiveServerEnemyAttack();
                break;
            case NetworkMultiplayServerStatus.Status.ServerEnemyAttackEnd:
                    Toolbox.PhotonConnectorReceiver.ReceiveServerEnemyAttackEnd();
                break;
            default:
				break;
			}
		};
    }
    /// <summary>
    /// Drops every pending payload and resets the search timer. isWaiting, battleSyncReceived,
    /// locationfound and getroomstimer keep their values.
    /// </summary>
    public void InitVarbs()
    {
        this.sendTouchData = null;
        this.sendStopData = null;
		this.sendMenchiData = null;
		this.sendTankaData = null;
        timer = 0;
    }

    /// <summary>
    /// Returns to Wait so that StartConnect works again.
    /// </summary>
    public void Clear()
    {
        this.multiStatus = Status.Wait;
        this.InitVarbs();
    }

    /// <summary>
    /// Acts only when not yet connected and idle in Wait. Update then carries the flow through the
    /// location lookup to the actual connect.
    /// </summary>
    public void StartConnect()
    {
        if (Toolbox.PhotonConnector.IsConnected == false) {
            if (this.multiStatus == Status.Wait) {
                this.multiStatus = Status.Connect;
                this.isWaiting = false;
            }
        }
    }

    /// <summary>
    /// Restarts a finished search. It works only from SearchEnd while connected, and sets the
    /// search timer back to zero so SearchTimeMax counts from now.
    /// </summary>
    public void StartSearch()
    {
        if (Toolbox.PhotonConnector.IsConnected == true) {
            if (this.multiStatus == Status.SearchEnd) {
                this.multiStatus = Status.Search;
                this.timer = 0.0f;
                this.isWaiting = false;
            }
        }
    }

    /// <summary>
    /// Accepts SearchEnd, SendUserData or any battle state, since all of these compare at or above
    /// SearchEnd.
    /// </summary>
    public void StartBattleWait()
    {
        if (Toolbox.PhotonConnector.IsConnected == true) {
            if (Status.SearchEnd <= this.multiStatus) {
                this.multiStatus = Status.BattleWait;
                this.isWaiting = false;
            }
        }
    }

    /// <summary>
    /// Only raises the flag; the status and isWaiting are left alone, so Update does nothing new.
    /// </summary>
    public void StartSyncReceived()
    {
        if (Toolbox.PhotonConnector.IsConnected == true) {
            if (Status.BattleWait <= this.multiStatus) {
                this.battleSyncReceived = true;
            }
        }
    }

    /// <summary>
    /// Unlike the other SyncReceived methods, this leaves isWaiting false. The next Update
    /// therefore sends the continue-wait message once, while IsContinueSyncReceived stays true.
    /// </summary>
    public void StartContinueSyncReceived()
    {
        if (Toolbox.PhotonConnector.IsConnected == true) {
            if (Status.BattleWait <= this.multiStatus) {
                this.multiStatus = Status.ContinueSyncReceived;
                this.isWaiting = false;
            }
        }
    }

    /// <summary>
    /// Sets isWaiting to true rather than false, so Update performs no send for this status. The
    /// state only signals that the sync arrived, for callers polling IsTurnProcSyncReceived. The
    /// two enemy-attack variants below work the same way.
    /// </summary>
    public void StartTurnProcSyncReceived()
    {
        if (Toolbox.PhotonConnector.IsConnected == true) {
            if (Status.BattleWait <= this.multiStatus) {
                this.multiStatus = Status.TurnProcSyncReceived;
                this.isWaiting = true;
            }
        }
    }
    public void StartEnemyAttackSyncReceived()
    {
        if (Toolbox.PhotonConnector.IsConnected == true) {
            if (Status.BattleWait <= this.multiStatus) {
                this.multiStatus = Status.EnemyAttackSyncReceived;
                this.isWaiting = true;
            }
        }
    }
    public void StartEnemyAttackEndSyncReceived()
    {
        if (Toolbox.PhotonConnector.IsConnected == true) {
            if (Status.BattleWait <= this.multiStatus) {
                this.multiStatus = Status.EnemyAttackEndSyncReceived;
                this.isWaiting = true;
            }
        }
    }

    /// <summary>
    /// These three send immediately through the command object instead of going through a status
    /// and Update. They leave the status and isWaiting unchanged.
    /// </summary>
    public void StartSyncBeginWait()
    {
        if (Toolbox.PhotonConnector.IsConnected == true) {
            if (Status.BattleWait <= this.multiStatus) {
                Toolbox.PhotonConnector.Command.SendClientSyncBeginSend();
            }
        }
    }

    public void StartSyncWait()
    {
        if (Toolbox.PhotonConnector.IsConnected == true) {
            if (Status.BattleWait <= this.multiStatus) {
                Toolbox.PhotonConnector.Command.SendClientSyncWaitSend();
            }
        }
    }
    public void StartSyncContinueWait() {
        if (Toolbox.PhotonConnector.IsConnected == true) {
            if (Status.BattleWait <= this.multiStatus) {
                Toolbox.PhotonConnector.Command.SendClientSyncContinueSend();
            }
        }
    }

    /// <summary>
    /// Every battle Start method has the same gate: connected and in a battle state. The payload is
    /// kept until the next Update sends it.
    /// </summary>
    public void StartBattleSendTouch(MultiplayBattlePlayerTouchData touchData)
    {
        if (Toolbox.PhotonConnector.IsConnected == true) {
            if (Status.BattleWait <= this.multiStatus) {
                this.sendTouchData = touchData;
                this.multiStatus = Status.BattleSendTouch;
                this.isWaiting = false;
            }
        }
    }

    /// <summary>
    /// Unlike the other battle sends, Update returns this state to BattleWait after sending.
    /// </summary>
    public void StartBattleStop(MultiplayBattleStopData stopData)
    {
        if (Toolbox.PhotonConnector.IsConnected == true) {
            if (Status.BattleWait <= this.multiStatus) {
                this.sendStopData = stopData;
                this.multiStatus = Status.BattleStop;
                this.isWaiting = false;
            }
        }
    }

	public void StartMenchiBeam(MultiplayMenchiBeamData menchiData){
		if (Toolbox.PhotonConnector.IsConnected == true) {
			if (Status.BattleWait <= this.multiStatus) {
				this.sendMenchiData = menchiData;
				this.multiStatus = Status.MenchiBeam;
				this.isWaiting = false;
			}
		}
	}
	public void StartTankaBattle(MultiplayTankaData tankaData){
		if (Toolbox.PhotonConnector.IsConnected == true) {
			if (Status.BattleWait <= this.multiStatus) {
				this.sendTankaData = tankaData;
				this.multiStatus = Status.TankaStart;
				this.isWaiting = false;
			}
		}
	}
	public void StartTankaTimeOver(){
		if (Toolbox.PhotonConnector.IsConnected == true) {
			if (Status.BattleWait <= this.multiStatus) {
				this.multiStatus = Status.TankaTimeOver;
				this.isWaiting = false;
			}
		}
	}
    public void StartTurnProc()
    {
        if (Toolbox.PhotonConnector.IsConnected == true) {
            if (Status.BattleWait <= this.multiStatus) {
                this.multiStatus = Status.TurnProc;
                this.isWaiting = false;
            }
        }
    }
    public void StartEnemyAttack()
    {
        if (Toolbox.PhotonConnector.IsConnected == true) {
            if (Status.BattleWait <= this.multiStatus) {
                this.multiStatus = Status.EnemyAttack;
                this.isWaiting = false;
            }
        }
    }
    public void StartEnemyAttackEnd()
    {
        if (Toolbox.PhotonConnector.IsConnected == true) {
            if (Status.BattleWait <= this.multiStatus) {
                this.multiStatus = Status.EnemyAttackEnd;
                this.isWaiting = false;
            }
        }
    }

    public void Update()
    {
        // A lost connection during a battle forces a disconnect, sets Disconnect and clears
        // isWaiting. The switch below then moves straight on to Wait in the same call. Pre-battle
        // states are not touched here.
        if (Toolbox.PhotonConnector.IsConnected == false) {
            if (Status.BattleWait <= this.multiStatus) {
                Toolbox.PhotonConnector.PhotonForceDisconnect(PhotonNetwork.player);
                this.multiStatus = Status.Disconnect;
                this.isWaiting = false;
            }
        }
        if (this.isWaiting == false) {
            switch (this.multiStatus) {
                case Status.Disconnect:
                    this.multiStatus = Status.Wait;
                    break;
                case Status.Wait:
                    break;
                // Moves on at once and starts the location lookup. The callback only sets
                // locationfound, which the Connected step checks on later calls.
                case Status.Connect:
                    locationfound = false;
                    this.multiStatus = Status.Connected;
                    Toolbox.LocationFinder.GetLocation(() =>
                    {
                        locationfound = true;
                    });
                    break;
                case Status.Connected:
                    // Connecting waits until the location is known. The status becomes Search in
                    // the same step that Connect is requested, so room polling begins from the
                    // next call.
                    if (locationfound) {
                        this.multiStatus = Status.Search;
                        Toolbox.PhotonConnector.Connect();
                    }
                    break;
                case Status.Search:
                    this.isWaiting = false;
                    // Example with SearchTimeMin 1, SearchTimeMax 5 and 0.25 s frames. Both timers
                    // pass 1 at 1.25 s, so GetRooms runs and getroomstimer restarts; the next poll
                    // is at 2.5 s, and so on. Found rooms end the search early. Otherwise timer
                    // reaches 5 and SearchEnd is set without Rooms being updated. StartSearch does
                    // not reset getroomstimer, but the timer check still holds back the first poll
                    // until SearchTimeMin.
                    this.timer += Time.deltaTime;
                    getroomstimer += Time.deltaTime;
                    if (timer > SearchTimeMin && getroomstimer > SearchTimeMin)
                    {
                        getroomstimer = 0;
                        List<NtMultiRoom> rooms = NtMultiRoom.GetRooms();
                        // A null or empty result leaves the search running, so the next poll can
                        // try again.
                        if (rooms != null && rooms.Count > 0) {
                            Mirabex.Data.NetworkMultiPlay.Rooms = rooms;
                            this.multiStatus = Status.SearchEnd;
                        }

    }
                    if (timer >= SearchTimeMax) {
                        this.multiStatus = Status.SearchEnd;
                    }
                    break;
                // SearchEnd and BattleWait park the machine until StartSearch, StartBattleWait or
                // a battle Start method clears isWaiting.
                case Status.SearchEnd:
                    this.isWaiting = true;
                    break;
                case Status.BattleWait:
                    this.isWaiting = true;
                    break;
                case Status.BattleSyncBeginSend:
                    Toolbox.PhotonConnector.Command.SendClientSyncBeginSend();
                    this.isWaiting = true;
                    break;
                case Status.BattleSyncReceived:
                    this.isWaiting = true;
                    break;
                // Each send case below fires once and then sets isWaiting. The status stays as it
                // is, so the matching Is property or the next Start call decides what comes next.
                case Status.BattleSendTouch:
                    Toolbox.PhotonConnector.Command.SendClientTouchData(this.sendTouchData);
                    this.isWaiting = true;
                    break;
                case Status.BattleStop:
                    Toolbox.PhotonConnector.Command.SendClientStopData(this.sendStopData);
                    this.multiStatus = Status.BattleWait;
                    this.isWaiting = true;
                    break;
				case Status.MenchiBeam:
					Toolbox.PhotonConnector.Command.SendClientMenchiBeamData(this.sendMenchiData);
					this.isWaiting = true;
				break;
			case Status.TankaStart:
					Toolbox.PhotonConnector.Command.SendClientTankaBattleData(this.sendTankaData);
					this.isWaiting = true;
					break;
				case Status.TankaTimeOver:
					Toolbox.PhotonConnector.Command.SendClientTankaTimeOver();
					this.isWaiting = true;
					break;
            case Status.TurnProc:
                Toolbox.PhotonConnector.Command.SendClientTurnProc();
                this.isWaiting = true;
                break;
            case Status.EnemyAttack:
                Toolbox.PhotonConnector.Command.SendClientEnemyAttack();
                this.isWaiting = true;
                break;
            case Status.EnemyAttackEnd:
                Toolbox.PhotonConnector.Command.SendClientEnemyAttackEnd();
                this.isWaiting = true;
                break;
            // The continue sync is answered with a wait message once; IsContinueSyncReceived keeps
            // reporting true afterwards.
            case Status .ContinueSyncReceived:
                Toolbox.PhotonConnector.Command.SendClientSyncContinueWaitSend();
                this.isWaiting = true;
                break;
            // No action; this status only serves IsEnemyAttackSyncEndReceived. States with no
            // case, such as Wait or SendUserData, likewise do nothing here.
            case Status.EnemyAttackEndSyncReceived:
                break;
		}
        }
    }

    /// <summary>
    /// Exposes the private status, so callers can read any state, including those without an Is
    /// property.
    /// </summary>
    public Status GetCurrentStatus()
    {
        return this.multiStatus;
    }
}
