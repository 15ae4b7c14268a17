// Stand-in for the game's application server: the help menu's purchase information (userstatus/get_payment_log) and the
// shop's age check (userstatus/set_payment_age). Purchases come through the billing plug-in, which stays unpaid, so a
// user's payment log holds only what was really bought: nothing.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>userstatus/get_payment_log: one page ("page", from 1) of "num" purchases, newest first, each its date and
		/// shop_id; now and max are the page and the page count. A num of 0 asks for every purchase on one page.</summary>
		[Action("userstatus/get_payment_log")]
		JObject GetPaymentLog(Request request)
		{
			int num = IntParam(request, "num"), page = IntParam(request, "page");
			if (num < 0 || page < 1) throw new BadRequest(ServerError, "bad page");
			var all = request.User.Payments.OrderByDescending(p => p.Date).ToList();
			int size = num == 0 ? Math.Max(1, all.Count) : num;
			var block = Master.List(all.Skip((page - 1) * size).Take(size).Select(p => (JToken)new JObject
			{
				["date"] = p.Date.ToString(Master.DateFormat), ["shop_id"] = p.ShopId,
			}));
			block["now"] = page;
			block["max"] = Math.Max(1, (all.Count + size - 1) / size);
			return new JObject { ["payment_log"] = block };
		}

		/// <summary>userstatus/set_payment_age: the age the user gave at the shop's age check (0: under age, 20: of age).</summary>
		[Action("userstatus/set_payment_age")]
		JObject SetPaymentAge(Request request)
		{
			int age = IntParam(request, "age");
			if (age < 0) throw new BadRequest(ServerError, "bad parameter: age");
			request.User.PaymentAge = age;
			return new JObject { ["user_status"] = request.User.UserStatus(master, request.Now) };
		}
	}
}
