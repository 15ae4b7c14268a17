using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// The bounce battle of the first quest through the Player: a pull's direction is the shot's, and a defeat leads home.
/// </summary>
[Collection("Game")]
public class BattleTest
{
	/// <summary>From the home screen into the first quest's battle with the first helper, then the given taps and pulls.</summary>
	static string[] Battle(int frames, params string[] taps)
	{
		return new[] { "--frames", frames.ToString(), "--tap" }.Concat(ToHome.SkipWhile(a => a != "--tap").Skip(1))
			.Concat(new[] { "HomeBottomBtnQuestL", "QuestButton1", "QuestChapterList_1/ListBoard", "QuestList_1/ListBoard", "HelperList_1/ListBoard", "mainButton" })
			.Concat(taps).ToArray();
	}

	static float[] FirstCharacter()
	{
		Vector3 p = UserModelManager.GetInstance().GetPlayerModelList()[0].Body.transform.position;
		return new[] { p.x, p.z };
	}

	/// <summary>The first character shot twice from the same place, pulled down to the left and down to the right: it goes two ways.</summary>
	[Fact]
	public void APullsDirectionIsTheShots()
	{
		var at = new float[2][];
		string[] pulls = { "320,800>220,700:10", "320,800>420,700:10" };
		for (int i = 0; i < 2; i++)
			using (var run = new GameRun())
			{
				Assert.Equal(0, run.Start(Battle(500, pulls[i])));
				at[i] = (float[])run.Ask(() => FirstCharacter());
			}
		// Both shots left the first character's place (1.5, 2.5), and pulled to either side, they ended far apart.
		Assert.All(at, p => Assert.True(p[1] < 2));
		Assert.True(System.Math.Abs(at[0][0] - at[1][0]) > 1);
	}

	/// <summary>Runs frames until the message box of that name is shown, then taps its button (on the player's side).</summary>
	static void TapWhenShown(string box, string button)
	{
		for (int i = 0; i < 300 && GameObject.Find(box) == null; i++) Frames(1);
		EngineHost.Tap(GameObject.Find(box).GetComponentsInChildren<Transform>().First(t => t.name == button).gameObject);
	}

	/// <summary>The party wiped out: the continue is declined, the defeat confirmed, and its animation leads home.</summary>
	[Fact]
	public void ADefeatWithoutContinuingLeadsHome()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(Battle(300)));
			Assert.Equal("ScreenHome", run.Ask(() =>
			{
				// The party's HP taken, as an enemy's attack takes it, and the wipe-out met as EnemyAttackController meets it.
				HpManager.GetInstance().SendMessage("MinusHp", HpManager.GetInstance().GetCurrentHp());
				Container.Turn.SendMessage("Annihilation", ContinueManager.AnnihilationCause.EnemyAttack);
				TapWhenShown("ContinueWindow", "button1");
				TapWhenShown("DoNotContinueWindow", "button2");
				Frames(150);
				return Toolbox.UIManager.ScreenName;
			}));
		}
	}
}
