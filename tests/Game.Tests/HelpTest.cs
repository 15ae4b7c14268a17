using System;
using System.Reflection;
using Mirabex;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// The help menu's screens from the home screen (name, sound, serial code, purchase information, terms, the title row)
/// and the takeover from the title: the game's own screens tapped as a user does, their actions answered by the game
/// server stand-in.
/// </summary>
[Collection("Game")]
public class HelpTest
{
	/// <summary>Taps each object that HELP_TAPS names ("Part/Name" below Part) once it is there, or types into the input
	/// of one ("Name=text"), 20 frames apart as a user does; then the screen open.</summary>
	static object Taps()
	{
		foreach (string tap in Environment.GetEnvironmentVariable("HELP_TAPS").Split(' '))
		{
			string name = tap.Split('=')[0];
			GameObject go = null;
			for (int i = 0; i < 100 && (go = Named(name, tap == name)) == null; i++) Frames(1);
			if (tap == name) EngineHost.Tap(go);
			else
			{
				var input = go.GetComponentInParent<UIInput>();
				input.value = tap.Substring(name.Length + 1);
				input.Submit();
			}
			Frames(20);
		}
		return Toolbox.UIManager.ScreenName;
	}

	static readonly MethodInfo touchable = typeof(Program).GetMethod("Touchable", BindingFlags.NonPublic | BindingFlags.Static);
	static readonly MethodInfo named = typeof(Program).GetMethod("Named", BindingFlags.NonPublic | BindingFlags.Static);

	/// <summary>The Player's own look-up: an active object of that name ("Part/Name": below Part) that its --tap would touch,
	/// or any of that name for typing.</summary>
	static GameObject Named(string name, bool touch)
	{
		return (GameObject)(touch ? touchable.Invoke(null, new object[] { name }) : named.Invoke(null, new object[] { name, null }));
	}

	static object Tap(GameRun run, string taps)
	{
		Environment.SetEnvironmentVariable("HELP_TAPS", taps);
		return run.Ask(Taps);
	}

	[Fact]
	public void AnEmptyNameIsRefusedAndARealOneComesBackFromTheServer()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));
			Assert.Equal("ScreenChangeUserName", Tap(run, "HomeTopHelp ShopTopList_6/ListBoard inputText= ButtonOk"));
			Assert.True((bool)run.Ask(() => GameObject.Find("FailedChangeUserName") != null));
			Assert.Equal("ScreenHelp", Tap(run, "FailedChangeUserName/button1 inputText=Taro ButtonOk SuccessChangeUserName/button1"));
			Assert.Equal("Taro", run.Ask(() => Data.UserStatus.UserName));
		}
	}

	[Fact]
	public void SoundOptionSwitchesEffectsAndMusicOffAndOn()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));
			Assert.Equal("ScreenOption", Tap(run, "HomeTopHelp ShopTopList_5/ListBoard ShopTopList_1/ListBoard ButtonSEOff ButtonBGMOff ButtonOk"));
			Assert.Equal("0 0", run.Ask(() => PlayerPrefs.GetFloat("VolumeSe", -1) + " " + PlayerPrefs.GetFloat("VolumeMusic", -1)));
			Tap(run, "ShopTopList_1/ListBoard ButtonSEOn ButtonBGMOn");
			Assert.Equal("1 1", run.Ask(() => PlayerPrefs.GetFloat("VolumeSe", -1) + " " + PlayerPrefs.GetFloat("VolumeMusic", -1)));
		}
	}

	[Fact]
	public void ASerialCodeNotInTheMasterIsRefusedAndAListedOneGivesAPresent()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));
			int presents = (int)run.Ask(() => Data.PresentBox.PresentList.Length);
			Assert.Equal("ScreenCampaign", Tap(run, "HomeTopHelp ShopTopList_10/ListBoard inputText=NOPE ButtonOk"));
			Assert.Equal(false, run.Ask(() => Data.SerialCodeResult.IsSuccess));
			Tap(run, "FailedCampaignCode/button1 inputText=WELCOME2026 ButtonOk");
			Assert.Equal(true, run.Ask(() => Data.SerialCodeResult.IsSuccess));
			Assert.Equal(presents + 1, run.Ask(() => Data.PresentBox.PresentList.Length));
		}
	}

	[Fact]
	public void PurchaseInformationListsTheEmptyPaymentLogAndTheAgeCheckIsSent()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));
			Assert.Equal("ScreenPurchaseInformation", Tap(run, "HomeTopHelp ShopTopList_4/ListBoard PurchaseInfomationWindow/button1"));
			Assert.Equal(0, run.Ask(() => Data.DataPaymentLogManager.DataList.Length));
			Assert.Equal("body_1", run.Ask(() => UnityEngine.Object.FindObjectOfType<TextScroller>().GetComponentInChildren<UILabel>().name));
			// The shop's age check is sent, and an age that is no age is refused.
			Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.PaymentSetAge, () => Toolbox.NetworkManager.SetParam_PaymentSetAge(20))));
			Assert.Equal("Error", run.Ask(() => Post(NetworkManager.Type.PaymentSetAge, () => Toolbox.NetworkManager.SetParam_PaymentSetAge(-1))));
		}
	}

	[Fact]
	public void TheTitleRowResetsTheGameBackToTheTitle()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));
			Tap(run, "HomeTopHelp ShopTopList_7/ListBoard");
			Assert.Equal("ScreenTitle", run.Ask(() =>
			{
				for (int i = 0; i < 60 && (Toolbox.UIManager == null || Toolbox.UIManager.ScreenName != "ScreenTitle"); i++) Frames(1);
				return Toolbox.UIManager.ScreenName;
			}));
		}
	}

	[Fact]
	public void ATakeoverCodeTypedOnAnotherDeviceMovesTheUserThere()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));
			Tap(run, "HomeTopHelp ShopTopList_3/ListBoard Popup/button1");
			string id = (string)run.Ask(() => Data.UserStatus.UserId), code = (string)run.Ask(() => Data.DataTakeoverInformation.Code);
			AppDomain domain = AppDomain.CreateDomain("second", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
			try
			{
				var b = (GameRun.Player)domain.CreateInstanceAndUnwrap(typeof(GameRun.Player).Assembly.FullName, typeof(GameRun.Player).FullName);
				Assert.Equal(0, b.Start(System.IO.Path.Combine(Repository(), "Resources"), new[] { "--frames", "100", "--until", "ScreenTitle" }));
				// A wrong code is refused; the right one, once confirmed, takes the user over.
				Environment.SetEnvironmentVariable("HELP_TAPS", "TitleTakeoverButton/UIButton inputTextID=" + id + " inputTextCode=0" + code + " ButtonOk");
				b.Ask(Taps);
				Assert.Equal(DataTakeoverInformation.ResultType.error, b.Ask(() => Data.DataTakeoverInformation.Resut));
				Environment.SetEnvironmentVariable("HELP_TAPS", "Popup/button1 inputTextCode=" + code + " ButtonOk Popup/button2");
				b.Ask(Taps);
				Assert.Equal(DataTakeoverInformation.ResultType.success, b.Ask(() => Data.DataTakeoverInformation.Resut));
				// The new device goes back to the title and on as the user taken over, who has had the tutorial; the old one is refused.
				Environment.SetEnvironmentVariable("HELP_TAPS", "Popup/button1 TitleBg ButtonClose");
				Assert.Equal("ScreenHome", b.Ask(Taps));
				Assert.Equal(id, b.Ask(() => Data.UserStatus.UserId));
				Assert.Equal("Error", run.Ask(() => Post(NetworkManager.Type.ToHome, () => Toolbox.NetworkManager.SetParam_ToHome())));
			}
			finally { AppDomain.Unload(domain); }
		}
	}
}
