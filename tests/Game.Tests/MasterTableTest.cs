/*
 * Runs JSON blocks through the game's NetworkTaskAnalyser and checks what lands in Data.Static:
 * character names, quest stage names, integer system parameters and the compose attribute rate.
 * Each test goes through Analyse, which resets the engine host and re-initialises Data before the
 * master_table block is read. Variants of the base JSON are made by string replacement, so a test
 * changes only one entry. The last test analyses takeover_issue blocks on top of a loaded master
 * table.
 */
using System.Collections;
using JsonFx.Json;
using Mirabex;
using Xunit;

/// <summary>
/// The master_table block, read by the game's own analyser into Data.Static.
/// </summary>
[Collection("Game")]
public class MasterTableTest
{
	/// <summary>
	/// The six systemparam entries are the set the analysis reads; the compose_attribute_magni
	/// "150" comes back as a rate of 1.5, that is 150 / 100.
	/// </summary>
	const string MasterTable = @"{""master_table"":{
		""abilityparam"":{},
		""characterparam"":{""list"":{""0"":{""id"":10,""name"":""Taro"",""rare"":3}}},
		""questparam"":{""list"":{""0"":{""id"":1,""quest_id"":""q001"",""chapter_id"":1,""stage_id"":1,""quest_name"":""Stage 1"",""use_stamina"":5}}},
		""systemparam"":{""list"":{
			""0"":{""id"":""manage_address"",""param"":""a@b""},
			""1"":{""id"":""characterbox_max"",""param"":""100""},
			""2"":{""id"":""compose_attribute_magni"",""param"":""150""},
			""3"":{""id"":""compose_money_base"",""param"":""100""},
			""4"":{""id"":""compose_money_material_luck"",""param"":""10""},
			""5"":{""id"":""compose_money_source_level"",""param"":""10""}}}}}";

	static void Analyse(string json)
	{
		// Reset, then the GameSystem object, then Data.Initialize: the analyser writes into the
		// freshly initialised Data.
		UnityEngine.EngineHost.Reset();
		new UnityEngine.GameObject("GameSystem");
		Data.Initialize();
		var contents = (IDictionary)JsonReader.Deserialize(json);
		NetworkTaskAnalyser.analyse(NetworkTaskAnalyser.BlockType.master_table, contents);
	}

	[Fact]
	public void MasterTableFillsCharacterQuestAndSystemParameters()
	{
		Analyse(MasterTable);

		Assert.Equal("Taro", Data.Static.CharacterParamList.List[(CharaId)10].CharaName);
		Assert.Equal("Stage 1", Data.Static.QuestParam.getQuestParam((QuestId)1).StageName);
		Assert.Equal(100, Data.Static.ServerSystemParam.getInt(ServerSystemParam.Type.characterbox_max));
		Assert.Equal(1.5f, Data.Static.ComposeParamManager.AttributeRate);
	}

	[Fact]
	public void MissingSystemParameterFailsTheAnalysis()
	{
		// Renaming the characterbox_max id leaves that parameter out while keeping the list's
		// length.
		string withoutBoxMax = MasterTable.Replace(@"""id"":""characterbox_max""", @"""id"":""other""");
		Assert.ThrowsAny<System.Exception>(() => Analyse(withoutBoxMax));
	}

	[Fact]
	public void ACharacterWithoutAFriendshipComboIsReadBesideTheComboTable()
	{
		// Adds a combo table; character 10 names no combo, so its combo name stays null.
		string withCombo = MasterTable.Replace(@"""abilityparam"":{},", @"""abilityparam"":{},
		""friendshipcomboparam"":{""list"":{""0"":{""id"":1,""friendshipcombo_id"":""1"",""name"":""Explosion"",""power"":100,""field1"":10}}},");
		Analyse(withCombo);

		Assert.Equal("Taro", Data.Static.CharacterParamList.List[(CharaId)10].CharaName);
		Assert.Null(Data.Static.CharacterParamList.List[(CharaId)10].FriendshipCombo.FriendshipComboName);
	}

	[Fact]
	public void AFailedTakeoverIssueWithNoCodeNorLimitDateIsAnError()
	{
		Analyse(MasterTable);
		NetworkTaskAnalyser.analyse(NetworkTaskAnalyser.BlockType.takeover_issue, (IDictionary)JsonReader.Deserialize(@"{""takeover_issue"":{""code"":""43749718"",""limit_date"":""2030-12-24 15:08:00""}}"));
		Assert.Equal(DataTakeoverInformation.ResultType.ok, Data.DataTakeoverInformation.Resut);

		// Without limit_date and with a blank code the issue counts as failed.
		NetworkTaskAnalyser.analyse(NetworkTaskAnalyser.BlockType.takeover_issue, (IDictionary)JsonReader.Deserialize(@"{""takeover_issue"":{""code"":""""}}"));
		Assert.Equal(DataTakeoverInformation.ResultType.error, Data.DataTakeoverInformation.Resut);
	}
}
