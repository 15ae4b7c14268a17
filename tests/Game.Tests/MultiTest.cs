using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Mirabex;
using UnityEngine;
using Xunit;

/// <summary>
/// Online co-op as two users play it: each Player in its own AppDomain against one game server stand-in and the Photon
/// cloud stand-in. The host goes from the home screen to Quest, Multi, Recruit, a chapter, a quest and its deck into the
/// recruit screen (a room in the cloud); the guest to Quest, Multi, Search and its deck into the search screen, where it
/// taps the host's room. The host starts the quest; in the co-op battle each shot is synced to the other player, and the turns
/// go round the four characters to the win, the results, the friend offer to the partner and home; or, the party wiped out by
/// the enemies' attack, to the host's continue offer, declined, and both players' defeat and home.
/// </summary>
[Collection("Game")]
public class MultiTest : IDisposable
{
	public class Player : GameRun.Player
	{
		static readonly MethodInfo touchable = typeof(Program).GetMethod("Touchable", BindingFlags.NonPublic | BindingFlags.Static);
		static readonly MethodInfo named = typeof(Program).GetMethod("Named", BindingFlags.NonPublic | BindingFlags.Static);

		/// <summary>Frames after the command line's, each with the game server's answers in and a moment for the cloud's messages to arrive.</summary>
		public void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				EngineHost.RunFrame();
				for (int waited = 0; EngineHost.PendingRequests > 0 && waited < 30000; waited += 5) Thread.Sleep(5);
				Thread.Sleep(1);
			}
		}

		/// <summary>The battle's shot as the Player's pull item gives it: down at X,Y, a slide in five steps to X2,Y2, up; a touch a frame, while the other player runs its frames too.</summary>
		public void Pull(float x, float y, float x2, float y2, Player other)
		{
			Vector2 from = new Vector2(x, y), to = new Vector2(x2, y2);
			EngineHost.FeedTouch(TouchPhase.Began, from);
			Frames(1);
			other.Frames(1);
			for (int i = 0; i <= 5; i++) { EngineHost.FeedTouch(TouchPhase.Moved, from + (to - from) * (i / 5f)); Frames(1); other.Frames(1); }
			EngineHost.FeedTouch(TouchPhase.Ended, to);
			Frames(1);
			other.Frames(1);
		}

		/// <summary>Where a pull from 320,800 ends that sends the character whose turn it is at the first enemy left, 200 points long.</summary>
		public float[] Aim()
		{
			Vector3 from = new Vector3(320, 800), me = NetworkMultiTurnManager.GetInstance().GetAttackPlayer().transform.position;
			Vector3 enemy = MonsterModelManager.GetInstance().GetEnemyModelBean(MonsterModelManager.GetInstance().GetEnemyBeanList()[0].ModelName).Body.transform.position;
			Vector3 ground = CameraManager.GetInstance().ConvertVector2ToVector3(CameraType.Main, new Vector2d(from.x, from.y), Vector3d.zero);
			Vector3 back = new Vector3(me.x - enemy.x, 0, me.z - enemy.z).normalized;
			Vector3 to = CameraManager.GetInstance().GetCamera(CameraType.Main).GetComponent<Camera>().WorldToScreenPoint(ground + back);
			Vector2 pull = new Vector2(to.x - from.x, to.y - from.y).normalized * 200;
			return new[] { from.x + pull.x, from.y + pull.y };
		}

		/// <summary>The party's HP taken, as an enemy's attack takes it.</summary>
		public void TakeHp() { HpManager.GetInstance().SendMessage("MinusHp", HpManager.GetInstance().GetCurrentHp()); }

		/// <summary>Whether the Player's --tap would find the object now.</summary>
		public bool CanTap(string name) { return touchable.Invoke(null, new object[] { name }) != null; }

		/// <summary>Taps the object as the Player's --tap does; false while there is none to touch.</summary>
		public bool Tap(string name)
		{
			var target = (GameObject)touchable.Invoke(null, new object[] { name });
			if (target != null) EngineHost.Tap(target);
			return target != null;
		}

		/// <summary>Types text into the field as the Player's "Name=text" item does: the UIInput on or under the named object, submitted.</summary>
		public void Type(string name, string text)
		{
			var input = ((GameObject)named.Invoke(null, new object[] { name, null })).GetComponentInChildren<UIInput>();
			input.value = text;
			input.Submit();
		}

		/// <summary>The lines that the room's chat window shows (on the room's screens and in the co-op battle).</summary>
		public string Chat { get { return GameObject.Find("ChatText").GetComponent<UILabel>().text; } }

		public string Scene { get { return Toolbox.SceneManager.ActiveSceneType.ToString(); } }
		public string Screen { get { return Toolbox.UIManager.ScreenName; } }
		/// <summary>The co-op battle's turn state, and " mine" on the player whose turn it is.</summary>
		public string Turn
		{
			get
			{
				var turn = Container.NetworkMultiTurnController;
				return turn == null ? null : turn.GetCurrentStatus() + (Toolbox.PhotonStateManager.IsPlayerMe ? " mine" : "");
			}
		}
		public string UserId { get { return Data.UserStatus.UserId; } }
		/// <summary>What the quest's result paid the user (experience, quest progress) and whether its partner was met for the first time.</summary>
		public string Paid { get { return Data.UserStatus.Exp + " " + Data.UserStatus.QuestProgress + " " + Data.QuestResult.IsMeeting; } }
		/// <summary>The text of the label of that name.</summary>
		public string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }
		public int InRoom { get { return PhotonNetwork.room == null ? 0 : PhotonNetwork.playerList.Length; } }
		public int CloudRooms { get { return PhotonNetwork.GetRoomList().Length; } }
		public int RoomsListed { get { return Data.NetworkMultiPlay.Rooms.Count; } }

		/// <summary>The seats of the room as the lobby screens show them: user id and slot of each character.</summary>
		public string[] Seats
		{
			get { return Data.NetworkMultiPlay.PlayerCharacters.Select(p => p == null ? "-" : p.UserId + ":" + p.SlotId).ToArray(); }
		}
	}

	static readonly string[] ToHome = GameRun.ToHome.Skip(5).Concat(new[] { "HomeBottomBtnQuestL", "QuestTopButton/QuestButton2" }).ToArray();

	readonly Process server, cloud;
	readonly AppDomain hostDomain, guestDomain;
	readonly Player host, guest;

	public MultiTest()
	{
		server = GameRun.StartServer();
		cloud = GameRun.StartCloud();
		var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory };
		hostDomain = AppDomain.CreateDomain("host", null, setup);
		guestDomain = AppDomain.CreateDomain("guest", null, setup);
		host = (Player)hostDomain.CreateInstanceAndUnwrap(typeof(Player).Assembly.FullName, typeof(Player).FullName);
		guest = (Player)guestDomain.CreateInstanceAndUnwrap(typeof(Player).Assembly.FullName, typeof(Player).FullName);
	}

	public void Dispose()
	{
		AppDomain.Unload(hostDomain);
		AppDomain.Unload(guestDomain);
		cloud.Kill();
		server.Kill();
	}

	static string Resources { get { return Path.Combine(GameRun.Repository(), "Resources"); } }

	/// <summary>Runs the players' frames until done, for at most 20 seconds of the game's time (the win's screens take some 10), or for the frames given.</summary>
	static bool Until(Func<bool> done, params Player[] players)
	{
		return Until(600, done, players);
	}

	static bool Until(int frames, Func<bool> done, params Player[] players)
	{
		for (int i = 0; i < frames; i++)
		{
			if (done()) return true;
			foreach (Player player in players) player.Frames(1);
		}
		return false;
	}

	/// <summary>The host from the home screen into its room: Multi, Recruit, the first chapter, its first quest, the deck's go button.</summary>
	void HostRecruits()
	{
		Assert.Equal(0, host.Start(Resources, new[] { "--until", "ScreenNtMultiRecruitList", "--tap" }.Concat(ToHome)
			.Concat(new[] { "QuestBluetoothMultiTop/QuestButton1", "QuestChapterList_1/ListBoard", "QuestList_1/ListBoard", "mainButton" }).ToArray()));
		Assert.True(Until(() => host.InRoom == 1, host), "host in its room");
	}

	/// <summary>The guest, named Yuki, from the home screen to the search: Multi, Search, the deck's go button; then the host's room listed.</summary>
	void GuestSearches()
	{
		Assert.Equal(0, guest.Start(Resources, new[] { "--until", "ScreenNetworkMultiSearchList", "--tap" }.Concat(ToHome.Select(t => t == "InputUsename=Mika" ? "InputUsename=Yuki" : t))
			.Concat(new[] { "QuestBluetoothMultiTop/QuestButton2", "mainButton" }).ToArray()));
		Assert.True(Until(() => guest.CanTap(Room), guest), "guest sees the host's room");
	}

	const string Room = "QuestMultiSearchList_1/ListBoard";

	/// <summary>The guest taps the host's room and both see all its seats taken.</summary>
	void GuestJoins()
	{
		Assert.True(guest.Tap(Room));
		Assert.True(Until(() => host.InRoom == 2 && !host.Seats.Contains("-") && !guest.Seats.Contains("-"), host, guest), "both in the room");
	}

	/// <summary>The host's start: both in the battle scene, the host's turn first.</summary>
	void HostStarts()
	{
		Assert.True(host.Tap("RecruitButtonStart"));
		Assert.True(Until(() => host.Scene == "Battle" && guest.Scene == "Battle", host, guest), "both in battle: " + host.Scene + " " + guest.Scene);
		Assert.True(Until(() => host.Turn == "SyncTouchData mine", host, guest), "the host's turn: " + host.Turn);
	}

	/// <summary>Shots by whichever player's turn it is, each at the first enemy left, until done (false if it never is).</summary>
	bool Play(Func<bool> done)
	{
		for (int i = 0; i < 6000 && !done(); i++)
		{
			foreach (var (player, other) in new[] { (host, guest), (guest, host) })
				if (player.Turn == "SyncTouchData mine")
				{
					float[] to = player.Aim();
					player.Pull(320, 800, to[0], to[1], other);
				}
			host.Frames(1);
			guest.Frames(1);
		}
		return done();
	}

	/// <summary>The guest back in the search after a room it chose went away: out of any room, searching again (the reload button).</summary>
	void GuestSearchesAgain()
	{
		Assert.True(Until(() => guest.CanTap("ReloadButton"), guest, host), "guest searches again");
		Assert.Equal(0, guest.InRoom);
		Assert.Empty(guest.Seats);
		Assert.Equal("ScreenNetworkMultiSearchList", guest.Screen);
	}

	[Fact]
	public void AHostAndAGuestMeetInARoomChatAndPlayTheQuestToTheWinAndHome()
	{
		HostRecruits();
		// Alone in the room, the start button does nothing.
		Assert.True(Until(() => host.Tap("RecruitButtonStart"), host));
		host.Frames(150);
		Assert.Equal("Main", host.Scene);

		GuestSearches();
		GuestJoins();

		// Two players take all four seats: each plays a second character (slot 2), host first.
		string h = host.UserId, g = guest.UserId;
		Assert.Equal(new[] { h + ":1", g + ":1", h + ":2", g + ":2" }, host.Seats);
		Assert.Equal(host.Seats, guest.Seats);
		Assert.Equal("ScreenNetworkMultiSearchList", guest.Screen);

		// The chat shows once the second player is in the room; a line typed by the guest reaches both with its NG word replaced.
		Assert.True(Until(() => guest.CanTap("ChatInput"), host, guest), "the guest's chat shown");
		guest.Type("ChatInput", "hello stupid");
		Assert.True(Until(() => host.Chat.Contains("hello ******"), host, guest), "the host's chat: " + host.Chat);
		Assert.Contains("hello ******", guest.Chat);
		Assert.DoesNotContain("stupid", host.Chat);

		// With two, the host's start closes the room, sends the game start and both start the quest: the battle scene.
		// The co-op battle syncs its start and waits for the host's shot; the guest replays it, takes the host's sync, and the turn is the guest's.
		HostStarts();
		host.Pull(320, 800, 320, 600, guest);
		Assert.True(Until(() => host.Turn == "SyncTouchData" && guest.Turn == "SyncTouchData mine", host, guest), "the guest's turn: " + host.Turn + " | " + guest.Turn);

		// The battle screen holds the room's chat too: a line that the guest types there shows on both players.
		Assert.True(guest.CanTap("ChatInput"));
		guest.Type("ChatInput", "good luck");
		Assert.True(Until(() => host.Chat.Contains("good luck") && guest.Chat.Contains("good luck"), host, guest), "the battle's chat: " + host.Chat + " | " + guest.Chat);

		// Each shot at the first enemy left, by whichever player's turn it is, until both see the quest won.
		Assert.True(Play(() => host.Turn.StartsWith("WaitEnd") && guest.Turn.StartsWith("WaitEnd")), "the win: " + host.Turn + " | " + guest.Turn);

		// The hint's button sends each player's result (quest/result, firstmeeting/meeting_execute) and opens the result screens:
		// each user paid the quest's experience, the next quest opened, the partner met for the first time.
		foreach (Player player in new[] { host, guest }) Assert.True(Until(() => player.Tap("button1"), host, guest), "the hint: " + host.Turn + " | " + guest.Turn + " " + host.Screen + " " + guest.Screen);
		Assert.True(Until(() => host.Screen == "ScreenResult1" && guest.Screen == "ScreenResult1", host, guest), "the results: " + host.Screen + " " + guest.Screen);
		Assert.Equal("10 2 True", host.Paid);
		Assert.Equal("10 2 True", guest.Paid);

		// Touches take each through its result to the players met: the partner, whom the host asks to be its friend.
		foreach (Player player in new[] { host, guest })
			Assert.True(Until(() => { player.Tap("ScreenTouch"); return player.Screen == "ScreenMultiResultFriend"; }, host, guest), "the players met");
		Assert.Equal("Yuki", host.Text("playerName1"));
		Assert.Equal("Mika", guest.Text("playerName1"));
		string offer = host.Text("UILabel1");
		Assert.True(host.Tap("UIButton1"));
		Assert.True(Until(() => host.Text("UILabel1") != offer, host, guest), "the request answered");

		// Its close button takes each player home.
		foreach (Player player in new[] { host, guest }) Assert.True(Until(() => player.Tap("cancelButton"), host, guest));
		Assert.True(Until(() => host.Screen == "ScreenHome" && guest.Screen == "ScreenHome", host, guest), "home: " + host.Screen + " " + guest.Screen);
	}

	[Fact]
	public void APartyWipedOutByTheEnemiesAttackLosesOnBothPlayersWhenTheHostDeclinesToContinue()
	{
		HostRecruits();
		GuestSearches();
		GuestJoins();
		HostStarts();

		// At the enemies' first attack the party's HP is taken on each player, as the attack takes it; the attack's end sync finds
		// the party wiped out: the host offers to continue, the guest waits for the host's answer.
		Assert.True(Play(() => host.Turn.Replace(" mine", "") == "WaitEnemyAttack"), "the enemies' attack: " + host.Turn);
		host.TakeHp();
		guest.TakeHp();
		Assert.True(Until(() => host.CanTap("ContinueWindow/button1"), host, guest), "the host's continue offer: " + host.Turn);
		Assert.Equal("WaitRecieveHostContinueData", guest.Turn);
		Assert.False(guest.CanTap("ContinueWindow/button1"));

		// Declined and the defeat confirmed: the host's defeat, answered by the guest, then the host leaves; the guest's defeat
		// follows. Both go home (startup/to_home), without a quest result.
		Assert.True(host.Tap("ContinueWindow/button1"));
		Assert.True(Until(() => host.Tap("DoNotContinueWindow/button2"), host, guest));
		Assert.True(Until(() => host.Screen == "ScreenHome" && guest.Screen == "ScreenHome", host, guest), "home: " + host.Screen + " " + guest.Screen);
		Assert.Equal("0 1 False", host.Paid);
		Assert.Equal("0 1 False", guest.Paid);
	}

	[Fact]
	public void WhenTheHostLeavesTheGuestSearchesAgain()
	{
		HostRecruits();
		GuestSearches();
		Assert.True(guest.Tap(Room));
		Assert.True(Until(() => guest.InRoom == 2 && host.InRoom == 2, host, guest), "both in the room");

		Assert.True(host.Tap("RecruitButtonBack"));
		GuestSearchesAgain();
		Assert.Equal(0, guest.RoomsListed);
		Assert.Equal(0, host.InRoom);
	}

	[Fact]
	public void AGuestJoiningARoomThatIsGoneSearchesAgain()
	{
		HostRecruits();
		GuestSearches();
		Assert.True(Until(() => host.Tap("RecruitButtonBack"), host));
		// The room is gone from the cloud's list; the guest's screen still shows it.
		Assert.True(Until(() => guest.CloudRooms == 0, host, guest));

		Assert.True(guest.Tap(Room));
		GuestSearchesAgain();
	}

	[Fact]
	public void AnAdditionalAttackHitsTheEnemiesWithTheCoopAttackersAttack()
	{
		HostRecruits();
		GuestSearches();
		GuestJoins();
		HostStarts();

		// Enemies that outlast the shots; a shot by each player, to the third turn: the host's second character's.
		foreach (Player player in new[] { host, guest })
			player.Ask(() =>
			{
				foreach (EnemyModelBean enemy in MonsterModelManager.GetInstance().GetEnemyModelDictionary().Values) enemy.MonsterData.CurrentHp = 100000;
				return null;
			});
		host.Pull(320, 800, 320, 600, guest);
		Assert.True(Until(() => guest.Turn == "SyncTouchData mine", host, guest), "the guest's turn: " + host.Turn + " | " + guest.Turn);
		guest.Pull(320, 800, 320, 600, host);
		// The enemies attack first.
		Assert.True(Until(1200, () => host.Turn == "SyncTouchData mine", host, guest),
			"the host's second turn: " + host.Turn + " | " + guest.Turn);

		// An additional attack of 50 on each player, as a character's skill of that kind gives it (PlayerControllerBase): at the end
		// of the turn each enemy takes half the attack of the character whose turn it is.
		foreach (Player player in new[] { host, guest })
			player.Ask(() => { GlobalStatusManager.Instance.Add(new GlobalStatus(GlobalStatusType.AdditionalAttack, 50, 3)); return null; });
		string expected = (string)host.Ask(() => ":" + (int)(50 / 100f * NetworkMultiTurnManager.GetInstance().GetAttackPlayerData().Attack));
		host.Pull(320, 800, 320, 600, guest);
		// The additional attack takes its 5 s before the turn goes on.
		Assert.True(Until(1200, () => guest.Turn == "SyncTouchData mine", host, guest),
			"the guest's second turn: " + host.Turn + " | " + guest.Turn);
		string[] log = ((string)host.Ask(() => GameRun.Player.Printed.ToString())).Split('\n');
		Assert.Contains(log, line => line.StartsWith("Zako0:"));
		Assert.All(log.Where(line => line.StartsWith("Zako")), line => Assert.EndsWith(expected, line.TrimEnd('\r')));
	}
}

/// <summary>The seats of a co-op room: four characters, whoever of the players is short of one plays a second (slot 2).</summary>
[Collection("Game")]
public class MultiSeatTest
{
	[Fact]
	public void WithThreePlayersTheFirstPlaysTheFourthSeat()
	{
		// A seat is a copy of the player (NtPlayer's copy starts from the signed-in user's, when there is one).
		var user = Data.UserStatus;
		Data.UserStatus = null;
		Data.NetworkMultiPlay = new NetworkMultiPlay();
		Data.NetworkMultiPlay.Players = new[] { "a", "b", "c" }.Select((id, i) => new NtPlayer(id, id, null, null, true, 1, i + 1)).ToList();
		Data.UserStatus = user;

		Assert.Equal(new[] { "a:1:1", "b:1:2", "c:1:3", "a:2:1" }, Data.NetworkMultiPlay.PlayerCharacters.Select(p => p.UserId + ":" + p.SlotId + ":" + p.PlayerNumber));
		Assert.Equal(1, Data.NetworkMultiPlay.Players[0].SlotId);
	}
}

/// <summary>The first meeting that each co-op player sends after a win: the room's other players, new to the user once.</summary>
[Collection("Game")]
public class MultiMeetingTest
{
	static object Meet(string partner)
	{
		return GameRun.Post(NetworkManager.Type.FirstMeeting, () => Toolbox.NetworkManager.SetParam_FirstMeeting(Data.UserStatus.UserId, partner, Data.UserStatus.UserId, partner))
			+ " " + Data.QuestResult.IsMeeting;
	}

	[Fact]
	public void APartnerIsMetForTheFirstTimeOnceAndAnUnknownOneIsRefused()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(GameRun.ToHome));
			// A helper of the quest list is a user the server holds; seats of the same player count once.
			Assert.Equal("Success True", run.Ask(() => Meet("90000001")));
			Assert.Equal("Success False", run.Ask(() => Meet("90000001")));
			Assert.Equal("Error False", run.Ask(() => Meet("99999999")));
		}
	}
}
