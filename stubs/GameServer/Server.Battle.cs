// Stand-in for the game's application server: the battle's continue. quest/quest_continue takes the orbs of a continue
// (master.battle.json's "quest_continue_orbs") for the quest being played, in single play and co-op alike.
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>quest/quest_continue: the orbs taken, the free ones first; answers quest_continue's result (1: continued) and
		/// the user's orbs in itemList.</summary>
		[Action("quest/quest_continue")]
		JObject QuestContinue(Request request)
		{
			var user = request.User;
			if (user.Playing == null) throw new BadRequest(ServerError, "no quest started");
			if (!user.SpendOrbs((int)master.Setting("quest_continue_orbs"))) throw new BadRequest(ServerError, "オーブが足りません");
			return new JObject { ["quest_continue"] = new JObject { ["result"] = 1 }, ["itemList"] = user.ItemList() };
		}
	}
}
