/*
 * MonoBehaviour manager holding the Bluetooth send calls. They are split into client messages
 * (match data, sync, touch, stop) and server messages (user data, game start, sync, dead flags,
 * menchi and tanka data), and each takes its payload type as a parameter.
 */
using UnityEngine;

public class BlueToothCommand : MonoBehaviour, IManager
{
    public void SendClientMatchData()
    {
    }

    /// <summary>
    /// BlueToothClientState calls this, SendClientSyncWaitSend and SendClientSyncContinueSend while
    /// connected and in a battle state.
    /// </summary>
    public void SendClientSyncBeginSend()
    {
    }

    public void SendClientSyncContinueSend()
    {
    }

    public void SendClientSyncWaitSend()
    {
    }

    public void SendClientTouchData(MultiplayBattlePlayerTouchData touchData)
    {
    }

    public void SendClientTouchStatusChange()
    {
    }

    public void SendClientStopData(MultiplayBattleStopData stopData)
    {
    }

    public void SendServerRequestUserData()
    {
    }

    public void SendServerUpdateFriend()
    {
    }

    public void SendServerGameStart()
    {
    }

    public void SendServerSync(MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> syncData)
    {
    }

    public void SendContinueSync(MultiplayContinueData contiData)
    {
    }

    public void SendServerTouchData(MultiplayBattlePlayerTouchData touchData)
    {
    }

    public void SendServerStartMove()
    {
    }

    public void SendServerDeadFlag(MultiplayDeadFlagData deadChara)
    {
    }

    public void SendServerMenchiTapData(MultiplayMenchiBeamData menchiData)
    {
    }

    public void SendServerTankaBattleData(MultiplayTankaData tankaData)
    {
    }
}
