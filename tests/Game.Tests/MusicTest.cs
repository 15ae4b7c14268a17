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

	[Fact]
	public void ASoundCommandAtAnAnimationsFirstFrameFiresOnEachPassOfItsLoop()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(GameRun.ToHome));
			// The home's 60-frame loop at double speed from half a frame in, with the menus' Menu_10 at its first frame: in
			// 40 frames it starts, wraps from 58.5 to 0.5 and goes on.
			Assert.Equal(2, run.Ask(() =>
			{
				var go = new GameObject("SeLoop");
				SsSprite sprite = go.AddComponent<SsSprite>();
				sprite.Animation = Resources.Load("UI/SsAnim/AnimData/homecharacter_ssa") as SsAnimation;
				sprite.AnimFrame = 0.5f;
				sprite.Speed = 2f;
				go.AddComponent<GarbezaSePlayer>().SetSeData(0f, "Menu_10", GarbezaSePlayer.GarbezaSePlayCommand.PLAY);
				int plays = 0;
				for (int i = 0; i < 40; i++)
				{
					GameRun.Frames(1);
					if (Array.Exists(AudioController.GetPlayingAudioObjects(false), o => o.audioID == "Menu_10")) plays++;
				}
				return plays;
			}));
		}
	}
}
