/*
 * Turns game events into broadcast messages. Each method calls
 * Toolbox.PhotonConnector.PhotonSendDataToAll with one event code and a string body, which is
 * either empty or the JsonFx JSON of the given data. Client methods use
 * NetworkMultiplayClientStatus codes and are mostly called from PhotonClientState's Update and
 * Start methods. Server methods use NetworkMultiplayServerStatus codes, the same enum
 * PhotonClientState.InitPhoton switches on when events arrive. Two server sends also set local
 * flags right after broadcasting.
 */
using UnityEngine;

public class PhotonCommand : MonoBehaviour, IManager {
    
    //Client 2
    public void SendClientSyncBeginSend()
    {
        // Signal-only messages like this one carry string.Empty as the body, so the event code is
        // the whole message.
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayClientStatus.Status.ClientSyncBeginSend, string.Empty);
    }

    //Client 12
    public void SendClientSyncContinueSend() {
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayClientStatus.Status.ClientSyncContinueSend, string.Empty);
    }

    //Client 13
    public void SendClientSyncContinueWaitSend() {
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayClientStatus.Status.ClientSyncContinueWaitSend, string.Empty);
    }

    //Client 3
    public void SendClientSyncWaitSend()
    {
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayClientStatus.Status.ClientSyncWaitSend, string.Empty);
    }

    //Client 4
    public void SendClientTouchData(MultiplayBattlePlayerTouchData touchData)
    {
        // The data object is serialized to JSON here and sent as a string. InitPhoton hands
        // content.ToString() to the receiver methods, so the JSON arrives there as text.
        string jsonData = JsonFx.Json.JsonWriter.Serialize(touchData);
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayClientStatus.Status.ClientTouchData, jsonData);
    }

    //Client 5
    public void SendClientTouchStatusChange()
    {
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayClientStatus.Status.ClientTouchStatusChange, string.Empty);
    }

    //Client 6
    public void SendClientStopData(MultiplayBattleStopData stopData)
    {
        string jsonData = JsonFx.Json.JsonWriter.Serialize(stopData);
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayClientStatus.Status.ClientStop, jsonData);
    }

	//Client 7
	public void SendClientMenchiBeamData(MultiplayMenchiBeamData menchiData)
	{
		string jsonData = JsonFx.Json.JsonWriter.Serialize(menchiData);
		Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayClientStatus.Status.ClientMenchiBeamData, jsonData);
	}
	//Client 8
	public void SendClientTankaBattleData(MultiplayTankaData tankaData)
	{
		string jsonData = JsonFx.Json.JsonWriter.Serialize(tankaData);
		Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayClientStatus.Status.ClientTankaBattleData, jsonData);
	}

	//Client 9
	public void SendClientTankaTimeOver()
	{
		Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayClientStatus.Status.ClientTankaTimeOver, string.Empty);
	}

	//Client 10
	public void SendClientMenchiBeamReceived()
	{
		Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayClientStatus.Status.ClientMenchiBeamReceived, string.Empty);
	}
	//Client 11
	public void SendClientTankaBattleReceived()
	{
		Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayClientStatus.Status.ClientTankaBattleReceived, string.Empty);
	}
    //Client 14
    public void SendClientTurnProc()
    {
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayClientStatus.Status.ClientTurnProc, string.Empty);
    }

    //Client 15
    public void SendClientEnemyAttack()
    {
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayClientStatus.Status.ClientEnemyAttack, string.Empty);
    }

    //Client 16
    public void SendClientEnemyAttackEnd()
    {
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayClientStatus.Status.ClientEnemyAttackEnd, string.Empty);
    }
    //Server 35
    public void SendServerGameStart()
    {
        // The broadcast goes out first; then IsGameStart is set, and BattleStartCallback runs
        // locally if one is assigned.
        Console.LogCurrentMethod();

        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayServerStatus.Status.ServerGameStart, string.Empty);

        Mirabex.Data.NetworkMultiPlay.IsGameStart = true;
        if(Toolbox.PhotonStateManager.BattleStartCallback != null) {
            Toolbox.PhotonStateManager.BattleStartCallback();
        }
    }

    /// <summary>
    /// Builds an array one longer than PlayerCharacters. For 3 players, indexes 0 to 2 hold them
    /// and index 3 holds disUser, which is appended without checking whether it is already in the
    /// list. Both characters of each player are serialized to JSON strings first, so the outgoing
    /// JSON nests them as string fields. The first constructor argument is always empty.
    /// </summary>
    public void SendServerUpdateFriendBattle(NtPlayer disUser) {

        // シリアライズするときに参照型だと上手くいかなかったため配列に詰める
        MatchingData<string>[] arr = new MatchingData<string>[Mirabex.Data.NetworkMultiPlay.PlayerCharacters.Count + 1];

        for (int i = 0; i < Mirabex.Data.NetworkMultiPlay.PlayerCharacters.Count; i ++) {
            NtPlayer d = Mirabex.Data.NetworkMultiPlay.PlayerCharacters[i];
            arr[i] = new MatchingData<string> (
                string.Empty,
                d.UserId,
                d.UserName,
                JsonFx.Json.JsonWriter.Serialize(d.Character1),
                JsonFx.Json.JsonWriter.Serialize(d.Character2),
                d.Connection,
                d.SlotId,
                d.PlayerNumber
            );
        }

        arr[Mirabex.Data.NetworkMultiPlay.PlayerCharacters.Count] = new MatchingData<string>(
            string.Empty,
            disUser.UserId,
            disUser.UserName,
            JsonFx.Json.JsonWriter.Serialize(disUser.Character1),
            JsonFx.Json.JsonWriter.Serialize(disUser.Character2),
            disUser.Connection,
            disUser.SlotId,
            disUser.PlayerNumber
        );

        string jsonData = JsonFx.Json.JsonWriter.Serialize(arr);
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayServerStatus.Status.ServerUpdateFriendBattle, jsonData);

    }

    //Server 36
    public void SendServerSync(MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> syncData)
    {
        // Converts to the string-typed sync shape. Each character and item value becomes its own
        // JSON string under the same key, while Player, Hp and Seed are copied as they are. The
        // whole object is then serialized again.
        var refSyncData = new MultiplayBattleSyncData<string, string>();
        foreach(var value in syncData.BattleCharacters) {
            refSyncData.BattleCharacters.Add(value.Key, JsonFx.Json.JsonWriter.Serialize(value.Value));
        }
        foreach(var value in syncData.BattleItem) {
            refSyncData.BattleItem.Add(value.Key, JsonFx.Json.JsonWriter.Serialize(value.Value));
        }
        refSyncData.Player = syncData.Player;
        refSyncData.Hp = syncData.Hp;
        refSyncData.Seed = syncData.Seed;
        string jsonData = JsonFx.Json.JsonWriter.Serialize(refSyncData);
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayServerStatus.Status.ServerSyncData, jsonData);
    }

    //Server 43
    public void SendContinueSync(MultiplayContinueData contiData) {
        string jsonData = JsonFx.Json.JsonWriter.Serialize(contiData);
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayServerStatus.Status.ServerContinueData, jsonData);
    }

    //Server 37
    public void SendServerTouchData(MultiplayBattlePlayerTouchData touchData)
    {
        string jsonData = JsonFx.Json.JsonWriter.Serialize(touchData);
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayServerStatus.Status.ServerTouchData, jsonData);
    }

    //Server 38
    public void SendServerStartMove()
    {
        // Besides broadcasting, sets IsStartMove on the state manager right away.
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayServerStatus.Status.ServerStartMove, string.Empty);
        Toolbox.PhotonStateManager.IsStartMove = true;
    }

    //Server 39
    public void SendServerDeadFlag(MultiplayDeadFlagData deadChara)
    {
        string jsonData = JsonFx.Json.JsonWriter.Serialize(deadChara);
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayServerStatus.Status.ServerDeadFlagData, jsonData);
    }

	//Server 40
	public void SendServerMenchiTapData(MultiplayMenchiBeamData menchiData)
	{
		// Serializes the same MultiplayMenchiBeamData type as the client send, but under the
		// server code. The two directions are told apart only by event code.
		string jsonData = JsonFx.Json.JsonWriter.Serialize(menchiData);
		Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayServerStatus.Status.ServerMenchiBeamData, jsonData);
	}
	//Server 41
	public void SendServerTankaBattleData(MultiplayTankaData tankaData)
	{
		string jsonData = JsonFx.Json.JsonWriter.Serialize(tankaData);
		Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayServerStatus.Status.ServerTankaBattleData, jsonData);
	}

	//Server 42
	public void SendServerTankaTimeOver()
	{
		Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayServerStatus.Status.ServerTankaTimeOver, string.Empty);
	}
    //Server 45
    public void SendServerTurnProc()
    {
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayServerStatus.Status.ServerTurnProc, string.Empty);
    }

    //Server 46
    public void SendServerEnemyAttackStart() {
        // The enemy attack start and end sends carry no body; InitPhoton routes their codes to
        // receiver methods that take no arguments.
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayServerStatus.Status.ServerEnemyAttack, string.Empty);
    }

    public void SendServerEnemyAttackEnd() {
        Toolbox.PhotonConnector.PhotonSendDataToAll((int)NetworkMultiplayServerStatus.Status.ServerEnemyAttackEnd, string.Empty);
    }
}
