/*
 * Holds the Bluetooth multiplayer role (none, server or client) and a connected flag, and exposes
 * the command and state-manager components that other code reaches through Toolbox. On Start it
 * registers itself in Toolbox, attaches BlueToothCommand, BlueToothConnectorReceiver and
 * BlueToothStateManager to its own GameObject, and resets the role to None.
 * BlueToothStateManager.StartConnect later writes the role through ConnectType and then routes
 * each call to host or client state by reading IsServer and IsClient back from here.
 */
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using static Mirabex.Data;

/// <summary>
/// ブルートゥースコネクター
/// </summary>
public class BlueToothConnector : MonoBehaviour, IManager
{
    /// <summary>
    /// マルチプレイの接続方法の種類
    /// </summary>
    public enum ConnectTypes
    {
        None = 0,
        Server = 1,
        Client = 2,
    }

    /// <summary>
    /// Reset to None again in Start, so IsMultiplay stays false until
    /// BlueToothStateManager.StartConnect assigns a role through ConnectType.
    /// </summary>
    private ConnectTypes connectType;
    private bool isConnected = false;
    private string Logger;
    private bool isCallBack = false;
    private BlueToothCommand command;
    private BlueToothStateManager bluetoothStateManager;

    /// <summary>
    /// 切断したプレイヤーリスト
    /// </summary>
    private List<string> disconnectUserIdList = new List<string>();

    private MirabexCommonMessageBox bluetoothMessageBox;

    private string key = "PLACEHOLDER_KEY";

    /// <summary>
    /// 接続の種類
    /// </summary>
    public ConnectTypes ConnectType
    {
        get
        {
            return this.connectType;
        }
        set
        {
            this.connectType = value;
        }
    }
    /// <summary>
    /// サーバーとして接続かどうか
    /// </summary>
    public bool IsServer
    {
        get
        {
            // True only for Server; under None both this and IsClient are false.
            return this.connectType == ConnectTypes.Server;
        }
    }
    /// <summary>
    /// クライアントとして接続かどうか
    /// </summary>
    public bool IsClient
    {
        get
        {
            return this.connectType == ConnectTypes.Client;
        }
    }
    /// <summary>
    /// マルチプレイとして接続かどうか
    /// </summary>
    public bool IsMultiplay
    {
        get
        {
            // Any role other than None counts as multiplayer. Because None makes IsServer and
            // IsClient both false, the state manager's IsClient-guarded host calls and
            // IsServer-guarded client calls both go through under None.
            return this.connectType != ConnectTypes.None;
        }
    }
    /// <summary>
    /// 接続中かどうか
    /// </summary>
    public bool IsConnected
    {
        get
        {
            return this.isConnected;
        }
    }
    /// <summary>
    /// ブルートゥースコマンド
    /// </summary>
    /// <value>
    /// ブルートゥースコマンド
    /// </value>
    public BlueToothCommand Command
    {
        get 
        {
            return this.command;
        }
    }
    public BlueToothStateManager BluetoothStateManager
    {
        get
        {
            return this.bluetoothStateManager;
        }
    }

    // Use this for initialization
    private void Start()
    {
        // Registration comes first because the state classes read Toolbox.BlueToothConnector
        // without a null check, so this Start must run before any state call.
        Toolbox.BlueToothConnector = this;
        // Command is assigned only here; BlueToothServerState.StartDeadFlag sends through
        // Command.SendServerDeadFlag and needs this component to exist.
        this.command = this.gameObject.AddComponent<BlueToothCommand>();
        this.gameObject.AddComponent<BlueToothConnectorReceiver>();
        // The state manager is added on the same GameObject; its own Start registers it in Toolbox
        // and builds fresh host and client state.
        this.bluetoothStateManager = this.gameObject.AddComponent<BlueToothStateManager>();
        this.bluetoothMessageBox = null;
        this.connectType = ConnectTypes.None;
    }

    public void BlueToothGameStart()//ネイティブに書き移行した関数
    {
    }

    //ネイティブに書き移行した関数
    public void BlueToothConnectServer(int index)
    {
    }
    //ネイティブに書き移行した関数
    public void BlueToothConnectServer(string userName)
    {
    }

    public void BlueToothConnectClient(string userName)//ネイティブに書き移行した関数
    {
    }

    /// <summary>
    /// データをストリーミングします。プレイヤー番号の指定はなし。
    /// </summary>
    /// <param name="sendData"></param>
    public void BlueToothSendDataToAllPeers(string sendData)//ネイティブに書き移行した関数
    {   
    }
  
    public void BlueToothCancel()//ネイティブに書き移行した関数
    {
    }



    /// <summary>
    /// マルチプレイを終了。
    /// </summary>
    public void BlueToothDisconnect()//ネイティブに書き移行した関数
    {
    }


    public void getBlueToothNativeString(string nativeString)
    {
       
    }

    public void getBlueToothNativeSetup(string nativeString)
    {
     
    }

   
    public void getBlueToothNativeConnected(string nativeString)
    {
     

    }

    public void getBlueToothNativeDisconnected(string nativeString)
    {
      

     
    }

    /// <summary>
    /// コールバックフラグ設定
    /// </summary>
    /// <param name="flag"></param>
    public void SetCallBackFlag(bool flag)//ネイティブに書き移行した関数
    {
       
    }

    /// <summary>
    /// ブルートゥースのコールバック
    /// </summary>
    /// <returns></returns>
    /// <remarks>ネイティブから直接呼び出される</remarks>
    public string BlueToothConnectorCallBack()
    {
        // Returns the same fixed string on every call, whatever the connection state.
        return "not supported";
    }

    /// <summary>
    /// マルチプレイで切断したキャラクター情報の表示
    /// </summary>
    /// <param name="disUser">切断したユーザー</param>
    public void CreateDisconnectPopup(MatchingData<Character> disUser)
    {
    }

}
