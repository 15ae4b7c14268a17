// Stand-in for the game's application server: an HttpListener on 127.0.0.1 with one handler per action of
// NetworkManager.actionName. Every answer is {"statusHeader":{"dataStatus":"ok"},"contents":{blocks}}, or
// {"statusHeader":{"dataStatus":"ng","errorCode":n,"errorMessage":"…"}} where the request is wrong, as
// NetworkTaskBase.RequestResponce reads it. Requests are served one at a time, so the state needs no locks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>Marks a handler in a Server.*.cs file with the action (the end of the path) that it answers.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ActionAttribute : Attribute
	{
		public readonly string Name;
		public ActionAttribute(string name) { Name = name; }
	}

	public partial class Server
	{
		// NetworkManager.ServerErrorCode: serverError and ngUser.
		const int ServerError = -1, NgUser = -7;

		class Request
		{
			public Dictionary<string, string> Form, Params;
			public UserState User;
			public DateTime Now;
		}

		class BadRequest : Exception
		{
			public readonly int Code;
			public BadRequest(int code, string message) : base(message) { Code = code; }
		}

		readonly Master master;
		readonly Dictionary<string, UserState> users = new Dictionary<string, UserState>();
		readonly Dictionary<string, Func<Request, JObject>> handlers;
		int nextUserId = 10000001;

		public Server(Master master)
		{
			this.master = master;
			handlers = new Dictionary<string, Func<Request, JObject>>
			{
				{ "startup/getUserId", GetUserId },
				{ "startup/start", Startup },
				{ "startup/to_home", ToHome },
				{ "startup/suspend_return", SuspendReturn },
				{ "information_mirabex/get_inform", Information },
				{ "information_mirabex/get_info_ver", InformationCheck },
				{ "userstatus/get_user_status", GetUserInfo },
				{ "userstatus/update_name", UpdateName },
				{ "tutoriallog/insert", TutorialLog },
				{ "push/set_push_id", SetPushId },
			};
			// The other jobs' actions stand in Server.*.cs, each marked with the action it answers.
			foreach (var method in GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance))
				foreach (ActionAttribute action in method.GetCustomAttributes(typeof(ActionAttribute), false))
					handlers[action.Name] = (Func<Request, JObject>)Delegate.CreateDelegate(typeof(Func<Request, JObject>), this, method);
			AddHelpers(); // the master's helpers are users (Server.Quest.cs)
		}

		public void Run(int port)
		{
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
			while (true)
			{
				var context = listener.GetContext();
				string body;
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
				string path = context.Request.Url.AbsolutePath.TrimEnd('/');
				if (ServeResource(path, context)) continue; // the resource server's files (Server.Resource.cs)
				var form = ParseForm(body);
				foreach (var pair in ParseForm(context.Request.Url.Query.TrimStart('?')))
					if (!form.ContainsKey(pair.Key)) form[pair.Key] = pair.Value;
				byte[] answer = Encoding.UTF8.GetBytes(Handle(path, form).ToString(Formatting.None));
				try
				{
					context.Response.ContentType = "application/json; charset=utf-8";
					context.Response.ContentLength64 = answer.Length;
					context.Response.OutputStream.Write(answer, 0, answer.Length);
					context.Response.Close();
				}
				catch (Exception e)
				{
					Console.WriteLine("answer not sent: " + e.Message); // the client hung up
				}
			}
		}

		/// <summary>Answers one request; the action is the end of the path (the client posts to server URL + "v1/" + action).</summary>
		JObject Handle(string path, Dictionary<string, string> form)
		{
			var action = handlers.Keys.FirstOrDefault(a => path.EndsWith("/" + a, StringComparison.Ordinal));
			string name = action ?? path;
			try
			{
				if (action == null) throw new BadRequest(ServerError, "unknown action: " + path);
				var request = new Request { Form = form, Now = DateTime.Now };
				if (action != "startup/getUserId")
				{
					request.User = FindUser(Field(form, "userId") ?? Field(form, "uid"));
					if (request.User == null) throw new BadRequest(NgUser, "unknown user");
					request.Params = ContentsCodec.Decode(Field(form, "contents"), request.User.AuthKey, form);
					if (request.Params == null) throw new BadRequest(ServerError, "contents do not decode");
				}
				var contents = handlers[action](request);
				if (request.User != null) request.User.Collect(master, contents); // the catalog (UserState.Collection.cs)
				Console.WriteLine(name + " ok" + (request.User != null ? " user " + request.User.UserId : ""));
				return new JObject { ["statusHeader"] = new JObject { ["dataStatus"] = "ok" }, ["contents"] = contents };
			}
			catch (BadRequest e)
			{
				Console.WriteLine(name + " ng " + e.Code + " " + e.Message);
				return new JObject
				{
					["statusHeader"] = new JObject
					{
						["dataStatus"] = "ng", ["errorCode"] = e.Code, ["errorMessage"] = e.Message, ["errorParam"] = new JObject(),
					},
				};
			}
		}

		UserState FindUser(string userId)
		{
			UserState user;
			string target;
			if (userId != null && takenOver.TryGetValue(userId, out target)) userId = target;
			return userId != null && users.TryGetValue(userId, out user) ? user : null;
		}

		static string Field(Dictionary<string, string> fields, string key)
		{
			string value;
			return fields.TryGetValue(key, out value) ? value : null;
		}

		static int IntParam(Request request, string key)
		{
			int value;
			if (!int.TryParse(Field(request.Params, key), out value)) throw new BadRequest(ServerError, "bad parameter: " + key);
			return value;
		}

		/// <summary>application/x-www-form-urlencoded fields; the first of repeated names wins (the client posts each parameter twice).</summary>
		static Dictionary<string, string> ParseForm(string text)
		{
			var form = new Dictionary<string, string>();
			foreach (var pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = Unescape(eq < 0 ? pair : pair.Substring(0, eq)), value = eq < 0 ? "" : Unescape(pair.Substring(eq + 1));
				if (!form.ContainsKey(key)) form[key] = value;
			}
			return form;
		}

		static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

		// ---- actions ----

		/// <summary>startup/getUserId: posted unencrypted with the stored AuthKey as "key". An empty key makes a new user and hands
		/// out its key (auth_key); a known key gives its user back; any other key is refused.</summary>
		JObject GetUserId(Request request)
		{
			string key = Field(request.Form, "key");
			if (Field(request.Form, "contents") != "{}") throw new BadRequest(ServerError, "getUserId is posted unencrypted");
			var contents = new JObject();
			if (string.IsNullOrEmpty(key))
			{
				string userId = (nextUserId++).ToString();
				request.User = UserState.Create(master, userId, Guid.NewGuid().ToString("N"), Field(request.Form, "deviceId"), request.Now);
				users[userId] = request.User;
				contents["auth_key"] = new JObject { ["key"] = request.User.AuthKey };
			}
			else
			{
				request.User = users.Values.FirstOrDefault(u => u.AuthKey == key);
				if (request.User == null) throw new BadRequest(NgUser, "unknown auth key");
			}
			contents["getUserId"] = new JObject { ["userId"] = request.User.UserId, ["is_super"] = 0 };
			contents["version_info"] = master.VersionInfo(request.Now);
			contents["servermasterver"] = master.ServerMasterVer();
			return contents;
		}

		/// <summary>startup/start: the login. Counts a login day, then sends the master tables and the whole user.</summary>
		JObject Startup(Request request)
		{
			var user = request.User;
			if (user.UpdateDate.Date != request.Now.Date || user.LoginDays == 0) user.LoginDays++;
			user.UpdateDate = request.Now;
			var contents = UserBlocks(user, request.Now);
			contents["startup_info"] = user.StartupInfo(request.Now);
			contents["tutorial_param"] = master.Setting("tutorial_param");
			contents["master_table"] = master.MasterTable(request.Now);
			AddRaidMaster(contents);
			AddGachaMaster(contents);
			contents["user_event_quest_progress"] = Master.List(new JToken[0]);
			contents["version_info"] = master.VersionInfo(request.Now);
			contents["servermasterver"] = master.ServerMasterVer();
			return contents;
		}

		/// <summary>startup/to_home: back to the home screen after a quest; the user's current state.</summary>
		JObject ToHome(Request request)
		{
			request.User.UpdateDate = request.Now;
			return UserBlocks(request.User, request.Now);
		}

		JObject UserBlocks(UserState user, DateTime now)
		{
			return new JObject
			{
				["user_status"] = user.UserStatus(master, now),
				["character_box"] = user.CharacterBox(master),
				["user_deck"] = user.UserDeck(),
				["user_quest"] = user.UserQuest(),
				["presentbox"] = user.PresentBox(),
				["friendlistinfo"] = user.FriendListInfo(master, FindUser),
				["itemList"] = user.ItemList(),
				["my_raid_info"] = MyRaidInfo(user, now),
				["raid_help_list"] = RaidHelpList(user, now),
				["missiontable"] = user.MissionTable(master),
			};
		}

		/// <summary>startup/suspend_return: the app came back from the background; the client checks versions and the date.</summary>
		JObject SuspendReturn(Request request)
		{
			return new JObject { ["version_info"] = master.VersionInfo(request.Now) };
		}

		/// <summary>information_mirabex/get_inform: one page ("page", from 1) of "num" notices, newest first as shipped.</summary>
		JObject Information(Request request)
		{
			int num = IntParam(request, "num"), page = IntParam(request, "page");
			if (num < 1 || page < 1) throw new BadRequest(ServerError, "bad page");
			var all = master.Information;
			var rows = all.Skip((page - 1) * num).Take(num).Select(n => (JToken)new JObject
			{
				["subject"] = n["subject"], ["body"] = n["body"], ["param"] = n["param"] ?? "", ["startDate"] = n["startDate"],
			});
			var block = Master.List(rows);
			block["page_max"] = Math.Max(1, (all.Count + num - 1) / num);
			return new JObject { ["information"] = block };
		}

		/// <summary>information_mirabex/get_info_ver: a version that changes when the shipped notices change.</summary>
		JObject InformationCheck(Request request)
		{
			return new JObject { ["info_ver"] = new JObject { ["ver"] = master.Information.ToString(Formatting.None).GetHashCode().ToString("x8") } };
		}

		JObject GetUserInfo(Request request)
		{
			return new JObject { ["user_status"] = request.User.UserStatus(master, request.Now) };
		}

		/// <summary>userstatus/update_name: posted unencrypted with "name", which must not be empty.</summary>
		JObject UpdateName(Request request)
		{
			string name = (Field(request.Params, "name") ?? "").Trim();
			if (name.Length == 0) throw new BadRequest(ServerError, "名前を入力してください");
			request.User.Name = name;
			return GetUserInfo(request);
		}

		/// <summary>tutoriallog/insert: records how far the tutorial got ("prg").</summary>
		JObject TutorialLog(Request request)
		{
			request.User.TutorialProgress = Math.Max(request.User.TutorialProgress, IntParam(request, "prg"));
			return new JObject();
		}

		/// <summary>push/set_push_id: nothing is pushed from here; the id is only accepted.</summary>
		JObject SetPushId(Request request)
		{
			if (string.IsNullOrEmpty(Field(request.Params, "pushId"))) throw new BadRequest(ServerError, "bad parameter: pushId");
			return new JObject();
		}
	}
}
