/*
 * Holds multiplayer session state. MultiPlay keeps quest and chapter ids, a drop seed and the
 * matched and playing player lists, and owns a MultiPlayLobby. The lobby stores discovered servers
 * on the client side and the client roster on the server side. Every lobby mutator sets IsUpdate
 * to true so a poller can notice changes, and only the constructor and AllClear set it back to
 * false. Disconnects go through ReplaceDisconnectedPlayerID, which marks the player disconnected
 * in both player lists, and MultiPlay.AllClear also clears the lobby.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// マルチプレイロビー情報.
/// </summary>
public class MultiPlayLobby
{                
        /// <summary>
        /// 更新フラグ.
        /// </summary>
        public bool IsUpdate {
            get;
            set;
        }

        /// <summary>
        /// ゲーム開始.
        /// </summary>
        public bool IsGameStart {
            get;
            set;
        }

        /// <summary>
        /// ゲーム終了.
        /// </summary>
        public bool IsGameEnd {
            get;
            set;
        }

        /// <summary>
        /// クライアント用
        /// </summary>
        public List<MatchingData<Character>> ClientList {
            get;
            set;
        }

        /// <summary>
        /// サーバー用
        /// </summary>
        public List<MirabexBluetoothTitleData> ServerList {
            get;
            set;
        }
        
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public MultiPlayLobby()
        {
            this.IsUpdate = false;
            this.IsGameStart = false;
            this.IsGameEnd = false;

            this.ClientList = new List<MatchingData<Character>>();
            this.ServerList = new List<MirabexBluetoothTitleData>();
        }

        /// <summary>
        /// デストラクタ.
        /// </summary>
        ~MultiPlayLobby()
        {
            this.AllClear();
            this.ServerList = null;
            this.ClientList = null;
        }

        /// <summary>
        /// 全消去.
        /// </summary>
        public void AllClear()
        {            
            this.IsUpdate = false;
            this.IsGameStart = false;
            this.IsGameEnd = false;

            this.ClientList.Clear();
            this.ServerList.Clear();
        }

        /// <summary>
        /// サーバー追加(Client用)
        /// </summary>
        /// <param name="data"></param>
        /// <param name="peer"></param>
        public void AddServerList(string data, string peer)
        {                        
            // IsUpdate is raised before the null check, so a change is signalled even when the
            // list is missing and nothing is added.
            this.IsUpdate = true;
            if (this.ServerList == null) { return; }
            this.ServerList.Add(new MirabexBluetoothTitleData(data, peer));
        }
        
        /// <summary>
        /// サーバー削除(Client用)
        /// </summary>
        /// <param name="peer"></param>
        public void RemoveServerList(string peer)
        {                        
            this.IsUpdate = true;
            if (this.ServerList == null || this.ServerList.Count <= 0) { return; }
            // Removes only the first server whose PeerID matches. The break is required because
            // changing a List while foreach enumerates it throws InvalidOperationException.
            foreach (MirabexBluetoothTitleData data in this.ServerList) {
                if (data.PeerID.Equals(peer)) {
                    this.ServerList.Remove(data);
                    break;
                }
            }
        }
        
        /// <summary>
        /// コピー(Server用)
        /// </summary>
        /// <param name="srcList"></param>
        public void CopyClientList(List<MatchingData<Character>> srcList)
        {            
            this.IsUpdate = true;
            this.ClientList.Clear();
            // Adds references, not copies. ClientList then shares the same MatchingData instances
            // as srcList, so later edits to an entry show in both lists.
            foreach (MatchingData<Character> data in srcList) {
                this.ClientList.Add(data);
            }       
        }
        
        /// <summary>
        /// リストをクリア(Server用)
        /// </summary>
        public void ClearClientList()
        {                        
            this.IsUpdate = true;
            this.ClientList.Clear();
        }
}

/// <summary>
/// マルチプレイ情報.
/// </summary>
public class MultiPlay
{
		/// <summary>
		/// ロビー情報.
		/// </summary>
		public MultiPlayLobby Lobby;
	
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public MultiPlay()
        {
			this.QuestId = 0;
			this.ChapterId = 0;
								
			this.DropSeed = 0;

            this.MatchingPlayers = new List<MatchingData<Character>>();
            this.MultiPlayers = new List<MatchingData<Character>>();
            this.MultiCharacters = new List<Character>();
			
			this.Lobby = new MultiPlayLobby();
        }

        /// <summary>
        /// デストラクタ.
        /// </summary>
        ~MultiPlay()
        {
			this.QuestId = 0;
			this.ChapterId = 0;
			
            this.DropSeed = 0;

            this.MatchingPlayers = null;
            this.MultiPlayers = null;
            this.MultiCharacters = null;
			this.Lobby = null;
        }

        /// <summary>
        /// クエスト番号.
        /// </summary>
        public int QuestId {
            get;
            set;
        }

		/// <summary>
        /// チャプ番号.
        /// </summary>
        public int ChapterId {
            get;
            set;
        }
		
		/// <summary>
		/// ドロップ内部シード値.
		/// </summary>
		public int DropSeed {
            get;
            set;
        }
		
		/// <summary>
		/// マッチングプレイヤー情報.
		/// </summary>
        public List<MatchingData<Character>> MatchingPlayers {
            get;
            set;
        }

        /// <summary>
        /// マルチプレイヤー情報.
        /// </summary>
        public List<MatchingData<Character>> MultiPlayers {
            get;
            set;
        }
        
        /// <summary>
        /// マルチキャラクター情報.
        /// </summary>
        public List<Character> MultiCharacters {
            get;
            set;
        } 
		
		/// <summary>
		/// マルチプレイヤー切断情報を置き換える.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public MatchingData<Character> ReplaceDisconnectedPlayerID(string id)
		{
            // Returns null when either list is null or empty. Otherwise a MatchingData is always
            // returned.
            if (this.MatchingPlayers == null) { return null; }
            if (this.MatchingPlayers.Count <= 0) { return null; }
            if (this.MultiPlayers == null) { return null; }
            if (this.MultiPlayers.Count <= 0) { return null; }
			
			// If no MatchingPlayers entry matches id, this object keeps default fields and
			// IsInit() on it returns false.
			MatchingData<Character> retVal = new MatchingData<Character>();

            foreach (MatchingData<Character> data in this.MatchingPlayers) 
			{
				if(data.PeerId == null) { continue; }
				
                // The copy is taken before Connection is cleared, so the returned object keeps the
                // player's previous connection state. Only the first match is handled.
                if (data.PeerId.Equals(id)) 
				{
					//新しいIDに置き換えるプレイヤー
					retVal.SetData(data.PeerId, data.UserId, data.UserName, data.Character1, data.Character2, 
						data.Connection, data.SlotId, data.PlayerNumber);

                    data.Connection = false;
                    break;
                }
            }
			
			// There is no break here: every entry with this PeerId gets the first player's
			// PlayerNumber, UserId and UserName, while PeerId, SlotId and characters are kept. If
			// entry 0 is itself the disconnected one, only Connection changes.
			foreach(MatchingData<Character> data in this.MultiPlayers)
			{
				if(data.PeerId == null) { continue; }
				
				if(data.PeerId.Equals(id))
				{
					//切断したプレイヤーに入っているデータを先頭プレイヤーに変える
					data.PlayerNumber = this.MultiPlayers[0].PlayerNumber;
					data.UserId = this.MultiPlayers[0].UserId;
					data.UserName = this.MultiPlayers[0].UserName;
					
					//接続フラグをFalseにする
					data.Connection = false;
				}
			}

			return retVal;
		}
		
		/// <summary>
		/// 全削除.
		/// </summary>
		public void AllClear()
		{			
			this.QuestId = 0;
			this.ChapterId = 0;
			
		    this.DropSeed = 0;

            this.MatchingPlayers.Clear();
            this.MultiPlayers.Clear();
            this.MultiCharacters.Clear();
			
			this.Lobby.AllClear();
		}
		
		/// <summary>
		/// BlueToothJ通信タイプ.
		/// </summary>
		/// <returns>通信タイプ.</returns>
		public BlueToothConnector.ConnectTypes ConnectType()
		{
			// Returns None instead of dereferencing when no Bluetooth connector exists.
			if(Toolbox.BlueToothConnector == null) { return BlueToothConnector.ConnectTypes.None; }
			
			return Toolbox.BlueToothConnector.ConnectType;
		}
		
		/// <summary>
		/// ID・フレンドID照合(フレンドが参加しているか).
		/// </summary>
		/// <returns>true=参加している・false=参加していない.</returns>
		public bool IsThereFriend()
		{
			if(this.MultiPlayers == null) { return false; }
			if(Mirabex.Data.UserFriendList.FriendList == null) { return false; }
			
			// Returns true at the first player whose UserId equals any friend's UserID. The work
			// grows as the number of players times the number of friends.
			foreach(MatchingData<Character> md in this.MultiPlayers)
			{
				foreach(Friend f in Mirabex.Data.UserFriendList.FriendList)
				{
					if(f.FriendPlayerStatus.UserID == md.UserId)
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		public void DebugData()
		{
		}
	
}
