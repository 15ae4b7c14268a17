/*
 * Keeps the room's players and rebuilds a fixed four-slot character list from them. Assigning
 * Players clones each entry into PlayerCharacters, and when there are fewer than four players it
 * reuses them in second slots (SlotId 2). Once all four slots are filled, it tells
 * NetworkMultiPlayManager to rebuild player numbers and names. ResetPlayers re-reads the players
 * from Photon's player list, and ResetPlayersOrder renumbers them before calling it.
 * ReplaceDisconnectedPlayerID marks a user as disconnected and hands that user's slots over to the
 * first slot's user.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Mirabex
{
/// <summary>
/// Network multi play.
/// ルームに入っている時点の全プレイヤー情報を持つ。
/// </summary>
public class NetworkMultiPlay {

		public const int MaxPlayersOneRoom = 4;

		/// <summary>
		/// プレイ開始まで使うデータ
		/// </summary>
		public NetworkMultiPlay() {
            IsUpdate = false;
            IsGameStart = false;
            IsGameEnd = false;
            players = new List<NtPlayer>();
			PlayerCharacters = new List<NtPlayer>();
			Rooms = new List<NtMultiRoom>();
		}

		private bool issettingorder = false;

		public bool IsSettingOrder ()
		{
			return issettingorder;
		}

		public bool IsUpdate {
			get; set;
		}

		public bool IsGameStart {
			get; set;
		}

		public bool IsGameEnd {
			get; set;
		}

		public List<NtMultiRoom> Rooms {
			get; set;
		}

		private List<NtPlayer> players;

		public List<NtPlayer> Players {
			get { return players; }
			set {

				players = value;
				if( value == null ) { return; }

				// Setting Players to null returns before this point, so PlayerCharacters keeps its
				// previous contents in that case.
				PlayerCharacters.Clear();

				for( int i = 0; i < MaxPlayersOneRoom; i++ )
				{
					NtPlayer player = null;

					// Slots fill as follows. Two players give p0, p1, p0, p1, with the last two
					// set to SlotId 2. Three players give p0, p1, p2, p0, with the last one set to
					// SlotId 2. Four players fill each slot once. One player leaves slots 1 to 3
					// null.
					if( i == 0 )
					{
						if( value.Count > 0 )
						{
							player = value[0].Clone();
						}
					}
					else if( i == 1 )
					{
						if( value.Count > 1 )
						{
							player = value[1].Clone();
						}
					}
					else if( i == 2 )
					{
						if( value.Count > 2 )
						{
							player = value[2].Clone();
						}
						else if( value.Count == 2 )
						{
							// １P2P参加はプレイヤーナンバー3をもらう
							player = value[0].Clone();
							player.SlotId = 2;
						}

					}
					else if( i == 3 )
					{
						if( value.Count == 2 )
						{
							// １P2P参加はプレイヤーナンバー4をもらう
							player = value[1].Clone();
							player.SlotId = 2;
                            
						}
						else if( value.Count == 3 )
						{
							// 1P3P参加はプレイヤーナンバー4をもらう
							player = value[0].Clone();
							player.SlotId = 2;
						}
						else if( value.Count == 4 )
						{
							player = value[3].Clone();
						}
					}
					PlayerCharacters.Add( player );
				}
				
				// nullのプレイヤーの入っているroomはjoin不可とする
				if( !PlayerCharacters.Any( p => p == null ) )
				{
					// These manager calls run only when no slot is null, so a room with a single
					// player never reaches them.
					NetworkMultiPlayManager.GetInstance().InitPlayerNumberList();
					NetworkMultiPlayManager.GetInstance().SetPlayerName();
				}
			}
		}

		public List<NtPlayer> PlayerCharacters;

		/// <summary>
		/// 順番を直す
		/// </summary>
		public void ResetPlayers() {
			Console.LogCurrentMethod();
			// Photon players whose custom properties don't parse are dropped. The rest are sorted
			// by PlayerNumber and assigned through the setter, so PlayerCharacters is rebuilt too.
			Players = PhotonNetwork.playerList
				.Select( p => NtPlayer.GetPlayer( p ) )
				.Where( p => p != null )
				.OrderBy( np => np.PlayerNumber )
				.ToList();
		}


		~NetworkMultiPlay() {
			AllClear();

			players = null;
			PlayerCharacters = null;
			Rooms.Clear();
			Rooms = null;
		}

		/// <summary>
		/// playerListに入っているのCustomPropertiesがnullでないことを確認する
		/// </summary>
		public bool IsPlayerPropertiesEnabled() {
			// Also true when the player list is empty.
			return PhotonNetwork.playerList.Count( p => p.customProperties == null ) == 0;
		}

		public void ResetPlayersOrder() {
			// The flag stops a nested call from running a second renumbering while one is in
			// progress.
			if( issettingorder ) { return; }
			Console.LogCurrentMethod();
			issettingorder = true;
			for( int i = 0; i < Players.Count; ++i ) {
				// This closes gaps in the numbering: with numbers 1 and 3, the second player
				// becomes 2. The new number is written back to that player's Photon custom
				// properties.
				if( Players[i].PlayerNumber > i + 1 ) {
					PhotonPlayer pp = PhotonNetwork.playerList
						.FirstOrDefault( pp1 => NtPlayer.GetPlayer( pp1 ) != null && NtPlayer.GetPlayer( pp1 ).PlayerNumber == Players[i].PlayerNumber );
					if( pp != null ) {
						Players[i].PlayerNumber = i + 1;
						pp.SetCustomProperties( Players[i].ToHashtable() );
					}
				}
			}
			// Reads the list again from Photon after the property updates, then sets IsUpdate so
			// the change is picked up.
			ResetPlayers();
			issettingorder = false;
			IsUpdate = true;
		}

		/// <summary>
		/// すべてリセットする
		/// </summary>
		public void AllClear() {
			IsUpdate = false;
			IsGameStart = false;
			IsGameEnd = false;
			Players.Clear();
			PlayerCharacters.Clear();
		}

		/// <summary>
		/// フレンドがいるかどうか
		/// </summary>
		public bool IsThereFriend() {
			
			if( Players == null ) {
				return false;
			}
			if( Mirabex.Data.UserFriendList.FriendList == null ) {
				return false;
			}
			
			// Returns true as soon as any player's UserId matches a friend's UserID.
			foreach( var player in Players ) {
				foreach( var friend in Mirabex.Data.UserFriendList.FriendList ) {
					if( friend.FriendPlayerStatus.UserID == player.UserId )  {
						return true;
					}
				}
			}
			return false;
		}

	/// <summary>
	/// 切断されたプレイヤーの代わりのプレイヤーを付ける
	/// </summary>
	public NtPlayer ReplaceDisconnectedPlayerID( string uid ) {
		
		// nullチェック
		if( players == null ) {
			return null;
		}
		if( players.Count <= 0 ) {
			return null;
		}
		if( this.PlayerCharacters == null ) {
			return null;
		}
		if( this.PlayerCharacters.Count <= 0 ) {
			return null;
		}
		
		
		// 切断されたプレイヤー
		NtPlayer dPlayer = null;

		
		// Playerのへんこう
		foreach( NtPlayer j in players ) {
			if( j.UserId == uid ) {
				dPlayer = j;
				j.Connection = false;
				// みつけた
				break;
			}
		}
		
		// PlayerCharactersの変更
		foreach( NtPlayer j in this.PlayerCharacters ) {
			// Only the cloned entries in PlayerCharacters take the first slot's number, id and
			// name; their Character references are kept, and the matching entry in players keeps
			// its own identity with only Connection cleared.
			if( j != null && j.UserId == uid ) {
				j.PlayerNumber = this.PlayerCharacters[0].PlayerNumber;
				j.UserId = this.PlayerCharacters[0].UserId;
				j.UserName = this.PlayerCharacters[0].UserName;
				j.Connection = false;
			}
		}
		
		// This is the entry from players rather than a slot clone, and it is null if no player has
		// that user id.
		return dPlayer;
	}
}
}
