/*
 * Describes one network player: user id and name, two deck characters, a connection flag, a slot
 * id choosing between the two characters, and a seat number. ToHashtable writes these values into
 * a Photon custom-property table under the PlayerKeys names, using strings for numbers and flags
 * and JSON for characters. GetPlayer reverses this and returns null when a player or any key is
 * missing. The parameterless-style constructor fills in the current user's data, and both
 * GetPlayer and Clone start from it before overwriting each field.
 */
using System.Collections;
using JsonFx.Json;


public class NtPlayer {

	/// <summary>
	/// プレイヤーキーのenum
	/// プレイヤーのキーワードとIDを結びつける構造体
	/// </summary>
	public enum PlayerKeys {
		/// <summary>
		/// Each key name is turned into a string by ToString, so "UserId" and the others are the
		/// actual property keys; renaming a member changes what is written and read over the
		/// network.
		/// </summary>
		UserId = 0,
		UserName,
		Character1,
		Character2,
		Connection,
		SlotId,
		PlayerNumber,
	}


	/// <summary>
	/// 全部入りのConstructor
	/// </summary>
	public NtPlayer( string userid, string username, Character ch1, Character ch2, bool connection, int slotid, int pnumber )
	{
		this.UserId		= userid;
		this.UserName	= username;
		this.Character1	= ch1;
		this.Character2	= ch2;
		this.Connection	= connection;
		this.SlotId		= slotid;
		this.PlayerNumber	= pnumber;
	}

	/// <summary>
	/// 自分のユーザー情報で参加する
	/// </summary>
	public NtPlayer( int no = 1 ) {

		// With no UserStatus loaded, the id, name and characters stay null, while Connection,
		// SlotId and PlayerNumber are still set.
		if( Mirabex.Data.UserStatus != null )
		{
			UserId = Mirabex.Data.UserStatus.UserId;
			UserName = Mirabex.Data.UserStatus.UserName;
			Character1 = Mirabex.Data.UserDeck.get( (DeckId)Mirabex.Data.UserStatus.UsingDeckId ).DeckFirstCharacter;
			Character2 = Mirabex.Data.UserDeck.get( (DeckId)Mirabex.Data.UserStatus.UsingDeckId ).DeckSecondCharacter;
		}
		Connection = true;
		this.SlotId = 1;
		PlayerNumber = no;
	}

	public string			UserId			{ get; set; } // ユーザーID
	public string			UserName		{ get; set; } // ユーザー名
	public Character		Character1		{ get; set; } // ユーザーが設定している使用キャラクター(1P)
	public Character		Character2		{ get; set; } // ユーザーが設定している使用キャラクター(2P)
	public bool				Connection		{ get; set; } // 切断判定
	public int				SlotId			{ get; set; } // 何Pかを定義するID (1 | 2)
	public int				PlayerNumber	{ get; set; } // 入室者の座席定義ID (1-4)

	public Character GetCharacter() {
		// Any SlotId other than 1 selects Character2.
		return SlotId == 1 ? Character1 : Character2;
	}

	/// <summary>
	/// 自分の情報を返す。
	/// </summary>
	public static NtPlayer GetCurrentPlayer() {
		return NtPlayer.GetPlayer( PhotonNetwork.player );
	}

	/// <summary>
	/// 任意のPphotonPlayerのユーザーからNetworkPlayer情報を返す
	/// </summary>
	public static NtPlayer GetPlayer( PhotonPlayer pp ) {
		
		if( pp == null ) {
			return null;
		}

		if( pp.customProperties == null ) {
			return null;
		}


		// Starting from the current user's data means every field is overwritten below; any
		// missing key returns null instead of a half-filled player.
		NtPlayer ret = new NtPlayer( 1 );
		ExitGames.Client.Photon.Hashtable dic = pp.customProperties;

		// UserId
		if( !dic.ContainsKey( NtPlayer.PlayerKeys.UserId.ToString() ) ) {
			return null; // keyerr
		}
		ret.UserId = dic[NtPlayer.PlayerKeys.UserId.ToString()].ToString();

		// UserName
		if( !dic.ContainsKey( NtPlayer.PlayerKeys.UserName.ToString() ) ) {
			return null; // keyerr
		}
		ret.UserName = dic[NtPlayer.PlayerKeys.UserName.ToString()].ToString();

		// Character1
		if( !dic.ContainsKey( NtPlayer.PlayerKeys.Character1.ToString() ) ) {
			return null; // keyerr
		}
		ret.Character1 = JsonReader.Deserialize<Character>( dic[NtPlayer.PlayerKeys.Character1.ToString()].ToString() );

		// Character2
		if( !dic.ContainsKey( NtPlayer.PlayerKeys.Character2.ToString() ) ) {
			return null; // keyerr
		}
		ret.Character2 = JsonReader.Deserialize<Character>( dic[NtPlayer.PlayerKeys.Character2.ToString()].ToString() );

		// Connection
		if( !dic.ContainsKey( NtPlayer.PlayerKeys.Connection.ToString() ) ) {
			return null; // keyerr
		}
		// Connection is stored as the text "1" or "0"; any nonzero number reads back as true, and
		// int.Parse throws if the text is not numeric.
		ret.Connection = ( int.Parse( dic[NtPlayer.PlayerKeys.Connection.ToString()].ToString() ) == 0 ) ? false : true;

		// SlotId
		if( !dic.ContainsKey( NtPlayer.PlayerKeys.SlotId.ToString() ) ) {
			return null; // keyerr
		}
		// SlotId and PlayerNumber are parsed the same way and throw on non-numeric text.
		ret.SlotId = int.Parse( dic[NtPlayer.PlayerKeys.SlotId.ToString()].ToString() );

		// PlayerNumber
		if( !dic.ContainsKey( NtPlayer.PlayerKeys.PlayerNumber.ToString() ) ) {
			return null; // keyerr
		}
		ret.PlayerNumber = int.Parse( dic[NtPlayer.PlayerKeys.PlayerNumber.ToString()].ToString() );

		return ret;
	}

	/// <summary>
	/// PhotonPlayer#Customプロパティ[]にセットできるHashTableを返す
	/// </summary>
	public ExitGames.Client.Photon.Hashtable ToHashtable() {
		ExitGames.Client.Photon.Hashtable ret = new ExitGames.Client.Photon.Hashtable();
		// Adds each field under its PlayerKeys name, matching what GetPlayer reads back.
		ret.Add( NtPlayer.PlayerKeys.UserId        .ToString(), this.UserId );
		ret.Add( NtPlayer.PlayerKeys.UserName      .ToString(), this.UserName.ToString() );
		ret.Add( NtPlayer.PlayerKeys.Character1    .ToString(), JsonWriter.Serialize( this.Character1 ) );
		ret.Add( NtPlayer.PlayerKeys.Character2    .ToString(), JsonWriter.Serialize( this.Character2 ) );
		// A bool is stored as "1" or "0" so that GetPlayer can parse it as an int.
		ret.Add( NtPlayer.PlayerKeys.Connection    .ToString(), ( this.Connection ? 1 : 0 ).ToString() );
		ret.Add( NtPlayer.PlayerKeys.SlotId        .ToString(), this.SlotId.ToString() );
		ret.Add( NtPlayer.PlayerKeys.PlayerNumber  .ToString(), this.PlayerNumber.ToString() );
		return ret;
	}
	
	public NtPlayer Clone() {
		
		// The two Character references are copied, not the Character objects, so a clone and its
		// source share the same instances.
		NtPlayer ret =  new NtPlayer(1);
		
		ret.UserId = this.UserId;
		ret.UserName = this.UserName;
		ret.Character1 = this.Character1;
		ret.Character2 = this.Character2;
		ret.Connection = this.Connection;
		ret.SlotId = this.SlotId;
		ret.PlayerNumber = this.PlayerNumber;
		
		return ret;
	}
}
