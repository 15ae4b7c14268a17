using System.Linq;
using Mirabex;
using Xunit;

/// <summary>
/// The start: a new user's first run against the game server stand-in, from the title through the tutorial to the home screen.
/// </summary>
[Collection("Game")]
public class StartTest
{
	[Fact]
	public void NewUserComesThroughTheTutorialToTheHomeScreen()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(GameRun.ToHome));

			// The name typed and the character chosen (the second of tutorial_param, 20) as the server sends them back; the
			// tutorial quest 0 cleared opens quest 1.
			Assert.Equal("Mika", run.Ask(() => Data.UserStatus.UserName));
			Assert.Equal(20, run.Ask(() => Data.UserCharacter.CharacterList.OrderBy(c => c.SlotId).Last().CharaId));
			Assert.Equal(1, run.Ask(() => Data.UserStatus.QuestProgress));
		}
	}

	[Fact]
	public void AnEmptyNameIsRefused()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(1, run.Start("--frames", "80", "--until", "ScreenSelectNewChara", "--tap", "TitleBg", "TOSWindow/button2", "InputUsename=", "ButtonOk"));
			Assert.Equal("ScreenNameEntry", run.Ask(() => Toolbox.UIManager.ScreenName));
		}
	}
}
