/*
 * Builds a mock JSON response string. The constructor opens an outer object holding an ok status
 * header and an open contents object. Get then asks AddBlock for the blocks a request type needs,
 * in a fixed order, and closes both objects.
 */
using UnityEngine;

public partial class NetworkMockGenerator {

	private string mock;

	private bool isFirst;
	
	public NetworkMockGenerator()
	{
		// The text ends with two unclosed braces, one for the outer object and one for contents.
		mock = "{\"statusHeader\":{\"dataStatus\":\"ok\"},\"contents\":{";
		isFirst = true;
	}

	/// <summary>
	/// Get itself never reads param.
	/// </summary>
	public string Get(NetworkManager.Type type, int param = 0)
	{
		switch(type)
		{
		// Posttest and any type not listed add no block, so only the closing braces are appended.
		case NetworkManager.Type.Posttest:
			break;
		case NetworkManager.Type.Startup:
			AddBlock(NetworkTaskAnalyser.BlockType.presentbox);
			AddBlock(NetworkTaskAnalyser.BlockType.startup_info);
			AddBlock(NetworkTaskAnalyser.BlockType.master_table);
			AddBlock(NetworkTaskAnalyser.BlockType.user_status);
			AddBlock(NetworkTaskAnalyser.BlockType.character_box);
			AddBlock(NetworkTaskAnalyser.BlockType.user_deck);
			AddBlock(NetworkTaskAnalyser.BlockType.user_quest);
			AddBlock(NetworkTaskAnalyser.BlockType.user_event_quest_progress);
			AddBlock(NetworkTaskAnalyser.BlockType.friendlistinfo);
			break;
		case NetworkManager.Type.HelperList:
			AddBlock(NetworkTaskAnalyser.BlockType.get_helper_list);
			break;
		case NetworkManager.Type.QuestStart:
			AddBlock(NetworkTaskAnalyser.BlockType.user_status);
			AddBlock(NetworkTaskAnalyser.BlockType.quest_start);
			break;
		case NetworkManager.Type.QuestStartMlt:
			AddBlock(NetworkTaskAnalyser.BlockType.user_status);
			AddBlock(NetworkTaskAnalyser.BlockType.quest_start);
			break;
		case NetworkManager.Type.QuestResult:
			AddBlock(NetworkTaskAnalyser.BlockType.user_status);
			AddBlock(NetworkTaskAnalyser.BlockType.quest_result);
			AddBlock(NetworkTaskAnalyser.BlockType.user_quest);
			break;
		case NetworkManager.Type.StrongCompose:
			AddBlock(NetworkTaskAnalyser.BlockType.compose);
			AddBlock(NetworkTaskAnalyser.BlockType.character_box);
			break;
		}

		// The "}}" closes contents first, then the outer object.
		return mock + "}}";
	}
}
