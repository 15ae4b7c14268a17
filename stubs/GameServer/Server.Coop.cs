// Stand-in for the game's application server: what co-op play posts besides the quest's own actions — the first meeting
// of the players of a room after their win (firstmeeting/meeting_execute) and the room chat's NG word check
// (ngwordchk/replace), whose word list is data in master.coop.json.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>firstmeeting/meeting_execute: the room's players (meetId1–4; the user's own id and empty seats aside); a meeting when one of them is met for the first time.</summary>
		[Action("firstmeeting/meeting_execute")]
		JObject MeetingExecute(Request request)
		{
			var user = request.User;
			var partners = Enumerable.Range(1, 4).Select(i => Field(request.Params, "meetId" + i))
				.Where(id => !string.IsNullOrEmpty(id) && id != user.UserId).Distinct().ToList();
			if (partners.Any(id => FindUser(id) == null)) throw new BadRequest(ServerError, "unknown meetId");
			bool meeting = false;
			foreach (string id in partners) meeting |= user.Met.Add(id);
			return new JObject { ["first_meeting"] = new JObject { ["is_meeting"] = meeting } };
		}

		/// <summary>ngwordchk/replace: the chat line (str) with each word of the master's NG list replaced by as many asterisks.</summary>
		[Action("ngwordchk/replace")]
		JObject ReplaceNgWord(Request request)
		{
			string text = Field(request.Params, "str") ?? "";
			foreach (string word in ((JArray)master.Setting("ng_words") ?? new JArray()).Select(w => (string)w))
				text = Regex.Replace(text, Regex.Escape(word), new string('*', word.Length), RegexOptions.IgnoreCase);
			return new JObject { ["chatword"] = new JObject { ["str"] = text } };
		}
	}
}
