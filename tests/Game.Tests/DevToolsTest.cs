using UnityEngine;
using Xunit;

/// <summary>
/// The developer tools of the debug build: the debug menu that a long press in the top-left corner shows over the
/// running game, its switches, and the viewer scenes that its tool menu loads.
/// </summary>
[Collection("Game")]
public class DevToolsTest
{
	static int Run(GameRun run, params string[] taps)
	{
		return run.Start(GameRun.FromHome(300, null, taps));
	}

	[Fact]
	public void ALongPressOpensTheMenuWhoseSwitchSetsADeveloperFlag()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, Run(run, "10,1130:1", "Option", "User", "_dev_a"));

			Assert.True((bool)run.Ask(() => PlayerPreference.GetProgramerFlag("dev_a")));
			Assert.True((bool)run.Ask(() => Toolbox.DebugManager.Programer["dev_a"].flag));
			Assert.Equal("開発01 True", run.Ask(() => GameObject.Find("_dev_a").GetComponentInChildren<UILabel>().text));
		}
	}

	[Fact]
	public void ThePressMustBeLongAndInTheTopLeftCorner()
	{
		using (var run = new GameRun())
		{
			Run(run, "300,1130:1", "10,500:1", "10,1130:0.5", "Option");

			Assert.False((bool)run.Ask(() => GarbezaUIDebug.Instance.IsDispMenu()));
			Assert.False((bool)run.Ask(() => GameObject.Find("Option") != null));
		}
	}

	[Fact]
	public void EachLongPressTogglesOnceAndShowsOnlyTheNewestMenu()
	{
		using (var run = new GameRun())
		{
			// Held 2 s: past the 0.75 s twice, yet a press toggles only once.
			Run(run, "10,1130:2", "Option", "10,1130:2", "10,1130:2");

			Assert.True((bool)run.Ask(() => GarbezaUIDebug.Instance.IsDispMenu()));
			Assert.True((bool)run.Ask(() => GameObject.Find("User") != null));
			Assert.False((bool)run.Ask(() => GameObject.Find("Tool") != null));
		}
	}

	[Fact]
	public void TheSoundViewerClosesToTheTitleAndTheModelViewerLoadsTheNextBundleThroughItsGUIButton()
	{
		using (var run = new GameRun())
		{
			// The sound viewer's music stopped and its CLOSE (the boot scene loaded over the running game, then a reset): the title,
			// from which the returning user goes home and on to the model viewer.
			run.Start(GameRun.FromHome(500, null, "10,1130:1", "Tool", "SoundTest", "[Bgm03]", "[Stop]#2", "[CLOSE]", "TitleBg", "ButtonClose", "10,1130:1", "Tool", "Viewer3D"));
			Assert.Matches(@"press GUI \[CLOSE\][\s\S]*screen ScreenTitle", (string)run.Ask(() => GameRun.Player.Printed.ToString()));

			// The type picker starts on Character, whose first bundle's model is shown; the button loads the next one.
			Assert.Equal("ModelBody00B", run.Ask(() => GameObject.Find("ModelViewerGUI(Clone)").GetComponent<ModelViewerGUI>().ModelName));
			Assert.True((bool)run.Ask(() => EngineHost.PressGUIButton("Next Bundle")));
			Assert.Equal("ModelBody01A", run.Ask(() => { GameRun.Frames(30); return GameObject.Find("ModelViewerGUI(Clone)").GetComponent<ModelViewerGUI>().ModelName; }));
		}
	}

	/// <summary>Counts its OnDestroy calls, as a handler that unregisters itself would act on each.</summary>
	public class DestroyCount : MonoBehaviour
	{
		public static int Calls;
		void OnDestroy() { Calls++; }
	}

	[Fact]
	public void SafeDestroyRunsEachOnDestroyOnce()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start("--frames", "100", "--until", "ScreenTitle"));
			// The way the debug menu's back button and the screens drop their objects.
			Assert.Equal(2, run.Ask(() =>
			{
				var go = new GameObject("Counted");
				go.AddComponent<DestroyCount>();
				GarbezaUIUtility.AddChild(go).AddComponent<DestroyCount>();
				GarbezaUIUtility.SafeDestroy(go);
				return DestroyCount.Calls;
			}));
		}
	}
}
