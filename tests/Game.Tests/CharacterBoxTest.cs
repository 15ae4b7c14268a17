/*
 * Tests the character box in two ways. Some facts replay taps from the home screen in a full game
 * run and read the game's state back across the player's AppDomain with Ask. Others post form
 * fields straight to a ServerSession and check the game's Data statics, reading expected values
 * from the game's own rule tables. Slots, Sell and Compose build those form fields, and Taps
 * builds the command line that starts from the box button. The "Game" collection makes the facts
 * run one at a time, since Data and Toolbox are static.
 */
using System.Collections.Generic;
using System.Linq;
using Mirabex;
using UnityEngine;
using Xunit;

/// <summary>
/// The character box: power-up, evolution, sale, parts evolution, flags and decks on the game server stand-in, its
/// answers read by the game's own NetworkTaskBase and checked against the game's own rules (ScreenComposeConfirm,
/// CharacterLevelupExpParam, Static.GetMaxLevel, SellRateParam).
/// </summary>
[Collection("Game")]
public class CharacterBoxTest
{
	/// <summary>
	/// xUnit builds a new instance for each fact, so each session-based fact starts with its own
	/// session and box.
	/// </summary>
	readonly ServerSession session = new ServerSession();

	/// <summary>
	/// Builds prefix1..prefixN as name/value pairs, padding unused slots with "0" and dropping
	/// values past count; Slots("sell_slot_id_", 10, {4, 6}) gives sell_slot_id_1=4,
	/// sell_slot_id_2=6 and sell_slot_id_3 to sell_slot_id_10 set to 0, 20 strings in all.
	/// </summary>
	static string[] Slots(string prefix, int count, int[] slots)
	{
		var fields = new List<string>();
		for (int i = 0; i < count; i++) fields.AddRange(new[] { prefix + (i + 1), i < slots.Length ? slots[i].ToString() : "0" });
		return fields.ToArray();
	}

	static string[] Sell(params int[] slots) { return Slots("sell_slot_id_", 10, slots); }

	/// <summary>
	/// The source slot comes first, then five material fields; Compose(2, 4, 6) gives 12 strings,
	/// with material_slot_id_3 to material_slot_id_5 set to 0.
	/// </summary>
	static string[] Compose(int source, params int[] materials)
	{
		var fields = new List<string> { "source_slot_id", source.ToString() };
		fields.AddRange(Slots("material_slot_id_", 5, materials));
		return fields.ToArray();
	}

	static string[] Taps(params string[] taps)
	{
		// Counts 600 frames from the home screen with no --until, then taps the box button before
		// the given taps.
		return GameRun.FromHome(600, null, new[] { "HomeBtnChara" }.Concat(taps).ToArray());
	}

	[Fact]
	public void TwoCharactersAreSoldFromTheBoxMenu()
	{
		using (var run = new GameRun())
		{
			// Opens the sale list, marks slots 4 and 6, then confirms on both the list and the
			// confirm window.
			Assert.Equal(0, run.Start(Taps("characterList_3/ListBoard", "slotId_4", "slotId_6", "OkButton", "SaleConfirmWindow/button2")));

			Assert.Equal("ScreenCharacterBox", run.Ask(() => Toolbox.UIManager.ScreenName));
			// The money before the sale was 1100, and slots 4 and 6 sell for 200 and 300, the same
			// prices SaleGivesTheSellRateThatTheGameShows computes.
			Assert.Equal(1100 + 200 + 300, run.Ask(() => Data.UserStatus.GameMoney));
			Assert.Equal(6, run.Ask(() => Data.UserCharacter.CharacterList.Length));
		}
	}

	[Fact]
	public void PowerUpChosenOnTheScreensEndsOnItsResult()
	{
		using (var run = new GameRun())
		{
			// The finger held through the effect and the result's exp gauge, then the result's labels.
			Assert.Equal(0, run.Start(Taps("characterList_6/ListBoard", "slotId_2", "CharaComposePopup/OkButton", "icon1", "slotId_4", "slotId_6",
				"CharaBoxPopup/OkButton", "CharaComposeConfirm/OkButton", "600,100:9", "labels")));

			Assert.Equal("ScreenComposeResult", run.Ask(() => Toolbox.UIManager.ScreenName));
			// Slot 2 with materials 4 and 6 gains 200 + 450 = 650 exp, which
			// ComposeGivesTheExpLevelAndCostThatTheGameComputes shows is enough for level 2.
			Assert.Equal(2, run.Ask(() => Data.UserCharacter.getSlotId(2).Level));
			Assert.Equal(650, run.Ask(() => Data.UserCharacter.getSlotId(2).Exp));
			Assert.Equal(1100 - 120, run.Ask(() => Data.UserStatus.GameMoney));
			// The result shows the level and exp reached, the HP at that level as the server keeps it and what it rose from level 1's.
			var labels = run.Labels();
			Assert.Equal("2", labels["PartsRoot/Lv"]);
			Assert.Equal("650", labels["PartsRoot/ExpNum"]);
			Assert.Equal(run.Ask(() => Data.UserCharacter.getSlotId(2).HitPoint.ToString()), labels["PartsRoot/paramHp"]);
			// The master entry's HitPoint is the character's level-1 value, so this difference is
			// the rise the label shows after a "+".
			Assert.Equal(run.Ask(() => "+" + (Data.UserCharacter.getSlotId(2).HitPoint - Data.Static.CharacterParamList.List[(CharaId)Data.UserCharacter.getSlotId(2).CharaId].HitPoint)),
				labels["PartsRoot/addParamHP"]);
		}
	}

	[Fact]
	public void EvolutionChosenOnTheScreensEndsOnItsResult()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(Taps("characterList_5/ListBoard", "slotId_7", "CharaEvolutionConfirm/OkButton", "600,100:6", "labels")));

			Assert.Equal("ScreenEvolutionResult", run.Ask(() => Toolbox.UIManager.ScreenName));
			// Slot 7's Taro (10) becomes Taro+ (11) and the evolution costs 900, the rarity-3
			// price.
			Assert.Equal(11, run.Ask(() => Data.UserCharacter.getSlotId(7).CharaId));
			Assert.Equal(1100 - 900, run.Ask(() => Data.UserStatus.GameMoney));
			// The result shows the evolved form's skill and HP (Taro+'s, level 1).
			var labels = run.Labels();
			Assert.Equal("Flame Rush+", labels["PartsRoot/SsName"]);
			Assert.Equal("1800", labels["PartsRoot/paramHp"]);
		}
	}

	[Fact]
	public void ADeckMemberIsChangedInTheBox()
	{
		using (var run = new GameRun())
		{
			// DeckCharacterIcon2 is deck 1's second member, so choosing slot 7 writes SlotId2.
			Assert.Equal(0, run.Start(Taps("characterList_7/ListBoard", "DeckChange_1/DeckCharacterIcon2", "slotId_7", "DeckChangeConfirm/OkButton", "600,100:2", "labels")));

			// The box goes back to the deck screen only once the server has saved the deck.
			Assert.Equal("ScreenDeckChange", run.Ask(() => Toolbox.UIManager.ScreenName));
			Assert.Equal(7, run.Ask(() => Data.UserDeck.get(DeckId.Deck1).SlotId2));
			// The deck's total HP with the new member: Taro 1200, Taro at level 10 3000, Jiro 1000.
			Assert.Equal("HP 5200", run.Labels()["PartsRoot/TotalHP"]);
		}
	}

	[Fact]
	public void ACharacterIsLockedFromItsDetailPanel()
	{
		using (var run = new GameRun())
		{
			// SystemButton, filterButton5 and changeButton apply the affiliation sort. slotId_4
			// opens the detail panel, "labels" prints it, lockIconOff locks the character and
			// ScreenCollider1 closes the panel.
			Assert.Equal(0, run.Start(Taps("characterList_2/ListBoard", "SystemButton", "filterButton5", "changeButton", "slotId_4", "labels", "lockIconOff", "ScreenCollider1")));

			// Sorted by affiliation (filterButton5): each affiliation's bar, named from the master, then its characters (by id).
			Assert.Equal("East High 10 10 10 West High 20 20 North High 30 30 30", run.Ask(() => string.Join(" ", GameObject.Find("ListRoot").transform.Cast<Transform>()
				.Select(t => t.name.StartsWith("IconBase_") ? Data.UserCharacter.getSlotId(int.Parse(t.name.Substring(9))).CharaId.ToString() : t.GetComponent<UILabel>().text))));
			// The detail panel showed the character's name, level and affiliation.
			var labels = run.Labels();
			Assert.Equal(run.Ask(() => Data.Static.CharacterParamList.List[(CharaId)Data.UserCharacter.getSlotId(4).CharaId].CharaName), labels["PartsRoot/charaName"]);
			Assert.Equal(run.Ask(() => "Lv " + Data.UserCharacter.getSlotId(4).Level), labels["PartsRoot/lvNow"]);
			Assert.Equal("North High", labels["PartsRoot/shozoku"]);

			// The box that the server sends back after the update holds the lock.
			Assert.True((bool)run.Ask(() => Data.UserCharacter.getSlotId(4).IsLock));
			// Slot 5 is not tapped, so this shows the lock went only to the character chosen.
			Assert.False((bool)run.Ask(() => Data.UserCharacter.getSlotId(5).IsLock));
		}
	}

	[Fact]
	public void ACharacterDrawnAndThenSoldStaysOwnedInTheCatalog()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(GameRun.ToHome));
			// Taro+ (11), the next stage of the Taro that a new user holds, is seen.
			Assert.Equal(CharacterCollection.nStatus.look, run.Ask(() => Data.CharacterCollection.DataList[(CharaId)11].Status));
			// The Welcome present's stones pay a premium ten draw; every Taro+ drawn is sold; then the catalog is opened.
			Assert.NotEqual(0, run.Ask(() =>
			{
				// Each Post runs on the player's side and waits until the action ends or the error
				// window shows.
				GameRun.Post(NetworkManager.Type.PresentRecive, () => Toolbox.NetworkManager.SetParam_PresentRecive(Data.PresentBox.PresentList.First(p => p.PresentTitle == "Welcome")));
				GameRun.Post(NetworkManager.Type.PremiumGacha10, () => Toolbox.NetworkManager.SetParam_PremiumGacha10());
				// Taken after the draw, so it lists only the Taro+ slots the draw added.
				var sold = Data.UserCharacter.CharacterList.Where(c => c.CharaId == 11).Select(c => c.SlotId).ToList();
				GameRun.Post(NetworkManager.Type.SellCharacter, () => Toolbox.NetworkManager.SetParam_SellCharacter(sold));
				EngineHost.Tap("HomeBtnChara");
				GameRun.Frames(10);
				// characterList_1 is the catalog, opened from the box menu after the sale.
				EngineHost.Tap(GameObject.Find("characterList_1").transform.Find("Anchor/Window/PartsRoot/ListBoard").gameObject);
				GameRun.Frames(20);
				// Returned so the NotEqual above fails if the draw gave no Taro+, which would
				// leave nothing for the test to check.
				return sold.Count;
			}));

			Assert.Equal("ScreenCharacterBox", run.Ask(() => Toolbox.UIManager.ScreenName));
			Assert.Equal(0, run.Ask(() => Data.UserCharacter.CharacterList.Count(c => c.CharaId == 11)));
			Assert.Equal(CharacterCollection.nStatus.have, run.Ask(() => Data.CharacterCollection.DataList[(CharaId)11].Status));
			// The names are ordered as strings, which puts slotId_10 before slotId_11 and
			// slotId_20.
			Assert.Equal("slotId_10,slotId_11,slotId_20,slotId_30", run.Ask(() => string.Join(",",
				UnityEngine.Object.FindObjectsOfType<GarbezaUICommonButton>().Select(b => b.name).Where(n => n.StartsWith("slotId_")).OrderBy(n => n))));
		}
	}

	[Fact]
	public void EvolvingACharacterBelowTheMaximumLevelShowsWhatIsMissing()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(GameRun.ToHome));
			run.Ask(() =>
			{
				EngineHost.Tap("HomeBtnChara");
				GameRun.Frames(10);
				EngineHost.Tap(GameObject.Find("characterList_5").transform.Find("Anchor/Window/PartsRoot/ListBoard").gameObject);
				GameRun.Frames(20);
				// Picks the first Taro (id 10) still under the maximum level for its rarity, so
				// the evolution must be refused.
				var taro = Data.UserCharacter.CharacterList.First(c => c.CharaId == 10 && c.Level < Data.Static.GetMaxLevel(c.getCharacterParam().RarityId));
				EngineHost.Tap("slotId_" + taro.SlotId);
				GameRun.Frames(5);
				EngineHost.Tap(GameObject.Find("CharaEvolutionConfirm").transform.Find("Anchor/Window/PartsRoot/OkButton").gameObject);
				GameRun.Frames(5);
				return null;
			});

			Assert.Equal("ScreenEvolutionConfirm", run.Ask(() => Toolbox.UIManager.ScreenName));
			// The OK button keeps its plain sprite and a popup is open, so the screen stays on the
			// confirmation.
			Assert.Equal("button_01", run.Ask(() => GameObject.Find("OkButton").GetComponent<UISprite>().spriteName));
			Assert.True((bool)run.Ask(() => GameObject.Find("Popup") != null));
		}
	}

	[Fact]
	public void ComposeGivesTheExpLevelAndCostThatTheGameComputes()
	{
		// Base Hanako (slot 2, water); materials Jiro (slot 4, wood) and Hanako (slot 6, water: attribute bonus).
		var source = Data.UserCharacter.getSlotId(2);
		var param = Data.Static.CharacterParamList.List[(CharaId)source.CharaId];
		int[] materials = { 4, 6 };
		// Expectations are taken from the game's own calculations before the post, because the
		// post removes slots 4 and 6 and changes slot 2's level and exp.
		int exp = ScreenComposeConfirm.CalcComposeTotalExp(param.AttributeId, materials);
		int money = ScreenComposeConfirm.CalcComposeTotalMoney(source.Level, materials);
		int level = Data.Static.CharacterLevelupExpParam.GetLevel(param.RarityId, source.Level, source.Exp, exp).Level;
		int before = Data.UserStatus.GameMoney;

		var compose = session.Post("compose/start_compose", Compose(2, materials))["contents"]["compose"];

		Assert.Equal(200 + 450, exp);
		Assert.Equal(2, level);
		Assert.Equal(exp, Data.UserCharacter.getSlotId(2).Exp);
		Assert.Equal(level, Data.UserCharacter.getSlotId(2).Level);
		// CalculateParam interpolates between the master's HitPoint and MaxHitPoint by level and
		// maximum level; its result is cast to int to match the stored value.
		Assert.Equal((int)ScreenComposeConfirm.CalculateParam(param.HitPoint, param.MaxHitPoint, level, Data.Static.GetMaxLevel(param.RarityId)), Data.UserCharacter.getSlotId(2).HitPoint);
		Assert.Equal(1, (int)compose["is_levelup"]);
		Assert.Equal(before - money, Data.UserStatus.GameMoney);
		Assert.Null(Data.UserCharacter.getSlotId(4));
		Assert.Null(Data.UserCharacter.getSlotId(6));
	}

	[Fact]
	public void ComposeStopsAtTheRarityMaximumLevel()
	{
		var chara = session.User.Box.Find(c => c.SlotId == 2);
		// These are set on the server's own record of slot 2, so startup/to_home is posted to
		// bring the changed character into Data before anything is read.
		chara.Level = 9;
		chara.Exp = 13000;
		session.Post("startup/to_home");
		var param = Data.Static.CharacterParamList.List[(CharaId)chara.CharaMid];
		int max = Data.Static.GetMaxLevel(param.RarityId);

		// Three materials push level 9 past the maximum of 10, so level stops at 10 and exp is
		// capped at level 10's TotalExp.
		var compose = session.Post("compose/start_compose", Compose(2, 4, 5, 6))["contents"]["compose"];

		Assert.Equal(10, max);
		Assert.Equal(max, Data.UserCharacter.getSlotId(2).Level);
		Assert.Equal(Data.Static.CharacterLevelupExpParam.GetParam(param.RarityId, max).TotalExp, Data.UserCharacter.getSlotId(2).Exp);
		Assert.Equal(1, (int)compose["is_max_level"]);
	}


	[Fact]
	public void SaleGivesTheSellRateThatTheGameShows()
	{
		// The price is computed before the sale because slots 4 and 6 are gone from Data
		// afterwards.
		int price = Data.Static.SellRateParam.GetSellMoney(Data.Static.CharacterParamList.List[(CharaId)Data.UserCharacter.getSlotId(4).CharaId])
			+ Data.Static.SellRateParam.GetSellMoney(Data.Static.CharacterParamList.List[(CharaId)Data.UserCharacter.getSlotId(6).CharaId]);
		int before = Data.UserStatus.GameMoney;

		session.Post("sell/sell_character", Sell(4, 6));

		Assert.Equal(200 + 300, price);
		Assert.Equal(before + price, Data.UserStatus.GameMoney);
		Assert.Equal(5, Data.UserCharacter.CharacterList.Length);
	}

	[Fact]
	public void EvolutionNeedsTheMaximumLevelTheMoneyAndTheParts()
	{
		// Slot 1 is Taro at level 1, slot 7 Taro at the maximum level 10; rarity 3 takes 900 money and three p010.
		session.Refused("evolve/start_evolve", "source_slot_id", "1");
		session.User.Money = 899;
		session.Refused("evolve/start_evolve", "source_slot_id", "7");
		session.User.Money = 1000;
		session.User.Parts["p010"] = 2;
		session.Refused("evolve/start_evolve", "source_slot_id", "7");
		session.User.Parts["p010"] = 5;

		// The post succeeds with 1000 money and 5 parts, which leaves 100 money and 2 parts.
		session.Post("evolve/start_evolve", "source_slot_id", "7");

		var evolved = Data.UserCharacter.getSlotId(7);
		Assert.Equal(11, evolved.CharaId);
		Assert.Equal(1, evolved.Level);
		Assert.Equal(100, Data.UserStatus.GameMoney);
		Assert.Equal(5 - 3, Data.UserStatus.PartsItemList[0].Num);
		// The evolved character is back at level 1, so evolving it again is refused.
		session.Refused("evolve/start_evolve", "source_slot_id", "7");
	}

	[Fact]
	public void PartsEvolveTakesTheNeededPartsOnce()
	{
		// Index 0 is the p010 entry, the same one the evolution test reads.
		var pierce = Data.UserStatus.PartsItemList[0];
		Assert.True(pierce.IsCanEvolve());
		// The needed parts are spent to make one part of the next entry; the second try is refused
		// because none are left.
		session.Post("partsevolve/parts_evolve", "parts_id", PartsId.ID1.ToString());

		Assert.Equal(0, Data.UserStatus.PartsItemList[0].Num);
		Assert.Equal(1, Data.UserStatus.PartsItemList[1].Num);
		session.Refused("partsevolve/parts_evolve", "parts_id", PartsId.ID1.ToString());
	}

	[Fact]
	public void ACharacterIsLockedFromItsDetailPanelAfterACatalogDetail()
	{
		using (var run = new GameRun())
		{
			// A catalog detail first, then the box's: the lock icon is there to tap.
			Assert.Equal(0, run.Start(Taps("characterList_1/ListBoard", "slotId_10", "ScreenCollider1", "600,100:0.5", "BackButton", "600,100:0.5",
				"characterList_2/ListBoard", "slotId_4", "lockIconOff", "ScreenCollider1")));

			Assert.True((bool)run.Ask(() => Data.UserCharacter.getSlotId(4).IsLock));
		}
	}
}
