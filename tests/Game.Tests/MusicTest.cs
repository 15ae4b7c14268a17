using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The music: each screen's track is downloaded as a bundle of the resource index and played from its prefab's first category.
/// </summary>
[Collection("Game")]
public class MusicTest
{
	static object Playing()
	{
		AudioObject music = Array.Find(AudioController.GetPlayingAudioObjects(false), o => o.category.Name == "0.Music");
		return music != null ? music.audioID : null;
	}

	[Fact]
	public void TheTitleAndTheHomePlayTheirMusic()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start("--frames", "100", "--until", "ScreenTitle"));
			Assert.Equal("Bgm01", run.Ask(() => { GameRun.Frames(10); return Playing(); }));
		}
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(GameRun.ToHome));
			Assert.Equal("Bgm02", run.Ask(() => { GameRun.Frames(60); return Playing(); }));
		}
	}

	[Fact]
	public void MusicTurnedOffAndOnInTheDebugMenuPlaysAgain()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(GameRun.FromHome(300, null, "10,1130:1", "Option", "EnableAudio", "600,100:0.5", "EnableAudio")));
			Assert.Equal("Bgm02", run.Ask(() => { GameRun.Frames(60); return Playing(); }));
		}
	}
}
