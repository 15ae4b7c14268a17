using System;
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
	/// <summary>From the home screen into the first quest's battle with the first helper (its story skipped), then the given taps and pulls.</summary>
	internal static string[] Battle(int frames, params string[] taps)
	{
		return FromHome(frames, null, new[] { "HomeBottomBtnQuestL", "QuestButton1", "QuestChapterList_1/ListBoard", "QuestList_1/ListBoard", "HelperList_1/ListBoard",
			"mainButton", "CutsceneTap", "SkipButton" }.Concat(taps).ToArray());
	}

	static float[] FirstCharacter()
	{
		Vector3 p = UserModelManager.GetInstance().GetPlayerModelList()[0].Body.transform.position;
		return new[] { p.x, p.z };
	}

	/// <summary>A pull from the middle of the screen's bottom to (x, y) and its release, a touch a frame as the Player's pull item
	/// gives it (on the player's side).</summary>
	static void Pull(float x, float y)
	{
		Vector2 from = new Vector2(320, 800), to = new Vector2(x, y);
		EngineHost.FeedTouch(TouchPhase.Began, from);
		Frames(1);
		for (int i = 0; i <= 5; i++) { EngineHost.FeedTouch(TouchPhase.Moved, from + (to - from) * (i / 5f)); Frames(1); }
		EngineHost.FeedTouch(TouchPhase.Ended, to);
	}

	/// <summary>The first character's place a few frames after a pull to (x, y) and its release (on the player's side).</summary>
	static float[] Shot(float x, float y)
	{
		Pull(x, y);
		Frames(4);
		return FirstCharacter();
	}

	/// <summary>The first character shot twice from the same place, pulled down to the left and down to the right: it goes two ways.</summary>
	[Fact]
	public void APullsDirectionIsTheShots()
	{
		var at = new float[2][];
		for (int i = 0; i < 2; i++)
			using (var run = new GameRun())
			{
				Assert.Equal(0, run.Start(Battle(400)));
				Environment.SetEnvironmentVariable("BATTLE_PULL_X", i == 0 ? "220" : "420");
				at[i] = (float[])run.Ask(() => Shot(float.Parse(Environment.GetEnvironmentVariable("BATTLE_PULL_X")), 700));
			}
		// Just after the shot, each has left the first character's place (x 1.5) against its pull, the two to either side (the
		// camera looks at the field from beyond its near end: the screen's right is the field's -x).
		Assert.True(at[0][0] < 1.2 && at[1][0] > 1.8, string.Join(" ", at.SelectMany(p => p)));
	}

	/// <summary>With a guide item taken (as ItemManager.UseItem gives it to the one who picks it up), a pull shows the guide ray,
	/// its line stretched to the ray's length through its renderer's material.</summary>
	[Fact]
	public void AGuideItemShowsTheRayWhilePulling()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(Battle(300)));
			Assert.Equal("True", run.Ask(() =>
			{
				TurnManager.GetInstance().GetAttackPlayer().GetComponent<CharacterGuide>().SetRayActive(true);
				// A pull begun and held: the ray is drawn each frame of it.
				EngineHost.FeedTouch(TouchPhase.Began, new Vector2(320, 800));
				Frames(1);
				for (int i = 0; i < 5; i++) { EngineHost.FeedTouch(TouchPhase.Moved, new Vector2(320, 800 - 20 * i)); Frames(1); }
				MeshRenderer line = Container.GuideMainRay.transform.Find("RadarLineMesh").GetComponent<MeshRenderer>();
				return (Container.GuideMainRay.activeSelf && line.material.mainTextureScale.y > 0).ToString();
			}));
		}
	}

	/// <summary>The exceptions that the player's log shows so far (on the player's side).</summary>
	static int Exceptions()
	{
		return Player.Printed.ToString().Split('\n').Count(line => line.StartsWith("Exception: "));
	}

	/// <summary>A special armed by a tap on the attacker's card once its counter is full, then cancelled by a second tap: the special
	/// is off again and its start part hidden, with no exception on the way.</summary>
	[Fact]
	public void ASpecialArmedAndCancelledByItsCard()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(Battle(300)));
			Assert.Equal("False False 0", run.Ask(() =>
			{
				int logged = Exceptions();
				// The attacker's counter full, as its turns fill it (some 50 shots into a battle).
				BasicCharacterData data = TurnManager.GetInstance().GetAttackPlayerData();
				data.Turn = data.SpecialTurn;
				GameObject card = GameObject.Find("CardDummy" + (TurnManager.GetInstance().GetAttackPlayerIndex() + 1));
				EngineHost.Tap(card);
				Frames(10);
				bool armed = Container.MenchiController.isEnableKoukouSpecialAttack();
				EngineHost.Tap(card);
				Frames(10);
				MirabexUIPartsRootManager start = GameObject.Find("BattleTankaStart").GetComponentsInChildren<MirabexUIPartsRootManager>(true)[0];
				return armed ? Container.MenchiController.isEnableKoukouSpecialAttack() + " " + start.gameObject.activeSelf + " "
					+ (Exceptions() - logged) : "not armed";
			}));
		}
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

	/// <summary>Taro's special is a heal (the master's skill_type 9, skill_hp 50): with the counters full, his card tapped and a
	/// pull, the party's HP comes back by half its maximum, rounded up, as MenchiController.HpUp computes it.</summary>
	[Fact]
	public void AHealingSpecialRestoresHalfThePartysHp()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(Battle(300)));
			var hp = (int[])run.Ask(() =>
			{
				// The counters filled as a continue fills them (ContinueManager.Revive), most of the HP taken as an enemy's attack takes it.
				foreach (var model in UserModelManager.GetInstance().GetPlayerModelList()) model.CharacterData.Turn = model.CharacterData.SpecialTurn;
				TurnManager.GetInstance().ShowSpecialTurn();
				HpManager.GetInstance().SendMessage("MinusHp", HpManager.GetInstance().GetMaxHp() * 8 / 10);
				int before = HpManager.GetInstance().GetCurrentHp();
				EngineHost.Tap(GameObject.Find("CardDummy1"));
				Frames(1);
				Shot(320, 600);
				for (int i = 0; i < 300 && HpManager.GetInstance().GetCurrentHp() == before; i++) Frames(1);
				return new[] { before, HpManager.GetInstance().GetCurrentHp(), HpManager.GetInstance().GetMaxHp() };
			});
			Assert.Equal(hp[0] + (int)Math.Ceiling(hp[2] * 0.5), hp[1]);
		}
	}

	/// <summary>The quest's warp points (two, its Dragon's warp_num; WarpController makes them from the resource WarpPoint as the
	/// battle begins) placed as the boss's throw places them, the first on the way of a shot from the field's middle: the shot
	/// that reaches it comes out at the second's place (PlayerController).</summary>
	[Fact]
	public void AShotThatReachesAWarpPointComesOutAtItsPair()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(Battle(300)));
			string path = (string)run.Ask(() =>
			{
				WarpController.Instance.GenerateWarpPoints();
				// From the field's middle a straight pull shoots the first character toward -z, its first step 1.8 long.
				UserModelManager.GetInstance().GetPlayerModelList()[0].Body.transform.position = Vector3.zero;
				GameObject.Find("WarpPoint0").transform.position = new Vector3(0, 0, -1.8f);
				// The second point at map cell 13, (1, -1).
				WarpPoint exit = GameObject.Find("WarpPoint1").GetComponent<WarpPoint>();
				exit.PositionID = 13;
				exit.transform.position = new Vector3(1, 0, -1);
				Pull(320, 600);
				string at = "";
				for (int i = 0; i < 10; i++) { Frames(1); at += string.Join(",", FirstCharacter().Select(f => f.ToString("0.00"))) + " "; }
				return at;
			});
			Assert.Contains("1.00,-1.00", path);
		}
	}

	/// <summary>A friend combo set off beside the Dragon of the first quest's last map, as a shot touching that friend sets it off
	/// (PlayerControllerBase.ExecuteFriendlyFireSkill): its explosion breaks a worn shield on its way over the enemies with no
	/// exception, and deals the boss the holder's hit once (the master's friendship_atk 100 and combo power 100).</summary>
	[Fact]
	public void AFriendCombosExplosionBreaksABossShieldAndDamagesTheBoss()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(Battle(300)));
			var got = (int[])run.Ask(() =>
			{
				// Shots 7 s apart, as the README's quest row pulls them, until the boss's map.
				for (int i = 0; i < 20 && !StageManager.GetInstance().IsBossStage(); i++) { Shot(320, 600); Frames(210); }
				int logged = Exceptions();
				EnemyModelBean boss = MonsterModelManager.GetInstance().GetBossEnemyBeanList()[0], shield = MonsterModelManager.GetInstance().GetEnemyModelBean("Shield0");
				// The shield worn down to its last point, as shots wear it; a friend (not the attacker) stands on it.
				shield.MonsterData.CurrentHp = 1;
				CharacterModelBean holder = UserModelManager.GetInstance().GetPlayerModelList().First(p => !TurnManager.GetInstance().IsMyTurn(p.Body.name));
				holder.Body.transform.position = new Vector3(shield.Body.transform.position.x, holder.Body.transform.position.y, shield.Body.transform.position.z);
				int before = boss.MonsterData.CurrentHp;
				holder.Body.GetComponent<PlayerControllerBase>().LaunchFriendlyFireSkill();
				Frames(30);
				return new[] { Exceptions() - logged, MonsterModelManager.GetInstance().GetEnemyModelBean("Shield0") == null ? 1 : 0, before - boss.MonsterData.CurrentHp,
					Convert.ToInt32(DamageManager.GetInstance().CalcPlayerDamage(holder.CharacterData, boss.MonsterData, false)) };
			});
			// No exception, the shield broken, the boss's HP down by the holder's hit (900), not by none or by two.
			Assert.Equal(new[] { 0, 1, got[3] }, got.Take(3));
		}
	}

	/// <summary>An effect object of a monster's or a character's controller (the e0300 of a normal hit, the e0301 of a killer hit) (on the player's side).</summary>
	static GameObject Effect(object controller, string field)
	{
		return (GameObject)controller.GetType().BaseType.GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(controller);
	}

	/// <summary>A Slime hit twice 0.2 s apart: first a normal hit, then a killer hit (the attacker's ability by then
	/// aimed at the Slime's attach, MonsterControllerBase.IsKillerEffect): a second later neither hit's effect is still showing.
	/// The same for the first character, hit by a normal, then a killer damage (PlayerControllerBase.Damage).</summary>
	[Fact]
	public void AKillerHitSoonAfterANormalHitLeavesNoEffectShowing()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(Battle(300)));
			Assert.Equal("True True False False", run.Ask(() =>
			{
				EnemyModelBean slime = MonsterModelManager.GetInstance().GetEnemyModelBean(MonsterModelManager.GetInstance().GetEnemyBeanList()[0].ModelName);
				MonsterControllerBase monster = slime.Body.GetComponent<MonsterControllerBase>();
				BasicCharacterData attacker = TurnManager.GetInstance().GetAttackPlayerData();
				slime.Body.SendMessage("Damage", 1);
				bool normal = Effect(monster, "damageNormalEffect").activeSelf;
				Frames(6);
				slime.MonsterData.Attach = 1;
				attacker.Ability = new Ability { TargetAttach = (Attach)1 };
				slime.Body.SendMessage("Damage", 1);
				attacker.Ability = null;
				bool killer = Effect(monster, "damageKillerEffect").activeSelf;
				Frames(30);
				return normal + " " + killer + " " + Effect(monster, "damageNormalEffect").activeSelf + " " + Effect(monster, "damageKillerEffect").activeSelf;
			}));
			Assert.Equal("True True False False", run.Ask(() =>
			{
				CharacterModelBean character = UserModelManager.GetInstance().GetPlayerModelList()[0];
				PlayerControllerBase player = character.Body.GetComponent<PlayerControllerBase>();
				character.CharacterData.Attach = 1;
				character.Body.SendMessage("Damage", new SendDamageBean(1, 0));
				bool normal = Effect(player, "damageNormalEffect").activeSelf;
				Frames(6);
				character.Body.SendMessage("Damage", new SendDamageBean(1, 1));
				bool killer = Effect(player, "damageKillerEffect").activeSelf;
				Frames(30);
				return normal + " " + killer + " " + Effect(player, "damageNormalEffect").activeSelf + " " + Effect(player, "damageKillerEffect").activeSelf;
			}));
		}
	}

	/// <summary>A pull whose finger the device loses before it is let go (the touch cancelled, then gone, no Ended seen): the
	/// shot still fires from the pull, with no exception on the way (TouchController's Out state).</summary>
	[Fact]
	public void AShotFiresWhenThePullsFingerIsLost()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(Battle(400)));
			Assert.Equal("0 True", run.Ask(() =>
			{
				int logged = Exceptions();
				float[] before = FirstCharacter();
				Vector2 from = new Vector2(320, 800), to = new Vector2(320, 600);
				EngineHost.FeedTouch(TouchPhase.Began, from);
				Frames(1);
				for (int i = 0; i <= 5; i++) { EngineHost.FeedTouch(TouchPhase.Moved, from + (to - from) * (i / 5f)); Frames(1); }
				EngineHost.FeedTouch(TouchPhase.Canceled, to);
				Frames(6);
				float[] after = FirstCharacter();
				return (Exceptions() - logged) + " " + (Math.Abs(after[0] - before[0]) + Math.Abs(after[1] - before[1]) > 0.3f);
			}));
		}
	}
}
