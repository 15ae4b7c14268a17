using System.Linq;
using Mirabex;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// The home screen: its front character and its badges, from the server's data read into the game's Data.
/// </summary>
[Collection("Game")]
public class HomeTest
{
	static object Text(string name)
	{
		return EngineHost.ActiveObjects().First(g => g.name == name).GetComponent<UILabel>().text;
	}

	/// <summary>Taps a named object of a part, as a user does, and waits.</summary>
	static void Tap(string part, string name, int frames)
	{
		EngineHost.Tap(GarbezaUIUtility.FindChildRecursively(GameObject.Find(part).transform, name).gameObject);
		Frames(frames);
	}

	[Fact]
	public void TheHomeShowsTheDecksFirstCharacterAndThePresentBadgeCountsDownAsOneIsReceived()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));
			Assert.Equal(run.Ask(() => Data.Static.CharacterParamList.List[(CharaId)Data.UserDeck.get((DeckId)Data.UserStatus.UsingDeckId).DeckFirstCharacter.CharaId].CharaName),
				run.Ask(() => Text("HomeCharaName")));
			int presents = (int)run.Ask(() => Data.PresentBox.PresentList.Count(p => p.Status == Present.PresentStatus.Unrecive));
			Assert.Equal(presents.ToString(), run.Ask(() => Text("HomeTopPresentText")));

			run.Ask(() =>
			{
				Tap("HomeTopButton", "HomeTopPresent", 10);
				Tap("PresentList_2", "ListBoard", 5);
				Tap("PresentRecivePopup", "ButtonOk", 60);
				Tap("HomeTitle", "BackButton", 10);
				return null;
			});
			Assert.Equal("ScreenHome", run.Ask(() => Toolbox.UIManager.ScreenName));
			Assert.Equal((presents - 1).ToString(), run.Ask(() => Text("HomeTopPresentText")));
		}
	}
}
