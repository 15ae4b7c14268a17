/*
 * Converts between a multiplayer room description and the Photon room custom-property hashtable
 * that carries it. The constructor fills a new instance from the local player's status, the active
 * deck's first character and the GPS reading. ToHashtable writes every field under the RoomKeys
 * names, mostly as strings, and GetRoom reads them back, rejecting a room when a required key is
 * missing or unparseable. GetRooms builds the lobby list from open rooms, caps it at ten, and
 * prefers the nearest rooms when GPS is available. Because the enum names are the keys,
 * ToHashtable, GetRoom and GetRoomKeysForLobby must change together.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class NtMultiRoom
{
	public NtMultiRoom()
	{
		// Password starts at 1000 until the caller sets another value.
		this.Password = 1000;
		this.UserId = Mirabex.Data.UserStatus.UserId;
		this.Name = Mirabex.Data.UserStatus.UserName;
		this.QuestId = Mirabex.Data.UserStatus.SelectQuestId;
		this.IsEventQuest = Mirabex.Data.UserStatus.IsSelectQuestEvent;
		this.UserRank = Mirabex.Data.UserStatus.Rank;
		// Character ID, level, rarity and attribute come from the first character of the deck
		// chosen by UsingDeckId, with rarity and attribute looked up in the static character table
		// by that ID.
		this.CharaMid = (CharaId)Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).DeckFirstCharacter.CharaId;
		this.CharaLv = Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).DeckFirstCharacter.Level;
		this.CharaRarity = Mirabex.Data.Static.CharacterParamList.List[(CharaId)Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).DeckFirstCharacter.CharaId].RarityId;
		this.CharaAttribute = Mirabex.Data.Static.CharacterParamList.List[(CharaId)Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).DeckFirstCharacter.CharaId].AttributeId;
		this.CharaLuck = Mirabex.Data.UserDeck.get(DeckId.Deck1).DeckFirstCharacter.LuckPoint + Mirabex.Data.UserDeck.get((DeckId)Mirabex.Data.UserStatus.UsingDeckId).DeckFirstCharacter.LuckBonusPoint;
		// Takes the last location reading; zero coordinates stored here are later treated by
		// GetRooms as an unknown position.
		this.Latitude = Input.location.lastData.latitude;
		this.Longitude = Input.location.lastData.longitude;
		this.IsDisplay = true;
		this.ChapterId = Mirabex.Data.UserStatus.SelectQuestChapterId;
		// Unity's integer Random.Range excludes its upper bound, so the seed lies in 1 to 9999998.
		var seed = UnityEngine.Random.Range(1, 9999999);
		this.DropSeed = seed;
	}


	/// <summary>
	/// Only the member names matter to the shown code: each becomes its property key through
	/// ToString, and the numeric values are never used.
	/// </summary>
	public enum RoomKeys : int
	{
		userId,
		name,
		questId,
		isEventQuest,
		rank,
		charaMid,
		charaLv,
		charaRarity,
		charaAttribute,
		charaLuck,
		password,
		latlng,
		isDisplay,
		ChapterId,
		DropSeed,
	}


	/// <summary>
	/// Returns all fifteen key names, the same set ToHashtable writes.
	/// </summary>
	public static string[] GetRoomKeysForLobby()
	{
		string[] keys = {
			RoomKeys.userId.ToString(),
			RoomKeys.name.ToString(),
			RoomKeys.questId.ToString(),
			RoomKeys.isEventQuest.ToString(),
			RoomKeys.rank.ToString(),
			RoomKeys.charaMid.ToString(),
			RoomKeys.charaLv.ToString(),
			RoomKeys.charaRarity.ToString(),
			RoomKeys.charaAttribute.ToString(),
			RoomKeys.charaLuck.ToString(),
			RoomKeys.password.ToString(),
			RoomKeys.latlng.ToString(),
			RoomKeys.isDisplay.ToString(),
			RoomKeys.ChapterId.ToString(),
			RoomKeys.DropSeed.ToString(),
		};
		return keys;
	}

	public string RoomId { get; set; }
	public string UserId { get; set; }
	public string Name{ get; set; }
	public QuestId QuestId{ get; set; }
	public bool IsEventQuest{ get; set; }
	public int UserRank{ get; set; }
	public CharaId CharaMid{ get; set; }
	public int CharaLv{ get; set; }
	public RarityId CharaRarity{ get; set; }
	public AttributeId CharaAttribute{ get; set; }
	public int CharaLuck{ get; set; }
	public int Password{ get; set; }
	public float	Longitude{ get; set; }
	public float	Latitude{ get; set; }
	public bool IsDisplay{ get; set; }
	public int ChapterId{ get; set; }
	public int DropSeed{ get; set; }

	/// <summary>
	/// Rewrites the latlng entry of the current room's property table with the latest reading in
	/// the same POINT(longitude latitude) form; it returns unchanged when there is no room, no
	/// table or no existing latlng key.
	/// </summary>
	public static void SetLocation()
	{
		float Latitude = Input.location.lastData.latitude;
		float Longitude = Input.location.lastData.longitude;
		Room room = PhotonNetwork.room;
		if ( null == room ) {
			return;
		}
		ExitGames.Client.Photon.Hashtable cp = room.customProperties;
		if ( null == cp ) {
			return;
		}
		if ( cp.ContainsKey(RoomKeys.latlng.ToString()) )
		{
			cp[RoomKeys.latlng.ToString()] = "POINT(" + Longitude + " " + Latitude + ")";
		}
	}

	/// <summary>
	/// A null current room yields null through GetRoom's null check.
	/// </summary>
	public static NtMultiRoom GetCurrentRoom()
	{
		return NtMultiRoom.GetRoom(PhotonNetwork.room);
	}

	public static List<NtMultiRoom> GetRooms() {
		var rooms = PhotonNetwork.GetRoomList();
		// Keeps only rooms with a free slot, then drops any room GetRoom rejects.
		var openRooms = rooms.Where(room => room.playerCount < room.maxPlayers );
		var retrooms = openRooms.Select(room => GetRoom(room)).Where(r => null != r).ToList();

		// Fewer than ten candidates are returned as they are, in room-list order.
		if( 10 > retrooms.Count ) { //10未満環境による取得なし
			return retrooms;
		}
		// A zero latitude or longitude in the device reading counts as no GPS, so the first ten
		// are returned unsorted.
		if( Input.location.lastData.latitude == 0 || Input.location.lastData.longitude == 0 ) { //GPS有効なし
			return retrooms.GetRange(0, 10);
		}

		//ロビー画面に表示するルームに制限がある

		//距離センサーに登録したルーム内で距離順
		var sortretLat = retrooms.Where(r => ! ( 0 == r.Latitude && 0 == r.Longitude ) ).OrderBy(r => {	//緯度経度順ソート
			// Differences are in raw degrees with no latitude correction; rooms whose latitude and
			// longitude are both zero were excluded before sorting.
			var x = Input.location.lastData.longitude - r.Longitude;
			var y = Input.location.lastData.latitude - r.Latitude;
			// Key is the squared distance, so nearer rooms sort first.
			return (x * x) + (y * y);
		});

		var sortRoomLat = sortretLat.ToList();

		// With ten or more located rooms, only the ten nearest are returned.
		if ( 10 <= sortRoomLat.Count ) {	//地理情報取得制限対象のルーム数
			return sortRoomLat.GetRange(0, 10);
		}

		//それ以外に該当するプレイヤーの情報を取得
		var unKnownRooms = retrooms.Where(r => 0 == r.Latitude || 0 == r.Longitude ).ToList();
		// The remaining places are filled from rooms with a zero coordinate, in list order: with 7
		// located rooms and 5 unknown ones, the first 3 unknown are appended for a total of 10.
		unKnownRooms = unKnownRooms.GetRange(0, Math.Min(unKnownRooms.Count, 10 - sortRoomLat.Count) );
		sortRoomLat.AddRange( unKnownRooms );

		return sortRoomLat;

	}

	/// <summary>
	/// Builds a room from a RoomInfo's custom properties, returning null for a null info, a null
	/// property table, or any required key that is missing, null or fails to parse.
	/// </summary>
	public static NtMultiRoom GetRoom( RoomInfo rinfo )
	{
		if ( null == rinfo ) {
			return null;
		}
		if ( null == rinfo.customProperties ) {
			return null;
		}
		var cp = rinfo.customProperties;

		// The constructor reads the local player's status and GPS; each of those fields is
		// replaced below with the room's value.
		var r = new NtMultiRoom();
		// The room's Photon name becomes RoomId; it is the only field not read from the property
		// table.
		r.RoomId = rinfo.name;

		if ( ! cp.ContainsKey(RoomKeys.password.ToString())) {
			return null;
		}
		int password;
		// Values pass through ToString before parsing, so both the strings ToHashtable writes and
		// raw integers are accepted.
		if ( ! TryParseInt(cp[RoomKeys.password.ToString()], out password) ) {
			return null;
		}
		r.Password = password;

		if ( ! cp.ContainsKey(RoomKeys.name.ToString())) {
			return null;
		}
		if ( null == cp[RoomKeys.name.ToString()] ) {
			return null;
		}
		r.Name = cp[RoomKeys.name.ToString()].ToString();

		if ( ! cp.ContainsKey(RoomKeys.questId.ToString())) {
			return null;
		}
		int questId;
		if ( ! TryParseInt(cp[RoomKeys.questId.ToString()], out questId) ) {
			return null;
		}
		r.QuestId = (QuestId)questId;

		if ( ! cp.ContainsKey(RoomKeys.userId.ToString())) {
			return null;
		}
		if ( null == cp[RoomKeys.userId.ToString()] ) {
			return null;
		}
		r.UserId = cp[RoomKeys.userId.ToString()].ToString();

		if ( ! cp.ContainsKey(RoomKeys.isEventQuest.ToString())) {
			return null;
		}
		int isEventQuest;
		if ( ! TryParseInt(cp[RoomKeys.isEventQuest.ToString()], out isEventQuest) ) {
			return null;
		}
		// Any nonzero integer counts as true, matching the 1 or 0 that ToHashtable writes.
		r.IsEventQuest = (isEventQuest != 0);

		if ( ! cp.ContainsKey(RoomKeys.rank.ToString())) {
			return null;
		}
		int rank;
		if ( ! TryParseInt(cp[RoomKeys.rank.ToString()], out rank) ) {
			return null;
		}
		r.UserRank = rank;

		if ( ! cp.ContainsKey(RoomKeys.charaMid.ToString())) {
			return null;
		}
		int charaMid;
		if ( ! TryParseInt(cp[RoomKeys.charaMid.ToString()], out charaMid) ) {
			return null;
		}
		r.CharaMid = (CharaId)charaMid;

		// Level and luck are optional: a missing or unparseable value leaves 0 instead of
		// rejecting the room.
		int charaLv;
		TryParseInt(cp.ContainsKey(RoomKeys.charaLv.ToString()) ? cp[RoomKeys.charaLv.ToString()] : null, out charaLv);
		r.CharaLv = charaLv;

		int charaLuck;
		TryParseInt(cp.ContainsKey(RoomKeys.charaLuck.ToString()) ? cp[RoomKeys.charaLuck.ToString()] : null, out charaLuck);
		r.CharaLuck = charaLuck;

		if ( ! cp.ContainsKey(RoomKeys.charaRarity.ToString())) {
			return null;
		}
		int charaRarity;
		if ( ! TryParseInt(cp[RoomKeys.charaRarity.ToString()], out charaRarity) ) {
			return null;
		}
		r.CharaRarity = (RarityId)charaRarity;
		if ( ! cp.ContainsKey(RoomKeys.charaAttribute.ToString())) {
			return null;
		}
		int charaAttribute;
		if ( ! TryParseInt(cp[RoomKeys.charaAttribute.ToString()], out charaAttribute) ) {
			return null;
		}
		r.CharaAttribute = (AttributeId)charaAttribute;

		if ( ! cp.ContainsKey(RoomKeys.latlng.ToString())) {
			return null;
		}
		object latlngValue = cp[RoomKeys.latlng.ToString()];
		if ( null == latlngValue ) {
			return null;
		}
		// Expects POINT(longitude latitude): POINT(1.5 2.5) becomes "1.5 2.5", which splits on the
		// space into longitude 1.5 and latitude 2.5; fewer than two parts or a non-number rejects
		// the room.
		string latlng = latlngValue.ToString().Replace("POINT(", string.Empty).TrimEnd(')');
		string[] lng = latlng.Split(' ');
		float longitude;
		float latitude;
		if ( lng.Length < 2 || ! float.TryParse(lng[0], out longitude) || ! float.TryParse(lng[1], out latitude) ) {
			return null;
		}
		r.Longitude = longitude;
		r.Latitude = latitude;

		if ( ! cp.ContainsKey(RoomKeys.isDisplay.ToString())) {
			return null;
		}
		int isDisplay;
		if ( ! TryParseInt(cp[RoomKeys.isDisplay.ToString()], out isDisplay) ) {
			return null;
		}
		r.IsDisplay = ( isDisplay != 0 );

		if ( ! cp.ContainsKey(RoomKeys.ChapterId.ToString())) {
			return null;
		}
		int chapterId;
		if ( ! TryParseInt(cp[RoomKeys.ChapterId.ToString()], out chapterId) ) {
			return null;
		}
		r.ChapterId = chapterId;
		
		if ( ! cp.ContainsKey(RoomKeys.DropSeed.ToString())) {
			return null;
		}
		int dropSeed;
		if ( ! TryParseInt(cp[RoomKeys.DropSeed.ToString()], out dropSeed) ) {
			return null;
		}
		r.DropSeed = dropSeed;


		return r;
	}

	/// <summary>
	/// Sets result to 0 first, so callers that ignore the return value still get 0 for null or
	/// non-integer input.
	/// </summary>
	private static bool TryParseInt( object value, out int result )
	{
		result = 0;
		return null != value && int.TryParse(value.ToString(), out result);
	}

	/// <summary>
	/// Writes every field except RoomId, turning enums into integer strings, bools into "1" or "0"
	/// and the position into POINT(longitude latitude), which GetRoom parses back.
	/// </summary>
	public ExitGames.Client.Photon.Hashtable ToHashtable()
	{
		ExitGames.Client.Photon.Hashtable propertys = new ExitGames.Client.Photon.Hashtable();
		int qid = (int)this.QuestId;
		int eQuest = this.IsEventQuest?1:0;
		int cmid = (int)this.CharaMid;
		int rarity = (int)this.CharaRarity;
		int atr = (int)this.CharaAttribute;
		string latlng = "POINT(" + this.Longitude + " " + this.Latitude + ")";
		int disp = (this.IsDisplay)?1:0;

		propertys.Add( RoomKeys.userId.ToString(), this.UserId );
		propertys.Add( RoomKeys.name.ToString(), this.Name );
		propertys.Add( RoomKeys.questId.ToString(), qid.ToString() );
		propertys.Add( RoomKeys.isEventQuest.ToString(), eQuest.ToString() );
		propertys.Add( RoomKeys.rank.ToString(), this.UserRank.ToString() );
		propertys.Add( RoomKeys.charaMid.ToString(), cmid.ToString() );
		propertys.Add( RoomKeys.charaLv.ToString(), this.CharaLv.ToString() );
		propertys.Add( RoomKeys.charaRarity.ToString(), rarity.ToString() );
		propertys.Add( RoomKeys.charaAttribute.ToString(), atr.ToString() );
		propertys.Add( RoomKeys.charaLuck.ToString(), this.CharaLuck.ToString() );
		propertys.Add( RoomKeys.password.ToString(), this.Password.ToString() );
		propertys.Add( RoomKeys.latlng.ToString(), latlng );
		propertys.Add( RoomKeys.isDisplay.ToString(), disp.ToString() );
		propertys.Add( RoomKeys.ChapterId.ToString(), this.ChapterId.ToString() );
		propertys.Add( RoomKeys.DropSeed.ToString(), DropSeed.ToString() );

		return propertys;
	}

}
