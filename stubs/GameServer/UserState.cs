// Stand-in for the game's application server: one user's state, kept in memory, and the blocks the client reads
// from it (user_status, character_box, user_deck, user_quest, presentbox, itemList, friendlistinfo, startup_info).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Chara
	{
		public int SlotId, CharaMid, Level = 1, Exp, Luck;
		public bool IsNew = true, IsProtect;
		public long Timestamp;

		/// <summary>The fields newSlotCharacter reads; hp, atk and speed are the master's base values for the character.</summary>
		public JObject ToJson(Master master)
		{
			var param = master.Row("characterparam", "id", CharaMid) ?? new JObject();
			return new JObject
			{
				["slot_id"] = SlotId, ["chara_mid"] = CharaMid, ["level"] = Level, ["exp"] = Exp,
				["hp"] = (int)BoxRules.LevelStat(master, param, "hp", Level), ["atk"] = (int)BoxRules.LevelStat(master, param, "atk", Level),
				["speed"] = BoxRules.LevelStat(master, param, "speed", Level), ["luck"] = Luck,
				["hp_bonus"] = 0, ["atk_bonus"] = 0, ["speed_bonus"] = 0, ["luck_bonus"] = 0,
				["is_protect"] = IsProtect ? 1 : 0, ["is_new"] = IsNew ? 1 : 0, ["timestamp"] = Timestamp,
			};
		}
	}

	public class Present
	{
		public int Id, Status = 1; // 1: not yet received (Present.PresentStatus.Unrecive)
		public string Subject, Body;
		public DateTime Received;
		public JObject Reward; // what receiving it gives: {"type":"money"|"orb"|"character","id":n,"num":n}; none when null
	}

	public partial class UserState
	{
		public string UserId, AuthKey, DeviceId, Name, FriendCode;
		public int Rank, Exp, Money, OrbFree, Stamina, QuestProgress, TutorialProgress, DeckId = 1, LoginDays;
		public DateTime StaminaTime, UpdateDate;
		public List<Chara> Box = new List<Chara>();
		public int[][] Decks = new int[5][];
		public Dictionary<int, int> Quests = new Dictionary<int, int>();   // quest id -> QuestProgressType
		public List<Present> Presents = new List<Present>();
		public List<string> Friends = new List<string>();

		/// <summary>A new user as master.json's "new_user" describes it.</summary>
		public static UserState Create(Master master, string userId, string authKey, string deviceId, DateTime now)
		{
			var init = master.NewUser;
			var user = new UserState
			{
				UserId = userId, AuthKey = authKey, DeviceId = deviceId, FriendCode = "1" + userId,
				Name = (string)init["name"], Rank = (int)init["rank"], Money = (int)init["money"],
				QuestProgress = (int)init["quest_progress"], TutorialProgress = (int)init["tutorial_progress"],
				StaminaTime = now, UpdateDate = now,
			};
			user.Stamina = user.StaminaMax(master);
			long stamp = (long)(now.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds;
			foreach (var c in init["characters"])
				user.Box.Add(new Chara { SlotId = user.Box.Count + 1, CharaMid = (int)c["chara_mid"], Level = (int?)c["level"] ?? 1, Timestamp = stamp });
			var deck = init["deck"].Select(t => (int)t).ToArray();
			for (int i = 0; i < user.Decks.Length; i++) user.Decks[i] = i == 0 ? deck : new int[3];
			foreach (var q in init["quests"]) user.Quests[(int)q["quest_mid"]] = (int)q["progress"];
			foreach (var p in init["presents"])
				user.Presents.Add(new Present { Id = user.Presents.Count + 1, Subject = (string)p["subject"], Body = (string)p["body"], Received = now, Reward = p["reward"] as JObject });
			user.InitBox(master);
			user.InitGacha(master);
			return user;
		}

		/// <summary>Puts a character into the box, in the slot after the last, received now (a drop, a draw, a reward, the first character).</summary>
		public Chara AddToBox(int mid, DateTime now)
		{
			var chara = new Chara { SlotId = Box.Count == 0 ? 1 : Box.Max(c => c.SlotId) + 1, CharaMid = mid, Timestamp = (long)(now.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds };
			Box.Add(chara);
			return chara;
		}

		JObject RankRow(Master master) { return master.Row("userparam", "level", Rank) ?? new JObject(); }
		public int StaminaMax(Master master) { return (int?)RankRow(master)["stamina"] ?? 0; }

		/// <summary>Stamina recovers one point every stamina_time seconds (the master's system parameter) up to the rank's maximum; the stored value is brought up to now.</summary>
		int CalcStamina(Master master, DateTime now, out int elapsedSec)
		{
			int max = StaminaMax(master), step = master.StaminaRecoverSeconds;
			int elapsed = (int)(now - StaminaTime).TotalSeconds;
			if (Stamina >= max) { StaminaTime = now; elapsedSec = 0; return Stamina; }
			int gained = elapsed / step;
			Stamina = Math.Min(max, Stamina + gained);
			StaminaTime = Stamina >= max ? now : StaminaTime.AddSeconds(gained * step);
			elapsedSec = Stamina >= max ? 0 : (int)(now - StaminaTime).TotalSeconds;
			return Stamina;
		}

		public JObject StartupInfo(DateTime now)
		{
			return new JObject
			{
				["userId"] = UserId, ["friendCode"] = FriendCode, ["friendCodeURL"] = "", ["inviteCount"] = 0,
				["server_date"] = now.ToString(Master.DateFormat),
			};
		}

		public JObject UserStatus(Master master, DateTime now)
		{
			int sec;
			int stamina = CalcStamina(master, now, out sec);
			return new JObject
			{
				["userId"] = UserId, ["name"] = Name, ["questProgress"] = QuestProgress, ["loginDays"] = LoginDays,
				["updateDateTimestamp"] = (int)(UpdateDate.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds,
				["rank"] = Rank, ["exp"] = Exp, ["calc_stamina"] = stamina, ["staminaMax"] = StaminaMax(master),
				["calc_stamina_sec"] = sec, ["boxMax"] = BoxMax,
				["friendMax"] = (int?)RankRow(master)["friend"] ?? 0, ["deckId"] = DeckId,
				["do_check_age"] = 0, ["payment"] = 0, ["payment_limit"] = 0, ["tuto_prog"] = TutorialProgress,
			};
		}

		static string SystemParam(Master master, string id)
		{
			var row = master.Rows("systemparam").FirstOrDefault(r => (string)r["id"] == id);
			return row == null ? "0" : (string)row["param"];
		}

		public JObject CharacterBox(Master master) { return Master.List(Box.Select(c => (JToken)c.ToJson(master))); }

		public JObject UserDeck()
		{
			return Master.List(Decks.Select((d, i) => (JToken)new JObject
			{
				["deck_id"] = i + 1, ["slot_id_1"] = d[0], ["slot_id_2"] = d[1], ["slot_id_3"] = d[2],
			}));
		}

		public JObject UserQuest()
		{
			return Master.List(Quests.Select(q => (JToken)new JObject { ["quest_mid"] = q.Key, ["progress"] = q.Value }));
		}

		public JObject PresentBox()
		{
			return Master.List(Presents.Where(p => p.Status != 0).Select(p => (JToken)new JObject
			{
				["id"] = p.Id, ["subject"] = p.Subject, ["body"] = p.Body, ["status"] = p.Status,
				["reciveDate"] = p.Received.ToString(Master.DateFormat),
			}));
		}

		public JObject ItemList() { return WithParts(new JObject { ["money"] = Money, ["orb_f"] = OrbFree, ["orb_p"] = OrbPaid, ["f_point"] = FriendPoint }); }

		/// <summary>The leader of the deck in use, as a friend or helper shows it.</summary>
		public Chara Leader()
		{
			int slot = Decks[DeckId - 1][0];
			return Box.FirstOrDefault(c => c.SlotId == slot);
		}

		/// <summary>friendlistinfo: each friend with name, rank, last update and leader character; the requests received in reciveList.</summary>
		public JObject FriendListInfo(Master master, Func<string, UserState> find)
		{
			var rows = new List<JToken>();
			foreach (var friend in Friends.Select(find).Where(f => f != null))
			{
				var leader = friend.Leader();
				var row = leader != null ? leader.ToJson(master) : new JObject();
				row["userId"] = friend.UserId;
				row["name"] = friend.Name;
				row["rank"] = friend.Rank;
				row["updateDate"] = friend.UpdateDate.ToString(Master.DateFormat);
				row["is_favorite"] = Favorites.Contains(friend.UserId) ? 1 : 0;
				row["is_new"] = FriendsSeen.Contains(friend.UserId) ? 0 : 1;
				rows.Add(row);
			}
			return new JObject
			{
				["status"] = 1, ["friendlist"] = Master.List(rows)["list"], ["reciveList"] = RequestList(master, find),
			};
		}
	}
}
