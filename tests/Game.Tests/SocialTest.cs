using System;
using System.Linq;
using Mirabex;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// Presents, missions, friends, serial codes and the takeover: from the home screen the game posts the job's actions
/// through its own NetworkManager to the game server stand-in and reads the answers into its Data.
/// </summary>
[Collection("Game")]
public class SocialTest
{
	static Present Bonus() { return Data.PresentBox.PresentList.First(p => p.PresentTitle == "Start bonus"); }

	[Fact]
	public void ReceivingAPresentFromTheHomeScreenPutsItsOrbsIntoTheUsersState()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(GameRun.FromHome(300, null, "HomeTopPresent", "PresentList_2/ListBoard", "ButtonOk")));

			Assert.Equal("ScreenPresent", run.Ask(() => Toolbox.UIManager.ScreenName));
			Assert.Equal(5, run.Ask(() => Data.UserStatus.OrbFreebie));
			Assert.Equal(Present.PresentStatus.Recive, run.Ask(() => Bonus().Status));
			Assert.Equal(1, run.Ask(() => Data.PresentBox.GetBadgeInfo().Count));
		}
	}

	[Fact]
	public void APresentGivesOnceAndOnlyReceivedUnprotectedOnesAreDeleted()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));
			Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.PresentRecive, () => Toolbox.NetworkManager.SetParam_PresentRecive(Bonus()))));
			// A second receipt is refused: the game stops on its error window and the orbs stay.
			Assert.Equal("Error", run.Ask(() => Post(NetworkManager.Type.PresentRecive, () => Toolbox.NetworkManager.SetParam_PresentRecive(Bonus()))));
			Assert.Equal(5, run.Ask(() => Data.UserStatus.OrbFreebie));
		}
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));
			Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.PresentRecive, () => Toolbox.NetworkManager.SetParam_PresentRecive(Bonus()))));
			Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.PresentProtect, () => { Bonus().SetProtected(true); Toolbox.NetworkManager.SetParam_PresentProtect(Bonus()); })));
			Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.PresentDeleteAll, () => Toolbox.NetworkManager.SetParam_PresentDeleteAll())));
			// The protected bonus and the unreceived welcome present stay in the box.
			Assert.Equal("Start bonus:Protected,Welcome:Unrecive", run.Ask(() => string.Join(",",
				Data.PresentBox.PresentList.Select(p => p.PresentTitle + ":" + p.Status).OrderBy(s => s))));
		}
	}

	[Fact]
	public void AMissionRewardIsTakenOnceAndOnlyWhenAchieved()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));
			// Mission 1 (one day of login) is achieved by a new user; mission 2 wants three days.
			Assert.Equal("Unrecive,New,New", run.Ask(() => string.Join(",", Data.MissionList.List.Select(m => m.Status.ToString()))));
			Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.MissionClear, () => Toolbox.NetworkManager.SetParam_MissionClear((MissionId)1))));
			Assert.Equal(1, run.Ask(() => Data.UserStatus.OrbFreebie));
			Assert.Equal(Mission.MissionStatus.Recive, run.Ask(() => Data.MissionList.List[0].Status));
			Assert.Equal("Error", run.Ask(() => Post(NetworkManager.Type.MissionClear, () => Toolbox.NetworkManager.SetParam_MissionClear((MissionId)1))));
		}
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(ToHome));
			Assert.Equal("Error", run.Ask(() => Post(NetworkManager.Type.MissionClear, () => Toolbox.NetworkManager.SetParam_MissionClear((MissionId)2))));
			Assert.Equal(0, run.Ask(() => Data.UserStatus.OrbFreebie));
		}
	}

	/// <summary>A second user signs in on another player, against the same server.</summary>
	static GameRun.Player SecondPlayer(out AppDomain domain)
	{
		domain = AppDomain.CreateDomain("second", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
		var player = (GameRun.Player)domain.CreateInstanceAndUnwrap(typeof(GameRun.Player).Assembly.FullName, typeof(GameRun.Player).FullName);
		Assert.Equal(0, player.Start(System.IO.Path.Combine(GameRun.Repository(), "Resources"), ToHome));
		return player;
	}

	/// <summary>Taps a named object of a window, as a user does.</summary>
	static void Tap(string window, string name)
	{
		EngineHost.Tap(GarbezaUIUtility.FindChildRecursively(GameObject.Find(window).transform, name).gameObject);
		Frames(20);
	}

	/// <summary>Types the code into the friend search's field and taps its button, as a user does.</summary>
	static object Search()
	{
		GameObject.Find("GarbezaInput").GetComponent<UIInput>().value = Environment.GetEnvironmentVariable("SOCIAL_CODE");
		Tap("friendSearchWindow", "ButtonOk");
		return Data.SearchFriendStatu + (Data.SearchFriend != null ? " " + Data.SearchFriend.FriendPlayerStatus.UserID : "");
	}

	[Fact]
	public void FriendsAreFoundByCodeAskedOnceAndGranted()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(GameRun.FromHome(600, "ScreenFriendSubmit", "HomeBtnFriend", "friendSearch")));
			AppDomain second;
			var b = SecondPlayer(out second);
			try
			{
				string codeB = (string)b.Ask(() => Data.UserStatus.FriendCode), idB = (string)b.Ask(() => Data.UserStatus.UserId);
				string idA = (string)run.Ask(() => Data.UserStatus.UserId);

				// An unknown code is not found: the game opens its not-found window.
				Environment.SetEnvironmentVariable("SOCIAL_CODE", "999");
				Assert.Equal("not_exist", run.Ask(() => Search()));
				run.Ask(() => { Tap("friendNotFoundWindow", "button1"); return null; });

				Environment.SetEnvironmentVariable("SOCIAL_CODE", codeB);
				Assert.Equal("success " + idB, run.Ask(() => Search()));
				run.Ask(() => { Tap("FriendSubmit", "UIButton1"); return null; });
				Assert.Equal(UserFriendList.FriendListStatus.Success, run.Ask(() => Data.UserFriendList.Status));
				// Asking again while the request stands is refused by status.
				Environment.SetEnvironmentVariable("SOCIAL_CODE", idB);
				Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.RequestFriend, () => Toolbox.NetworkManager.SetParam_RequestFriend(Environment.GetEnvironmentVariable("SOCIAL_CODE")))));
				Assert.Equal(UserFriendList.FriendListStatus.Error_already_send, run.Ask(() => Data.UserFriendList.Status));

				// Back home, B sees the request among the received ones and grants it: both are friends.
				Assert.Equal("Success", b.Ask(() => Post(NetworkManager.Type.ToHome, () => Toolbox.NetworkManager.SetParam_ToHome())));
				b.Ask(() => { Tap("HomeBottom", "HomeBtnFriend"); Tap("friendListTop", "friendAccept"); Tap("MyFriendList_1", "ListBoard"); Tap("FriendInfo", "friendSubmitButton"); return null; });
				Assert.Equal(idA, b.Ask(() => Data.UserFriendList.FriendList.Single().FriendPlayerStatus.UserID));
				Assert.Equal(0, b.Ask(() => Data.UserFriendList.ReciveList.Length));
				Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.ToHome, () => Toolbox.NetworkManager.SetParam_ToHome())));
				Assert.Equal(idB + " new", run.Ask(() => Data.UserFriendList.FriendList.Select(f => f.FriendPlayerStatus.UserID + (f.IsNew ? " new" : "")).Single()));
				// A looks at the new friend in the friend list: from then on B is no longer new.
				run.Ask(() => { Tap("friendSubmitWindow", "button1"); Tap("friendListTop", "friendList"); Tap("MyFriendList_1", "ListBoard"); return null; });
				Assert.Equal("Success", run.Ask(() => Post(NetworkManager.Type.ToHome, () => Toolbox.NetworkManager.SetParam_ToHome())));
				Assert.Equal(idB, run.Ask(() => Data.UserFriendList.FriendList.Select(f => f.FriendPlayerStatus.UserID + (f.IsNew ? " new" : "")).Single()));
			}
			finally { AppDomain.Unload(second); }
		}
	}

	[Fact]
	public void ASerialCodeIsUsedOnceAndATakeoverCodeMovesTheUser()
	{
		using (var run = new GameRun())
		{
			Assert.Equal(0, run.Start(GameRun.FromHome(600, "ScreenTakeoverIssue", "HomeTopHelp", "ShopTopList_3/ListBoard")));
			Assert.Equal(true, run.Ask(() => Post(NetworkManager.Type.SerialCode, () => Toolbox.NetworkManager.SetParam_SerialCode("welcome2026")).Equals("Success") && Data.SerialCodeResult.IsSuccess));
			Assert.Equal(3, run.Ask(() => Data.PresentBox.PresentList.Length));
			Assert.Equal(false, run.Ask(() => Post(NetworkManager.Type.SerialCode, () => Toolbox.NetworkManager.SetParam_SerialCode("WELCOME2026")).Equals("Success") && Data.SerialCodeResult.IsSuccess));

			// The takeover screen asks first; its button issues the code.
			run.Ask(() => { Tap("Popup", "button1"); return null; });
			Assert.Equal(DataTakeoverInformation.ResultType.success, run.Ask(() => Data.DataTakeoverInformation.Resut));
			string id = (string)run.Ask(() => Data.UserStatus.UserId), code = (string)run.Ask(() => Data.DataTakeoverInformation.Code);
			AppDomain second;
			var b = SecondPlayer(out second);
			try
			{
				Environment.SetEnvironmentVariable("SOCIAL_CODE", id + " " + code);
				Assert.Equal(DataTakeoverInformation.ResultType.success, b.Ask(() => Takeover(NetworkManager.Type.TakeOverCheck)));
				Assert.Equal("Mika", b.Ask(() => Data.DataTakeoverInformation.Name));
				Environment.SetEnvironmentVariable("SOCIAL_CODE", id + " 0" + code);
				Assert.Equal(DataTakeoverInformation.ResultType.error, b.Ask(() => Takeover(NetworkManager.Type.TakeOverCheck)));
				Environment.SetEnvironmentVariable("SOCIAL_CODE", id + " " + code);
				Assert.Equal(DataTakeoverInformation.ResultType.success, b.Ask(() => Takeover(NetworkManager.Type.TakeOverDecide)));
				// The old device's key no longer signs the user in.
				Assert.Equal("Error", run.Ask(() => Post(NetworkManager.Type.ToHome, () => Toolbox.NetworkManager.SetParam_ToHome())));
			}
			finally { AppDomain.Unload(second); }
		}
	}

	static object Takeover(NetworkManager.Type type)
	{
		string[] idCode = Environment.GetEnvironmentVariable("SOCIAL_CODE").Split(' ');
		Post(type, () =>
		{
			if (type == NetworkManager.Type.TakeOverCheck) Toolbox.NetworkManager.SetParam_TakeOverCheck(idCode[0], idCode[1]);
			else Toolbox.NetworkManager.SetParam_TakeOverDecide(idCode[0], idCode[1]);
		});
		return Data.DataTakeoverInformation.Resut;
	}
}
