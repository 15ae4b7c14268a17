// Stand-in for the game's application server: a user's character catalog, the collectiontable block. A character that has
// been in the box (drawn, given, dropped or evolved) is owned, and stays so after a sale or a power-up; the next stage of an
// owned character's evolution line, which the evolution screen shows, is seen.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class UserState
	{
		/// <summary>The chara_mid of each character the user has owned.</summary>
		public HashSet<int> Owned = new HashSet<int>();

		/// <summary>After each request: what the box holds is owned; an answer that sends the box sends the catalog with it.</summary>
		public void Collect(Master master, JObject contents)
		{
			Owned.UnionWith(Box.Select(c => c.CharaMid));
			if (contents["character_box"] != null) contents["collectiontable"] = CollectionTable(master);
		}

		/// <summary>collectiontable: by chara_mid, each owned character (collect_status 2) and each seen one (1).</summary>
		JObject CollectionTable(Master master)
		{
			var status = new SortedDictionary<int, int>();
			foreach (int mid in Owned)
			{
				var param = master.Row("characterparam", "id", mid) ?? new JObject();
				var next = master.Rows("characterparam").FirstOrDefault(r => (string)r["evolve_id"] == (string)param["evolve_id"] && (int?)r["evolve"] == (int?)param["evolve"] + 1);
				if (next != null && !Owned.Contains((int)next["id"])) status[(int)next["id"]] = 1;
				status[mid] = 2;
			}
			return Master.List(status.Select(s => (JToken)new JObject { ["chara_mid"] = s.Key, ["collect_status"] = s.Value }));
		}
	}
}
