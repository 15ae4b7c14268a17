/*
 * Drives the client side of a Photon multiplayer battle as a polled state machine. Start methods
 * check the connection, store any outgoing payload, set multiStatus and clear isWaiting. Update,
 * called by its owner and directly by two Start methods, then performs one step for the current
 * state: it either sends a command and moves on, or checks whether enough acknowledgements have
 * gathered in one of the bool lists. Those lists are filled by this client's own Start calls and
 * by the Add setters, and IsWaitFlags compares their length with the number of connected players.
 * InitPhoton routes incoming Photon events to Toolbox.PhotonConnectorReceiver, and the Is
 * properties let callers poll which phase has been reached.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PhotonServerState
{
	// 状態
	public enum Status {
		Disconnect = 0,
		Wait = 1,
		Connect = 2,
		Connected = 3,
		SendUserData = 4,
		BattleStart = 100,
		BattleSyncBeginWait = 101,
		BattleSync = 102,
		BattleSyncWait = 103,
		BattleSendTouch = 104,
		BattleTouchStateChangeWait = 105,
		BattleStopWait = 106,
		BattleStop = 107,
		MenchiBeam = 108,
		MenchiBeamWait = 109,
		TankaBattle = 110,
		TankaBattleWait = 111,
		TankaTimeOver = 112,
		ContinueSyncBeginWait = 113,
		ContinueSync = 114,
		ContinueSyncWait = 115,
		ContinueLose = 116,
		TurnProcWait = 117,
		TurnProcDone = 118,
		EnemyAttackStartWait = 119,
		EnemyAttackStart = 120,
		EnemyAttackEndWait = 121,
		EnemyAttackEnd = 122,
	}
	/// <summary>
	/// Starts at Wait, so StartConnect is the first transition that can take effect.
	/// </summary>
	Status _multiStatus = Status.Wait;
	Status multiStatus {
		get{ return _multiStatus; }
		set{ _multiStatus = value; }
	}
	/// <summary>
	/// When true, Update skips the state switch after its disconnect check, so the current state is
	/// held until a Start method sets it false again. States that send once set it true so they do
	/// not resend on every Update.
	/// </summary>
	bool isWaiting;
	bool isPlayer;
	bool locationfound;
	/// <summary>
	/// Each Add setter appends one entry per assignment. IsWaitFlags counts entries only, so
	/// assigning false counts the same as true.
	/// </summary>
	List<bool> allSyncBeginWait = new List<bool>();
	public bool AddAllSyncBeginWait {
		set {this.allSyncBeginWait.Add (value);}
	}
	List<bool> allContinueSyncBeginWait = new List<bool>();
	public bool AddAllContinueSyncBeginWait {
		set {this.allContinueSyncBeginWait.Add (value);}
	}
	List<bool> allContinueSyncWait = new List<bool>();
	public bool AddAllContinueSyncWait {
		set {this.allContinueSyncWait.Add (value);}
	}
	
	public bool IsWaiting {
		get { return this.isWaiting; }
	}
	
	/// <summary>
	/// Outgoing payloads are stored by the Start methods and read by Update when the matching state
	/// is processed; InitVarbs resets them.
	/// </summary>
	MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> sendSyncData;
	MultiplayBattlePlayerTouchData sendTouchData;
	MultiplayMenchiBeamData sendMenchiTapData;
	MultiplayTankaData sendTankaData;
	MultiplayContinueData sendContinueData;
	
	List<bool> allSyncWait = new List<bool>();
	public bool AddAllSyncWait {
		set {this.allSyncWait.Add (value);}
	}
	List<bool> allTouchStateChangeWait = new List<bool>();
	public bool AddAllTouchStateChangeWait {
		set {this.allTouchStateChangeWait.Add (value);}
	}
	List<bool> allStopWait = new List<bool>();
	public bool AddAllStopWait {
		set {this.allStopWait.Add (value);}
	}
	List<bool> allEnemySyncWait = new List<bool>();
	public bool AddAllEnemySyncWait {
		set {this.allEnemySyncWait.Add (value);}
	}
	List<bool> allMenchiWait = new List<bool>();
	public bool AddAllMenchiWait {
		set {this.allMenchiWait.Add (value);}
	}
	List<bool> allTankaWait = new List<bool>();
	public bool AddAllTankaWait {
		set {this.allTankaWait.Add (value);}
	}
	List<bool> allTurnProcWait = new List<bool>();
	public bool AddAllTurnProcWait {
		set {this.allTurnProcWait.Add (value);}
	}
	List<bool> allEnemyAttackWait = new List<bool>();
	public bool AddAllEnemyAttackWait {
		set {this.allEnemyAttackWait.Add (value);}
	}
	List<bool> allEnemyAttackEndWait = new List<bool>();
	public bool AddAllEnemyAttackEndWait {
		set {this.allEnemyAttackEndWait.Add (value);}
	}
	
	/// <summary>
	/// マルチ実行中かどうか
	/// </summary>
	public bool IsBattle {
		// True for every state from BattleStart (100) upward, so it stays true through the wait,
		// sync, continue and enemy attack states.
		get { return (Status.BattleStart <= this.multiStatus); }
	}
	public bool IsBattleSync {
		get { return (this.multiStatus == Status.BattleSync); }
	}
	public bool IsContinueSync {
		get { return (this.multiStatus == Status.ContinueSync); }
	}
	
	/// <summary>
	/// BattleSendTouch is the state BattleSyncWait gives a player once every sync acknowledgement
	/// is in, so this reports the end of the sync exchange.
	/// </summary>
	public bool IsBattleSyncEnd {
		get { return (this.multiStatus == Status.BattleSendTouch); }
	}
	
	public bool IsBattleStop {
		get { return (this.multiStatus == Status.BattleStop); }
	}
	/// <summary>
	/// TankaBattle is set when MenchiBeamWait completes on the side where IsPlayerMe is true.
	/// </summary>
	public bool IsMenchiBeamWaitEnd {
		get { return (this.multiStatus == Status.TankaBattle); }
	}
	public bool IsTankaBattleWaitEnd {
		// This and the three properties below only check for BattleStopWait, which TankaBattle,
		// TankaTimeOver, TurnProcDone and both enemy attack steps all move to, so each is true
		// after any of those paths.
		get { return (this.multiStatus == Status.BattleStopWait); }
	}
	
	public bool IsContinueLose {
		get { return (this.multiStatus == Status.ContinueLose); }
	}
	public bool IsTurnProcSyncEnd {
		get { return (this.multiStatus == Status.BattleStopWait); }
	}
	public bool IsEnemyAttackSyncEnd {
		get { return (this.multiStatus == Status.BattleStopWait); }
	}
	public bool IsEnemyAttackEndSyncEnd {
		get { return (this.multiStatus == Status.BattleStopWait); }
	}
	
	public void InitPhoton()
	{
		// Assigning replaces any handler set earlier. The byte event code is cast to
		// NetworkMultiplayClientStatus.Status and the content is passed on in its string form;
		// ClientGameStart and unknown codes are ignored.
		PhotonNetwork.OnEventCall = (byte eventCode, object content, int senderId)=>{
			
			switch((NetworkMultiplayClientStatus.Status)eventCode) {
			case NetworkMultiplayClientStatus.Status.ClientGameStart:
				break;
			case NetworkMultiplayClientStatus.Status.ClientSyncBeginSend:
				Toolbox.PhotonConnectorReceiver.ReceiveClientSyncBeginSend(content.ToString());
				break;
			case NetworkMultiplayClientStatus.Status.ClientSyncWaitSend:
				Toolbox.PhotonConnectorReceiver.ReceiveClientSyncWaitSend(content.ToString());
				break;
			case NetworkMultiplayClientStatus.Status.ClientTouchData:
				Toolbox.PhotonConnectorReceiver.ReceiveClientTouchData(content.ToString());
				break;
			case NetworkMultiplayClientStatus.Status.ClientTouchStatusChange:
				Toolbox.PhotonConnectorReceiver.ReceiveClientTouchStatusChange(content.ToString());
				break;
			case NetworkMultiplayClientStatus.Status.ClientStop:
				Toolbox.PhotonConnectorReceiver.ReceiveClientStop(content.ToString());
				break;
				
			case NetworkMultiplayClientStatus.Status.ClientMenchiBeamData:
				Toolbox.PhotonConnectorReceiver.ReceiveClientMenchiBeamData(content.ToString());
				break;
			case NetworkMultiplayClientStatus.Status.ClientTankaBattleData:
				Toolbox.PhotonConnectorReceiver.ReceiveClientTankaBattleData(content.ToString());
				break;
			// Time-over, turn and enemy attack events pass nothing on, so content is not read for
			// them.
			case NetworkMultiplayClientStatus.Status.ClientTankaTimeOver:
				Toolbox.PhotonConnectorReceiver.ReceiveClientTankaTimeOver();
				break;
			case NetworkMultiplayClientStatus.Status.ClientMenchiBeamReceived:
				Toolbox.PhotonConnectorReceiver.ReceiveClientMenchiBeamReceived(content.ToString());
				break;
			case NetworkMultiplayClientStatus.Status.ClientTankaBattleReceived:
				Toolbox.PhotonConnectorReceiver.ReceiveClientTankaBattleReceived(content.ToString());
				break;
			case NetworkMultiplayClientStatus.Status.ClientSyncContinueSend:
				Toolbox.PhotonConnectorReceiver.ReceiveClientSyncContinueSend(content.ToString());
				break;
			case NetworkMultiplayClientStatus.Status.ClientSyncContinueWaitSend:
				Toolbox.PhotonConnectorReceiver.ReceiveClientSyncContinueWaitSend(content.ToString());
				break;
			case NetworkMultiplayClientStatus.Status.ClientTurnProc:
				Toolbox.PhotonConnectorReceiver.ReceiveClientTurnProc();
				break;
			case NetworkMultiplayClientStatus.Status.ClientEnemyAttack:
				Toolbox.PhotonConnectorReceiver.ReceiveClientEnemyAttack();
				break;
			case NetworkMultiplayClientStatus.Status.ClientEnemyAttackEnd:
				Toolbox.PhotonConnectorReceiver.ReceiveClientEnemyAttackEnd();
				break;
				
			default:
				break;
			}
		};
	}
	
	#region method public
	/// <summary>
	/// sendSyncData gets a fresh empty instance while the other payloads become null, so
	/// BattleSendTouch, MenchiBeam, TankaBattle and ContinueSync rely on their Start method having
	/// supplied data first.
	/// </summary>
	public void InitVarbs ()
	{
		this.isPlayer = false;
		this.sendSyncData = new MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData>();
		this.sendTouchData = null;
		this.sendMenchiTapData = null;
		this.sendTankaData = null;
		this.sendContinueData = null;
	}
	
	/// <summary>
	/// Returns to the pre-connection Wait state. The acknowledgement lists and isWaiting are left
	/// as they are.
	/// </summary>
	public void Clear ()
	{
		this.multiStatus = Status.Wait;
		this.InitVarbs();
	}

	/// <summary>
	/// Only acts when not yet connected and idle in Wait; the next Update then moves to Connected.
	/// </summary>
	public void StartConnect ()
	{
		if (!Toolbox.PhotonConnector.IsConnected && this.multiStatus == Status.Wait) {
			this.multiStatus = Status.Connect;
			this.isWaiting = false;
		}
	}

	/// <summary>
	/// Requires both a live connection and the Connected state, so calling it during a battle does
	/// nothing.
	/// </summary>
	public void StartBattleStart ()
	{
		if (Toolbox.PhotonConnector.IsConnected && this.multiStatus == Status.Connected) {
			this.multiStatus = Status.BattleStart;
			this.isWaiting = false;
			
			if (!ChatSwitcher.screenTransition) {
				ChatSwitcher.screenTransition = true;
			}
		}
	}
	
	// 行動自動決定 同期開始
	public void StartBattleSyncBeginWait ()
	{
		// Every battle Start method shares this guard: nothing happens unless the client is
		// connected and already at BattleStart or later.
		if (Toolbox.PhotonConnector.IsConnected && Status.BattleStart <= this.multiStatus) {
			// This client's own entry counts toward the total that IsWaitFlags expects.
			this.allSyncBeginWait.Add(true);
			this.multiStatus = Status.BattleSyncBeginWait;
			this.isWaiting = false;
		}
	}
	// 行動自動決定 同期開始
	public void StartContinueSyncBeginWait ()
	{
		if (Toolbox.PhotonConnector.IsConnected && Status.BattleStart <= this.multiStatus) {
			this.allContinueSyncBeginWait.Add(true);
			this.multiStatus = Status.ContinueSyncBeginWait;
			this.isWaiting = false;
		}
	}

	// ターン処理 同期開始
	public void StartTurnProcWait ()
	{
		if (Toolbox.PhotonConnector.IsConnected && Status.BattleStart <= this.multiStatus) {
			this.allTurnProcWait.Add(true);
			this.multiStatus = Status.TurnProcWait;
			this.isWaiting = false;
		}
	}
	
	// 襲撃 同期開始
	public void StartEnemyAttackWait ()
	{
		if (Toolbox.PhotonConnector.IsConnected && Status.BattleStart <= this.multiStatus) {
			this.allEnemyAttackWait.Add(true);
			this.multiStatus = Status.EnemyAttackStartWait;
			this.isWaiting = false;
		}
	}
	
	// 襲撃終了 同期開始
	public void StartEnemyAttackEndWait ()
	{
		if (Toolbox.PhotonConnector.IsConnected && Status.BattleStart <= this.multiStatus) {
			this.allEnemyAttackEndWait.Add(true);
			this.multiStatus = Status.EnemyAttackEndWait;
			this.isWaiting = false;
		}
	}
	
	// 行動自動決定
	public void StartBattleSync (MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> syncData, bool player)
	{
		// Records whether this client is a player. BattleSyncWait uses it to choose between
		// sending touch data and going straight to BattleStopWait.
		if (Toolbox.PhotonConnector.IsConnected && Status.BattleStart <= this.multiStatus) {
			this.isPlayer = player;
			this.sendSyncData = syncData;
			this.multiStatus = Status.BattleSync;
			this.isWaiting = false;
		}
	}
	
	public void StartContinueSync (MultiplayContinueData contiData)
	{
		if (Toolbox.PhotonConnector.IsConnected && Status.BattleStart <= this.multiStatus) {
			this.sendContinueData = contiData;
			this.multiStatus = Status.ContinueSync;
			this.isWaiting = false;
			
			// Runs one Update step at once, so the continue data is sent in this call rather than
			// on the next poll.
			this.Update();
		}
	}
	
	// バトル時プレイヤータッチ状態送信
	public void StartBattleSendTouch (MultiplayBattlePlayerTouchData touchData)
	{
		if (Toolbox.PhotonConnector.IsConnected && Status.BattleStart <= this.multiStatus) {
			this.sendTouchData = touchData;
			this.multiStatus = Status.BattleSendTouch;
			this.isWaiting = false;
		}
	}
	
	/// <summary>
	/// Sends the dead flag immediately and leaves the state unchanged.
	/// </summary>
	public void StartDeadFlag (MultiplayDeadFlagData deadChara)
	{
		if (Toolbox.PhotonConnector.IsConnected && Status.BattleStart <= this.multiStatus) {
			Toolbox.PhotonConnector.Command.SendServerDeadFlag(deadChara);
		}
	}
	
	// 行動自動決定
	public void StartBattleStopWait ()
	{
		// Unlike the other wait starters, this does not change the state. The entry only counts
		// once Update reaches BattleStopWait.
		if (Toolbox.PhotonConnector.IsConnected && Status.BattleStart <= this.multiStatus) {
			this.allStopWait.Add(true);
			this.isWaiting = false;
		}
	}
	
	public void StartMenchiBeam (MultiplayMenchiBeamData menchiData)
	{
		if (Toolbox.PhotonConnector.IsConnected && Status.BattleStart <= this.multiStatus) {
			this.sendMenchiTapData = menchiData;
			this.multiStatus = Status.MenchiBeam;
			this.isWaiting = false;
			
			// The immediate Update sends the tap data in this call and applies its Status branch.
			this.Update();
		}
	}
	public void StartMenchiBeamWait ()
	{
		if (Toolbox.PhotonConnector.IsConnected && Status.BattleStart <= this.multiStatus) {
			this.multiStatus = Status.MenchiBeamWait;
			this.allMenchiWait.Add(true);
			
			this.isWaiting = false;
		}
	}
	
	public void StartTankaBattle (MultiplayTankaData tankaData)
	{
		if (Toolbox.PhotonConnector.IsConnected && Status.BattleStart <= this.multiStatus) {
			this.sendTankaData = tankaData;
			this.multiStatus = Status.TankaBattle;
			this.isWaiting = false;
		}
	}
	/// <summary>
	/// The next Update sends the time-over command and moves to BattleStopWait.
	/// </summary>
	public void StartTankaTimeOver ()
	{
		if (Toolbox.PhotonConnector.IsConnected && Status.BattleStart <= this.multiStatus) {
			this.multiStatus = Status.TankaTimeOver;
			this.isWaiting = false;
		}
	}
	
	public void StartTankaBattleWait ()
	{
		if (Toolbox.PhotonConnector.IsConnected && Status.BattleStart <= this.multiStatus) {
			this.multiStatus = Status.TankaBattleWait;
			
			this.allTankaWait.Add(true);
			
			this.isWaiting = false;
		}
	}
	#endregion

	/// <summary>
	/// Counts players whose Connection is true and returns true when the list holds exactly that
	/// many entries. Only in BattleSyncBeginWait is a longer list also accepted, and only when it
	/// covers the whole player count. Example: 3 players with 2 connected and 3 entries gives 2 ≠
	/// 3, then 2 &lt; 3 and 3 &lt;= 3, so true. In every other state a list longer than the
	/// connected count returns false.
	/// </summary>
	bool IsWaitFlags(List<bool> boolList)
	{
		var num = (Mirabex.Data.NetworkMultiPlay.Players.Count (p=>p.Connection));
		
		if (num == boolList.Count) {
			return true;
		}
		else if (multiStatus == Status.BattleSyncBeginWait) {
			if (num < boolList.Count && Mirabex.Data.NetworkMultiPlay.Players.Count <= boolList.Count) {
				return true;
			}
		}
		return false;
		
	}

    public PhotonServerState.Status GetCurrentStatus()
    {
        return multiStatus;
    }

	/// <summary>
	/// Performs at most one state step per call. A step that changes state without setting
	/// isWaiting lets the next call continue straight away, while a step that sets isWaiting stops
	/// progress until a Start method clears it.
	/// </summary>
	public void Update()
	{
		// Losing the connection during a battle forces a disconnect. Control then falls into the
		// switch, which turns Disconnect into Wait in the same call.
		if (!Toolbox.PhotonConnector.IsConnected && Status.BattleStart <= this.multiStatus) {
			Toolbox.PhotonConnector.PhotonForceDisconnect(PhotonNetwork.player);
			this.multiStatus = Status.Disconnect;
			this.isWaiting = false;
		}
		
		if (!this.isWaiting) {
			switch (this.multiStatus) {
			case Status.Disconnect:
				this.multiStatus = Status.Wait;
				break;
			case Status.Wait:
				break;
			case Status.Connect:
				// 接続中は戻らない
				this.multiStatus = Status.Connected;
				
				// The location is requested through a callback, which sets the room location
				// whenever it completes, separately from the state steps.
				Toolbox.LocationFinder.GetLocation(()=>{
					NtMultiRoom.SetLocation();
				});
				break;
			case Status.Connected:
				// isWaiting is set before Connect, so this case runs once; StartBattleStart is
				// what moves on from Connected.
				this.isWaiting = true;
				Toolbox.PhotonConnector.Connect();
				break;
			case Status.BattleStart:
				Toolbox.PhotonConnector.Command.SendServerGameStart();
				// Clears the begin list so that the entry added by StartBattleSyncBeginWait starts
				// a new count.
				this.allSyncBeginWait.Clear();
				this.isWaiting = true;
				break;
			case Status.BattleSyncBeginWait:
				// && 非接続チームメ イト分
				if (IsWaitFlags (this.allSyncBeginWait)) {
					this.multiStatus = Status.BattleSync;
					this.isWaiting = true;
				}
				break;
			case Status.BattleSync:
				Toolbox.PhotonConnector.Command.SendServerSync(this.sendSyncData);
				// The list restarts with this client's own entry. The state moves on without
				// setting isWaiting, so the next Update starts checking acknowledgements.
				this.allSyncWait.Clear();
				this.allSyncWait.Add(true);
				this.multiStatus = Status.BattleSyncWait;
				break;
			case Status.BattleSyncWait:
				if (IsWaitFlags (this.allSyncWait)) {
					// クリア
					this.allSyncWait.Clear();
					this.allTouchStateChangeWait.Clear();
					this.allStopWait.Clear();
					
					this.isWaiting = true;
					
					// A non-player skips touch sending and goes to BattleStopWait, but with
					// isWaiting true it stays there until StartBattleStopWait clears the flag.
					if (this.isPlayer) {
						this.multiStatus = Status.BattleSendTouch;
					}
					else {
						// NPCはタッチしないし止まる時間を決めないのでここで終了
						this.allTouchStateChangeWait.Clear();
						this.isWaiting = true;
						this.multiStatus = Status.BattleStopWait;
					}
				}
				break;
			case Status.BattleSendTouch:
				// sendTouchData.Status picks the branch. 0 sends and holds in this state with
				// isWaiting set. 1 waits for the others to change touch state. Any other value
				// goes straight to BattleStopWait with isWaiting false, so the stop check begins
				// on the next Update.
				Toolbox.PhotonConnector.Command.SendServerTouchData(this.sendTouchData);
				
				if (this.sendTouchData.Status == 0) { // NOの場合
					this.isWaiting = true;
				} else if (this.sendTouchData.Status == 1) { // YESの場合
					
					this.allMenchiWait.Clear();
					this.allTouchStateChangeWait.Add(true);
					
					this.multiStatus = Status.BattleTouchStateChangeWait;
				} else {
					this.allMenchiWait.Clear();
					this.allTouchStateChangeWait.Clear();
					this.multiStatus = Status.BattleStopWait;
					
					this.isWaiting = false;
				}
				break;
			case Status.BattleTouchStateChangeWait:
				if (IsWaitFlags (this.allTouchStateChangeWait)) {
					Toolbox.PhotonConnector.Command.SendServerStartMove();
					
					this.allTouchStateChangeWait.Clear();
					this.multiStatus = Status.BattleStopWait;
					
					this.isWaiting = false;
				}
				break;
			// Completes when the stop entries match the connected players. It also clears the
			// begin list, so the next StartBattleSyncBeginWait counts from zero.
			case Status.BattleStopWait:
				if (IsWaitFlags (this.allStopWait)) {
					this.allSyncBeginWait.Clear();
					this.allStopWait.Clear();
					
					this.isWaiting = true;
					
					this.multiStatus = Status.BattleStop;
				}
				break;
			// Stays here until a Start method sets another state; IsBattleStop reports it.
			case Status.BattleStop:
				break;
			case Status.MenchiBeam:
				Toolbox.PhotonConnector.Command.SendServerMenchiTapData(this.sendMenchiTapData);
				
				this.isWaiting = true;
				
				// Status 2 returns to BattleSync with isWaiting set, so the sync data is sent only
				// after a Start call clears the flag. Status 1 waits for menchi entries. Any other
				// value stays in MenchiBeam with isWaiting set.
				if (this.sendMenchiTapData.Status == 2) {
					this.multiStatus = Status.BattleSync;
				} else if (this.sendMenchiTapData.Status == 1) {
					this.multiStatus = Status.MenchiBeamWait;
					this.isWaiting = false;
				}
				break;
			case Status.MenchiBeamWait:
				if (IsWaitFlags (this.allMenchiWait)) {
					this.allMenchiWait.Clear();
					this.isWaiting = true;
					
					// 相手の戦闘終了後に行う処理の未着を防ぐために送った相手と受けた側で処理を分ける
					if (Toolbox.PhotonStateManager.IsPlayerMe) {
						this.multiStatus = Status.TankaBattle;
					}
					else {
						this.multiStatus = Status.BattleStopWait;
					}
				}
				break;
			// When reached from MenchiBeamWait, isWaiting is already true, so the tanka data goes
			// out only after StartTankaBattle stores it and clears the flag.
			case Status.TankaBattle:
				Toolbox.PhotonConnector.Command.SendServerTankaBattleData(this.sendTankaData);
				this.multiStatus = Status.BattleStopWait;
				this.isWaiting = true;
				break;
			case Status.TankaTimeOver:
				Toolbox.PhotonConnector.Command.SendServerTankaTimeOver();
				this.multiStatus = Status.BattleStopWait;
				this.isWaiting = true;
				break;
				
			// Turn processing and both enemy attack phases follow the same two steps. The wait
			// state clears isWaiting on completion so the next Update sends the command from the
			// following state, which then parks in BattleStopWait with isWaiting set.
			case Status.TurnProcWait:
				if (IsWaitFlags (this.allTurnProcWait)) {
					
					this.multiStatus = Status.TurnProcDone;
					
					this.allTurnProcWait.Clear();
					this.isWaiting = false;
				}
				break;
			case Status.TurnProcDone:
				Toolbox.PhotonConnector.Command.SendServerTurnProc();
				this.multiStatus = Status.BattleStopWait;
				this.isWaiting = true;
				break;
			case Status.EnemyAttackStartWait:
				if (IsWaitFlags (this.allEnemyAttackWait)) {
					
					this.multiStatus = Status.EnemyAttackStart;
					
					this.allEnemyAttackWait.Clear();
					this.isWaiting = false;
				}
				break;
			case Status.EnemyAttackStart:
				Toolbox.PhotonConnector.Command.SendServerEnemyAttackStart();
				this.multiStatus = Status.BattleStopWait;
				this.isWaiting = true;
				break;
			case Status.EnemyAttackEndWait:
				if (IsWaitFlags (this.allEnemyAttackEndWait)) {
					
					this.multiStatus = Status.EnemyAttackEnd;
					
					this.allEnemyAttackEndWait.Clear();
					this.isWaiting = false;
				}
				break;
			case Status.EnemyAttackEnd:
				Toolbox.PhotonConnector.Command.SendServerEnemyAttackEnd();
				this.multiStatus = Status.BattleStopWait;
				this.isWaiting = true;
				break;
				
			// Moves to ContinueSync with isWaiting set. The send happens when StartContinueSync
			// supplies the data and runs Update.
			case Status.ContinueSyncBeginWait:
				if (IsWaitFlags (this.allContinueSyncBeginWait)) {
					this.multiStatus = Status.ContinueSync;
					this.allContinueSyncBeginWait.Clear();
					this.isWaiting = true;
				}
				break;
			case Status.ContinueSync:
				// As in BattleSync, the wait list restarts with this client's own entry.
				Toolbox.PhotonConnector.Command.SendContinueSync(this.sendContinueData);
				this.allContinueSyncWait.Clear();
				this.allContinueSyncWait.Add(true);
				this.multiStatus = Status.ContinueSyncWait;
				break;
			case Status.ContinueSyncWait:
				if (IsWaitFlags (this.allContinueSyncWait)) {
					// クリア
					this.multiStatus = Status.ContinueLose;
					this.allContinueSyncWait.Clear();
					this.isWaiting = true;
				}
				break;
				
			case Status.ContinueLose:
				break;
			}
		}
	}
}
