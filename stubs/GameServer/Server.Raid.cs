// Stand-in for the game's application server: raid events (raideventstatus/*, raideventresult/get_result). The events
// are "raid_events" in master.raid.json; each is open from start_day (days from the day the server started) for
// "days" days, sent to the client as master_raid_event and as a time flag of its own (timeflagparam). A raid is a boss
// that a user found in the event's quest: its host, and the friends the host asked for help, fight it until its HP
// is gone or its time is up; each battle's damage is the fighter's points, and half of a helper's points also go to
// the host. The points of an event rank its players.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		class Raid
		{
			public int Id, EventId, QuestMid, BossId, Level, HpMax, Hp;
			public string HostUserId;
			public DateTime Created, End;
			public List<string> Asked = new List<string>();     // users the host asked for help
			public List<RaidBattle> Battles = new List<RaidBattle>();
			public bool Alive(DateTime now) { return Hp > 0 && now < End; }
		}

		class RaidBattle
		{
			public string UserId, Name;
			public int Point;
			public bool Beaten;
		}

		readonly List<Raid> raids = new List<Raid>();
		readonly DateTime raidDay = DateTime.Now.Date;   // the events' dates count from the day the server started

		IEnumerable<JObject> RaidEvents { get { return ((JArray)master.Setting("raid_events") ?? new JArray()).Cast<JObject>(); } }

		DateTime RaidStart(JObject ev) { return raidDay.AddDays((int)ev["start_day"]); }
		DateTime RaidEnd(JObject ev) { return RaidStart(ev).AddDays((int)ev["days"]); }
		bool RaidOpen(JObject ev, DateTime now) { return RaidStart(ev) <= now && now < RaidEnd(ev); }

		JObject RaidEvent(Request request, string key)
		{
			int id = IntParam(request, key);
			var ev = RaidEvents.FirstOrDefault(e => (int)e["id"] == id);
			if (ev == null) throw new BadRequest(ServerError, "unknown raid event: " + id);
			return ev;
		}

		JObject OpenRaidEvent(Request request, string key)
		{
			var ev = RaidEvent(request, key);
			if (!RaidOpen(ev, request.Now)) throw new BadRequest(ServerError, "the raid event is not open");
			return ev;
		}

		/// <summary>startup/start: the events (master_raid_event) and their time flags, added to the master tables.</summary>
		void AddRaidMaster(JObject contents)
		{
			contents["master_raid_event"] = Master.List(RaidEvents.Select(e => (JToken)new JObject
			{
				["id"] = e["id"], ["name"] = e["name"], ["time_flag_id"] = e["time_flag_id"], ["chapterId"] = e["chapterId"],
				["dDescription"] = e["dDescription"],
			}));
			var flags = contents["master_table"]?["timeflagparam"]?["list"] as JObject;
			if (flags == null) return;
			foreach (var e in RaidEvents)
				flags[flags.Count.ToString()] = new JObject
				{
					["id"] = 9000 + (int)e["id"], ["time_flag_id"] = e["time_flag_id"], ["flag"] = 1,
					["start_date"] = RaidStart(e).ToString(Master.DateFormat), ["start_time_minutes"] = 0,
					["effective_time_minutes"] = (int)e["days"] * 24 * 60,
				};
		}

		/// <summary>A raid as MakeUserRaidInfo reads it (my_raid_info, raid_help_list, quest_start's raidinfo).</summary>
		JObject RaidInfo(Raid raid, UserState user)
		{
			var host = FindUser(raid.HostUserId);
			return new JObject
			{
				["id"] = raid.Id, ["level"] = raid.Level, ["quest_mid"] = raid.QuestMid,
				["createDate"] = raid.Created.ToString(Master.DateFormat), ["endDate"] = raid.End.ToString(Master.DateFormat),
				["hostUserId"] = raid.HostUserId, ["hostUserName"] = host != null ? host.Name : "",
				["hp1"] = raid.Hp, ["hp2"] = 0, ["hp3"] = 0, ["hp4"] = 0, ["hp5"] = 0, ["hp_max"] = raid.HpMax,
				["score"] = raid.Battles.Sum(b => b.Point), ["boss_id"] = raid.BossId,
				["is_new"] = raid.HostUserId != user.UserId && !raid.Battles.Any(b => b.UserId == user.UserId) ? 1 : 0,
			};
		}

		IEnumerable<Raid> OpenRaids(DateTime now)
		{
			var open = RaidEvents.Where(e => RaidOpen(e, now)).Select(e => (int)e["id"]).ToList();
			return raids.Where(r => open.Contains(r.EventId) && r.Alive(now));
		}

		/// <summary>my_raid_info: the raid the user found in an open event and still fights; {} when there is none.</summary>
		JObject MyRaidInfo(UserState user, DateTime now)
		{
			var raid = OpenRaids(now).LastOrDefault(r => r.HostUserId == user.UserId);
			return raid != null ? RaidInfo(raid, user) : new JObject();
		}

		/// <summary>raid_help_list: the raids whose hosts asked the user for help, newest first; none is an empty array, which
		/// the client reads as no list (HelpRaidInfo null).</summary>
		JObject RaidHelpList(UserState user, DateTime now)
		{
			var rows = OpenRaids(now).Where(r => r.Asked.Contains(user.UserId)).Reverse().Select(r => (JToken)RaidInfo(r, user)).ToList();
			return rows.Count > 0 ? Master.List(rows) : new JObject { ["list"] = new JArray() };
		}

		/// <summary>The players of an event with points, best first (earlier players first among equals).</summary>
		List<UserState> RaidRanking(int eventId)
		{
			return users.Values.Where(u => u.RaidPoint(eventId) > 0).OrderByDescending(u => u.RaidPoint(eventId)).ToList();
		}

		JToken RankingRow(UserState u, int rank, int eventId)
		{
			var leader = u.Leader();
			return new JObject
			{
				["rank"] = rank, ["score"] = u.RaidPoint(eventId), ["userId"] = u.UserId,
				["userInfo"] = new JObject { ["name"] = u.Name, ["rank"] = u.Rank },
				["leaderInfo"] = new JObject { ["chara_mid"] = leader != null ? leader.CharaMid : 0 },
			};
		}

		/// <summary>raideventstatus/get_ranking: the top 100 ("1"), the ten around the user ("2", none while the user has no
		/// points) and the event's rewards by rank.</summary>
		[Action("raideventstatus/get_ranking")]
		JObject RaidGetRanking(Request request)
		{
			var ev = RaidEvent(request, "raid_ranking_id");
			int eventId = (int)ev["id"];
			var ranking = RaidRanking(eventId);
			int mine = ranking.IndexOf(request.User);
			int from = Math.Max(0, Math.Min(mine - 4, ranking.Count - 10));
			var around = mine < 0 ? new List<UserState>() : ranking.Skip(from).Take(10).ToList();
			var rewards = Master.List(((JArray)ev["rewards"] ?? new JArray()).Select(c => (JToken)new JObject
			{
				["category_name"] = c["category_name"], ["list"] = Master.List((JArray)c["list"])["list"],
			}));
			return new JObject
			{
				["raid_ranking"] = new JObject
				{
					["1"] = Master.List(ranking.Take(100).Select((u, i) => RankingRow(u, i + 1, eventId)))["list"],
					["2"] = Master.List(around.Select((u, i) => RankingRow(u, from + i + 1, eventId)))["list"],
				},
				["raid_reward_list"] = rewards,
			};
		}

		/// <summary>raideventstatus/get_history: the battles fought in the event's raids that the user found or joined, newest
		/// first, with the user's raid and help requests as they stand now.</summary>
		[Action("raideventstatus/get_history")]
		JObject RaidGetHistory(Request request)
		{
			int eventId = (int)RaidEvent(request, "raid_event_id")["id"];
			string me = request.User.UserId;
			var rows = new List<JToken>();
			foreach (var raid in raids.Where(r => r.EventId == eventId && (r.HostUserId == me || r.Battles.Any(b => b.UserId == me))).Reverse())
			{
				var boss = master.Row("bossparam", "id", raid.BossId);
				foreach (var b in Enumerable.Reverse(raid.Battles))
					rows.Add(new JObject
					{
						["raidId"] = raid.Id, ["bossName"] = boss != null ? boss["name"] : "", ["bossLevel"] = raid.Level,
						["getPoint"] = b.Point, ["playerId"] = b.UserId, ["playerName"] = b.Name, ["isBeatDown"] = b.Beaten ? 1 : 0,
					});
			}
			return new JObject
			{
				["raid_history"] = Master.List(rows.Take(50)),
				["my_raid_info"] = MyRaidInfo(request.User, request.Now),
				["raid_help_list"] = RaidHelpList(request.User, request.Now),
			};
		}

		Raid FightableRaid(Request request, int eventId, int raidId)
		{
			var raid = raids.FirstOrDefault(r => r.Id == raidId && r.EventId == eventId);
			if (raid == null || (raid.HostUserId != request.User.UserId && !raid.Asked.Contains(request.User.UserId)))
				throw new BadRequest(ServerError, "unknown raid: " + raidId);
			if (!raid.Alive(request.Now)) throw new BadRequest(ServerError, "the raid is over");
			return raid;
		}

		/// <summary>raideventresult/get_result: a battle against a raid boss ended. Its damage ("damage"; all the boss's HP
		/// when "is_win") comes off the boss and is the user's points; half of a helper's points go to the host too.</summary>
		[Action("raideventresult/get_result")]
		JObject RaidGetResult(Request request)
		{
			var ev = OpenRaidEvent(request, "raid_event_id");
			int eventId = (int)ev["id"], damage = IntParam(request, "damage");
			bool win = IntParam(request, "is_win") != 0;
			if (damage < 0) throw new BadRequest(ServerError, "bad parameter: damage");
			var user = request.User;
			var raid = FightableRaid(request, eventId, IntParam(request, "raid_id"));
			int point = win ? raid.Hp : Math.Min(damage, raid.Hp);
			raid.Hp -= point;
			raid.Battles.Add(new RaidBattle { UserId = user.UserId, Name = user.Name, Point = point, Beaten = raid.Hp == 0 });
			bool isHost = raid.HostUserId == user.UserId;
			int hostPoint = 0;
			if (!isHost)
			{
				var host = FindUser(raid.HostUserId);
				hostPoint = point / 2;
				if (host != null) host.RaidPoints[eventId] = host.RaidPoint(eventId) + hostPoint;
			}
			user.RaidPoints[eventId] = user.RaidPoint(eventId) + point;
			int rank = RaidRanking(eventId).IndexOf(user) + 1;
			return new JObject
			{
				["raid_result"] = new JObject
				{
					["1"] = new JObject
					{
						["isWin"] = raid.Hp == 0 ? 1 : 0, ["isHost"] = isHost ? 1 : 0, ["raidScore"] = point,
						["hostRaidScore"] = hostPoint, ["raidScoreTotal"] = user.RaidPoint(eventId),
					},
					["2"] = new JObject { ["rank"] = rank },
					["3"] = Master.List(user.Friends.Select(FindUser).Where(f => f != null).Select(f => (JToken)f.FriendRow(master)))["list"],
				},
				["my_raid_info"] = MyRaidInfo(user, request.Now),
			};
		}

		/// <summary>raideventstatus/send_help: the user asks friends ("helperId1", "helperId2", …) to help with the raid the
		/// user found in the open event "event_id".</summary>
		[Action("raideventstatus/send_help")]
		JObject RaidSendHelp(Request request)
		{
			int eventId = (int)OpenRaidEvent(request, "event_id")["id"];
			var raid = OpenRaids(request.Now).LastOrDefault(r => r.EventId == eventId && r.HostUserId == request.User.UserId);
			if (raid == null) throw new BadRequest(ServerError, "no raid to ask help for");
			for (int i = 1; Field(request.Params, "helperId" + i) != null; i++)
			{
				var helper = FindUser(Field(request.Params, "helperId" + i));
				if (helper == null || helper == request.User || !request.User.Friends.Contains(helper.UserId))
					throw new BadRequest(ServerError, "not a friend: " + Field(request.Params, "helperId" + i));
				if (!raid.Asked.Contains(helper.UserId)) raid.Asked.Add(helper.UserId);
			}
			return new JObject { ["my_raid_info"] = RaidInfo(raid, request.User) };
		}

		/// <summary>For quest/start of an event quest ("is_event" 1): the raid of the open raid event that its quest fights,
		/// checked before the stamina is spent. "raid_id" 0 fights the user's own raid, or a new one of the next level (the
		/// boss's HP times the level) if the user has none; another id joins a raid the user was asked to help with.</summary>
		Raid RaidToFight(Request request, int questMid)
		{
			if (Field(request.Params, "raid_event_id") == null) throw new BadRequest(ServerError, "no event quest is open");
			var ev = OpenRaidEvent(request, "raid_event_id");
			int eventId = (int)ev["id"], raidId = IntParam(request, "raid_id");
			if ((int)ev["quest_mid"] != questMid) throw new BadRequest(ServerError, "not the raid event's quest: " + questMid);
			var user = request.User;
			var raid = raidId != 0 ? FightableRaid(request, eventId, raidId)
				: OpenRaids(request.Now).LastOrDefault(r => r.EventId == eventId && r.HostUserId == user.UserId);
			if (raid != null) return raid;
			int level = 1 + raids.Count(r => r.EventId == eventId && r.HostUserId == user.UserId && r.Hp == 0);
			int hp = (int)ev["boss_hp"] * level;
			return new Raid
			{
				Id = raids.Count + 1, EventId = eventId, QuestMid = questMid, BossId = (int)ev["boss_id"], Level = level,
				HpMax = hp, Hp = hp, HostUserId = user.UserId, Created = request.Now, End = request.Now.AddMinutes((int)ev["raid_minutes"]),
			};
		}

		/// <summary>The stamina a quest costs: half of it (rounded down) to join another user's raid, as the help list shows.</summary>
		static int RaidStamina(Raid raid, UserState user, int cost)
		{
			return raid != null && raid.HostUserId != user.UserId ? cost / 2 : cost;
		}

		/// <summary>The raid a quest/start fights, as quest_start's "raidinfo" carries it; a raid found now is kept from here on.
		/// Null for other quests.</summary>
		JObject RaidStarted(Raid raid, UserState user)
		{
			if (raid == null) return null;
			if (!raids.Contains(raid)) raids.Add(raid);
			return RaidInfo(raid, user);
		}

		/// <summary>The raid boss of the quest's last map with the HP it has left.</summary>
		static void RaidBoss(JObject disposition, Raid raid)
		{
			disposition["boss_hp"] = raid.Hp;
			disposition["boss_hp_rate"] = (float)raid.Hp / raid.HpMax;
			disposition["boss_atk_rate"] = 1f;
		}
	}
}
