using System.Linq;
using Mirabex;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// The home screen: its deck characters, its badges and the top bar's money and orbs from the server's data as the game read it, and the mail's answer.
/// </summary>
[Collection("Game")]
public class HomeTest
{
	static object Text(string name)
	{
		return EngineHost.ActiveObjects().First(g => g.name == name).GetComponent<UILabel>().text;
	}

	static object Name(System.Func<Deck, Character> slot)
	{
		return Data.Static.CharacterParamList.List[(CharaId)slot(Data.UserDeck.get((DeckId)Data.UserStatus.UsingDeckId)).CharaId].CharaName;
	}

	/// <summary>Taps a named object of a part, as a user does, and waits.</summary>
	static void Tap(string part, string name, int frames)
	{
		EngineHost.Tap(GarbezaUIUtility.FindChildRecursively(GameObject.Find(part).transform, name).gameObject);
		Frames(frames);
	}

	[Fact]
	public void TheHomeShowsTheDeckCharactersAndTheTopBarAndAReceivedPresentCountsDownTheBadgeAndAddsItsOrbs()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(FromHome(40, null, "labels")));
			var labels = run.Labels();
			Assert.Equal(run.Ask(() => Name(d => d.DeckFirstCharacter)), labels["PartsRoot/HomeCharaName"]);
			// The top bar: a new user's money and orbs as the server sent them.
			Assert.Equal("1,100", labels["PartsRoot/HomeTopTextMoney"]);
			Assert.Equal("0", labels["PartsRoot/HomeTopTextkakin"]);
			int presents = (int)run.Ask(() => Data.PresentBox.PresentList.Count(p => p.Status == Present.PresentStatus.Unrecive));
			Assert.Equal(presents.ToString(), run.Ask(() => Text("HomeTopPresentText")));

			// Once the cards are loaded, a pull to the right brings the deck's second character to the front.
			run.Ask(() =>
			{
				for (int i = 0; i < 100 && Object.FindObjectOfType<ScreenHome>().State != ScreenControllerBase.eState.Exec; i++) Frames(1);
				EngineHost.FeedTouch(TouchPhase.Began, new Vector2(100, 500));
				Frames(1);
				EngineHost.FeedTouch(TouchPhase.Moved, new Vector2(500, 500));
				Frames(1);
				EngineHost.FeedTouch(TouchPhase.Ended, new Vector2(500, 500));
				Frames(1);
				return null;
			});
			Assert.Equal(run.Ask(() => Name(d => d.DeckSecondCharacter)), run.Ask(() => Text("HomeCharaName")));

			run.Ask(() =>
			{
				Tap("HomeTopButton", "HomeTopPresent", 10);
				Tap("PresentList_2", "ListBoard", 5);
				Tap("PresentRecivePopup", "ButtonOk", 60);
				Tap("HomeTitle", "BackButton", 10);
				return null;
			});
			Assert.Equal((presents - 1).ToString(), run.Ask(() => Text("HomeTopPresentText")));
			// The present's 5 orbs reach the top bar once their effect has flown there.
			Assert.Equal("5", run.Ask(() => Text("HomeTopTextkakin")));
		}
	}

	[Fact]
	public void WithNoMailAccountTheContactMailEndsInItsCancelWindow()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));
			Assert.True((bool)run.Ask(() =>
			{
				Tap("HomeTopButton", "HomeTopMail", 10);
				Tap("HelpMailPopup", "ButtonOk", 5);
				return GameObject.Find("CreateMailCancelWindow") != null;
			}));
		}
	}
}
