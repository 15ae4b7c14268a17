// Stand-in for the game's application server: the co-op lobby (NetworkManager's multilobby actions). A user puts up one
// recruit (multilobby/insert, a later insert replaces it) and hides it (multilobby/hide_by_user_id); others find the
// shown recruits inside a longitude/latitude box (multilobby/select_by_geo_range, nearest first, at most
// master.multi.json's "multilobby_select_max") or count them (multilobby/count_by_geo_range).
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		static readonly string[] LobbyInts = { "questId", "isEventQuest", "rank", "charaMid", "charaLv", "charaRarity", "charaAttribute", "charaLuck", "password", "isDisplay" };

		/// <summary>multilobby/insert: the user's recruit for a quest of the master, at latlng "POINT(lng lat)".</summary>
		[Action("multilobby/insert")]
		JObject InsertMultiLobby(Request request)
		{
			var fields = new JObject { ["userId"] = request.User.UserId, ["name"] = Field(request.Params, "name") ?? request.User.Name };
			foreach (string key in LobbyInts) fields[key] = IntParam(request, key);
			int questId = (int)fields["questId"];
			if (master.Row((int)fields["isEventQuest"] != 0 ? "eventquestparam" : "questparam", "id", questId) == null)
				throw new BadRequest(ServerError, "unknown quest: " + questId);
			if (master.Row("characterparam", "id", (int)fields["charaMid"]) == null)
				throw new BadRequest(ServerError, "unknown character: " + fields["charaMid"]);
			string latlng = Field(request.Params, "latlng") ?? "";
			string[] point = latlng.StartsWith("POINT(") && latlng.EndsWith(")") ? latlng.Substring(6, latlng.Length - 7).Split(' ') : new string[0];
			double lng, lat;
			if (point.Length != 2 || !double.TryParse(point[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lng)
				|| !double.TryParse(point[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lat) || Math.Abs(lng) > 180 || Math.Abs(lat) > 90)
				throw new BadRequest(ServerError, "bad latlng: " + latlng);
			fields["latlng"] = latlng;
			request.User.Lobby = new LobbyRow { Fields = fields, Longitude = lng, Latitude = lat, Password = (int)fields["password"], IsDisplay = (int)fields["isDisplay"] != 0 };
			return new JObject();
		}

		/// <summary>multilobby/select_by_geo_range: the other users' shown recruits in the box, with the password asked (0: any).</summary>
		[Action("multilobby/select_by_geo_range")]
		JObject SelectMultiLobby(Request request)
		{
			double lng = DoubleParam(request, "lng"), lat = DoubleParam(request, "lat");
			var rows = LobbyInRange(request).OrderBy(r => (r.Longitude - lng) * (r.Longitude - lng) + (r.Latitude - lat) * (r.Latitude - lat))
				.Take((int?)master.Setting("multilobby_select_max") ?? 10).Select(r => (JToken)r.Fields);
			return new JObject { ["lobby_range_search"] = Master.List(rows)["list"] };
		}

		/// <summary>multilobby/count_by_geo_range: how many recruits select_by_geo_range would find, before its limit.</summary>
		[Action("multilobby/count_by_geo_range")]
		JObject CountMultiLobby(Request request)
		{
			return new JObject { ["lobby_range_count"] = new JObject { ["count"] = LobbyInRange(request).Count() } };
		}

		/// <summary>multilobby/hide_by_user_id: takes the user's own recruit out of the searches.</summary>
		[Action("multilobby/hide_by_user_id")]
		JObject HideMultiLobby(Request request)
		{
			string hide = Field(request.Params, "hideUserId");
			if (hide != request.User.UserId) throw new BadRequest(ServerError, "not the user's recruit: " + hide);
			if (request.User.Lobby == null) throw new BadRequest(ServerError, "no recruit to hide");
			request.User.Lobby.IsDisplay = false;
			request.User.Lobby.Fields["isDisplay"] = 0;
			return new JObject();
		}

		System.Collections.Generic.IEnumerable<LobbyRow> LobbyInRange(Request request)
		{
			double startLng = DoubleParam(request, "startLng"), startLat = DoubleParam(request, "startLat");
			double endLng = DoubleParam(request, "endLng"), endLat = DoubleParam(request, "endLat");
			int password = IntParam(request, "password");
			return users.Values.Where(u => u != request.User && u.Lobby != null && u.Lobby.IsDisplay).Select(u => u.Lobby)
				.Where(r => startLng <= r.Longitude && r.Longitude <= endLng && startLat <= r.Latitude && r.Latitude <= endLat)
				.Where(r => password == 0 || r.Password == password).ToList();
		}

		static double DoubleParam(Request request, string key)
		{
			double value;
			if (!double.TryParse(Field(request.Params, key), NumberStyles.Float, CultureInfo.InvariantCulture, out value)) throw new BadRequest(ServerError, "bad parameter: " + key);
			return value;
		}
	}
}
