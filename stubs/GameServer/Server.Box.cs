// Stand-in for the game's application server: the character box. Power-up (compose/start_compose), evolution
// (evolve/start_evolve), sale (sell/sell_character), parts evolution (partsevolve/parts_evolve), the new and lock
// flags (characterbox/update_new_lock) and the decks (deck/save), by the master's rules (BoxRules). A request the
// client would not send (a locked or deck character given away, missing materials, too little money) is "ng".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		Chara Slot(Request request, string key)
		{
			int slot = IntParam(request, key);
			var chara = request.User.Box.FirstOrDefault(c => c.SlotId == slot);
			if (chara == null) throw new BadRequest(ServerError, "no character in slot " + slot);
			return chara;
		}

		/// <summary>The characters in the numbered slot parameters (0: none); each once, none locked or in a deck.</summary>
		List<Chara> GivenUp(Request request, string prefix, int count)
		{
			var list = new List<Chara>();
			for (int i = 1; i <= count; i++)
			{
				if (IntParam(request, prefix + i) == 0) continue;
				var chara = Slot(request, prefix + i);
				if (list.Contains(chara)) throw new BadRequest(ServerError, "slot " + chara.SlotId + " given twice");
				if (chara.IsProtect) throw new BadRequest(ServerError, "slot " + chara.SlotId + " is locked");
				if (request.User.InAnyDeck(chara.SlotId)) throw new BadRequest(ServerError, "slot " + chara.SlotId + " is in a deck");
				list.Add(chara);
			}
			if (list.Count == 0) throw new BadRequest(ServerError, "no character given");
			return list;
		}

		void Pay(UserState user, int money)
		{
			if (user.Money < money) throw new BadRequest(ServerError, "not enough money: " + money + " needed");
			user.Money -= money;
		}

		JObject BoxAnswer(UserState user)
		{
			return new JObject { ["character_box"] = user.CharacterBox(master), ["itemList"] = user.ItemList() };
		}

		/// <summary>compose/start_compose: the materials' exp goes to the base (levels by the exp table up to the rarity's
		/// maximum, exp kept no higher than that level's total), materials of its evolution line add their luck; costs money.</summary>
		[Action("compose/start_compose")]
		JObject StartCompose(Request request)
		{
			var user = request.User;
			var source = Slot(request, "source_slot_id");
			var materials = GivenUp(request, "material_slot_id_", 5);
			if (materials.Contains(source)) throw new BadRequest(ServerError, "the base is its own material");
			var param = source.Param(master);
			int rare = source.Rare(master), maxLevel = BoxRules.MaxLevel(master, rare);
			Pay(user, BoxRules.ComposeMoney(master, source.Level, materials));

			int exp = materials.Sum(m => BoxRules.ComposeExp(master, m.Param(master), (int?)param["attribute"] ?? 0));
			int level = source.Level;
			source.Exp = Math.Min(source.Exp + exp, BoxRules.LevelTotal(master, rare, maxLevel));
			source.Level = BoxRules.LevelOf(master, rare, source.Level, source.Exp);
			int luck = materials.Where(m => (string)m.Param(master)["evolve_id"] == (string)param["evolve_id"]).Sum(m => m.Luck);
			source.Luck = Math.Min(source.Luck + luck, BoxRules.MaxLuck(master, rare));
			user.Box.RemoveAll(materials.Contains);

			var answer = BoxAnswer(user);
			answer["compose"] = new JObject
			{
				["result"] = 1, ["is_success"] = 1, ["is_levelup"] = source.Level > level ? 1 : 0,
				["is_max_level"] = source.Level >= maxLevel ? 1 : 0,
				["is_bonus_max_hp"] = 0, ["is_bonus_max_atk"] = 0, ["is_bonus_max_speed"] = 0, ["is_bonus_max_luck"] = 0,
			};
			return answer;
		}

		/// <summary>evolve/start_evolve: a character at its rarity's maximum level becomes the next of its evolution line
		/// (same evolve_id, evolve + 1) at level 1, for the rarity's evolveparam money and parts.</summary>
		[Action("evolve/start_evolve")]
		JObject StartEvolve(Request request)
		{
			var user = request.User;
			var source = Slot(request, "source_slot_id");
			var param = source.Param(master);
			var next = master.Rows("characterparam").FirstOrDefault(r => (string)r["evolve_id"] == (string)param["evolve_id"] && (int?)r["evolve"] == (int?)param["evolve"] + 1);
			if (next == null) throw new BadRequest(ServerError, "no evolution for " + source.CharaMid);
			int rare = source.Rare(master);
			if (source.Level < BoxRules.MaxLevel(master, rare)) throw new BadRequest(ServerError, "not at the maximum level");
			var cost = master.Row("evolveparam", "rare", rare);
			if (cost == null) throw new BadRequest(ServerError, "no evolveparam for rarity " + rare);
			var parts = BoxRules.EvolveParts(master, cost, (int?)param["attribute"] ?? 0);
			foreach (var need in parts)
				if ((user.Parts.ContainsKey(need.Key) ? user.Parts[need.Key] : 0) < need.Value) throw new BadRequest(ServerError, "not enough " + need.Key);
			Pay(user, (int?)cost["money"] ?? 0);
			foreach (var need in parts) user.Parts[need.Key] -= need.Value;

			source.CharaMid = (int)next["id"];
			source.Level = 1;
			source.Exp = 0;
			source.IsNew = true;
			var answer = BoxAnswer(user);
			answer["evolve"] = new JObject { ["result"] = 1 };
			return answer;
		}

		/// <summary>sell/sell_character: up to ten characters, none locked or in a deck, for their sellrateparam money.</summary>
		[Action("sell/sell_character")]
		JObject SellCharacter(Request request)
		{
			var user = request.User;
			var sold = GivenUp(request, "sell_slot_id_", 10);
			user.Money += sold.Sum(c => BoxRules.SellMoney(master, c.Param(master)));
			user.Box.RemoveAll(sold.Contains);
			return BoxAnswer(user);
		}

		/// <summary>partsevolve/parts_evolve: need_num of a part (parts_id, a PartsId) become one of the part whose need_list names it.</summary>
		[Action("partsevolve/parts_evolve")]
		JObject PartsEvolve(Request request)
		{
			var user = request.User;
			string text = Field(request.Params, "parts_id") ?? "";
			var material = master.Row("partsparam", "id", PartsIdOf(text));
			if (material == null) throw new BadRequest(ServerError, "unknown part " + text);
			string from = (string)material["parts_id"];
			var target = master.Rows("partsparam").FirstOrDefault(r => ((string)r["need_list"] ?? "").Split('|').Contains(from));
			if (target == null) throw new BadRequest(ServerError, from + " does not evolve");
			int need = (int?)target["need_num"] ?? 0, have = user.Parts.ContainsKey(from) ? user.Parts[from] : 0;
			if (need <= 0 || have < need) throw new BadRequest(ServerError, "not enough " + from);
			user.Parts[from] = have - need;
			string to = (string)target["parts_id"];
			user.Parts[to] = (user.Parts.ContainsKey(to) ? user.Parts[to] : 0) + 1;
			return new JObject { ["partsevolve"] = new JObject(), ["itemList"] = user.ItemList() };
		}

		/// <summary>A PartsId as the client writes it (its enum name: ID1, P0001, PIERCE, TANRAN_1, …, or a number); 0 if none.</summary>
		static int PartsIdOf(string text)
		{
			var number = Regex.Match(text, "^(ID|Parts|P)?0*([0-9]+)$");
			if (number.Success) return int.Parse(number.Groups[2].Value);
			var cloth = Regex.Match(text, "^(TANRAN|BONTAN)_([1-5])$");
			if (cloth.Success) return (cloth.Groups[1].Value == "TANRAN" ? 3 : 8) + int.Parse(cloth.Groups[2].Value);
			int item = Array.IndexOf(new[] { "", "PIERCE", "RING", "NECKLACE" }, text);
			return item > 0 ? item : text == "TOKKOFUKU" ? 14 : 0;
		}

		/// <summary>characterbox/update_new_lock: a character's new and lock flags (0 or 1).</summary>
		[Action("characterbox/update_new_lock")]
		JObject UpdateNewLock(Request request)
		{
			var chara = Slot(request, "slot_id");
			int isNew = IntParam(request, "is_new"), isLock = IntParam(request, "is_lock");
			if ((isNew | isLock) > 1 || isNew < 0 || isLock < 0) throw new BadRequest(ServerError, "bad flags");
			chara.IsNew = isNew == 1;
			chara.IsProtect = isLock == 1;
			return new JObject { ["character_box"] = request.User.CharacterBox(master) };
		}

		/// <summary>deck/save: a deck (deck_id 1-5) of up to three box characters, each once, with a leader in slot 1.</summary>
		[Action("deck/save")]
		JObject SaveDeck(Request request)
		{
			var user = request.User;
			int deckId = IntParam(request, "deck_id");
			if (deckId < 1 || deckId > user.Decks.Length) throw new BadRequest(ServerError, "bad deck_id");
			var slots = new int[3];
			for (int i = 0; i < 3; i++)
			{
				slots[i] = IntParam(request, "slot_id_" + (i + 1));
				if (slots[i] == 0) continue;
				var chara = Slot(request, "slot_id_" + (i + 1));
				if ((int?)chara.Param(master)["enable_deck"] == 0) throw new BadRequest(ServerError, "slot " + slots[i] + " cannot join a deck");
				if (Array.IndexOf(slots, slots[i]) < i) throw new BadRequest(ServerError, "slot " + slots[i] + " given twice");
			}
			if (slots[0] == 0) throw new BadRequest(ServerError, "a deck needs a leader");
			user.Decks[deckId - 1] = slots;
			return new JObject { ["user_deck"] = user.UserDeck() };
		}
	}
}
