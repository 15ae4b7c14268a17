using System;
using System.Linq;
using Mirabex;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// Raid events: from the home screen's raid banner to the raid top and its screens, the raid event master and its time
/// flags as the game reads them from the game server stand-in, and the raid actions' answers.
/// </summary>
[Collection("Game")]
public class RaidTest
{
	[Fact]
	public void TheRaidBannerLeadsToTheOpenEventsScreensAndItsRaidQuest()
	{
		using (var run = new GameRun())
		{
			// (The tutorial's battle opens ScreenBattle on the way home, so the run goes on for its frames and ends in the raid's.)
			Assert.Equal(0, run.Start(GameRun.FromHome(400, null, "raidBanner",
				"rankingButton", "BackButton", "rewardButton", "BackButton", "helpButton", "BackButton", "logButton", "BackButton",
				"questButton", "QuestList_1/ListBoard", "HelperList_1/ListBoard", "mainButton")));
			Assert.Equal("ScreenBattle", run.Ask(() => Toolbox.UIManager.ScreenName));

			// The ended event comes first in the master; the open one is offered.
			Assert.Equal(2, run.Ask(() => Data.DataRaidEventInfo.GetOpenEvent().EventId));
			// A player without raid points has no rank.
			Assert.Equal(0, run.Ask(() => Data.DataRaidEventInfo.GetMyRankingRank()));
			Assert.Equal("1st - 10th: 11,50000 coins", run.Ask(() => Data.DataRaidRewardManager.DataRaidRewardList[0].CategoryName + ": "
				+ string.Join(",", Data.DataRaidRewardManager.DataRaidRewardList[0].DataRaidRewardList.Select(r => r.RewardType == DropItemType.character ? r.RewardId.ToString() : r.GetRewardName()))));
			Assert.Equal(0, run.Ask(() => Data.DataRaidHistory.RaidHistoryList.Length));
			Assert.Null(run.Ask(() => Data.DataRaidEventInfo.HelpRaidInfo));
			// The raid quest found the player's own raid boss.
			Assert.True((bool)run.Ask(() => Data.SelectQuestInfo.IsRaidEventQuest));
			Assert.Equal("Great Dragon 4000", run.Ask(() => Data.DataRaidEventInfo.SelectQuestRaidInfo.GetRaidBossParam().Name + " " + Data.DataRaidEventInfo.SelectQuestRaidInfo.HpNow));
		}
	}

	[Fact]
	public void TheRaidBossBeatenInBattleGivesItsHPAsPointsAndARankOnTheWinScreen()
	{
		using (var run = new GameRun())
		{
			// From the home screen to the raid quest, three shots (the first two fall in the battle's opening) and through the
			// quest result to the won raid's screen.
			Assert.Equal(0, run.Start(GameRun.FromHome(1500, "ScreenRaidResultWin", "raidBanner", "questButton", "QuestList_1/ListBoard", "HelperList_1/ListBoard", "mainButton",
				"320,800>320,600:7", "320,800>320,600:7", "320,800>320,600:7", "button1", "ScreenTouch", "320,300:1", "ScreenTouch", "320,300:1")));

			Assert.Null(run.Ask(() => Data.DataRaidEventInfo.MyRaidInfo));
			Assert.Equal("Points 4000,Host share 0,Total 4000,Rank 1", run.Ask(() =>
			{
				Frames(150);
				return string.Join(",", new[] { "getPoint", "friendPoint", "totalPoint", "ranking" }.Select(n => GameObject.Find(n).GetComponent<UILabel>().text));
			}));
		}
	}

	[Fact]
	public void AFriendRequestToAHelperIsAnsweredAsToAnyUser()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));

			// The first helper offered to a lone user, as the result screen's request button asks it.
			Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.RequestFriend, () => Toolbox.NetworkManager.SetParam_RequestFriend("90000001"))));
			Assert.Equal(UserFriendList.FriendListStatus.Success, run.Ask(() => Data.UserFriendList.Status));
			Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.RequestFriend, () => Toolbox.NetworkManager.SetParam_RequestFriend("90000001"))));
			Assert.Equal(UserFriendList.FriendListStatus.Error_already_send, run.Ask(() => Data.UserFriendList.Status));
		}
	}

	static object Result(bool win, int damage)
	{
		return Post(NetworkManager.Type.RaidEventResult, () => Toolbox.NetworkManager.SetParam_RaidResult("2", "", win, damage, Data.DataRaidEventInfo.SelectQuestRaidInfo.RaidId));
	}

	static string Score() { return Data.DataRaidResult.RaidScore + "/" + Data.DataRaidResult.RaidScoreTotal + (Data.DataRaidResult.IsWin ? " beaten" : "") + " rank " + Data.DataRaidResult.RaidRanking; }

	[Fact]
	public void ABattlesDamageIsItsPointsUntilTheBossFallsAndAFallenRaidIsOver()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));

			// The raid quest finds the user's raid: level 1, the boss's full HP.
			Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.QuestStart, () => Toolbox.NetworkManager.SetParam_QuestStart(true, 9011))));
			Assert.Equal("1 4000/4000", run.Ask(() => Data.DataRaidEventInfo.SelectQuestRaidInfo.Level + " " + Data.DataRaidEventInfo.SelectQuestRaidInfo.HpNow + "/" + Data.DataRaidEventInfo.SelectQuestRaidInfo.HpMax));
			Assert.Equal("Success", run.Ask(() => Result(false, 1500)));
			Assert.Equal("1500/1500 rank 1", run.Ask(() => Score()));
			Assert.Equal(2500, run.Ask(() => Data.DataRaidEventInfo.MyRaidInfo.HpNow));
			// A won battle takes what HP is left, whatever damage is reported.
			Assert.Equal("Success", run.Ask(() => Result(true, 99999)));
			Assert.Equal("2500/4000 beaten rank 1", run.Ask(() => Score()));
			Assert.Null(run.Ask(() => Data.DataRaidEventInfo.MyRaidInfo));

			Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.RaidRanking, () => Toolbox.NetworkManager.SetParam_RaidRankingData("2"))));
			Assert.Equal("1:4000", run.Ask(() => Data.DataRaidEventInfo.GetMyRankingRank() + ":" + Data.DataRaidEventInfo.GetMyRankingScore()));
			Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.RaidHistory, () => Toolbox.NetworkManager.SetParam_RaidHistory("2"))));
			Assert.Equal("2500 True,1500 False", run.Ask(() => string.Join(",", Data.DataRaidHistory.RaidHistoryList.Select(h => h.GetPoint + " " + h.isBeatDown))));
			// The next raid found is a level up, with twice the HP; the fallen one takes no more battles.
			Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.QuestStart, () => Toolbox.NetworkManager.SetParam_QuestStart(true, 9011))));
			Assert.Equal("2 8000", run.Ask(() => Data.DataRaidEventInfo.SelectQuestRaidInfo.Level + " " + Data.DataRaidEventInfo.SelectQuestRaidInfo.HpMax));
			Assert.Equal("Error", run.Ask(() => Post(NetworkManager.Type.RaidEventResult, () => Toolbox.NetworkManager.SetParam_RaidResult("2", "", true, 1, Data.DataRaidEventInfo.SelectQuestRaidInfo.RaidId - 1))));
		}
	}

	/// <summary>A second user signs in on another player, against the same server.</summary>
	static GameRun.Player SecondPlayer(out AppDomain domain)
	{
		domain = AppDomain.CreateDomain("second", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
		var player = (GameRun.Player)domain.CreateInstanceAndUnwrap(typeof(GameRun.Player).Assembly.FullName, typeof(GameRun.Player).FullName);
		Assert.Equal(0, player.Start(System.IO.Path.Combine(GameRun.Repository(), "Resources"), ToHome));
		return player;
	}

	/// <summary>Taps the named objects in turn, each under the object named before the slash, as a user does.</summary>
	static object Taps(params string[] names)
	{
		foreach (string name in names)
		{
			Frames(40);
			string[] path = name.Split('/');
			EngineHost.Tap(GarbezaUIUtility.FindChildRecursively(GameObject.Find(path[0]).transform, path[1]).gameObject);
		}
		Frames(40);
		return Toolbox.UIManager.ScreenName;
	}

	static string Id(string who) { return Environment.GetEnvironmentVariable("RAID_" + who); }

	/// <summary>User A home on the run and user B on a second player, made friends (A asks, B grants); their ids in RAID_A and RAID_B.</summary>
	static GameRun.Player Friends(GameRun run, out AppDomain second)
	{
		Assert.Equal(0, run.Start(ToHome));
		var b = SecondPlayer(out second);
		Environment.SetEnvironmentVariable("RAID_A", (string)run.Ask(() => Data.UserStatus.UserId));
		Environment.SetEnvironmentVariable("RAID_B", (string)b.Ask(() => Data.UserStatus.UserId));
		Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.RequestFriend, () => Toolbox.NetworkManager.SetParam_RequestFriend(Id("B")))));
		Assert.Equal("Success", b.Ask(() => Post(NetworkManager.Type.GrantFriend, () => Toolbox.NetworkManager.SetParam_GrantFriend(Id("A")))));
		Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.ToHome, () => Toolbox.NetworkManager.SetParam_ToHome())));
		return b;
	}

	/// <summary>Runs frames until that screen is open (or 20 seconds have passed); the screen open then.</summary>
	static string Until(string screen)
	{
		for (int i = 0; i < 600 && Toolbox.UIManager.ScreenName != screen; i++) Frames(1);
		return Toolbox.UIManager.ScreenName;
	}

	[Fact]
	public void ARaidLostInBattleListsTheFriendsToAskAndItsHelpButtonAsksThem()
	{
		using (var run = new GameRun())
		{
			AppDomain second;
			var b = Friends(run, out second);
			try
			{

				// A takes the raid quest with B, the first helper offered; the party's HP is taken, as an enemy's attack takes
				// it, and the wipe-out met as EnemyAttackController meets it. A raid offers no continue: the quest result, then
				// the lost raid's screen, which lists A's friend B.
				Assert.Equal("Mika Friend", run.Ask(() =>
				{
					Taps("HomeBottomRaid/raidBanner", "RaidTop/questButton", "QuestList_1/ListBoard", "HelperList_1/ListBoard", "Deck/mainButton");
					Frames(300);
					HpManager.GetInstance().SendMessage("MinusHp", HpManager.GetInstance().GetCurrentHp());
					Container.Turn.SendMessage("Annihilation", ContinueManager.AnnihilationCause.EnemyAttack);
					Until("ScreenResult1");
					Taps("ScreenTouch/ScreenTouch");
					for (int i = 0; i < 300 && GameObject.Find("RaidResultListBoard_1") == null; i++) Frames(1);
					Transform board = GameObject.Find("RaidResultListBoard_1").transform;
					return board.FindChildRecursively("playerNameText").GetComponent<UILabel>().text + " " + board.FindChildRecursively("friendText").GetComponent<UILabel>().text;
				}));
				// Its help button asks B, and the way goes home (B, a friend, was the helper: no friend request to offer).
				Assert.Equal("ScreenHome", run.Ask(() => { Taps("RaidResultLoseButton/helpButton"); return Until("ScreenHome"); }));
				Assert.Equal("Success", b.Ask(() => Post(NetworkManager.Type.ToHome, () => Toolbox.NetworkManager.SetParam_ToHome())));
				Assert.True((bool)b.Ask(() => Data.DataRaidEventInfo.IsNewHelp()));
			}
			finally { AppDomain.Unload(second); }
		}
	}

	[Fact]
	public void AFriendAskedForHelpJoinsTheRaidAtHalfTheStaminaAndHalfItsPointsGoToTheHost()
	{
		using (var run = new GameRun())
		{
			AppDomain second;
			var b = Friends(run, out second);
			try
			{

				// A finds a raid, loses to it and asks B for help, as the lost raid's help button asks.
				Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.QuestStart, () => Toolbox.NetworkManager.SetParam_QuestStart(true, 9011))));
				Assert.Equal("Success", run.Ask(() => Result(false, 1000)));
				Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.RaidSendHelp, () => Toolbox.NetworkManager.SetParam_RaidSendHelp("2", new[] { Id("B") }))));

				// Back home, B has a new help request; from the raid top B picks it and joins A's raid.
				Assert.Equal("Success", b.Ask(() => Post(NetworkManager.Type.ToHome, () => Toolbox.NetworkManager.SetParam_ToHome())));
				Assert.True((bool)b.Ask(() => Data.DataRaidEventInfo.IsNewHelp()));
				Assert.Equal("ScreenRaidHelpList HP 3000/4000", b.Ask(() => Taps("HomeBottomRaid/raidBanner", "RaidTop/helpButton") + " "
					+ GarbezaUIUtility.FindChildRecursively(GameObject.Find("RaidList_1").transform, "raidHP").GetComponent<UILabel>().text));
				Assert.Equal("ScreenQuestDeck", b.Ask(() => Taps("RaidList_1/ListBoard", "HelperList_1/ListBoard")));
				b.Ask(() => Taps("Deck/mainButton"));
				Assert.Equal(Id("A") + " 16", b.Ask(() => Data.DataRaidEventInfo.SelectQuestRaidInfo.HostUserId + " " + Data.UserStatus.Stamina));
				Assert.Equal("Success", b.Ask(() => Result(false, 800)));
				Assert.Equal("800 host 400", b.Ask(() => Data.DataRaidResult.RaidScore + (Data.DataRaidResult.IsHost ? " is host" : " host ") + Data.DataRaidResult.HostRaidScore));

				Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.RaidRanking, () => Toolbox.NetworkManager.SetParam_RaidRankingData("2"))));
				Assert.Equal(Id("A") + ":1400," + Id("B") + ":800", run.Ask(() => string.Join(",", Data.DataRaidEventInfo.TopRankingList.Select(r => r.UserID + ":" + r.Score))));
			}
			finally { AppDomain.Unload(second); }
		}
	}

	[Fact]
	public void AnEventIsOfferedFromItsStartUntilJustBeforeItsEnd()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));

			// The server's time flags, read against the server's clock: the raid chapter of the ended event is closed.
			Assert.False((bool)run.Ask(() => Data.Static.EventQuestChapterParam.getChapterParam(900).IsPlayable()));
			Assert.True((bool)run.Ask(() => Data.Static.EventQuestChapterParam.getChapterParam(901).IsPlayable()));
			Assert.Equal("2,2,none,none", run.Ask(() =>
			{
				var flags = Data.Static.TimeFlagParam;
				var unit = flags.DataList.Values.Single(u => u.time_flag_id == "raid_002");
				DateTime start = unit.StartDate + unit.StartTime, end = start + unit.EffectiveTime;
				Func<DateTime, string> offered = at =>
				{
					flags.Init(at);
					var open = Data.DataRaidEventInfo.GetOpenEvent();
					return open == null ? "none" : open.EventId.ToString();
				};
				return string.Join(",", offered(start), offered(end.AddSeconds(-1)), offered(end), offered(start.AddSeconds(-1)));
			}));
		}
	}

	[Fact]
	public void AskingForHelpWithoutARaidIsRefusedWithTheServersMessage()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));

			Assert.Equal("Error", run.Ask(() => Post(NetworkManager.Type.RaidSendHelp, () => Toolbox.NetworkManager.SetParam_RaidSendHelp("2", new string[0]))));
			Assert.True((bool)run.Ask(() => UnityEngine.Object.FindObjectsOfType<UILabel>().Any(l => l.text.EndsWith("\nno raid to ask help for"))));
		}
	}
}
