/*
 * Builds the mock server answer as JSON text, one named block at a time. AddBlock asks GetBlock
 * for a block's body and appends it to the shared mock string as "name":body. It uses the shared
 * isFirst flag to put commas between blocks, and blocks appear in the order AddBlock is called.
 * Bodies are written with single quotes and a NOW marker, and Chara builds each character-box
 * entry.
 */
using System;

/// <summary>
/// モックの各ブロック. The blocks are written with ' for " and hold one new player: three
/// characters in deck 1, quest 1 open, one unread present. Master tables are not mocked: the
/// master_table block is empty, so the tables already loaded stay as they are.
/// </summary>
public partial class NetworkMockGenerator {

	/// <summary>
	/// ブロックを一つ追加する. Block types without a mock add nothing, and the analyser then skips
	/// them.
	/// </summary>
	private void AddBlock(NetworkTaskAnalyser.BlockType type)
	{
		string block = GetBlock(type);
		if (block == null) {
			return;
		}

		// isFirst is cleared only after a block is written, so a type with no mock leaves no stray
		// comma.
		if (!isFirst) {
			mock += ",";
		}
		isFirst = false;

		// The enum names are the block names that the analyser looks up.
		string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		// NOW is replaced first, with local time as yyyy-MM-dd HH:mm:ss. Then every single quote
		// becomes a double quote, so a block value cannot hold an apostrophe of its own.
		mock += "\"" + type.ToString() + "\":" + block.Replace("NOW", now).Replace('\'', '"');
	}

	private static string GetBlock(NetworkTaskAnalyser.BlockType type)
	{
		switch (type)
		{
		case NetworkTaskAnalyser.BlockType.startup_info:
			return "{'userId':'100000001','friendCode':'MOCK0001','friendCodeURL':'','inviteCount':0,'server_date':'NOW'}";
		case NetworkTaskAnalyser.BlockType.master_table:
			return "{}";
		case NetworkTaskAnalyser.BlockType.user_status:
			return "{'userId':'100000001','name':'モック','questProgress':1,'loginDays':1,'updateDateTimestamp':0,"
				+ "'rank':1,'exp':0,'calc_stamina':10,'staminaMax':10,'calc_stamina_sec':0,'boxMax':50,'friendMax':20,"
				+ "'deckId':1,'do_check_age':0,'payment':0,'payment_limit':0,'tuto_prog':0}";
		case NetworkTaskAnalyser.BlockType.character_box:
			// Slots 1 to 3 hold chara_mid 1 to 3, the same slot ids that deck 1 lists below.
			return "{'list':{"
				+ "'0':" + Chara(1, 1, 1, 1200, 1500, 250.5f, 10) + ","
				+ "'1':" + Chara(2, 2, 1, 1000, 1800, 220f, 12) + ","
				+ "'2':" + Chara(3, 3, 1, 1400, 1300, 240f, 8)
				+ "}}";
		case NetworkTaskAnalyser.BlockType.user_deck:
			// Five decks are sent; only deck 1 names slots, and the rest hold 0 in every slot.
			return "{'list':{"
				+ "'0':{'deck_id':1,'slot_id_1':1,'slot_id_2':2,'slot_id_3':3},"
				+ "'1':{'deck_id':2,'slot_id_1':0,'slot_id_2':0,'slot_id_3':0},"
				+ "'2':{'deck_id':3,'slot_id_1':0,'slot_id_2':0,'slot_id_3':0},"
				+ "'3':{'deck_id':4,'slot_id_1':0,'slot_id_2':0,'slot_id_3':0},"
				+ "'4':{'deck_id':5,'slot_id_1':0,'slot_id_2':0,'slot_id_3':0}}}";
		case NetworkTaskAnalyser.BlockType.user_quest:
			// progress is the number of QuestProgressType.New, so the mock follows that enum if
			// its values change.
			return "{'list':{'0':{'quest_mid':1,'progress':" + (int)QuestProgressType.New + "}}}";
		case NetworkTaskAnalyser.BlockType.user_event_quest_progress:
			return "{'list':{}}";
		case NetworkTaskAnalyser.BlockType.presentbox:
			return "{'list':{'0':{'id':1,'subject':'ログインボーナス','body':'1日目のボーナスです','status':"
				+ (int)Present.PresentStatus.Unrecive + ",'reciveDate':'NOW'}}}";
		case NetworkTaskAnalyser.BlockType.friendlistinfo:
			return "{'status':" + (int)Mirabex.UserFriendList.FriendListStatus.Success + ",'friendlist':{},'reciveList':{}}";
		case NetworkTaskAnalyser.BlockType.get_helper_list:
			// The helper uses chara_mid 4, which no box entry has.
			return "{'helper_list':{'0':{'is_friend':0,'okini':0,'f_point':5,'character_info':"
				+ "{'userId':'100000002','name':'おたすけ','rank':5,'chara_mid':4,'hp':1500,'atk':1600,'speed':230.0,"
				+ "'luck':10,'hp_bonus':0,'atk_bonus':0,'speed_bonus':0,'luck_bonus':0,'level':10}}}}";
		case NetworkTaskAnalyser.BlockType.quest_start:
			// Two maps: map 1 ends with a sub-boss, map 2 with the boss. enemy_count counts the
			// last enemy too.
			return "{'error':0,'is_raid_event':0,'disposition_list':{"
				+ "'0':{'map_id':1,'enemy_count':3,"
				+ "'enemy_mid_1':1,'x_1':-1.0,'y_1':2.0,'drop_type_1':'money','drop_param_1':10,"
				+ "'enemy_mid_2':1,'x_2':1.0,'y_2':2.0,'drop_type_2':'parts','drop_param_2':1,"
				+ "'boss_mid':1,'boss_x':0.0,'boss_y':3.0,'boss_drop_type':'money','boss_drop_param':50,'is_boss':0},"
				+ "'1':{'map_id':2,'enemy_count':2,"
				+ "'enemy_mid_1':1,'x_1':0.0,'y_1':1.5,'drop_type_1':'','drop_param_1':0,"
				+ "'boss_mid':1,'boss_x':0.0,'boss_y':3.0,'boss_drop_type':'character','boss_drop_param':2,'is_boss':1}},"
				+ "'spread_item_list':{'0':{'drop_type':'money','drop_param':100}}}";
		case NetworkTaskAnalyser.BlockType.quest_result:
			// The money of 160 is the sum of quest_start's money drops: 10 from the first enemy,
			// 50 from the map 1 boss and 100 from spread_item_list. reward_luck fills player 1,
			// slot 1.
			return "{'is_raid_loss':0,'money':160,'exp':30,'get_parts_num_s':1,'get_parts_num_m':0,'get_parts_num_l':0,"
				+ "'reward_clear':{'type':'money','mid':100},'reward_speed':{'type':'parts','mid':1},"
				+ "'reward_luck':{'1':{'1':{'type':'character','mid':2}}},"
				+ "'get_character_list':{'0':{'luck_player':1,'mid':2,'is_new':1}},"
				+ "'get_parts_list':{'0':{'luck_player':1,'mid':1},'1':{'luck_player':1,'mid':1}}}";
		case NetworkTaskAnalyser.BlockType.compose:
			return "{'result':1,'is_success':1,'is_levelup':1,'is_max_level':0,'is_bonus_max_hp':0,"
				+ "'is_bonus_max_atk':0,'is_bonus_max_speed':0,'is_bonus_max_luck':0}";
		}
		// Any other block type gives null, and AddBlock then writes nothing for it.
		return null;
	}

	/// <summary>
	/// キャラボックスの一体
	/// </summary>
	private static string Chara(int slotId, int charaMid, int level, int hp, int atk, float speed, int luck)
	{
		// speed is written with the invariant culture, so the decimal mark is always a dot; 250.5f
		// gives 250.5 and 220f gives 220.
		return "{'slot_id':" + slotId + ",'chara_mid':" + charaMid + ",'level':" + level
			+ ",'hp':" + hp + ",'atk':" + atk + ",'speed':" + speed.ToString(System.Globalization.CultureInfo.InvariantCulture)
			+ ",'luck':" + luck + ",'hp_bonus':0,'atk_bonus':0,'speed_bonus':0,'luck_bonus':0"
			+ ",'is_protect':0,'is_new':1,'exp':0,'timestamp':0}";
	}
}
