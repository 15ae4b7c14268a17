// Stand-in for the game's application server: the gacha and the shop's items bought with stones. A draw costs friend
// points (normal) or stones (premium), as master.gacha.json's "gacha" prices each action, and picks each character at
// random (System.Random, seeded so that runs repeat) from that action's pool; the characters go into the box.
// The stamina refill and the box extension cost stones. Too few points or stones, or nothing to refill or extend, is "ng".
// Stones bought with money would come through the billing plug-in, which stays unpaid: no purchase is served here.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		readonly Random gachaRandom = new Random(1);

		/// <summary>The blocks of startup/start that the gacha and the shop read: the draw schedule and the stone products.</summary>
		void AddGachaMaster(JObject contents)
		{
			contents["gacha_schedule"] = Master.List((master.Setting("gacha_schedule") as JArray ?? new JArray()).Children());
			contents["shopparam"] = Master.List((master.Setting("shopparam") as JArray ?? new JArray()).Children());
		}

		/// <summary>gacha/normal_gacha: "num" draws (1 to 10) for the price in friend points each.</summary>
		[Action("gacha/normal_gacha")]
		JObject NormalGacha(Request request)
		{
			var gacha = GachaParam("gacha/normal_gacha");
			int num = IntParam(request, "num"), cost = num * (int)gacha["point"];
			if (num < 1 || num > 10) throw new BadRequest(ServerError, "bad parameter: num");
			if (request.User.FriendPoint < cost) throw new BadRequest(ServerError, "not enough friend points: " + cost + " needed");
			request.User.FriendPoint -= cost;
			return Draw(request, gacha, num);
		}

		[Action("gacha/premium_gacha")]
		JObject PremiumGacha(Request request) { return PremiumDraw(request, "gacha/premium_gacha"); }

		[Action("gacha/premium_10_gacha")]
		JObject Premium10Gacha(Request request) { return PremiumDraw(request, "gacha/premium_10_gacha"); }

		JObject PremiumDraw(Request request, string action)
		{
			var gacha = GachaParam(action);
			int cost = (int)gacha["orb"];
			if (!request.User.SpendOrbs(cost)) throw new BadRequest(ServerError, "not enough stones: " + cost + " needed");
			return Draw(request, gacha, (int)gacha["draws"]);
		}

		JObject GachaParam(string action)
		{
			var gacha = master.Setting("gacha") as JObject;
			var param = gacha == null ? null : gacha[action] as JObject;
			if (param == null) throw new BadRequest(ServerError, "no gacha for " + action);
			return param;
		}

		/// <summary>Draws num characters of the pool; gacha_info lists each with is_new (1 when it is new to the user's
		/// catalog), and the box, items and status follow.</summary>
		JObject Draw(Request request, JObject gacha, int num)
		{
			var user = request.User;
			var pool = gacha["pool"].Select(t => (int)t).ToList();
			if (pool.Count == 0) throw new BadRequest(ServerError, "no characters to draw");
			var drawn = new List<JToken>();
			for (int i = 0; i < num; i++)
			{
				int mid = pool[gachaRandom.Next(pool.Count)];
				bool isNew = user.Owned.Add(mid);
				var chara = user.AddToBox(mid, request.Now);
				drawn.Add(new JObject { ["character"] = chara.ToJson(master), ["is_new"] = isNew ? 1 : 0 });
			}
			return new JObject
			{
				["gacha_info"] = new JObject { ["status"] = 1, ["characters"] = Master.List(drawn)["list"] },
				["character_box"] = user.CharacterBox(master),
				["itemList"] = user.ItemList(),
				["user_status"] = user.UserStatus(master, request.Now),
			};
		}

		int ShopSetting(string key, int otherwise) { return (int?)(master.Setting("shop") ?? new JObject())[key] ?? otherwise; }

		/// <summary>userstatus/stamina_max: stamina back to the rank's maximum for stones; "ng" when it is full already.</summary>
		[Action("userstatus/stamina_max")]
		JObject StaminaMax(Request request)
		{
			var user = request.User;
			user.UserStatus(master, request.Now); // brings the stored stamina up to now
			if (user.Stamina >= user.StaminaMax(master)) throw new BadRequest(ServerError, "stamina is full");
			int cost = ShopSetting("stamina_orb", 1);
			if (!user.SpendOrbs(cost)) throw new BadRequest(ServerError, "not enough stones: " + cost + " needed");
			user.Stamina = user.StaminaMax(master);
			user.StaminaTime = request.Now;
			return new JObject { ["user_status"] = user.UserStatus(master, request.Now), ["itemList"] = user.ItemList() };
		}

		/// <summary>userstatus/box_update: box_step more places (boxMax) for stones, up to the systemparam characterbox_max.</summary>
		[Action("userstatus/box_update")]
		JObject BoxUpdate(Request request)
		{
			var user = request.User;
			int step = ShopSetting("box_step", 5);
			var limit = master.Rows("systemparam").FirstOrDefault(r => (string)r["id"] == "characterbox_max");
			if (limit == null || user.BoxMax + step > int.Parse((string)limit["param"])) throw new BadRequest(ServerError, "the box cannot grow");
			int cost = ShopSetting("box_orb", 1);
			if (!user.SpendOrbs(cost)) throw new BadRequest(ServerError, "not enough stones: " + cost + " needed");
			user.BoxMax += step;
			return new JObject { ["user_status"] = user.UserStatus(master, request.Now), ["itemList"] = user.ItemList() };
		}
	}
}
