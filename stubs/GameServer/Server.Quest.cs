// Stand-in for the game's application server: the single-play quest actions. quest/get_helper_list offers the user's
// friends and then the other users, the master's helpers among them; quest/start spends the quest's stamina and deals
// its maps (enemies, bosses and drops from master.quest.json's "quest_maps"); quest/result pays out the quest that was
// started and opens the next one.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>The master's quest_helpers, held as users from the start (they never sign in): a request to one is answered
		/// as to any user.</summary>
		void AddHelpers()
		{
			foreach (JObject helper in (JArray)master.Setting("quest_helpers") ?? new JArray())
			{
				var user = new UserState { UserId = (string)helper["userId"], Name = (string)helper["name"], Rank = (int)helper["rank"], FriendCode = "1" + helper["userId"], UpdateDate = DateTime.Now };
				user.Box.Add(new Chara { SlotId = 1, CharaMid = (int)helper["chara_mid"], Level = (int?)helper["level"] ?? 1, IsNew = false });
				user.Decks[0] = new[] { 1, 0, 0 };
				users[user.UserId] = user;
			}
		}

		/// <summary>quest/get_helper_list: friends first (is_friend 1), then the other users (the master's helpers among them),
		/// each with its leader character as newSlotCharacter reads it.</summary>
		[Action("quest/get_helper_list")]
		JObject GetHelperList(Request request)
		{
			var user = request.User;
			var points = master.Setting("helper_friend_point");
			var rows = new List<JToken>();
			user.HelperPoints.Clear();
			Func<JObject, bool, JObject> row = (chara, friend) =>
			{
				int point = points != null ? (int)points[friend ? "friend" : "other"] : 0;
				user.HelperPoints[(string)chara["userId"]] = point;
				return new JObject { ["is_friend"] = friend ? 1 : 0, ["okini"] = 0, ["f_point"] = point, ["character_info"] = chara };
			};
			var others = user.Friends.Select(FindUser).Concat(users.Values.Where(u => u != user && !user.Friends.Contains(u.UserId)));
			foreach (var other in others.Where(u => u != null && u.Leader() != null))
			{
				var chara = other.Leader().ToJson(master);
				chara["userId"] = other.UserId;
				chara["name"] = other.Name;
				chara["rank"] = other.Rank;
				rows.Add(row(chara, user.Friends.Contains(other.UserId)));
			}
			return new JObject { ["get_helper_list"] = new JObject { ["helper_list"] = Master.List(rows)["list"] } };
		}

		/// <summary>quest/start: a quest of the master that is open to the user, paid with its use_stamina (a restart is not paid again). Answers the user's
		/// status and quest_start with one disposition a map (map_id 1..; enemies, then the map's boss: a sub-boss, or the boss
		/// on the last map).</summary>
		[Action("quest/start")]
		JObject QuestStart(Request request)
		{
			var user = request.User;
			int questMid = IntParam(request, "quest_mid");
			// An event quest is the open raid event's quest; it fights a raid (Server.Raid.cs).
			var raid = Field(request.Params, "is_event") == "1" ? RaidToFight(request, questMid) : null;
			var quest = master.Row(raid != null ? "eventquestparam" : "questparam", "id", questMid);
			if (quest == null) throw new BadRequest(ServerError, "unknown quest: " + questMid);
			if (raid == null && !user.IsQuestOpen(questMid) && !IsTutorialQuest(questMid)) throw new BadRequest(ServerError, "quest not open: " + questMid);
			var maps = (JArray)((JObject)master.Setting("quest_maps") ?? new JObject())[questMid.ToString()];
			if (maps == null) throw new BadRequest(ServerError, "quest has no maps: " + questMid);
			// A restart (is_restart 1) of the quest started and not yet reported, by its start stamp, was paid at its start.
			var playing = user.Playing;
			bool restart = Field(request.Params, "is_restart") == "1" && playing != null && playing.QuestMid == questMid && Field(request.Params, "quest_start_timestamp") == playing.StartTimestamp.ToString();
			if (!restart && !user.SpendStamina(master, request.Now, RaidStamina(raid, user, (int)quest["use_stamina"]))) throw new BadRequest(ServerError, "スタミナが足りません");

			var play = new QuestPlay { QuestMid = questMid, DropMoney = (int?)quest["spread_money"] ?? 0 };
			long stamp;
			long.TryParse(Field(request.Params, "quest_start_timestamp"), out stamp);
			play.StartTimestamp = stamp;
			var dispositions = new List<JToken>();
			for (int m = 0; m < maps.Count; m++)
			{
				var map = (JObject)maps[m];
				var enemies = (JArray)map["enemies"] ?? new JArray();
				var disposition = new JObject { ["map_id"] = m + 1, ["enemy_count"] = enemies.Count + 1 };
				for (int i = 0; i < enemies.Count; i++)
				{
					var e = enemies[i];
					disposition["enemy_mid_" + (i + 1)] = e["mid"];
					disposition["x_" + (i + 1)] = e["x"];
					disposition["y_" + (i + 1)] = e["y"];
					disposition["drop_type_" + (i + 1)] = e["drop_type"] ?? "";
					disposition["drop_param_" + (i + 1)] = e["drop_param"] ?? 0;
					play.Drop(e);
				}
				var boss = map["boss"] ?? new JObject { ["mid"] = 0, ["x"] = 0, ["y"] = 0 };
				disposition["boss_mid"] = boss["mid"];
				disposition["boss_x"] = boss["x"];
				disposition["boss_y"] = boss["y"];
				disposition["boss_drop_type"] = boss["drop_type"] ?? "";
				disposition["boss_drop_param"] = boss["drop_param"] ?? 0;
				disposition["is_boss"] = m == maps.Count - 1 ? 1 : 0;
				if (raid != null && m == maps.Count - 1) RaidBoss(disposition, raid);
				play.Drop(boss);
				dispositions.Add(disposition);
			}
			user.Playing = play;
			return new JObject
			{
				["user_status"] = user.UserStatus(master, request.Now),
				["quest_start"] = new JObject
				{
					["error"] = 0, ["is_raid_event"] = raid != null ? 1 : 0, ["raidinfo"] = RaidStarted(raid, user), ["disposition_list"] = Master.List(dispositions)["list"],
					["spread_item_list"] = new JObject(),   // no drop beyond the maps' and the quest's spread money
				},
			};
		}

		/// <summary>quest/result: the report of the quest last started (same quest_mid and quest_start_timestamp). Pays the quest's
		/// experience, the money picked up (up to what its maps drop), the dropped characters that were picked up, the friend
		/// points of the helper taken along (as the helper list offered them) and the quest's rewards; clears the quest. Answers the
		/// user's status, quest_result, user_quest and character_box.</summary>
		[Action("quest/result")]
		JObject QuestResult(Request request)
		{
			var user = request.User;
			var play = user.Playing;
			int questMid = IntParam(request, "quest_mid");
			if (play == null || play.QuestMid != questMid) throw new BadRequest(ServerError, "quest not started: " + questMid);
			if (Field(request.Params, "quest_start_timestamp") != play.StartTimestamp.ToString()) throw new BadRequest(ServerError, "quest start does not match");
			int bossTurn = IntParam(request, "boss_turn"), luck = IntParam(request, "player_luck_1");
			user.Playing = null;

			var quest = master.Row("questparam", "id", questMid) ?? master.Row("eventquestparam", "id", questMid);
			int exp = (int?)quest["get_exp"] ?? 0, money = Math.Min(Math.Max(0, IntParam(request, "money")), play.DropMoney);
			user.Money += money;
			int point;
			if (user.HelperPoints.TryGetValue(Field(request.Params, "helper_userId") ?? "", out point)) user.FriendPoint += point;
			user.AddExp(master, request.Now, exp);
			var got = new List<JToken>();
			for (int i = 1; Field(request.Params, "character_id_" + i) != null; i++)
			{
				int mid = IntParam(request, "character_id_" + i);
				if (!play.DropCharacters.Contains(mid)) continue;
				bool isNew = user.Owned.Add(mid); // new to the catalog
				user.AddToBox(mid, request.Now);
				got.Add(new JObject { ["luck_player"] = 1, ["mid"] = mid, ["is_new"] = isNew ? 1 : 0 });
			}
			if (master.Row("questparam", "id", questMid) != null) user.ClearQuest(master, questMid, IsTutorialQuest(questMid));
			var result = new JObject
			{
				["is_raid_loss"] = 0, ["money"] = money, ["exp"] = exp,
				["get_parts_num_s"] = 0, ["get_parts_num_m"] = 0, ["get_parts_num_l"] = 0,
				["get_character_list"] = Master.List(got)["list"], ["get_parts_list"] = new JObject(),
			};
			QuestRewards(user, questMid, bossTurn, luck, result);
			return new JObject
			{
				["user_status"] = user.UserStatus(master, request.Now),
				["quest_result"] = result,
				["user_quest"] = user.UserQuest(),
				["character_box"] = user.CharacterBox(master),
				["itemList"] = user.ItemList(),
			};
		}

		readonly Random luckRandom = new Random(1);

		/// <summary>The rewards that master.quest.json's "quest_rewards" names for the quest, each a part paid into the user's
		/// parts: the clear reward; the speed reward when the boss was beaten in no more turns (boss_turn) than its clear_turn;
		/// the first player's luck reward, drawn at the luck of the party's first character (player_luck_1) in a hundred (seeded,
		/// so runs repeat).</summary>
		void QuestRewards(UserState user, int questMid, int bossTurn, int luck, JObject result)
		{
			var rewards = (master.Setting("quest_rewards") ?? new JObject())[questMid.ToString()] as JObject;
			if (rewards == null) return;
			var maps = (JArray)master.Setting("quest_maps")[questMid.ToString()];
			var boss = master.Row("bossparam", "id", (int?)maps.Last()["boss"]?["mid"] ?? 0);
			result["reward_clear"] = PayReward(user, rewards["clear"]);
			if (boss != null && bossTurn <= ((int?)boss["clear_turn"] ?? 0))
				result["reward_speed"] = PayReward(user, rewards["speed"]);
			if (luckRandom.Next(100) < luck)
				result["reward_luck"] = new JObject { ["1"] = new JObject { ["1"] = PayReward(user, rewards["luck"]) } };
		}

		JToken PayReward(UserState user, JToken reward)
		{
			var part = master.Row("partsparam", "id", (int)reward["mid"]);
			string id = (string)part["parts_id"];
			user.Parts[id] = (user.Parts.ContainsKey(id) ? user.Parts[id] : 0) + 1;
			return reward;
		}
	}
}
