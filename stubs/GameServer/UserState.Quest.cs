// Stand-in for the game's application server: the quest a user has started and not yet reported, and the quest
// progress rules (clearing the frontier quest opens the next one; experience raises the rank).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>A quest between quest/start and quest/result: which one, its start stamp, what its maps drop.</summary>
	public class QuestPlay
	{
		public int QuestMid;
		public long StartTimestamp;
		public int DropMoney;
		public HashSet<int> DropCharacters = new HashSet<int>();

		/// <summary>Counts what an enemy of the quest drops: money adds up, characters may be picked up.</summary>
		public void Drop(JToken enemy)
		{
			if ((string)enemy["drop_type"] == "money") DropMoney += (int?)enemy["drop_param"] ?? 0;
			if ((string)enemy["drop_type"] == "character") DropCharacters.Add((int)enemy["drop_param"]);
		}
	}

	public partial class UserState
	{
		public QuestPlay Playing;
		public Dictionary<string, int> HelperPoints = new Dictionary<string, int>();   // helpers last offered: user id -> friend points

		// QuestProgressType: New 1, Clear 3.
		const int QuestNew = 1, QuestClear = 3;

		/// <summary>Stamina brought up to now, then the cost taken off; false (nothing taken) when there is not enough.</summary>
		public bool SpendStamina(Master master, DateTime now, int cost)
		{
			int sec;
			if (CalcStamina(master, now, out sec) < cost) return false;
			Stamina -= cost;
			return true;
		}

		/// <summary>A quest is open up to the frontier (questProgress), as QuestParamUnit.IsPlayable reads it.</summary>
		public bool IsQuestOpen(int questMid) { return questMid <= QuestProgress; }

		/// <summary>Marks the quest cleared; clearing the frontier quest, or the tutorial quest while the frontier is 0 (a new user,
		/// as ScreenStartup reads it), moves the frontier to the next quest of the master.</summary>
		public void ClearQuest(Master master, int questMid, bool tutorial = false)
		{
			Quests[questMid] = QuestClear;
			if (questMid != QuestProgress && !(tutorial && QuestProgress == 0)) return;
			var next = master.Rows("questparam").Select(r => (int)r["id"]).Where(id => id > QuestProgress && id != questMid).OrderBy(id => id).FirstOrDefault();
			if (next == 0) return;
			QuestProgress = next;
			if (!Quests.ContainsKey(next)) Quests[next] = QuestNew;
		}

		/// <summary>Adds experience; the rank is the highest userparam level whose exptotal is reached. A rank up refills stamina.</summary>
		public void AddExp(Master master, DateTime now, int exp)
		{
			Exp += exp;
			int rank = master.Rows("userparam").Where(r => (int)r["exptotal"] <= Exp).Select(r => (int)r["level"]).DefaultIfEmpty(Rank).Max();
			if (rank <= Rank) return;
			Rank = rank;
			Stamina = Math.Max(Stamina, StaminaMax(master));
			StaminaTime = now;
		}
	}
}
