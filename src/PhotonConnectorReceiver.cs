/*
 * Handles incoming multiplayer battle messages for both the host and the guests of a Photon
 * session. Each handler in the server region returns at once on a client, and each one in the
 * client region returns at once on the server. The rest either deserialize a JsonFx payload into
 * the PhotonStateManager on the same GameObject, or call one of its wait or start methods. Some
 * also reply through PhotonCommand or drive battle UI with SendMessage. On a client, game start
 * runs a coroutine that saves the deck, calls the multi-quest start API and then switches to the
 * Battle scene. Start must run before any handler, because it caches both components and registers
 * this instance in Toolbox.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class PhotonConnectorReceiver : MonoBehaviour, IManager
{
	/// <summary>
	/// Used only to send acknowledgements back to the server: the touch status change, menchi beam
	/// received and tanka battle received replies.
	/// </summary>
	private PhotonCommand command;
	private PhotonStateManager stateManager;
	/// <summary>
	/// Blocks duplicate game-start messages. It is set on the first one and cleared only inside the
	/// QuestStartMlt callback when no forced error occurs. If the deck save fails, an error box
	/// appears or an error is forced, it stays true and later game-start messages are ignored.
	/// </summary>
	private bool isGameStartReceived = false;
	/// <summary>
	/// Shared by QuestStartConnect, CreateQuestErrorWindow and TapQuestErrorWindow, so the tap
	/// handler can destroy whichever box was created last.
	/// </summary>
	private MirabexCommonMessageBox questErrorMesBox;
	
	public void Start()
	{
		Toolbox.PhotonConnectorReceiver = this;
		// Both lookups need PhotonCommand and PhotonStateManager on this same GameObject.
		// Otherwise the fields stay null and the handlers that use them will throw.
		command = gameObject.GetComponent<PhotonCommand>();
		stateManager = gameObject.GetComponent<PhotonStateManager>();
	}

	#region RPC on Server
	/// <summary>
	/// Like the other payload-free server handlers below, it ignores receivedData and only calls
	/// the matching AddAll method on the state manager.
	/// </summary>
	public void ReceiveClientSyncBeginSend(string receivedData)
	{
		if(Toolbox.PhotonConnector.IsClient) return;
		stateManager.AddAllSyncBeginWait();
	}

	public void ReceiveClientSyncContinueSend(string receiveData)
	{
		if(Toolbox.PhotonConnector.IsClient) return;
		stateManager.AddAllContinueSyncBeginWait();
	}
	
	public void ReceiveClientSyncContinueWaitSend(string receiveData)
	{
		if(Toolbox.PhotonConnector.IsClient) return;
		stateManager.AddAllContinueLoseSyncWait();
	}

	public void ReceiveClientSyncWaitSend(string receivedData)
	{
		if(Toolbox.PhotonConnector.IsClient) return;
		stateManager.AddAllSyncWait();
	}

	public void ReceiveClientTouchData(string receivedData)
	{
		if(Toolbox.PhotonConnector.IsClient) return;

		// The same object is stored on the state manager and also passed straight to
		// StartServerBattleSendTouch.
		MultiplayBattlePlayerTouchData mbPlayerTouchData = JsonReader.Deserialize<MultiplayBattlePlayerTouchData>(receivedData);
		stateManager.MultiplayBattlePlayerTouchData = mbPlayerTouchData;
		stateManager.StartServerBattleSendTouch(mbPlayerTouchData);
	}

	public void ReceiveClientTouchStatusChange(string receivedData)
	{
		if(Toolbox.PhotonConnector.IsClient) return;
		stateManager.AddAllTouchStateChangeWait();
	}
	
	public void ReceiveClientStop(string receivedData)
	{
		if(Toolbox.PhotonConnector.IsClient) return;
		MultiplayBattleStopData stopData = JsonReader.Deserialize<MultiplayBattleStopData>(receivedData);
		// A stop message is counted only when Player is 0 or more. A negative player value is
		// dropped silently.
		if(stopData.Player >=0)
		{
			stateManager.AddAllStopWait();
		}
	}
	
	public void ReceiveClientMenchiBeamData(string receivedData)
	{
		if(Toolbox.PhotonConnector.IsClient) return;
		MultiplayMenchiBeamData mbBeamData = JsonReader.Deserialize<MultiplayMenchiBeamData>(receivedData);
		stateManager.MultiplayMenchiBeamData = mbBeamData;
		stateManager.StartServerMenchiBeam(mbBeamData);
		
		// Reads IsPlayerMe through Toolbox rather than the cached stateManager. When the local
		// side is not the acting player, it mirrors the beam in the UI: status 1 shows the tanka
		// and moves the turn to waiting, and any other status runs MenchiStartOther.
		if (!Toolbox.PhotonStateManager.IsPlayerMe)
		{
			if(mbBeamData.Status == 1)
			{
				Container.MenchiController.SendMessage("StartShowTanka");
				Container.Turn.SendMessage("ChangeStateToWaitMenchi");
			}
			else
			{
				Container.MenchiController.SendMessage("MenchiStartOther");
			}
		}
	}
	
	public void ReceiveClientTankaBattleData(string receivedData)
	{
		// Unlike the other server handlers, this one also runs on a client whose IsPlayerMe is
		// false. As a result, the else branch at the end is reached only on the server while
		// IsPlayerMe is true.
		if(Toolbox.PhotonConnector.IsClient && stateManager.IsPlayerMe) return;
		MultiplayTankaData tankaData = JsonReader.Deserialize<MultiplayTankaData>(receivedData);
		stateManager.MultiplayTankaData = tankaData;
		
		if (!stateManager.IsPlayerMe)
		{
			// Any status other than TankaJudge.Fail counts as success, so a new status value would
			// take the success path.
			if(tankaData.Status == (int)TankaJudge.Fail)
			{
				TankaManager.GetInstance().SetTankaResult(false);
				Container.TankaController.SendMessage("ChangeStateToTankaFailed");
				Container.Turn.SendMessage("ChangeStateToWaitTankaFailedProc");
			}
			else
			{
				TankaManager.GetInstance().SetTankaResult(true);
				Container.TankaController.SendMessage("ChangeStateToTankaSuccess");
				Container.Turn.SendMessage("ChangeStateToWaitTankaSuccessProc");
			}
		}
		else
		{
			stateManager.StartServerTankaBattle(tankaData);
		}
	}

	public void ReceiveClientMenchiBeamReceived(string receivedData)
	{
		if(Toolbox.PhotonConnector.IsClient) return;
		stateManager.AddAllMenchiBeamWait();
	}
	
	public void ReceiveClientTankaBattleReceived(string receivedData)
	{
		if(Toolbox.PhotonConnector.IsClient) return;
		stateManager.AddAllTankaBattleWait();
	}
	
	public void ReceiveClientTankaTimeOver()
	{
		// Uses the same guard as the tanka battle handler and carries no payload. The result is
		// always a failure.
		if(Toolbox.PhotonConnector.IsClient && stateManager.IsPlayerMe) return;
		
		TankaManager.GetInstance().SetTankaResult(false);
		Container.TankaController.SendMessage("ChangeStateToTankaFailed");
	}

	public void ReceiveClientTurnProc()
	{
		if(Toolbox.PhotonConnector.IsClient) return;
		stateManager.AddAllTurnProcWait();
	}
	
	public void ReceiveClientEnemyAttack()
	{
		if(Toolbox.PhotonConnector.IsClient) return;
		stateManager.AddAllEnemyAttackWait();
	}
	
	public void ReceiveClientEnemyAttackEnd()
	{
		if(Toolbox.PhotonConnector.IsClient) return;
		stateManager.AddAllEnemyAttackEndWait();
	}
	
	#endregion

	#region RPC on Client
	
	public void ReceiveServerGameStart( string receivedData )
	{
		if(Toolbox.PhotonConnector.IsServer) return;
		
		// Also ignored once the client state has reached BattleWait or later, so a late resend
		// cannot restart a battle already in progress.
		if(isGameStartReceived || Toolbox.PhotonStateManager.GetClientStatus() >= PhotonClientState.Status.BattleWait)
		{
			return;
		}
		isGameStartReceived = true;
		
		var charaInfoMation = CharacterInfomationFactory.instance;
		// Hides the character panel and disables the global menu buttons before the network work
		// starts, so the player cannot navigate away during it.
		if(charaInfoMation != null && charaInfoMation.isShowing)
		{
			charaInfoMation.HideCharacterInfomation();
		}
		var globalMenu = GlobalMenuFactory.instance;
		if(globalMenu != null) globalMenu.SetButtonActive(false);
		
		StartCoroutine(QuestStartConnect(receivedData));
	}
	
	private IEnumerator QuestStartConnect( string receivedData )
	{
		Console.LogCurrentMethod();

		// DeckId is 1-based while DeckList is 0-based. For example, deck 1 reads its three slots
		// from DeckList[0].
		int deckId = Mirabex.Data.UserStatus.UsingDeckId;

		// NowLoading制御をAPI実行のコネクトが行なうので
		Toolbox.NowLoadingManager.SetEnableNowLoading(false);

		// まず先にデッキを保存
		Toolbox.NetworkManager.Setup(NetworkManager.Type.SaveDeck, true);
		Toolbox.NetworkManager.SetParam_SaveDeck(
			(DeckId)deckId,
			Mirabex.Data.UserDeck.DeckList[deckId - 1].SlotId1,
			Mirabex.Data.UserDeck.DeckList[deckId - 1].SlotId2,
			Mirabex.Data.UserDeck.DeckList[deckId - 1].SlotId3
		);
		// The yield waits for the SaveDeck Connect coroutine, so the callback has already set this
		// flag by the time it is checked.
		bool savedDeck = true;
		yield return Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect((code1) =>
		{
			if(code1 != NetworkTaskBase.EndCode.Success)
			{
				// メニューに遷移しない、真っ黒のエラー回避
				savedDeck = false;
				return;
			}
		}));

		if(!savedDeck)
		{
			yield break;
		}
		
		// エラーメッセージを生成
		questErrorMesBox = MirabexUIUtility.CreateErrorMessage(MirabexSystem.SoftwareReset, true, true, false, true);
		
		// A non-null box from CreateErrorMessage is treated as an error state. The player is
		// force-disconnected and the search-list UI is torn down without a second disconnect, and
		// no quest is started.
		if(questErrorMesBox != null)
		{
			if(PhotonNetwork.player != null)
			{
				Toolbox.PhotonConnector.PhotonForceDisconnect(PhotonNetwork.player);
			}
			
			if(ScreenNetworkMultiSearchList.Instance)
			{
				ScreenNetworkMultiSearchList.Instance.DestroyUIPrefabInstanceWithoutDisconnect();
			}
		}
		else
		{
			// クエストの情報を設定する
			NtMultiRoom room = NtMultiRoom.GetCurrentRoom();
			// Copies the current room's quest into the user status so that QuestStartMlt and the
			// battle use the host's quest rather than the local selection.
			Mirabex.Data.UserStatus.SelectQuestId			= room.QuestId;
			Mirabex.Data.UserStatus.SelectQuestChapterId	= room.ChapterId;
			Mirabex.Data.UserStatus.IsSelectQuestEvent		= room.IsEventQuest;
			Mirabex.Data.UserStatus.IsSelectQuestMulti		= true;			// マルチクエストを選択
			Mirabex.Data.NetworkMultiPlay.IsGameStart		= true;			// ゲーム開始

			// クエストの開始情報を初期化
			Mirabex.Data.QuestResultPostData.Reset();
			Mirabex.Data.QuestResultPostData.host_userId = room.UserId;
			// The room's DropSeed is sent as the quest start timestamp. This keeps the value
			// identical for every member of the room.
			Mirabex.Data.QuestResultPostData.quest_start_timestamp = room.DropSeed;

			// QuestStartMlt
			Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestStartMlt, true);
			Toolbox.NetworkManager.SetParam_QuestStartMulti(
				Mirabex.Data.UserStatus.IsSelectQuestEvent,
				(int)room.QuestId,
				Mirabex.Data.QuestResultPostData.host_userId,
				Mirabex.Data.QuestResultPostData.quest_start_timestamp
			);

			// This Connect call is started but not yielded, so the coroutine goes on at once.
			// BattleStartCallback below therefore fires before the API result is known.
			StartCoroutine( Toolbox.NetworkManager.Connect((ret) =>
			{
				// The debug flag or SelectQuestInfo.IsError forces the error window whatever ret
				// is. In that path isGameStartReceived is not cleared.
				if (GarbezaUIDebugMenu.IsQuestStartError || Mirabex.Data.SelectQuestInfo.IsError)
				{
					// 強制エラー
					CreateQuestErrorWindow();
				}
				else
				{
					if (ret == NetworkTaskBase.EndCode.Success)
					{
						GarbezaUIDebug.Instance.SetVisibleMenu(false);

						Toolbox.NowLoadingManager.StopNowLoading();
						Toolbox.NowLoadingManager.SetEnableNowLoading(true);

						Toolbox.SceneManager.ChangeScene("Battle");
						Toolbox.PhotonStateManager.StartBattleWait();
					}
					// Cleared for any non-forced result, including a failed ret. A failed start
					// therefore leaves the scene unchanged but accepts a new game-start message.
					isGameStartReceived = false;
				}
			}));
			if(Toolbox.PhotonStateManager.BattleStartCallback != null)
			{
				Toolbox.PhotonStateManager.BattleStartCallback();
			}
		}
	}
	
	public void CreateQuestErrorWindow()
	{
		// Looks the window up by name so that repeated errors reuse one box instead of stacking
		// several.
		GameObject msgBoxObj = GameObject.Find("QuestErrorWindow");
		if(msgBoxObj == null)
		{
			GameObject frontPanel = Toolbox.UIManager.GetPanel("FrontGUI", false);
			questErrorMesBox = MirabexCommonMessageBox.CreateCommonMessageBox("QuestErrorWindow", frontPanel);
		
			if(questErrorMesBox != null)
			{
				var buttonList = new List<MirabexCommonMessageBox.MirabexMessageButtonState>();
				MirabexCommonMessageBox.MirabexMessageButtonState finishButtonInfo;

				// The text for key screen_questdeck01 becomes the message body, and
				// screen_questdeck02 supplies the title. The single button's label is given as an
				// ID.
				var errorCode = Toolbox.SystemText.Get("screen_questdeck01");
				finishButtonInfo.buttonText = "lbl_btn_0000";
				// The button's tap handler clears the box and returns to Main.
				finishButtonInfo.buttonTap = TapQuestErrorWindow;
				buttonList.Add(finishButtonInfo);

				questErrorMesBox.SetMessageBoxTitleFromID("screen_questdeck02");
				questErrorMesBox.SetMessageBoxMessageFromText(errorCode);
				questErrorMesBox.SetMessageBoxButtonFromID(buttonList.ToArray());
				// Keeps x and y and sets z to 0, because the Vector2 converts to a Vector3 with z
				// set to 0.
				questErrorMesBox.TransformRoot.transform.localPosition = new Vector2(questErrorMesBox.TransformRoot.transform.localPosition.x, questErrorMesBox.TransformRoot.transform.localPosition.y);
			}
		}
		else
		{
			// すでに生成している場合はボタンだけ再配置する
			questErrorMesBox = msgBoxObj.GetComponent<MirabexCommonMessageBox>();
			if(questErrorMesBox != null)
			{
				// Only the buttons are reset on the found box. Title and message are left as they
				// were.
				questErrorMesBox.ButtonReset();
			}
		}
	}
	
	public void TapQuestErrorWindow(GameObject obj, MirabexCommonMessageBox msgBox)
	{
		if(questErrorMesBox != null)
		{
			// The box is destroyed only if one is cached, but the scene change to Main happens
			// either way.
			GameObject.Destroy(questErrorMesBox.gameObject);
		}

		Toolbox.SceneManager.ChangeScene("Main");
	}
		
	public void ReceiveServerSyncData(string receivedData)
	{
		if(Toolbox.PhotonConnector.IsServer) return;
		
		// Characters and items arrive as JSON strings nested inside the outer JSON. Each has every
		// "¥¥" sequence removed before it is deserialized into its typed object.
		var serverSyncData = JsonReader.Deserialize<MultiplayBattleSyncData<string, string>>(receivedData);
		var mbSyncData = new MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData>();
		foreach(var info in serverSyncData.BattleCharacters)
		{
			mbSyncData.BattleCharacters.Add( info.Key, JsonReader.Deserialize<MultiplayCharacterData>(info.Value.Replace("¥¥",System.String.Empty)));
		}
		
		foreach(var info in serverSyncData.BattleItem)
		{
			mbSyncData.BattleItem.Add( info.Key, JsonReader.Deserialize<MultiplayItemData>(info.Value.Replace("¥¥",System.String.Empty)));
		}
		// Player, Hp and Seed are copied as they are, and the finished object is stored before
		// StartSyncReceived runs.
		mbSyncData.Player = serverSyncData.Player;
		mbSyncData.Hp = serverSyncData.Hp;
		mbSyncData.Seed = serverSyncData.Seed;

		stateManager.MultiplayBattleSyncData = mbSyncData;
		stateManager.StartSyncReceived();
	}

	public void ReceiveServerTouchData(string receivedData)
	{
		if(Toolbox.PhotonConnector.IsServer) return;
		
		MultiplayBattlePlayerTouchData mbPlayerTouchData = JsonReader.Deserialize<MultiplayBattlePlayerTouchData>(receivedData);
		stateManager.MultiplayBattlePlayerTouchData = mbPlayerTouchData;

		// Only a positive status triggers the acknowledgement. A status of 0 or less is just
		// stored.
		if(mbPlayerTouchData.Status > 0)
		{
			command.SendClientTouchStatusChange();
		}
	}

	public void ReceiveServerContinueData(string receivedData)
	{
		if(Toolbox.PhotonConnector.IsServer) return;

		MultiplayContinueData continueData = JsonReader.Deserialize<MultiplayContinueData>(receivedData);
		stateManager.MultiplayContinueData = continueData;
		stateManager.StartContinueSyncReceived();
	}
	
	public void ReceiveServerStartMove(string receivedData)
	{
		if(Toolbox.PhotonConnector.IsServer) return;
		// Only raises the flag. Whatever polls IsStartMove has to act on it.
		stateManager.IsStartMove = true;
	}
	
	public void ReceiveServerDeadFlagData(string receivedData)
	{
		if(Toolbox.PhotonConnector.IsServer) return;
		MultiplayDeadFlagData mbDeadFlagData = JsonReader.Deserialize<MultiplayDeadFlagData>(receivedData);
		// Stored only. No acknowledgement is sent and no state change is started.
		stateManager.MultiplayDeadFlagData = mbDeadFlagData;
	}

	public void ReceiveServerMenchiBeamData(string receivedData)
	{
		if(Toolbox.PhotonConnector.IsServer) return;
		MultiplayMenchiBeamData mbBeamData = JsonReader.Deserialize<MultiplayMenchiBeamData>(receivedData);
		stateManager.MultiplayMenchiBeamData = mbBeamData;
		
		// For status 1 the client first acknowledges, then shows the tanka only if it is not the
		// acting player. Any other status runs MenchiStartOther on every client, including the
		// acting one.
		if(mbBeamData.Status == 1)
		{
			command.SendClientMenchiBeamReceived();
			if(!stateManager.IsPlayerMe)
			{
				Container.MenchiController.SendMessage("StartShowTanka");
			}
		}
		else
		{
			Container.MenchiController.SendMessage("MenchiStartOther");
		}
	}
	
	public void ReceiveServerTankaBattleData(string receivedData)
	{
		if(Toolbox.PhotonConnector.IsServer) return;
		MultiplayTankaData tankaData = JsonReader.Deserialize<MultiplayTankaData>(receivedData);
		stateManager.MultiplayTankaData = tankaData;

		// The acknowledgement is sent before the result is applied, and it is sent whether or not
		// this client is the acting player.
		command.SendClientTankaBattleReceived();
		if(!stateManager.IsPlayerMe)
		{
			if(tankaData.Status == (int)TankaJudge.Fail)
			{
				TankaManager.GetInstance().SetTankaResult(false);
				Container.TankaController.SendMessage("ChangeStateToTankaFailed");
				Container.Turn.SendMessage("ChangeStateToWaitTankaFailedProc");
			}
			else
			{
				TankaManager.GetInstance().SetTankaResult(true);
				Container.TankaController.SendMessage("ChangeStateToTankaSuccess");
				Container.Turn.SendMessage("ChangeStateToWaitTankaSuccessProc");
			}
		}
	}
	
	/// <summary>
	/// Same failure handling as the server-side time-over handler, but here it runs on every
	/// client.
	/// </summary>
	public void ReceiveServerTankaTimeOver()
	{
		if(Toolbox.PhotonConnector.IsServer) return;
		
		TankaManager.GetInstance().SetTankaResult(false);
		Container.TankaController.SendMessage("ChangeStateToTankaFailed");
	}

	public void ReceiveServerTurnProc()
	{
		if(Toolbox.PhotonConnector.IsServer) return;
		// Like the two enemy-attack handlers below, it has no payload and only starts the matching
		// sync on the state manager.
		stateManager.StartTurnProcSyncReceived();
	}
	
	public void ReceiveServerEnemyAttack()
	{
		if(Toolbox.PhotonConnector.IsServer) return;
		stateManager.StartEnemyAttackSyncReceived();
	}
	
	public void ReceiveServerEnemyAttackEnd()
	{
		if(Toolbox.PhotonConnector.IsServer) return;
		stateManager.StartEnemyAttackEndSyncReceived();
	}

	public void ReceiveServerUpdateFriendBattle( string receivedData )
	{
		if(Toolbox.PhotonConnector.IsServer) return;

		var serverPlayerData = JsonReader.Deserialize<MatchingData<string>[]>(receivedData);
		// Needs at least PLAYER_NUM entries. A shorter or empty array leaves the current roster
		// unchanged.
		if(serverPlayerData == null || serverPlayerData.Length == 0 || serverPlayerData.Length < ScreenBattle.PLAYER_NUM) return;
		Mirabex.Data.NetworkMultiPlay.PlayerCharacters.Clear();
		// Only the first PLAYER_NUM entries form the roster. For example, with 3 entries and
		// PLAYER_NUM 2, entries 0 and 1 are added.
		for ( int i = 0; i < ScreenBattle.PLAYER_NUM; i++ )
		{
			var pd = serverPlayerData[i];
			NtPlayer ntPlayer = new NtPlayer(pd.UserId, pd.UserName, JsonReader.Deserialize<Character>(pd.Character1), JsonReader.Deserialize<Character>(pd.Character2), pd.Connection, pd.SlotId, pd.PlayerNumber);
			Mirabex.Data.NetworkMultiPlay.PlayerCharacters.Add(ntPlayer);
		}
		// The last array entry is treated as the host; in the 3-entry example that is entry 2. It
		// is rebuilt as an NtPlayer and handed to CreateDisconnectPopup.
		MatchingData<string> host = serverPlayerData[serverPlayerData.Length-1];
		NtPlayer hostPlayer = new NtPlayer(host.UserId, host.UserName, JsonReader.Deserialize<Character>(host.Character1), JsonReader.Deserialize<Character>(host.Character2), host.Connection, host.SlotId, host.PlayerNumber);
		Toolbox.PhotonConnector.CreateDisconnectPopup(hostPlayer, true);

		// Runs after the roster is rebuilt so that player numbers and names come from the new
		// list.
		NetworkMultiPlayManager.GetInstance().InitPlayerNumberList();
		NetworkMultiPlayManager.GetInstance().SetPlayerName();
	}

	#endregion
}
