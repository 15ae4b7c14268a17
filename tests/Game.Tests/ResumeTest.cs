using System;
using System.IO;
using System.Linq;
using Mirabex;
using Xunit;
using static GameRun;

/// <summary>
/// A quest stopped mid-battle and resumed: two Player runs with one data folder against one game server stand-in.
/// </summary>
[Collection("Game")]
public class ResumeTest
{
	[Fact]
	public void AQuestStoppedMidBattleIsResumedWithoutPayingItsStaminaAgain()
	{
		string[] data = { "--data", Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N")) };
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(data.Concat(FromHome(200, null, "HomeBottomBtnQuestL", "QuestButton1",
				"QuestChapterList_1/ListBoard", "QuestList_1/ListBoard", "HelperList_1/ListBoard", "mainButton", "CutsceneTap", "SkipButton")).ToArray()));
			object stamina = run.Ask(() => Data.UserStatus.Stamina);

			// Started again, the title offers the unfinished quest; its second button resumes it, back into the battle, unpaid.
			run.NewPlayer();
			Assert.Equal(0, run.Start(data.Concat(new[] { "--frames", "200", "--until", "ScreenBattle" }).Concat(ToHome.Skip(4).Take(2)).Concat(new[] { "button2" }).ToArray()));
			Assert.Equal(stamina, run.Ask(() => Data.UserStatus.Stamina));
			Assert.Equal(1, run.Ask(() => (int)Data.UserStatus.SelectQuestId));
		}
	}
}
