/*
 * Runs canned server answers through the game's own NetworkTaskBase response reading and checks
 * what lands in Data. Every test first calls Boot, which resets the engine host, creates the
 * GameSystem object with its asset bundle loader and initializes Data. Task wraps RequestResponce
 * so a JSON string can be read directly.
 */
using Mirabex;
using UnityEngine;
using Xunit;

/// <summary>
/// Mock server answers read through NetworkTaskBase's analysis into Mirabex.Data.
/// </summary>
[Collection("Game")]
public class SessionDataTest
{
	class Task : NetworkTaskBase
	{
		public EndCode Run(string text) { return RequestResponce(text); }
	}

	/// <summary>
	/// Returns the end code reached after reading the mock generator's answer for that action type.
	/// </summary>
	static NetworkTaskBase.EndCode Answer(NetworkManager.Type type)
	{
		return new Task().Run(new NetworkMockGenerator().Get(type));
	}

	static void Boot()
	{
		EngineHost.Reset();
		new GameObject("GameSystem").AddComponent<GarbezaAssetBundleLoader>();
		Data.Initialize();
	}

	[Fact]
	public void StartupFillsStatusBoxDeckAndProgress()
	{
		Boot();
		Assert.Equal(NetworkTaskBase.EndCode.Success, Answer(NetworkManager.Type.Startup));

		Assert.Equal("100000001", Data.UserStatus.UserId);
		Assert.Equal(1, Data.UserStatus.Rank);
		Assert.Equal(3, Data.UserCharacter.CharacterList.Length);
		Assert.Equal(2, (int)Data.UserCharacter.getSlotId(2).CharaId);
		Assert.Equal(1, (int)Data.UserDeck.get(DeckId.Deck1).DeckFirstCharacter.CharaId);
		Assert.Equal(1, Data.PresentBox.GetBadgeInfo().Count);
	}

	[Fact]
	public void QuestResultFillsRewards()
	{
		Boot();
		// Startup is read first; its own end code is not checked here.
		Answer(NetworkManager.Type.Startup);
		Assert.Equal(NetworkTaskBase.EndCode.Success, Answer(NetworkManager.Type.QuestResult));

		Assert.Equal(160, Data.QuestResult.Money);
		Assert.Equal(30, Data.QuestResult.Exp);
		Assert.Equal(2, (int)Data.QuestResult.GetCharacterInfoList[0].CharacterMId);
		Assert.True(Data.QuestResult.GetCharacterInfoList[0].IsNew);
		Assert.Equal(2, Data.QuestResult.GetPartsInfoList[0].Count);
	}

	[Fact]
	public void NgAnswerRaisesTheServersErrorAndSkipsTheContents()
	{
		Boot();
		var task = new Task();
		// The "ng" status header makes the read throw with the server's message, and the contents'
		// userId "1" must not reach UserStatus.
		var error = Assert.Throws<MirabexNetworkException>(() => task.Run(
			"{\"statusHeader\":{\"dataStatus\":\"ng\",\"errorCode\":-7,\"errorMessage\":\"ng user\"},"
			+ "\"contents\":{\"user_status\":{\"userId\":\"1\"}}}"));

		Assert.Equal("ng user", error.Message);
		Assert.NotEqual("1", Data.UserStatus.UserId);
	}
}
