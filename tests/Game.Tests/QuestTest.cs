using System;
using System.Collections.Generic;
using System.Linq;
using Mirabex;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// Single-play quests: from the home screen through the quest top, the chapter and quest lists, the helper and the deck to
/// quest/start, the bounce battle (shots pulled as touches), quest/result and back home; and the quest rules of the game server
/// stand-in as the game's own NetworkManager meets them.
/// </summary>
[Collection("Game")]
public class QuestTest
{
	static object Start(int questMid) { return Post(NetworkManager.Type.QuestStart, () => Toolbox.NetworkManager.SetParam_QuestStart(false, questMid, 0)); }

	static object Result(int questMid) { return Post(NetworkManager.Type.QuestResult, () => Toolbox.NetworkManager.SetParam_QuestResult(0, questMid, Data.QuestResultPostData)); }

	/// <summary>The taps and pulls of the README's quest run: to the first quest with the first helper, its story skipped, 32 shots
	/// pulled straight back or a little to either side, 7 s apart, then the story after skipped, through the result (its labels
	/// printed once its totals show) and the friend offer back home.</summary>
	static string[] QuestRun()
	{
		var args = new List<string>(GameRun.FromHome(8000, null, "HomeBottomBtnQuestL", "QuestButton1",
			"QuestChapterList_1/ListBoard", "QuestList_1/ListBoard", "HelperList_1/ListBoard", "mainButton", "CutsceneTap", "SkipButton"));
		for (int i = 0; i < 32; i++) args.Add("320,800>" + (320 + (i % 3 - 1) * 25) + ",600:7");
		args.AddRange(new[] { "button1", "CutsceneTap", "SkipButton", "ScreenTouch", "320,300:1", "labels", "ScreenTouch", "320,300:1", "ScreenTouch", "cancelButton" });
		return args.ToArray();
	}

	[Fact]
	public void TheFirstQuestIsPlayedFromTheHomeScreenThroughTheBattleAndBack()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(QuestRun()));

			Assert.Equal(SceneType.Main, run.Ask(() => Toolbox.SceneManager.ActiveSceneType));
			Assert.Equal("ScreenHome", run.Ask(() => Toolbox.UIManager.ScreenName));
			// quest/start took the quest's stamina; quest/result paid its experience and opened quest 2.
			Assert.Equal(21 - 5, run.Ask(() => Data.UserStatus.Stamina));
			Assert.Equal(10, run.Ask(() => Data.UserStatus.Exp));
			Assert.Equal(2, run.Ask(() => Data.UserStatus.QuestProgress));
			Assert.Equal(QuestProgressType.Clear, run.Ask(() => Data.Static.QuestParam.getQuestParam((QuestId)1).GetQuestProgressType()));
			// All its drops were picked up: 100 spread money, 10 and 20 from the maps, and the last boss's Jiro (30), the newest in the box.
			Assert.Equal(130, run.Ask(() => Data.QuestResult.Money));
			Assert.Equal(30, run.Ask(() => Data.UserCharacter.CharacterList.OrderBy(c => c.SlotId).Last().CharaId));
			// The result's totals showed the quest, the money and the experience got.
			var labels = run.Labels();
			Assert.Equal("Chapter 1\\nStage 1", labels["PartsRoot/ResultTextQuestName"]);
			Assert.Equal("130", labels["PartsRoot/ResultNumMoney"]);
			Assert.Equal("10", labels["PartsRoot/ResultNumExp"]);
		}
	}

	[Fact]
	public void TheQuestStartedIsPaidOnceAndClearingItOpensTheNext()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));
			Assert.Equal("Success", run.Ask(() => Start(1)));
			// More money is reported than the quest's maps and spread drop (100 + 10 + 20): only those are paid.
			// The boss beaten a turn later than its clear_turn (12): the clear reward (part 1) is paid, the speed reward is not.
			Assert.Equal("Success", run.Ask(() => { Data.QuestResultPostData.money = 1000; Data.QuestResultPostData.boss_turn = 13; return Result(1); }));
			Assert.Equal("nParts 1 nNone", run.Ask(() => Data.QuestResult.RewardClear.Type + " " + Data.QuestResult.RewardClear.Id + " " + Data.QuestResult.RewardSpeed.Type));
			Assert.Equal(130, run.Ask(() => Data.QuestResult.Money));
			Assert.Equal(1100 + 130, run.Ask(() => Data.UserStatus.GameMoney));
			Assert.Equal(10, run.Ask(() => Data.UserStatus.Exp));
			Assert.Equal(2, run.Ask(() => Data.UserStatus.QuestProgress));
			Assert.Equal(QuestProgressType.Clear, run.Ask(() => Data.Static.QuestParam.getQuestParam((QuestId)1).GetQuestProgressType()));
			Assert.Equal(QuestProgressType.New, run.Ask(() => Data.Static.QuestParam.getQuestParam((QuestId)2).GetQuestProgressType()));
			// The same start is not paid twice.
			Assert.Equal("Error", run.Ask(() => Result(1)));
			Assert.Equal(10, run.Ask(() => Data.UserStatus.Exp));
		}
	}

	/// <summary>Stamina: the server in this process, its answers read by the game's own analyser; time passes on both clocks (the
	/// server's user's stamina clock set back, the game's frames run), and what the game shows is what quest/start finds.</summary>
	[Fact]
	public void AQuestNeedsItsStaminaAndMustBeOpen()
	{
		var session = new ServerSession();
		var user = session.User;
		Action<int> pass = seconds => { user.StaminaTime = user.StaminaTime.AddSeconds(-seconds); for (float end = Time.realtimeSinceStartup + seconds; Time.realtimeSinceStartup < end; ) EngineHost.RunFrame(); };
		user.QuestProgress = 1; // as the tutorial leaves it
		// 21 stamina pays four plays of quest 1 (5 each); the fifth is refused.
		for (int i = 0; i < 4; i++) session.Post("quest/start", "quest_mid", "1");
		Assert.Equal(1, Data.UserStatus.Stamina);
		session.Refused("quest/start", "quest_mid", "1");
		// One point comes back every 300 s: after 1050 s the game shows 4 and the quest is refused; 300 s later it shows 5, and the
		// quest is let in with none left.
		pass(1050);
		Assert.Equal(4, Data.UserStatus.GetStaminaCalc());
		session.Refused("quest/start", "quest_mid", "1");
		pass(300);
		Assert.Equal(5, Data.UserStatus.GetStaminaCalc());
		session.Post("quest/start", "quest_mid", "1");
		Assert.Equal(0, Data.UserStatus.GetStaminaCalc());

		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));
			Assert.Equal("Error", run.Ask(() => Start(3)));
			Assert.Equal(21, run.Ask(() => Data.UserStatus.Stamina));
		}
	}

	/// <summary>A stage whose boss (the first quest's Dragon) stands in its first area, four areas before its end: the stage starts,
	/// the boss's gauge in the colour list's last entry (StageManager, as StageMaker starts a stage).</summary>
	[Fact]
	public void AStageWithItsBossFourAreasBeforeItsEndStarts()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(BattleTest.Battle(300)));
			Assert.Equal(ScreenBattle.GaugeColor.Purple, run.Ask(() =>
			{
				StageBean stage = DataConverter.GetInstance().GetStageInfo();
				var areas = new List<AreaBean> { stage.AreaList.Last() };
				for (int i = 0; i < 4; i++) areas.Add(stage.AreaList[0]);
				StageManager.GetInstance().Init(new StageBean(stage.Id, stage.MapId, areas));
				return StageManager.GetInstance().GetCurrentBossHpGaugeColor();
			}));
		}
	}

	/// <summary>The battle menu's give-up dialog answered No (the README's give-up row): the battle goes on with its warp points,
	/// which the boss's throw then places (WarpController).</summary>
	[Fact]
	public void AGiveUpAnsweredNoKeepsTheWarpPoints()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(BattleTest.Battle(600, "320,800>320,600:10", "MenuButton", "Button2")));
			Assert.Equal(true, run.Ask(() =>
			{
				WarpController.Instance.GenerateWarpPoints();
				GameObject point = GameObject.Find("WarpPoint0");
				return point != null && point.activeSelf;
			}));
		}
	}

	/// <summary>A daily time flag of the master (an event chapter's window, 10:00 for two hours each day), read by the game's own
	/// analyser: while the app runs on into the next day, the window opens again at that day's 10:00 with its time left.</summary>
	[Fact]
	public void ADailyTimeFlagOpensAgainTheNextDayWhileTheAppRuns()
	{
		EngineHost.Reset();
		new GameObject("GameSystem");
		Data.Initialize();
		DateTime today = DateTime.Today;
		NetworkTaskAnalyser.master_timeflagparam((System.Collections.IDictionary)JsonFx.Json.JsonReader.Deserialize(
			@"{""server_date"":""" + today.AddHours(11).ToString("yyyy-MM-dd HH:mm:ss") + @""",""list"":{""0"":{""id"":1,""time_flag_id"":""daily"",""flag"":1,""start_date"":""毎日"",""start_time_minutes"":600,""effective_time_minutes"":120}}}"));
		var flags = Data.Static.TimeFlagParam;
		Func<string> shown = () => flags.IsEnable("daily") + " " + flags.GetRemainingTimeSpan("daily");
		Assert.Equal("True 01:00:00", shown());
		// The clock moves on (as the server time and the time since it came do) to 11:00 the next day.
		flags.Init(today.AddDays(1).AddHours(11));
		Assert.Equal("True 01:00:00", shown());
	}
}
