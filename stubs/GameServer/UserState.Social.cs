// Stand-in for the game's application server: a user's friends, friend requests, missions, serial codes and takeover
// code, and the rewards that presents, missions and serial codes give into the user's state.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class UserState
	{
		public List<string> FriendRequests = new List<string>();    // user ids that asked this user to be friends
		public HashSet<string> Favorites = new HashSet<string>();
		public HashSet<string> FriendsSeen = new HashSet<string>();  // friends and requesters no longer shown as new
		public HashSet<int> MissionsRead = new HashSet<int>(), MissionsReceived = new HashSet<int>();
		public HashSet<string> SerialCodesUsed = new HashSet<string>();
		public string TakeoverCode;
		public DateTime TakeoverLimit;

		public static IEnumerable<JObject> Missions(Master master) { return ((JArray)master.Setting("missions") ?? new JArray()).Cast<JObject>(); }

		public int FriendMax(Master master) { return (int?)RankRow(master)["friend"] ?? 0; }

		/// <summary>A user as a friend row, search result or request shows it: leader character, id, name, rank, last update.</summary>
		public JObject FriendRow(Master master)
		{
			var leader = Leader();
			var row = leader != null ? leader.ToJson(master) : new JObject();
			row["userId"] = UserId;
			row["name"] = Name;
			row["rank"] = Rank;
			row["updateDate"] = UpdateDate.ToString(Master.DateFormat);
			return row;
		}

		JObject RequestList(Master master, Func<string, UserState> find)
		{
			return (JObject)Master.List(FriendRequests.Select(find).Where(f => f != null).Select(f =>
			{
				var row = f.FriendRow(master);
				row["is_favorite"] = 0;
				row["is_new"] = FriendsSeen.Contains(f.UserId) ? 0 : 1;
				return (JToken)row;
			}))["list"];
		}

		/// <summary>missiontable: each mission of the master with this user's status (Mission.MissionStatus: New 0, Read 1,
		/// Unrecive 2 once achieved, Recive 3 once its reward is taken).</summary>
		public JObject MissionTable(Master master)
		{
			return Master.List(Missions(master).Select(m =>
			{
				int id = (int)m["mission_id"];
				int status = MissionsReceived.Contains(id) ? 3 : MissionAchieved(master, m) ? 2 : MissionsRead.Contains(id) ? 1 : 0;
				var row = (JObject)m.DeepClone();
				row.Remove("login_days");
				row["mission_status"] = status;
				return (JToken)row;
			}));
		}

		/// <summary>A login mission is achieved after login_days days of login; a quest mission once its quest is cleared.</summary>
		public bool MissionAchieved(Master master, JObject mission)
		{
			if ((int)mission["mission_type"] == 1) return LoginDays >= ((int?)mission["login_days"] ?? 1);
			var quest = master.Rows("questparam").FirstOrDefault(q => (string)q["quest_id"] == (string)mission["quest_id"]);
			int progress;
			return quest != null && Quests.TryGetValue((int)quest["id"], out progress) && progress >= 3; // QuestProgressType.Clear
		}

		/// <summary>Gives a reward ({"type","id","num"}) into the user's state; false for a type the state does not hold.</summary>
		public bool GiveReward(Master master, string type, int id, int num, DateTime now)
		{
			switch (type)
			{
			case "money": Money += num; return true;
			case "orb": OrbFree += num; return true;
			case "character":
				if (master.Row("characterparam", "id", id) == null) return false;
				for (int i = 0; i < num; i++) AddToBox(id, now);
				return true;
			}
			return false;
		}
	}
}
