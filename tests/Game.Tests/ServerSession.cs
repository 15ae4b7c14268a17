using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameServer;
using Mirabex;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game server stand-in in this process, with a new user logged in on the game's side (master tables, box, deck, items):
/// each answer is read by the game's own NetworkTaskBase.
/// </summary>
public sealed class ServerSession
{
	class Task : NetworkTaskBase
	{
		public EndCode Run(string text) { return RequestResponce(text); }
	}

	readonly Server server = new Server(Master.Load(Path.Combine(GameRun.Repository(), "stubs", "GameServer", "master.json")));
	readonly string userId;

	/// <summary>A new user on the server, logged in on the game's side (master tables, box, deck, items).</summary>
	public ServerSession()
	{
		EngineHost.Reset();
		new GameObject("GameSystem").AddComponent<GarbezaAssetBundleLoader>();
		Data.Initialize();
		userId = (string)Handle("startup/getUserId", "key", "")["contents"]["getUserId"]["userId"];
		Post("startup/start");
	}

	public JObject Handle(string action, params string[] fields)
	{
		var form = new Dictionary<string, string> { { "contents", "{}" } };
		if (userId != null) form["userId"] = userId;
		for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
		var handle = typeof(Server).GetMethod("Handle", BindingFlags.NonPublic | BindingFlags.Instance);
		return (JObject)handle.Invoke(server, new object[] { "/v1/" + action, form });
	}

	/// <summary>Posts an action and has the game read the answer; a "ng" answer throws the game's network exception.</summary>
	public JObject Post(string action, params string[] fields)
	{
		var answer = Handle(action, fields);
		Assert.Equal(NetworkTaskBase.EndCode.Success, new Task().Run(answer.ToString()));
		return answer;
	}

	public void Refused(string action, params string[] fields)
	{
		Assert.Throws<MirabexNetworkException>(() => new Task().Run(Handle(action, fields).ToString()));
	}

	public UserState User
	{
		get { return ((Dictionary<string, UserState>)typeof(Server).GetField("users", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server))[userId]; }
	}
}
