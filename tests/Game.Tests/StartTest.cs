using System.Collections.Generic;
using System.Linq;
using Mirabex;
using UnityEngine;
using Xunit;

/// <summary>
/// The start: a new user's first run against the game server stand-in, from the title through the tutorial to the home screen.
/// </summary>
[Collection("Game")]
public class StartTest
{
	/// <summary>Notes the text that each tutorial window is given as it opens (its label keeps it once an OK in the same frame has
	/// closed it), kept across scene loads (on the player's side).</summary>
	public class TutorialWindows : MonoBehaviour
	{
		public static readonly List<string> Opened = new List<string>();
		UILabel text;

		void LateUpdate()
		{
			if (text == null)
				text = EngineHost.SceneRoots().SelectMany(root => root.GetComponentsInChildren<UILabel>(true)).FirstOrDefault(label => label.name == "tutorialText");
			if (text != null && text.text != "" && (Opened.Count == 0 || Opened.Last() != text.text)) Opened.Add(text.text);
		}
	}

	[Fact]
	public void NewUserComesThroughTheTutorialToTheHomeScreen()
	{
		using (var run = new GameRun())
		{
			run.Ask(() => { Object.DontDestroyOnLoad(new GameObject("TutorialWindows", typeof(TutorialWindows))); return null; });
			Assert.Equal(0, run.Start(GameRun.ToHome));

			// The tutorial battle's windows in the order they teach (start, friend hit, item, special ready, after the special,
			// the boss's drop), then the last one after the result.
			Assert.Equal(run.Ask(() => string.Join("|", new[] { 1, 2, 3, 5, 7, 8, 9 }.Select(n => Toolbox.SystemText.Get("tutorial_text_00" + n)))),
				run.Ask(() => string.Join("|", TutorialWindows.Opened)));
			// quest/start and quest/result as the game posted them (its log of each request's contents): both of quest 999.
			var posted = ((string)run.Ask(() => GameRun.Player.Printed.ToString())).Split('\n').Where(line => line.Contains("\"quest_mid\"")).ToArray();
			Assert.Equal(2, posted.Length);
			Assert.All(posted, line => Assert.Contains("\"quest_mid\":\"999\"", line));
			Assert.Contains("\"is_restart\"", posted[0]);
			Assert.Contains("\"boss_turn\"", posted[1]);

			// The name typed and the character chosen (the first of tutorial_param, 10) as the server sends them back, the chosen
			// one at the head of the deck; the tutorial quest cleared opens quest 1.
			Assert.Equal("Mika", run.Ask(() => Data.UserStatus.UserName));
			Assert.Equal(10, run.Ask(() => Data.UserCharacter.CharacterList.OrderBy(c => c.SlotId).Last().CharaId));
			Assert.Equal(run.Ask(() => Data.UserCharacter.CharacterList.Max(c => c.SlotId)), run.Ask(() => Data.UserDeck.DeckList[0].SlotId1));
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
