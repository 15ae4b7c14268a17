// Stand-in for the game's application server: the character box's side of a user (parts held for evolution) and
// the master's rules for it, read as the client reads them (ComposeParamManager, Static.GetMaxLevel,
// CharacterLevelupExpParam.GetLevel, SellRateParam.GetSellMoney, ScreenEvolutionConfirm.HaveEnoughItem).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class UserState
	{
		/// <summary>Evolution parts held, by partsparam parts_id ("p010", …).</summary>
		public Dictionary<string, int> Parts = new Dictionary<string, int>();

		/// <summary>A new user's parts (new_user "parts") and the exp that each starting character's level stands for.</summary>
		public void InitBox(Master master)
		{
			var parts = master.NewUser["parts"] as JObject;
			if (parts != null) foreach (var p in parts.Properties()) Parts[p.Name] = (int)p.Value;
			foreach (var c in Box) c.Exp = BoxRules.LevelTotal(master, c.Rare(master), c.Level);
		}

		/// <summary>The itemList block with the parts counts under their parts_id.</summary>
		JObject WithParts(JObject items)
		{
			foreach (var p in Parts) items[p.Key] = p.Value;
			return items;
		}

		public bool InAnyDeck(int slotId) { return Decks.Any(d => d.Contains(slotId)); }
	}

	public partial class Chara
	{
		public JObject Param(Master master) { return master.Row("characterparam", "id", CharaMid) ?? new JObject(); }
		public int Rare(Master master) { return (int?)Param(master)["rare"] ?? 1; }
	}

	public static class BoxRules
	{
		public static int SystemInt(Master master, string id, int fallback)
		{
			var row = master.Rows("systemparam").FirstOrDefault(r => (string)r["id"] == id);
			int value;
			return row != null && int.TryParse((string)row["param"], out value) ? value : fallback;
		}

		/// <summary>Static.GetMaxLevel: max_level_rare{n}, else 100.</summary>
		public static int MaxLevel(Master master, int rare) { return SystemInt(master, "max_level_rare" + rare, 100); }

		/// <summary>Static.GetMaxLuck: max_luck_rare{n}, else 99.</summary>
		public static int MaxLuck(Master master, int rare) { return SystemInt(master, "max_luck_rare" + rare, 99); }

		/// <summary>The exp total at which a level starts (characterlevelexpparam sum_rare{n}); 0 past the table.</summary>
		public static int LevelTotal(Master master, int rare, int level)
		{
			var row = master.Row("characterlevelexpparam", "id", level);
			return row == null ? 0 : (int?)row["sum_rare" + rare] ?? 0;
		}

		/// <summary>CharacterLevelupExpParam.GetLevel: from the current level up, the last level whose total the exp reaches.</summary>
		public static int LevelOf(Master master, int rare, int level, int exp)
		{
			int max = MaxLevel(master, rare);
			for (int i = level; i < max; i++)
				if (exp < LevelTotal(master, rare, i + 1)) return i;
			return max;
		}

		/// <summary>ScreenComposeConfirm.CalculateParam: base at level 1 up to max at the rarity's last level.</summary>
		public static float LevelStat(Master master, JObject param, string stat, int level)
		{
			float basePoint = (float?)param[stat + "_base"] ?? 0f, maxPoint = (float?)param[stat + "_max"] ?? basePoint;
			int maxLevel = MaxLevel(master, (int?)param["rare"] ?? 1);
			return maxLevel <= 1 ? basePoint : basePoint + (maxPoint - basePoint) * (level - 1) / (maxLevel - 1);
		}

		/// <summary>ComposeParamManager.GetExp: compose_exp_{chara id}, else compose_exp_{resource id}, else compose_exp_rare{n};
		/// a material of the base's attribute gives compose_attribute_magni percent of it.</summary>
		public static int ComposeExp(Master master, JObject material, int baseAttribute)
		{
			int exp = SystemInt(master, "compose_exp_" + (int)material["id"],
				SystemInt(master, "compose_exp_" + (string)material["evolve_id"] + (int?)material["evolve"],
				SystemInt(master, "compose_exp_rare" + (int?)material["rare"], 0)));
			if ((int?)material["attribute"] == baseAttribute)
				exp = (int)((float)exp * ((float)SystemInt(master, "compose_attribute_magni", 100) / 100f));
			return exp;
		}

		/// <summary>ScreenComposeConfirm.CalcComposeTotalMoney: luck and base level terms a material, plus the base fee once.</summary>
		public static int ComposeMoney(Master master, int baseLevel, IEnumerable<Chara> materials)
		{
			float luckRate = SystemInt(master, "compose_money_material_luck", 0), levelRate = SystemInt(master, "compose_money_source_level", 0);
			int money = materials.Sum(m => (int)(m.Luck * luckRate) + (int)(baseLevel * levelRate));
			return money > 0 ? money + SystemInt(master, "compose_money_base", 0) : money;
		}

		/// <summary>SellRateParam.GetSellMoney: a row for the character (chara id, then resource id), else its rarity's row.</summary>
		public static int SellMoney(Master master, JObject param)
		{
			var rows = master.Rows("sellrateparam").ToList();
			string resource = (string)param["evolve_id"] + (int?)param["evolve"];
			var row = rows.FirstOrDefault(r => (int?)r["rare"] == 0 && (string)r["chara_id"] == ((int)param["id"]).ToString())
				?? rows.FirstOrDefault(r => (int?)r["rare"] == 0 && (string)r["chara_id"] == resource)
				?? rows.FirstOrDefault(r => (int?)r["rare"] != 0 && (int?)r["rare"] == (int?)param["rare"]);
			return row == null ? 0 : (int)row["money"];
		}

		/// <summary>The parts an evolution takes (evolveparam of the rarity): kinds 1-3 and 6 are parts 1-3 and 14, kinds 4 and 5
		/// the attribute's parts (attribute + 3, attribute + 8), as ScreenEvolutionConfirm.HaveEnoughItem reads them.</summary>
		public static Dictionary<string, int> EvolveParts(Master master, JObject evolveRow, int attribute)
		{
			var need = new Dictionary<string, int>();
			int[] partsIds = { 1, 2, 3, attribute + 3, attribute + 8, 14 };
			for (int kind = 1; kind <= 6; kind++)
			{
				int num = (int?)evolveRow["parts" + kind] ?? 0;
				var part = master.Row("partsparam", "id", partsIds[kind - 1]);
				if (num > 0) need[part == null ? "?" + partsIds[kind - 1] : (string)part["parts_id"]] = num;
			}
			return need;
		}
	}
}
