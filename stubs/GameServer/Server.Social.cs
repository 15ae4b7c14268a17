// Stand-in for the game's application server: friends (mirabexfriendlist/*), the present box (mirabexpresentbox/*),
// missions (mission/*), serial codes (serialcode_mirabex/use_serialcode) and the takeover of a user to another
// device (startup/takeover_*). Missions and serial codes are data in master.social.json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		// UserFriendList.FriendListStatus, as friendlistinfo's "status" tells the client how a request went.
		const int FriendSuccess = 1, OverFriend = 2, AlreadyFriend = 3, NotFriend = 4, AlreadySend = 5, NoRequest = 6, OverPartnerFriend = 8;
		// nSearchFriendStatu.
		const int SearchMyself = 0, SearchNotExist = 1, SearchIsFriend = 2, SearchSuccess = 3;
		// Present.PresentStatus.
		const int PresentDeleted = 0, PresentUnrecive = 1, PresentReceived = 2, PresentProtected = 3;
		// DataTakeoverInformation.ResultType.
		const int TakeoverError = 0, TakeoverSuccess = 1, TakeoverTimeout = 2;

		static readonly Random codes = new Random();

		// ---- friends ----

		JObject FriendAnswer(Request request, int status)
		{
			var info = request.User.FriendListInfo(master, FindUser);
			info["status"] = status;
			return new JObject { ["friendlistinfo"] = info };
		}

		UserState Target(Request request)
		{
			var target = FindUser(Field(request.Params, "targetId"));
			if (target == null || target == request.User) throw new BadRequest(ServerError, "unknown targetId");
			return target;
		}

		/// <summary>mirabexfriendlist/search_friend: the user with that friend code (digits only), or why there is none.</summary>
		[Action("mirabexfriendlist/search_friend")]
		JObject SearchFriend(Request request)
		{
			string code = Field(request.Params, "friendCode") ?? "";
			if (!Regex.IsMatch(code, "^[0-9]{1,12}$")) throw new BadRequest(ServerError, "bad parameter: friendCode");
			var found = users.Values.FirstOrDefault(u => u.FriendCode == code);
			int status = found == null ? SearchNotExist : found == request.User ? SearchMyself
				: request.User.Friends.Contains(found.UserId) ? SearchIsFriend : SearchSuccess;
			var block = new JObject { ["status"] = status };
			if (status == SearchSuccess) block["leader_info"] = found.FriendRow(master);
			return new JObject { ["search_friend"] = block };
		}

		/// <summary>mirabexfriendlist/request_friend: asks the target to be friends, while both have room and no request stands.</summary>
		[Action("mirabexfriendlist/request_friend")]
		JObject RequestFriend(Request request)
		{
			var user = request.User;
			var target = Target(request);
			int status = user.Friends.Contains(target.UserId) ? AlreadyFriend
				: target.FriendRequests.Contains(user.UserId) ? AlreadySend
				: user.Friends.Count >= user.FriendMax(master) ? OverFriend
				: target.Friends.Count >= target.FriendMax(master) ? OverPartnerFriend : FriendSuccess;
			if (status == FriendSuccess)
			{
				target.FriendRequests.Add(user.UserId);
				target.FriendsSeen.Remove(user.UserId);
			}
			return FriendAnswer(request, status);
		}

		/// <summary>mirabexfriendlist/grant_friend: accepts a received request; both become friends.</summary>
		[Action("mirabexfriendlist/grant_friend")]
		JObject GrantFriend(Request request)
		{
			var user = request.User;
			var target = Target(request);
			int status = !user.FriendRequests.Contains(target.UserId) ? NoRequest
				: user.Friends.Count >= user.FriendMax(master) ? OverFriend
				: target.Friends.Count >= target.FriendMax(master) ? OverPartnerFriend : FriendSuccess;
			if (status == FriendSuccess)
			{
				user.FriendRequests.Remove(target.UserId);
				target.FriendRequests.Remove(user.UserId);
				user.Friends.Add(target.UserId);
				target.Friends.Add(user.UserId);
				user.FriendsSeen.Remove(target.UserId);
				target.FriendsSeen.Remove(user.UserId);
			}
			return FriendAnswer(request, status);
		}

		/// <summary>mirabexfriendlist/refuse_friend: drops one received request.</summary>
		[Action("mirabexfriendlist/refuse_friend")]
		JObject RefuseFriend(Request request)
		{
			return FriendAnswer(request, request.User.FriendRequests.Remove(Target(request).UserId) ? FriendSuccess : NoRequest);
		}

		/// <summary>mirabexfriendlist/refuse_friends: drops every received request.</summary>
		[Action("mirabexfriendlist/refuse_friends")]
		JObject RefuseFriends(Request request)
		{
			request.User.FriendRequests.Clear();
			return FriendAnswer(request, FriendSuccess);
		}

		/// <summary>mirabexfriendlist/cancel_friend: ends a friendship on both sides.</summary>
		[Action("mirabexfriendlist/cancel_friend")]
		JObject CancelFriend(Request request)
		{
			var user = request.User;
			var target = Target(request);
			if (!user.Friends.Remove(target.UserId)) return FriendAnswer(request, NotFriend);
			target.Friends.Remove(user.UserId);
			user.Favorites.Remove(target.UserId);
			target.Favorites.Remove(user.UserId);
			return FriendAnswer(request, FriendSuccess);
		}

		/// <summary>mirabexfriendlist/update_friend_info: a friend's favourite mark, and whether a friend or a requester is
		/// still shown as new.</summary>
		[Action("mirabexfriendlist/update_friend_info")]
		JObject UpdateFriendInfo(Request request)
		{
			var user = request.User;
			var target = Target(request);
			bool friend = user.Friends.Contains(target.UserId);
			if (!friend && !user.FriendRequests.Contains(target.UserId)) return FriendAnswer(request, NotFriend);
			if (IntParam(request, "is_new") == 0) user.FriendsSeen.Add(target.UserId);
			else user.FriendsSeen.Remove(target.UserId);
			if (friend && IntParam(request, "is_favorite") != 0) user.Favorites.Add(target.UserId);
			else user.Favorites.Remove(target.UserId);
			return FriendAnswer(request, FriendSuccess);
		}

		// ---- presents ----

		Present FindPresent(Request request)
		{
			int id = IntParam(request, "present_id");
			var present = request.User.Presents.FirstOrDefault(p => p.Id == id && p.Status != PresentDeleted);
			if (present == null) throw new BadRequest(ServerError, "unknown present_id");
			return present;
		}

		JObject PresentAnswer(Request request)
		{
			var user = request.User;
			return new JObject
			{
				["presentbox"] = user.PresentBox(), ["user_status"] = user.UserStatus(master, request.Now),
				["itemList"] = user.ItemList(), ["character_box"] = user.CharacterBox(master),
			};
		}

		/// <summary>mirabexpresentbox/recive: takes an unreceived present; what it holds goes into the user's state.</summary>
		[Action("mirabexpresentbox/recive")]
		JObject PresentRecive(Request request)
		{
			var present = FindPresent(request);
			if (present.Status != PresentUnrecive) throw new BadRequest(ServerError, "present already received");
			var reward = present.Reward;
			if (reward != null && !request.User.GiveReward(master, (string)reward["type"], (int?)reward["id"] ?? 0, (int?)reward["num"] ?? 1, request.Now))
				throw new BadRequest(ServerError, "present holds an unknown reward");
			present.Status = PresentReceived;
			return PresentAnswer(request);
		}

		/// <summary>mirabexpresentbox/delete: removes a received present that is not protected.</summary>
		[Action("mirabexpresentbox/delete")]
		JObject PresentDelete(Request request)
		{
			var present = FindPresent(request);
			if (present.Status != PresentReceived) throw new BadRequest(ServerError, "only a received, unprotected present can be deleted");
			present.Status = PresentDeleted;
			return PresentAnswer(request);
		}

		/// <summary>mirabexpresentbox/delete_all: removes every received present that is not protected.</summary>
		[Action("mirabexpresentbox/delete_all")]
		JObject PresentDeleteAll(Request request)
		{
			foreach (var present in request.User.Presents.Where(p => p.Status == PresentReceived)) present.Status = PresentDeleted;
			return PresentAnswer(request);
		}

		/// <summary>mirabexpresentbox/protect: protects a received present from deletion ("is_protect" 1) or lifts it (0).</summary>
		[Action("mirabexpresentbox/protect")]
		JObject PresentProtect(Request request)
		{
			var present = FindPresent(request);
			if (present.Status == PresentUnrecive) throw new BadRequest(ServerError, "an unreceived present cannot be protected");
			present.Status = IntParam(request, "is_protect") != 0 ? PresentProtected : PresentReceived;
			return PresentAnswer(request);
		}

		// ---- missions ----

		JObject FindMission(Request request)
		{
			int id = IntParam(request, "mission_id");
			var mission = UserState.Missions(master).FirstOrDefault(m => (int)m["mission_id"] == id);
			if (mission == null) throw new BadRequest(ServerError, "unknown mission_id");
			return mission;
		}

		/// <summary>mission/mission_check: the user has read a new mission.</summary>
		[Action("mission/mission_check")]
		JObject MissionCheck(Request request)
		{
			request.User.MissionsRead.Add((int)FindMission(request)["mission_id"]);
			return new JObject { ["missiontable"] = request.User.MissionTable(master) };
		}

		/// <summary>mission/mission_clear: takes the reward of an achieved mission, once.</summary>
		[Action("mission/mission_clear")]
		JObject MissionClear(Request request)
		{
			var user = request.User;
			var mission = FindMission(request);
			int id = (int)mission["mission_id"];
			if (user.MissionsReceived.Contains(id)) throw new BadRequest(ServerError, "mission reward already received");
			if (!user.MissionAchieved(master, mission)) throw new BadRequest(ServerError, "mission not achieved");
			if (!user.GiveReward(master, (string)mission["reward_type"], (int)mission["reward_id"], (int)mission["reward_num"], request.Now))
				throw new BadRequest(ServerError, "mission holds an unknown reward");
			user.MissionsReceived.Add(id);
			user.MissionsRead.Add(id);
			var answer = PresentAnswer(request);
			answer.Remove("presentbox");
			answer["missiontable"] = user.MissionTable(master);
			return answer;
		}

		// ---- serial codes ----

		/// <summary>serialcode_mirabex/use_serialcode: a code of master.social.json's serial_codes, once a user, puts its
		/// present into the present box; result 0 for an unknown or used code.</summary>
		[Action("serialcode_mirabex/use_serialcode")]
		JObject UseSerialCode(Request request)
		{
			var user = request.User;
			string code = (Field(request.Params, "code") ?? "").Trim();
			var serial = ((JArray)master.Setting("serial_codes") ?? new JArray()).Cast<JObject>()
				.FirstOrDefault(s => string.Equals((string)s["code"], code, StringComparison.OrdinalIgnoreCase));
			bool ok = serial != null && user.SerialCodesUsed.Add((string)serial["code"]);
			if (ok)
				user.Presents.Add(new Present
				{
					Id = user.Presents.Count + 1, Subject = (string)serial["subject"], Body = (string)serial["body"],
					Received = request.Now, Reward = serial["reward"] as JObject,
				});
			return new JObject { ["use_serialcode"] = new JObject { ["result"] = ok ? 1 : 0 }, ["presentbox"] = user.PresentBox() };
		}

		// ---- takeover ----

		/// <summary>startup/takeover_issue: a new takeover code for this user, valid for takeover_valid_days.</summary>
		[Action("startup/takeover_issue")]
		JObject TakeoverIssue(Request request)
		{
			var user = request.User;
			lock (codes) user.TakeoverCode = codes.Next(10000000, 100000000).ToString();
			user.TakeoverLimit = request.Now.AddDays((int?)master.Setting("takeover_valid_days") ?? 7);
			return new JObject { ["takeover_issue"] = new JObject { ["code"] = user.TakeoverCode, ["limit_date"] = user.TakeoverLimit.ToString(Master.DateFormat) } };
		}

		/// <summary>The user whose id and takeover code these are, and whether the code still holds.</summary>
		int TakeoverResult(Request request, out UserState target)
		{
			target = FindUser(Field(request.Params, "target_uid"));
			string code = Field(request.Params, "transCode");
			if (target == null || target == request.User || target.TakeoverCode == null || target.TakeoverCode != code) return TakeoverError;
			return request.Now > target.TakeoverLimit ? TakeoverTimeout : TakeoverSuccess;
		}

		/// <summary>startup/takeover_check: whose account the code would bring over (name and rank).</summary>
		[Action("startup/takeover_check")]
		JObject TakeoverCheck(Request request)
		{
			UserState target;
			int result = TakeoverResult(request, out target);
			var block = new JObject { ["result"] = result };
			if (result == TakeoverSuccess) { block["name"] = target.Name; block["rank"] = target.Rank; }
			return new JObject { ["takeover_check"] = block };
		}

		// A device's own user id, let go at its takeover, and the user it took over: the device still signs in with that id
		// until its next start.
		readonly Dictionary<string, string> takenOver = new Dictionary<string, string>();

		/// <summary>startup/takeover_decide: this device's key now signs in as the target user; the device's own user and
		/// the target's old key are let go, and the code is spent.</summary>
		[Action("startup/takeover_decide")]
		JObject TakeoverDecide(Request request)
		{
			UserState target;
			int result = TakeoverResult(request, out target);
			if (result == TakeoverSuccess)
			{
				target.AuthKey = request.User.AuthKey;
				target.DeviceId = request.User.DeviceId;
				target.TakeoverCode = null;
				users.Remove(request.User.UserId);
				takenOver[request.User.UserId] = target.UserId;
			}
			return new JObject { ["takeover_decide"] = new JObject { ["result"] = result } };
		}
	}
}
