// Stand-in for the game's application server: a new user's first run. startup/start hands out master.tutorial.json's
// "tutorial_param" (the three first characters to choose from); startup/tutorial_setting, posted once the user has typed
// a name and chosen one of them, sets the name, puts the chosen character in the box and at the head of the deck in use
// (the tutorial battle's party: the deck's three and tutorial_param's startup_chara_mid_sub3, TutorialManager's fourth).
// The tutorial quest ("tutorial_quest", 999, chapter 99) is open to every user at no stamina; its first clear opens quest 1.
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>startup/tutorial_setting: posted unencrypted with "user_name" (not empty) and "select_index" (1 to 3, the
		/// startup_chara_mid_n of tutorial_param). Answers the user's status, box and decks.</summary>
		[Action("startup/tutorial_setting")]
		JObject TutorialSetting(Request request)
		{
			var user = request.User;
			string name = (Field(request.Params, "user_name") ?? "").Trim();
			if (name.Length == 0) throw new BadRequest(ServerError, "名前を入力してください");
			var mid = master.Setting("tutorial_param")?["startup_chara_mid_" + IntParam(request, "select_index")];
			if (mid == null) throw new BadRequest(ServerError, "bad parameter: select_index");
			user.Name = name;
			user.Decks[user.DeckId - 1][0] = user.AddToBox((int)mid, request.Now).SlotId;
			return new JObject
			{
				["user_status"] = user.UserStatus(master, request.Now),
				["character_box"] = user.CharacterBox(master),
				["user_deck"] = user.UserDeck(),
			};
		}

		/// <summary>Whether a quest is the tutorial's (master.tutorial.json's "tutorial_quest").</summary>
		bool IsTutorialQuest(int questMid) { return questMid == (int?)master.Setting("tutorial_quest"); }
	}
}
