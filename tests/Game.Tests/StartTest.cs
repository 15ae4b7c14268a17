using Mirabex;
using Xunit;

/// <summary>
/// The start: the player's boot against the game server stand-in, from the title to the home screen.
/// </summary>
[Collection("Game")]
public class StartTest
{
	[Fact]
	public void NewUserComesFromTheTitleToTheHomeScreen()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start("--frames", "600", "--until", "ScreenHome", "--tap", "TitleBg", "ButtonClose"));

			Assert.True((bool)run.Ask(() => UnityEngine.Object.FindObjectOfType<ScreenHome>() != null));
			Assert.Equal("Player", run.Ask(() => Data.UserStatus.UserName));
			Assert.Equal(1, run.Ask(() => Data.UserStatus.Rank));
		}
	}

	[Fact]
	public void WithoutATapTheTitleScreenStays()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(1, run.Start("--frames", "120", "--until", "ScreenHome"));
			Assert.False((bool)run.Ask(() => UnityEngine.Object.FindObjectOfType<ScreenHome>() != null));
		}
	}
}
