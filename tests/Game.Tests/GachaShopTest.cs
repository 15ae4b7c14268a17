using System;
using System.Linq;
using Mirabex;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// The gacha and the shop: from the home screen through the global menu to the draws (gacha/*) and to the stone shop,
/// whose purchase goes through the billing plug-in stand-in and stays unpaid.
/// </summary>
[Collection("Game")]
public class GachaShopTest
{
	static readonly string[] ToGacha = GameRun.FromHome(600, "ScreenGacha", "HomeBtnGacha");

	[Fact]
	public void TheFriendPointDrawPutsTwoNewCharactersOfItsPoolIntoTheBox()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(GameRun.FromHome(600, "ScreenGachaEffect", "HomeBtnGacha", "gachaNormal", "button1")));

			// 200 friend points: the popup draws 200 / 100 = 2 at once, and they are spent.
			Assert.Equal(2, run.Ask(() => Data.GachaInfo.GachaResultList.Length));
			Assert.Equal(0, run.Ask(() => Data.UserStatus.GachaPoint));
			Assert.Equal(0, run.Ask(() => Data.UserStatus.GachaType));
			// They are the box's newest two, each of its pool (Taro, Hanako, Jiro).
			Assert.Equal(run.Ask(() => string.Join(",", Data.GachaInfo.GachaResultList.Select(r => r.GetCharacter.CharaId))),
				run.Ask(() => string.Join(",", Data.UserCharacter.CharacterList.OrderBy(c => c.SlotId).Skip(Data.UserCharacter.CharacterList.Length - 2).Select(c => c.CharaId))));
			Assert.True((bool)run.Ask(() => Data.GachaInfo.GachaResultList.All(r => new[] { 10, 20, 30 }.Contains((int)r.GetCharacter.CharaId))));
		}
	}

	[Fact]
	public void AfterTheEffectsDownwardSwipeTheResultScreenShowsEachDrawnCharacterAndLeadsBackToTheGacha()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(GameRun.FromHome(450, null, "HomeBtnGacha", "gachaNormal", "button1", "320,800>320,400:2", "600,100:8", "labels")));

			// Both cards are turned over (the new user holds every character the draw can give): an icon for each, with its level.
			Assert.Equal("ScreenGachaResult", run.Ask(() => Toolbox.UIManager.ScreenName));
			var labels = run.Labels();
			Assert.Equal(run.Ask(() => string.Join(",", Data.GachaInfo.GachaResultList.Select((r, i) => "result_icon" + (i + 1) + " Lv" + r.GetCharacter.Level))),
				string.Join(",", labels.Keys.Where(k => k.StartsWith("result_icon")).OrderBy(k => k).Select(k => k.Replace("/iconlabel", " ") + labels[k])));
			run.Ask(() => { EngineHost.Tap(GameObject.Find("GachaResultButton").transform.Find("Anchor/Window/PartsRoot/CommonButtonParts").gameObject); Frames(10); return null; });
			Assert.Equal("ScreenGacha", run.Ask(() => Toolbox.UIManager.ScreenName));
		}
	}

	[Fact]
	public void ACharacterNewToTheCatalogIsRevealedUntilTheScreenIsTapped()
	{
		using (var run = new GameRun())
		{
			// The Welcome present's stones pay a premium ten draw; after the effect's swipe the first Taro+ is revealed with its
			// name, a tap on the screen (a touch that does not slide) passes it, and the result leads back to the gacha.
			run.Start(GameRun.FromHome(1200, null, "HomeTopPresent", "PresentList_1/ListBoard", "ButtonOk",
				"320,600:1", "HomeBtnGacha", "gachaRare10", "button1", "320,800>320,400:2", "600,100:15", "labels", "320,600>320,600:0.5", "GachaResultButton/CommonButtonParts"));

			Assert.Equal("ScreenGacha", run.Ask(() => Toolbox.UIManager.ScreenName));
			Assert.Equal("11", run.Ask(() => string.Join(",", Data.GachaInfo.GachaResultList.Where(r => r.IsNewCollection).Select(r => r.GetCharacter.CharaId))));
			Assert.Equal(run.Ask(() => Data.Static.CharacterParamList.List[(CharaId)11].CharaName), run.Labels()["PartsRoot/CharaName"]);
		}
	}

	[Fact]
	public void APremiumDrawTheServerRefusesForLackOfStonesEndsInTheGamesErrorWindow()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToGacha));
			// The client counts 5 stones that the server does not hold (spent elsewhere): the popup offers the draw.
			run.Ask(() => { Frames(10); Data.UserStatus.OrbFreebie = 5; EngineHost.Tap("gachaRare"); Frames(5); EngineHost.Tap("button1"); Frames(30); return null; });

			Assert.Equal("ScreenGacha", run.Ask(() => Toolbox.UIManager.ScreenName));
			Assert.Equal(NetworkTaskBase.ConnectProcessType.Error, run.Ask(() => Toolbox.NetworkManager.ConnectProcess()));
			Assert.EndsWith("\nnot enough stones: 5 needed", (string)run.Ask(() =>
				GameObject.Find("ErrorMessageBox").transform.Find("WindowScaler/WindowTransformRoot/text").GetComponent<UILabel>().text));
			Assert.Null(run.Ask(() => Data.GachaInfo.GachaResultList));
		}
	}

	[Fact]
	public void WithoutStonesThePremiumDrawLeadsToTheStoneShopWhosePurchaseStaysUnpaid()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(GameRun.FromHome(300, null, "HomeBtnGacha", "gachaRare", "button1", "UIButton")));

			Assert.Equal("ScreenItemMenu", run.Ask(() => Toolbox.UIManager.ScreenName));
			// The first row holds the last product; the store answers failed, and without purchase_retry the game ends the purchase.
			Assert.Equal("stone_085", run.Ask(() => CaesarPurchase.LastProductId));
			Assert.Equal(ScreenItemMenu.PurchasePhase.Finalize, run.Ask(() => UnityEngine.Object.FindObjectOfType<ScreenItemMenu>().NowPhase));
			Assert.Equal(0, run.Ask(() => Data.UserStatus.GetOrbNum()));
		}
	}

	[Fact]
	public void TheShopsBackButtonLeadsHomeAfterTheStaminaWindowIsCancelled()
	{
		using (var run = new GameRun())
		{
			// The stamina row's window, cancelled (its first button), gives the back button its way home again.
			run.Start(GameRun.FromHome(300, null, "HomeBtnShop", "ShopTopList_2/ListBoard", "button1", "600,100:0.5", "BackButton", "600,100:1"));
			Assert.Equal("ScreenHome", run.Ask(() => Toolbox.UIManager.ScreenName));
		}
	}
}
