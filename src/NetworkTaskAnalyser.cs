/*
 * Converts the decoded JSON of a server response, held as nested IDictionary objects, into the
 * game's static data stores. analyse takes a BlockType and uses its numeric value to pick the
 * block's key from BlockName. It pulls that block's sub-dictionary out of the response and passes
 * it to the matching handler, and analyseAll does this for every block type before analyseAll, in
 * enum order. Each handler reads fields through the getValue_* helpers, which turn missing keys
 * and unexpected types into defaults, and writes the results into shared static holders such as
 * Static, UserStatus, QuestResult and the raid and gacha data classes. Several handlers rely on
 * data loaded by others: character, enemy and boss parsing look up ability and combo tables filled
 * earlier in master_table, and raid rewards, rankings and payment logs read parts, user and shop
 * data set by other blocks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using static Mirabex.Data;


/// <summary>
/// Json解析後の辞書データからゲーム情報を構築する役割を持つクラススひな形
/// </summary>
public static class NetworkTaskAnalyser
{
	// 各Block名称
	private static string[] BlockName = new string[]{
		"redirectServer",
		"simpletest",
		"postTest",
		"localNotification",
		"startup_info",
		"master_table",
		"user_status",
		"character_box",
		"user_deck",
		"user_quest",
		"user_event_quest_progress",
		"get_helper_list",
		"quest_start",
		"quest_result",
		"quest_continue",
		"presentbox",
		"friendlistinfo",
		"compose",
		"evolve",
		"itemList",
		"collectiontable",
		"partsevolve",
		"missiontable",
		"gacha_schedule",
		"gacha_info",
		"search_friend",
		"master_raid_event",
		"raid_ranking",
		"raid_history",
		"raid_result",
		"my_raid_info",
		"raid_help_list",
		"tutorial_param",
		"first_meeting",
		"raid_reward_list",
		"use_serialcode",
		"auth_key",
		"information",
		"takeover_issue",
		"takeover_check",
		"takeover_decide",
		"version_info",
		"payment_log",
		"shopparam",
		"servermasterver",
		"getUserId",
		"lobby_range_search",
		"lobby_range_count",
		"info_ver",
		"omakegacha",
		"chatword",
		"gacha_countdown_schedule",
		"gacha_countdown_discharge",
		"none",
	};

	// 処理用 Dictionary<Block名称, Blockタイプ>
	private static Dictionary<string, int> sm = null;

	// ログ出力フラグ
	private static bool debugOutput{ get; set;}

	/// <summary>
	/// The values must stay in the same order as BlockName, because analyse indexes BlockName with
	/// the enum's integer value: redirectServer (0) reads redirectServer, and analyseAll, the last
	/// value, lines up with the trailing none entry. analyseAll is also the loop bound in
	/// analyseAll(), so any new block type goes before it, with its name inserted at the same
	/// position in BlockName.
	/// </summary>
	public enum BlockType
		{
			redirectServer = 0,
			simpletest,
			postTest,
			localNotification,
			startup_info,
			master_table,
			user_status,
			character_box,
			user_deck,
			user_quest,
			user_event_quest_progress,
			get_helper_list,
			quest_start,
			quest_result,
			quest_continue,
			presentbox,
			friendlistinfo,
			compose,
			evolve,
			itemList,
			collectiontable,
			partsevolve,
			missiontable,
			gacha_schedule,
			gacha_info,
			search_friend,
			master_raid_event,
			raid_ranking,
			raid_history,
			raid_result,
			my_raid_info,
			raid_help_list,
			tutorial_param,
			first_meeting,
			raid_reward_list,
			use_serialcode,
			auth_key,
			information,
			takeover_issue,
			takeover_check,
			takeover_decide,
			version_info,
			payment_log,
			shopparam,
			servermasterver,
			getUserId,
			lobby_range_search,
			lobby_range_count,
			info_ver,
			omakegacha,
			chatword,
			gacha_countdown_schedule,
			gacha_countdown_discharge,
			/// <summary>
			/// Marks the end of the real block types; the switch in analyse has no case for it, and
			/// its slot in BlockName holds none.
			/// </summary>
			analyseAll,
		};

	/// <summary>
	/// 引数で与えられたブロック名称に対応した解析処理を行う
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	public static void analyse(BlockType type, IDictionary contents)
	{
		debugOutput = false;

		// The enum value doubles as the array index; for example BlockType.user_status has the
		// value 6, which selects the key user_status.
		string blockName = BlockName[(int)type];
		// A response without this block leaves every store untouched: no handler runs, so none of
		// the reset-to-null or reset-to-false steps that some handlers do happen either.
		if(!contents.Contains(blockName)) return;
		// If the block's value is null, the string False or anything other than a
		// Dictionary<string, object>, the handler receives null. Most handlers then return at
		// once, while presentbox, first_meeting, use_serialcode, raid_reward_list, get_helper_list
		// and quest_start still clear or reset their stores.
		IDictionary dictionary = getValue_IDictionary(contents, blockName);

		// lobby_range_search and lobby_range_count have no case here, so for those two types the
		// block is located but nothing reads it.
		switch(type)
		{
		case BlockType.redirectServer :
			redirectServer(dictionary);
			break;
		case BlockType.simpletest :
			simpletest(dictionary);
			break;
		case BlockType.postTest :
			postTest(dictionary);
			break;
		case BlockType.localNotification :
			localNotification(dictionary);
			break;
		case BlockType.startup_info :
			startup_info(dictionary);
			break;
		case BlockType.master_table :
			master_table(dictionary);
			break;
		case BlockType.user_status :
			user_status(dictionary);
			break;
		case BlockType.character_box :
			character_box(dictionary);
			break;
		case BlockType.user_deck :
			user_deck(dictionary);
			break;
		case BlockType.user_quest :
			user_quest(dictionary);
			break;
		case BlockType.user_event_quest_progress :
			user_event_quest_progress(dictionary);
			break;
		case BlockType.get_helper_list :
			get_helper_list(dictionary);
			break;
		case BlockType.quest_start :
			quest_start(dictionary);
			break;
		case BlockType.quest_result :
			quest_result(dictionary);
			break;
		case BlockType.quest_continue :
			quest_continue(dictionary);
			break;
		case BlockType.presentbox :
			presentbox(dictionary);
			break;
		case BlockType.friendlistinfo :
			friendlistinfo(dictionary);
			break;
		case BlockType.compose :
			compose(dictionary);
			break;
		case BlockType.evolve :
			evolve(dictionary);
			break;
		case BlockType.itemList :
			itemList(dictionary);
			break;
		case BlockType.collectiontable :
			collectiontable(dictionary);
			break;
		case BlockType.partsevolve :
			partsevolve(dictionary);
			break;
		case BlockType.missiontable :
			missiontable(dictionary);
			break;
		case BlockType.gacha_schedule :
			gacha_schedule(dictionary);
			break;
		case BlockType.gacha_info :
			gacha_info(dictionary);
			break;
		case BlockType.search_friend :
			search_friend(dictionary);
			break;
		case BlockType.master_raid_event :
			// The master_raid_event block is handled by master_raideventparam, whose name differs
			// from the block name.
			master_raideventparam(dictionary);
			break;
		case BlockType.raid_ranking :
			raid_ranking(dictionary);
			break;
		case BlockType.raid_history :
			raid_history(dictionary);
			break;
		case BlockType.raid_result :
			raid_result(dictionary);
			break;
		case BlockType.my_raid_info :
			my_raid_info(dictionary);
			break;
		case BlockType.raid_help_list :
			raid_help_list(dictionary);
			break;
		case BlockType.tutorial_param :
			tutorial_param(dictionary);
			break;
		case BlockType.first_meeting :
			first_meeting(dictionary);
			break;
		case BlockType.raid_reward_list :
			raid_reward_list(dictionary);
			break;
		case BlockType.use_serialcode :
			use_serialcode(dictionary);
			break;
		case BlockType.auth_key :
			auth_key(dictionary);
			break;
		case BlockType.information :
			information(dictionary);
			break;
		case BlockType.takeover_issue :
			takeover_issue(dictionary);
			break;
		case BlockType.takeover_check :
			takeover_check(dictionary);
			break;
		case BlockType.takeover_decide :
			takeover_decide(dictionary);
			break;
		case BlockType.version_info :
			version_info(dictionary);
			break;
		case BlockType.payment_log :
			payment_log(dictionary);
			break;
		case BlockType.shopparam :
			shopparam(dictionary);
			break;
		case BlockType.servermasterver :
			servermasterver(dictionary);
			break;
		case BlockType.getUserId :
			getUserId(dictionary);
			break;
		case BlockType.info_ver :
			info_ver(dictionary);
			break;
		case BlockType.omakegacha :
			omakegacha(dictionary);
			break;
		case BlockType.chatword :
			chatword(dictionary);
			break;
		case BlockType.gacha_countdown_schedule :
			gacha_countdown_schedule(dictionary);
			break;
		case BlockType.gacha_countdown_discharge :
			gacha_countdown_discharge(dictionary);
			break;
		}
	}

	/// <summary>
	/// 引数で与えられたブロック名称に対応した解析処理を全て行う
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	public static void analyseAll(IDictionary contents)
	{
		// Visits every enum value below analyseAll in declaration order, so blocks are applied in
		// this fixed order whatever order the response lists them in; for example user_status (6)
		// always runs before raid_ranking (27), which compares ranking rows with
		// UserStatus.UserId.
		for(int i=0; i<(int)BlockType.analyseAll; i++)
		{
			analyse((BlockType)i, contents);
		}
	}

	#region プロパティ
	/// <summary>
	/// boolに変換して返す
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	/// <param name="type">キー名称</param>
	/// <returns>結果</returns>
	private static bool getValue_bool(IDictionary dictionary, string key, bool? default_param = null)
	{
		// A null dictionary or a missing key gives default_param when one was passed, otherwise
		// false.
		if(dictionary == null || !dictionary.Contains(key))
		{
			return default_param == null ? default(bool) : default_param.Value;
		}

		// A real boolean is returned as it is; every other type falls through to the integer path
		// below.
		if(dictionary[key] is bool)
		{
			return (bool)dictionary[key];
		}

		int value = 0; 
		
		// The default is forwarded as 1 or 0 so that getValue_int's fallback for a value that is
		// neither int nor string keeps the caller's default. A string value is parsed with
		// int.Parse, so the text 1 gives true and a non-numeric string throws a FormatException.
		if(default_param != null)
		{
			value = getValue_int(dictionary, key, default_param.Value ? 1 : 0);
		}
		else
		{
			value = getValue_int(dictionary, key);
		}
		// Any non-zero number counts as true: 2 or -1 give true, only 0 gives false.
		if( value == 0) return false;
		return true;
	}

	/// <summary>
	/// intに変換して返す
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	/// <param name="type">キー名称</param>
	/// <returns>結果</returns>
	private static int getValue_int(IDictionary dictionary, string key, int? default_param = null)
	{
		// A null dictionary or a missing key gives default_param, or 0 when no default was passed.
		if(dictionary == null || !dictionary.Contains(key))
		{
			return  default_param == null ? default(int) : default_param.Value;
		}

		// Only a boxed int is unboxed directly; a boxed long or double is not converted and takes
		// the default path below.
		if(!(dictionary[key] is int))
		{
			// パースできる型ならパースして返す
			if(dictionary[key] is string)
			{
				// A numeric string such as 42 parses to 42; an empty or non-numeric string makes
				// int.Parse throw rather than fall back to the default.
				return int.Parse((string)dictionary[key]);
			}

			//int型に変換できない場合はデフォルト値を採用する
			return default_param == null ? default(int) : default_param.Value;
		}

		return (int)dictionary[key];
	}

	private static long getValue_long(IDictionary dictionary, string key)
	{
		// Unlike the int helper there is no caller default: a missing key, a null dictionary and
		// an unsupported type all give 0.
		if(dictionary == null || !dictionary.Contains(key))
		{
			return 0L;
		}

		// Accepts a boxed int, a boxed long or a numeric string, so a value that fits in an int
		// and one that needs a long are both read; a boxed int 1700 becomes 1700L.
		if(dictionary[key] is int )
		{
			return (long)(int)dictionary[key];
		}
		if(dictionary[key] is long)
		{
			return (long)dictionary[key];
		}
		if(dictionary[key] is string)
		{
			return long.Parse((string)dictionary[key]);
		}
		return 0L;
	}
	
	/// <summary>
	/// stringに変換して返す
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	/// <param name="type">キー名称</param>
	/// <returns>結果</returns>
	private static string getValue_string(IDictionary dictionary, string key)
	{
		// A missing key or null dictionary gives string.Empty, never null, so callers can test
		// Length or compare with string.Empty without a null check.
		if(dictionary == null || !dictionary.Contains(key))
		{
			return string.Empty;
		}

		// An integer is returned as its decimal text, for example 25 becomes 25 as a string; any
		// other non-string type, such as a bool, float or nested dictionary, gives string.Empty.
		if(dictionary[key] is int)
		{
			return dictionary[key].ToString();
		}

		if(!(dictionary[key] is string))
		{
			return string.Empty;
		}
		
		return (string)dictionary[key];
	}

	/// <summary>
	/// stringに変換して返す(デフォルト値指定付き)
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	/// <param name="type">キー名称</param>
	/// <returns>結果</returns>
	private static string getValue_string(IDictionary dictionary, string key, string default_param)
	{
		// Same conversion as the two-argument overload, but the fallback is default_param; the
		// callers in this class pass string.Empty, so both overloads give the same results for
		// them.
		if(dictionary == null || !dictionary.Contains(key))
		{
			return default_param.ToString();
		}

		if(dictionary[key] is int)
		{
			return dictionary[key].ToString();
		}

		if(!(dictionary[key] is string))
		{
			return default_param.ToString();
		}
		
		return (string)dictionary[key];
	}
	
	/// <summary>
	/// uintに変換して返す
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	/// <param name="type">キー名称</param>
	/// <returns>結果</returns>
	private static uint getValue_uint(IDictionary dictionary, string key)
	{
		// A null dictionary or a missing key gives 0.
		if(dictionary == null || !dictionary.Contains(key))
		{
			return 0;
		}
		// Any value is formatted with ToString and then parsed, so an int 7 and the string 7 both
		// give 7u; a negative or non-numeric value makes uint.Parse throw.
		return uint.Parse(dictionary[key].ToString());
	}

	/// <summary>
	/// floatに変換して返す
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	/// <param name="type">キー名称</param>
	/// <returns>結果</returns>
	private static float getValue_float(IDictionary dictionary, string key, float? default_param = null)
	{
		// A null dictionary or missing key gives default_param or 0f; master_enemyparam and
		// master_bossparam use this to default speed to 100.
		if(dictionary == null || !dictionary.Contains(key))
		{
			return default_param == null ? default(float)  : default_param.Value;
		}
		if(dictionary[key] is string)
		{
			// An empty string gives 0f even when a default was passed.
			if((string)dictionary[key] ==string.Empty) return 0f;
		}

		// Every other value goes through ToString and float.Parse, so an int 3 gives 3f and the
		// text 1.5 gives 1.5f.
		return float.Parse(dictionary[key].ToString());
	}

	/// <summary>
	/// IDictionaryに変換して返す
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	/// <param name="type">キー名称</param>
	/// <returns>結果</returns>
	private static IDictionary getValue_IDictionary(IDictionary dictionary, string key, bool is_null_ok = false)
	{
		// Returns null for a null dictionary, a missing key or a null value, so callers need only
		// one null check on the result.
		if(dictionary == null)
		{
			return null;
		}

		if(!dictionary.Contains(key))
		{
			return null;
		}

		if(dictionary[key] == null)
		{
			return null;
		}

		//サーバー側仕様バグ対応削除しない事
		if(dictionary[key] is string)
		{
			if((string)dictionary[key] == "False")
			{
				return null;
			}
		}
		//--------------

		if(dictionary[key] is Dictionary<string, object>)
		{
			return (IDictionary)dictionary[key];
		}
		
		return null;
	}
	#endregion	//プロパティ


	#region Analyser
	public static void redirectServer(IDictionary dictionary)
	{
		if(dictionary == null) return;

		// Missing keys store string.Empty as the server address.
		Static.SystemParam.ApplicationServer = getValue_string(dictionary, "app");
		Static.SystemParam.ResourceServer = getValue_string(dictionary, "resource");
	}
	
	public static void simpletest(IDictionary dictionary)
	{
		if(dictionary == null) return;

	}
	
	public static void postTest(IDictionary dictionary)
	{
		if(dictionary == null) return;
	}

	public static void localNotification(IDictionary dictionary)
	{
		if(dictionary == null) return;
	}

	public static void startup_info(IDictionary dictionary)
	{
		if(dictionary == null) return;
		// Reads the account identifiers, then marks version information as initialised and stores
		// the server's startup time; server_date has to parse as a DateTime, since a missing value
		// gives string.Empty and DateTime.Parse throws on it.
		UserStatus.UserId            = getValue_string(dictionary, "userId");
		UserStatus.FriendCode        = getValue_string(dictionary, "friendCode");
		UserStatus.FriendCodeURL        = getValue_string(dictionary, "friendCodeURL");
		UserStatus.inviteCount       = getValue_int(dictionary, "inviteCount");
		string dateStr = getValue_string(dictionary, "server_date");
		
		DataVersionInformation.IsInit = true ;
		DataVersionInformation.LastStartupDate = System.DateTime.Parse( dateStr );

	}

	public static void master_table(IDictionary dictionary)
	{
		if(dictionary == null) return;

		// The call order matters: abilityparam and friendshipcomboparam run before characterparam,
		// and abilityparam before enemyparam and bossparam, because those parsers resolve ability
		// ids and combo ids against the tables filled by the earlier calls. Each sub-parser
		// returns without touching its store when its key is absent.
		master_userparam			(getValue_IDictionary(dictionary, "userparam"			, true));
		master_abilityparam			(getValue_IDictionary(dictionary, "abilityparam"		, true));
		master_friendshipcomboparam	(getValue_IDictionary(dictionary, "friendshipcomboparam", true));
		master_characterparam		(getValue_IDictionary(dictionary, "characterparam"		, true));
		master_enemyparam			(getValue_IDictionary(dictionary, "enemyparam"			, true));
		master_bossparam			(getValue_IDictionary(dictionary, "bossparam"			, true));
		master_itemparam			(getValue_IDictionary(dictionary, "itemparam"			, true));
		master_patrsparam			(getValue_IDictionary(dictionary, "partsparam"			, true));
		master_questchapterparam	(getValue_IDictionary(dictionary, "questchapterparam"	, true));
		master_questparam			(getValue_IDictionary(dictionary, "questparam"			, true));
		master_eventquestchapterparam(getValue_IDictionary(dictionary, "eventquestchapterparam", true));
		master_eventquestparam		(getValue_IDictionary(dictionary, "eventquestparam"		, true));
		master_timeflagparam		(getValue_IDictionary(dictionary, "timeflagparam"		, true));
		master_characterlevelexpparam(getValue_IDictionary(dictionary, "characterlevelexpparam", true));
		master_sellrateparam		(getValue_IDictionary(dictionary, "sellrateparam"		, true));
		master_attachparam			(getValue_IDictionary(dictionary, "attachparam"			, true));
		master_systemparam			(getValue_IDictionary(dictionary, "systemparam"			, true));
		master_evolveparam			(getValue_IDictionary(dictionary, "evolveparam"			, true));
	}
	public static void master_userparam(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		// A fresh list is built and turned into an array, so the whole table is replaced at once
		// when the list exists.
		List<UserParamUnit> ParamList =  new List<UserParamUnit>();
		
		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				UserParamUnit data = new UserParamUnit();
				data.Level      = getValue_int(dict, "level");
				data.Exp        = getValue_int(dict, "exp");
				data.ExpTotal   = getValue_int(dict, "exptotal");
				data.Stamina    = getValue_int(dict, "stamina");
				data.Friend     = getValue_int(dict, "friend");
				ParamList.Add( data );	
			}
			Static.UserParam.DataList = ParamList.ToArray();
		

		}
		else
		{
			// A userparam block without a list sets the table to null, unlike the parsers that
			// leave an emptied collection.
			Static.UserParam.DataList = null;
		}
	}

	public static void master_characterparam(IDictionary dictionary)
	{
		if(dictionary == null) return;

		// The table is emptied before the list is read, so a characterparam block without a list
		// leaves no characters at all.
		Static.CharacterParamList.List.Clear ();

		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			// Collects the ids of characters whose EvolveLevel is above 1; the pass after the loop
			// links each of them back to its previous stage.
			List<CharaId> evolveCharaID = new List<CharaId>();
			foreach( IDictionary dict in dict_list.Values )
			{
				CharacterParam data = new CharacterParam();
				data.CharaId    = (CharaId)getValue_int(dict, "id");
				data.CharaName  = getValue_string(dict, "name");
				data.Kana       = getValue_string(dict, "kana");

				data.RarityId    = (RarityId)getValue_int(dict, "rare");
				data.AttributeId = (AttributeId)getValue_int(dict, "attribute");

				// IndexOf greater than 0 detects a comma-separated ability list: the text 3,7
				// gives AbilityIds {3, 7} with each Ability looked up in turn, while a single 5
				// takes the else branch and fills AbilityId and Ability instead of the arrays.
				if(getValue_string(dict,"ability").IndexOf(",") > 0)
				{
					string[] str = getValue_string(dict,"ability").Split(',');	
					data.AbilityIds = new AbilityId[str.Length];
					data.Abilitys = new Ability[str.Length];
					for(int i =0;i < str.Length ;++i)
					{
						data.AbilityIds[i] = (AbilityId)int.Parse(str[i]);

						// AbilityParam must already hold every id used here; it is filled by
						// master_abilityparam, which runs earlier in master_table.
						data.Abilitys[i] = Static.AbilityParam.DataList[data.AbilityIds[i]];
					}
				}
				else
				{
					data.AbilityId   = (AbilityId)getValue_int(dict, "ability");
					// The single id is read through getValue_int, which also parses a numeric
					// string; id 0 maps to the null entry that master_abilityparam registers.
					data.Ability = Static.AbilityParam.DataList[data.AbilityId];
				}
				data.ReflectType = (ReflectType)getValue_int(dict, "reflect_type");
				data.AttackStyle = (AttackStyle)getValue_int(dict, "style");  // 攻撃モード
				data.Attach      = getValue_int(dict, "fashion");

				data.EvolveId    = getValue_string(dict, "evolve_id");
				// EvolveLevel together with EvolveId drives the evolution links built after the
				// loop.
				data.EvolveLevel = (EvolveLevel)getValue_int(dict, "evolve");

				data.AttackPoint     = getValue_int(dict, "atk_base");
				data.SpeedPoint      = getValue_float(dict, "speed_base");
				data.HitPoint        = getValue_int(dict, "hp_base");
				data.MaxHitPoint     = getValue_int(dict, "hp_max");
				data.MaxAttack       = getValue_int(dict, "atk_max");
				data.MaxSpeed        = getValue_float(dict, "speed_max");
				data.MaxAttackBonusPoint = getValue_int(dict, "atk_bonus_max");
				data.MaxSpeedBonusPoint  = getValue_float(dict, "speed_bonus_max");
				data.MaxHitPointBonusPoint  = getValue_int(dict, "hp_bonus_max");
				// Each compose flag accepts a boolean or a number, with any non-zero number
				// meaning true.
				data.ComposeHitPoint      = getValue_bool(dict, "hp_compose");
				data.ComposeAttackPoint      = getValue_bool(dict, "atk_compose");
				data.ComposeSpeedPoint      = getValue_bool(dict, "speed_compose");
				
				data.SkillName       = getValue_string(dict, "skill_name");
				data.SkillAttackPoint  = getValue_int(dict, "skill_atk");
				data.FriendshipAttackPoint  = getValue_int(dict, "friendship_atk");
				data.SkillMotion     = getValue_string(dict, "skill_motion");
				data.SkillType             = getValue_int(dict, "skill_type");
				data.SkillHp             = getValue_int(dict, "skill_hp");
				data.SkillTurn             = getValue_int(dict, "skill_turn");
				data.SkillDuration         = getValue_int(dict, "skill_duration");
				data.SkillInfomation     = getValue_string(dict, "skill_info");
				
				// The same friendship_combo number is stored both as the enum id and on the new
				// FriendshipCombo object, which is then filled from the combo table.
				data.FriendComboId      = (FriendComboId)getValue_int(dict, "friendship_combo");
				data.FriendshipCombo = new FriendshipCombo();
				data.FriendshipCombo.FriendshipComboId = getValue_int(dict, "friendship_combo");
				
				#region リポジトリからｺﾝﾎﾞデータを取得
				// The combo lookup is skipped when the combo list is empty; an id not in the list
				// (0: no combo) gives null and leaves the combo's texts and damage unset.
				if(0 < Static.FriendshipComboParamList.DataList.Count)
				{
					FriendshipComboParam friendshipCombo;
					Static.FriendshipComboParamList.DataList.TryGetValue(data.FriendshipCombo.FriendshipComboId, out friendshipCombo);
					
					if(friendshipCombo !=null)
					{
						data.FriendshipCombo.FriendshipComboName = friendshipCombo.Name;
						data.FriendshipCombo.FrienshipComboInfo = friendshipCombo.Message;
						// The sprite name is icon followed by the combo's Field1 number, so Field1
						// 12 gives icon12.
						data.FriendshipCombo.FrienshipComboSpriteName = "icon" + friendshipCombo.Field1;
						data.FriendshipCombo.FriendshipComboDamage = friendshipCombo.Power;
					}
				}
				#endregion
				// Reset to 0 here; the linking pass below overwrites it only for characters that
				// have a next evolution stage.
				data.EvolveCharaId = (CharaId)0;

				data.Voice             = getValue_int(dict, "char_category");
				data.DesignHead        = getValue_int(dict, "design_head");
				data.DesignHeadColor   = getValue_int(dict, "design_head__color");
				data.DesignSkinColor   = getValue_int(dict, "design_skin_color");
				data.DesignAccessory   = getValue_int(dict, "design_accessory");
				data.DesignClothes     = getValue_int(dict, "design_clothes");
				data.DesignClothesColor = getValue_int(dict, "design_clothes_color");
				data.DesignBody     = getValue_int(dict, "design_body");
				data.DesignSp       = getValue_int(dict, "sp_flag");
				data.WaitMotion        = getValue_string(dict, "wait_motion");
				data.AttackMotion      = getValue_string(dict, "atk_motion");
				// enable_deck defaults to true when absent; a present value of 0 disables deck
				// use.
				data.IsEnableDeck   = getValue_bool(dict, "enable_deck", true);
				
				if(1 < (int)data.EvolveLevel)
				{
					evolveCharaID.Add(data.CharaId);
				}
				
				Static.CharacterParamList.List[data.CharaId] = data;			
			}
			
			// Linking pass: for each evolved character, all characters are scanned for one with
			// the same EvolveId and an EvolveLevel exactly one lower, and that one's EvolveCharaId
			// is set to the evolved id. For example ids 101 (EvolveId A, level 1) and 102
			// (EvolveId A, level 2) give 101 an EvolveCharaId of 102; base-stage characters are
			// only ever targets.
			if(0 < Static.CharacterParamList.List.Count)
			{
				foreach(CharaId id in evolveCharaID)
				{
					CharacterParam cParam = Static.CharacterParamList.List[id];
					#region 進化前のParamを検索
					if(1 < (int)cParam.EvolveLevel)
					{
						foreach(CharaId tempId in Static.CharacterParamList.List.Keys)
						{
							CharacterParam cParamEvolveBefore = Static.CharacterParamList.List[tempId];
							if(cParam.EvolveId != cParamEvolveBefore.EvolveId) continue;
							if(cParam.EvolveLevel -1 != cParamEvolveBefore.EvolveLevel) continue;
							
							cParamEvolveBefore.EvolveCharaId = cParam.CharaId;
							// The updated entry is written back under its own id, and the break
							// ends the key scan right after that write, so only the first matching
							// lower stage gets linked.
							Static.CharacterParamList.List[cParamEvolveBefore.CharaId] = cParamEvolveBefore;
							break;
						}
					}
					#endregion
				}
			}
		}
	}
	public static void master_enemyparam(IDictionary dictionary)
	{
		if(dictionary == null) return;

		// Cleared first, so the enemy table holds only the entries of this response.
		Static.EnemyParamList.List.Clear ();

		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				EnemyParam data = new EnemyParam();
				data.EnemyId    = (EnemyId)getValue_int(dict, "id");
				data.Name  = getValue_string(dict, "name");
				data.Kana       = getValue_string(dict, "kana");
				
				data.RarityId    = (RarityId)getValue_int(dict, "rare");
				data.AttributeId = (AttributeId)getValue_int(dict, "attribute");
				
				data.ReflectType = (ReflectType)getValue_int(dict, "reflect_type");
				data.Attach      = getValue_int(dict, "fashion");
				data.Item = getValue_string ( dict ,"drop_item_id");
				
				data.AbilityId    = (AbilityId)getValue_int(dict, "ability_id");
				// ability_id must exist in AbilityParam, which master_table loads earlier; 0
				// resolves to the null entry.
				data.Ability = Static.AbilityParam.DataList[data.AbilityId];
				
				data.DefencePoint     = getValue_int(dict, "defense");
				data.HitPoint        = getValue_int(dict, "hp");
				
				// Enemies read two attack patterns: keys atk1_type through atk2_power and dw_dir1
				// through dw_turn2 fill slots 0 and 1 of the data's lists.
				for(int i = 0; i < 2; i++)
				{
					data.EnemyAttackIDList[i]   = (EnemyAttackID)getValue_int(dict, "atk" + (i+1) + "_type");
					data.EnemyAttackTurnList[i] = getValue_int(dict, "atk" + (i+1) + "_turn"); // 攻撃パターン開始からの時間
					data.EnemyAttackPowerList[i]   = getValue_int(dict, "atk" + (i+1) + "_power");
					data.DamageWallDirList[i]   = (DamageWallDir)getValue_int(dict, "dw_dir" + (i+1));
					data.DamageWallTurnList[i]  = getValue_int(dict, "dw_turn" + (i+1));
				}
				
				data.Voice             = getValue_int(dict, "char_category");
				data.DesignHead        = getValue_int(dict, "design_head");
				data.DesignHeadColor   = getValue_int(dict, "design_head__color");
				data.DesignSkinColor   = getValue_int(dict, "design_skin_color");
				data.DesignAccessory   = getValue_int(dict, "design_accessory");
				data.DesignClothes     = getValue_int(dict, "design_clothes");
				data.DesignClothesColor       = getValue_int(dict, "design_clothes_color");
				data.DesignBody     = getValue_int(dict, "design_body");
				data.DesignSp       = getValue_int(dict, "sp_flag");
				
				data.GravityBarrierSize   = getValue_float(dict, "gb_size");
				data.ShieldCount   = getValue_int(dict, "shield_count");
				data.ShieldHp    = getValue_int(dict, "shield_hp");
				
				data.WaitMotion        = getValue_string(dict, "wait_motion");
				data.AttackMotion      = getValue_string(dict, "atk_motion");
				// speed falls back to 100 when missing; an empty string still gives 0.
				data.Speed = getValue_float ( dict , "speed" , 100f );
				
				Static.EnemyParamList.List[data.EnemyId] = data;			
			}
		}
	}

	public static void master_bossparam(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		Static.BossParamList.List.Clear ();
		
		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				BossParam data = new BossParam();
				data.BossId    = (BossId)getValue_int(dict, "id");
				data.Name  = getValue_string(dict, "name");
				data.Kana       = getValue_string(dict, "kana");
				
				data.RarityId    = (RarityId)getValue_int(dict, "rare");
				data.AttributeId = (AttributeId)getValue_int(dict, "attribute");
				
				data.ReflectType = (ReflectType)getValue_int(dict, "reflect_type");
				data.Attach      = getValue_int(dict, "fashion");
				data.Item = getValue_string ( dict ,"drop_item_id");
				
				data.AbilityId    = (AbilityId)getValue_int(dict, "ability_id");
				data.Ability = Static.AbilityParam.DataList[data.AbilityId];
				
				data.SpeedClearTurn   = getValue_int(dict, "clear_turn");
				data.DefencePoint     = getValue_int(dict, "defense");
				data.HitPoint        = getValue_int(dict, "hp");
				
				// Bosses read three attack patterns, atk1 to atk3, into slots 0 to 2; otherwise
				// the parsing matches master_enemyparam, with extra clear_turn, warp_num and
				// anger_type fields.
				for(int i = 0; i < 3; i++)
				{
					data.EnemyAttackIDList[i]   = (EnemyAttackID)getValue_int(dict, "atk" + (i+1) + "_type");
					data.EnemyAttackTurnList[i] = getValue_int(dict, "atk" + (i+1) + "_turn"); // 攻撃パターン開始からの時間
					data.EnemyAttackPowerList[i]   = getValue_int(dict, "atk" + (i+1) + "_power");
					data.DamageWallDirList[i]   = (DamageWallDir)getValue_int(dict, "dw_dir" + (i+1));
					data.DamageWallTurnList[i]  = getValue_int(dict, "dw_turn" + (i+1));
				}
				
				data.Voice             = getValue_int(dict, "char_category");
				data.DesignHead        = getValue_int(dict, "design_head");
				data.DesignHeadColor   = getValue_int(dict, "design_head__color");
				data.DesignSkinColor   = getValue_int(dict, "design_skin_color");
				data.DesignAccessory   = getValue_int(dict, "design_accessory");
				data.DesignClothes     = getValue_int(dict, "design_clothes");
				data.DesignClothesColor       = getValue_int(dict, "design_clothes_color");
				data.DesignBody     = getValue_int(dict, "design_body");
				data.DesignSp       = getValue_int(dict, "sp_flag");

				data.GravityBarrierSize   = getValue_float(dict, "gb_size");
				data.WarpNum   = getValue_int(dict, "warp_num");
				data.ShieldCount   = getValue_int(dict, "shield_count");
				data.ShieldHp    = getValue_int(dict, "shield_hp");
				data.AngerType    = getValue_int(dict, "anger_type");

				data.WaitMotion        = getValue_string(dict, "wait_motion");
				data.AttackMotion      = getValue_string(dict, "atk_motion");
				data.Speed = getValue_float ( dict , "speed" , 100f );
				
				Static.BossParamList.List[data.BossId] = data;
			}
		}	
	}
	
	public static void master_itemparam(IDictionary dictionary)
	{
		if(dictionary == null) 
		{
			return;
		}
		
		List<ItemParamUnit> ParamList =  new List<ItemParamUnit>();
		
		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				ItemParamUnit data = new ItemParamUnit();
				data.Id   = getValue_int(dict, "id");
				data.Rate = getValue_int(dict, "rate");
				ParamList.Add( data );	
			}
			Static.ItemParam.DataList = ParamList.ToArray();
			
		}
		else
		{
			// An itemparam block without a list sets the table to null.
			Static.ItemParam.DataList = null;
		}
	}

	public static void master_patrsparam(IDictionary dictionary)
	{
		if(dictionary == null) 
		{
			return;
		}

		
		// Both lookups are cleared together: DataList is keyed by the numeric PartsId and
		// DataListStr by the parts_id text, which raid rewards use to resolve item ids.
		Static.PartsParam.DataList.Clear();
		Static.PartsParam.DataListStr.Clear();

		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				PartsParamUnit data = new PartsParamUnit();
				PartsId id = (PartsId)getValue_int(dict, "id");
				data.Id    = id;
				data.IdStr = getValue_string(dict, "parts_id");
				data.Name  = getValue_string(dict, "name");
				data.AttributeId = (AttributeId)getValue_int(dict, "attribute");
				data.Rank = (PartsItemRank)getValue_int(dict, "stage");
				data.Material = getValue_string(dict, "need_list");
				data.MaterialNum = getValue_int(dict, "need_num");
				Static.PartsParam.DataList.Add( key : id, value : data );
				Static.PartsParam.DataListStr.Add( key : data.IdStr , value : data );
			}
			// Second pass, run after every part is registered so that a material can point at a
			// part listed later: need_list is split on the bar character and each named material
			// gets EvolvePartsId and EvolvePartsNum from the part that consumes it. Part 5 with
			// need_list a|b and need_num 3 gives parts a and b EvolvePartsId 5 and EvolvePartsNum
			// 3. Names not in DataListStr are skipped, and a material that appears in several
			// lists keeps the values of the last one visited.
			foreach ( var partsParamUnit in Static.PartsParam.DataList.Values )
			{
				var partsIds = partsParamUnit.Material.Split('|');
				foreach( var s in partsIds )
				{
					if(Static.PartsParam.DataListStr.ContainsKey(key:s))
					{
						Static.PartsParam.DataListStr[s].EvolvePartsId = partsParamUnit.Id;
						Static.PartsParam.DataListStr[s].EvolvePartsNum = partsParamUnit.MaterialNum;
					}
				}
			}
		}
	}

	public static void master_questchapterparam(IDictionary dictionary)
	{
		if(dictionary == null)
		{
			return;
		}

		
		Static.QuestChapterParam.ChapterInfoList.Clear();
		
		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				QuestChapterParamUnit data = new QuestChapterParamUnit();
				data.ChapterId = (ChapterId)getValue_int(dict, "id");
				data.ChapterName  = getValue_string(dict, "name");
				data.Comment   = getValue_string(dict, "comment");
				data.BannerName   = getValue_string(dict, "banner_name");
				data.BannerComment   = getValue_string(dict, "banner_comment");
				data.GachaBannerName   = getValue_string(dict, "gacha_banner_name",string.Empty);
				
				// Stored under the integer value of the chapter id.
				Static.QuestChapterParam.ChapterInfoList[(int)data.ChapterId] = data;
			}
		}
	}

	public static void master_questparam(IDictionary dictionary)
	{
		if(dictionary == null)
		{
			return;
		}


		// The quest table is rebuilt from scratch; makeQuestparam builds each unit and IsEvent =
		// false marks it as a normal quest.
		Static.QuestParam.ClearList();

		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values)
			{
				QuestParamUnit data = makeQuestparam(dict);
				data.IsEvent = false;
				Static.QuestParam.Add(data);
			}
		}
	}

	/// <summary>
	/// Shared by the normal and event quest tables; it fills every field except IsEvent, which the
	/// caller sets, and missing keys give 0, false or string.Empty through the helpers.
	/// </summary>
	public static QuestParamUnit makeQuestparam(IDictionary dictionary)
	{
		QuestParamUnit data = new QuestParamUnit();
		data.Id = (QuestId)getValue_int(dictionary, "id");
		data.QuestId = getValue_string(dictionary,"quest_id");
		data.ChapterId = (ChapterId)getValue_int(dictionary, "chapter_id");
		data.StageId = (QuestStageId)getValue_int(dictionary, "stage_id");
		data.IsBonus = getValue_bool(dictionary, "is_bonus");
		data.IsExp = getValue_bool(dictionary, "is_exp");
		data.NeedStamina = getValue_int(dictionary, "use_stamina");
		data.RewardExp = getValue_int(dictionary, "get_exp");
		data.StageName   = getValue_string(dictionary, "quest_name");
		data.Comment  = getValue_string(dictionary, "quest_comment");
		data.ItemTuen = getValue_int(dictionary, "item_turn");
		data.ItemRate = getValue_int(dictionary, "item_rate");
		data.SpeedTuen = getValue_int(dictionary, "speed_turn");
		data.StoryIdStart = (StoryId)getValue_int(dictionary, "story_id_start");
		data.StoryIdBossBefor = (StoryId)getValue_int(dictionary, "story_id_boss_befor");
		data.StoryIdBossAfter = (StoryId)getValue_int(dictionary, "story_id_boss_after");
		data.FieldId = getValue_string(dictionary,"field_id");
		data.BattleCount = getValue_int(dictionary, "map_count");
		data.BgmName = getValue_string(dictionary,"bgm_name");
		data.SpreadMoney = getValue_int ( dictionary , "spread_money" );
		return data;
	}

	public static void master_eventquestchapterparam(IDictionary dictionary)
	{
		if(dictionary == null)
		{
			return;
		}

		
		Static.EventQuestChapterParam.ChapterInfoList.Clear();
		
		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values)
			{
				EventQuestChapterParamUnit data = new EventQuestChapterParamUnit();
				data.ChapterId = (ChapterId)getValue_int(dict, "id");
				data.ChapterName  = getValue_string(dict, "name");
				data.Comment   = getValue_string(dict, "comment");
				data.BannerName   = getValue_string(dict, "banner_name");
				data.BannerComment   = getValue_string(dict, "banner_comment");
				// The time_flag_id text links the chapter to an entry of the time flag table.
				data.TimeFlag.SetId(getValue_string(dict,"time_flag_id"));
				data.GachaBannerName   = getValue_string(dict, "gacha_banner_name",string.Empty);
				
				Static.EventQuestChapterParam.ChapterInfoList[(int)data.ChapterId] = data;
			}
		}
	}

	public static void master_eventquestparam(IDictionary dictionary)
	{
		if(dictionary == null)
		{
			return;
		}


		Mirabex.Data.Static.EventQuestParam.ClearList();

		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values)
			{
				QuestParamUnit data = makeQuestparam(dict);
				// Same unit builder as normal quests, with IsEvent = true and storage in the event
				// quest table.
				data.IsEvent = true;
				Static.EventQuestParam.Add(data);
			}
		}
	}



	public static void master_timeflagparam(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		Static.TimeFlagParam.DataList.Clear();
		
		var dateStr = getValue_string(dictionary, "server_date");
		// The server's current date initialises the time-flag table before entries are added, so
		// server_date must be a parsable date.
		Static.TimeFlagParam.Init(DateTime.Parse(dateStr));
		Debug.Log(dateStr);
		
		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				DateTimeFlagParamUnit data = new DateTimeFlagParamUnit();
				data.time_flag_id = getValue_string(dict, "time_flag_id");
				data.flag = getValue_bool(dict, "flag");
				string startDate   = getValue_string(dict, "start_date");
				
				// start_date comes in three forms: the word for every day, a short text of under
				// five characters naming a weekday, or a full date. For a short text the first
				// matching weekday character, checked in order from Sunday to Friday, decides the
				// day, and a text matching none of them becomes Saturday.
				if(startDate == "毎日")
				{
					data.CheckType = DateTimeFlagParamUnit.nType.everyday;
				}
				else if(startDate.Length < 5)
				{
					data.CheckType = DateTimeFlagParamUnit.nType.weekday;
					
					if(0 <= startDate.IndexOf("日"))
					{
						data.StartDayOfWeek = DayOfWeek.Sunday;
					}
					else if(0 <= startDate.IndexOf("月"))
					{
						data.StartDayOfWeek = DayOfWeek.Monday;
					}
					else if(0 <= startDate.IndexOf("火"))
					{
						data.StartDayOfWeek = DayOfWeek.Tuesday;
					}
					else if(0 <= startDate.IndexOf("水"))
					{
						data.StartDayOfWeek = DayOfWeek.Wednesday;
					}
					else if(0 <= startDate.IndexOf("木"))
					{
						data.StartDayOfWeek = DayOfWeek.Thursday;
					}
					else if(0 <= startDate.IndexOf("金"))
					{
						data.StartDayOfWeek = DayOfWeek.Friday;
					}
					else
					{
						data.StartDayOfWeek = DayOfWeek.Saturday;
					}
				}
				else
				{
					data.CheckType = DateTimeFlagParamUnit.nType.date;
					// Texts of five or more characters must parse as a date.
					data.StartDate = DateTime.Parse( startDate );
				}
				
				// Minutes become a TimeSpan: 90 gives 1 hour 30 minutes and 1440 gives one day.
				int value = getValue_int(dict, "start_time_minutes");
				data.StartTime = new TimeSpan(0, value ,0);
				
				value = getValue_int(dict, "effective_time_minutes");
				data.EffectiveTime = new TimeSpan(0, value ,0);
				// Entries are keyed by the row id.
				Static.TimeFlagParam.DataList.Add(key : getValue_int(dict, "id"),value : data);
			}
		}
	}

	public static void master_characterlevelexpparam(IDictionary dictionary)
	{
		if(dictionary == null) return;
		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				int level = getValue_int(dict, "id");
				// For each level row, one next/sum pair is read per rarity, starting at RarityId.N
				// and going while the rarity's number is below 7, with that number in the key
				// names; rarity 3 reads next_rare3 and sum_rare3.
				for(RarityId rId = RarityId.N; (int)rId < 7; ++rId)
				{
					int next_exp = getValue_int(dict, "next_rare" + (int)rId);
					int sum_exp  = getValue_int(dict, "sum_rare"  + (int)rId);
					
					Static.CharacterLevelupExpParam.SetParam(rId, level, next_exp, sum_exp);
				}
			}
		}
	}

	public static void master_sellrateparam(IDictionary dictionary)
	{
		if(dictionary == null) return;

		Static.SellRateParam.List.Clear();

		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				SellRateParamUnit data = new SellRateParamUnit();
				data.id = getValue_int(dict, "id");
				int rarity = getValue_int(dict, "rare");
				data.RarityId    = (RarityId)rarity;
				data.CharaId  = getValue_string(dict , "chara_id");
				data.Money    = getValue_int(dict, "money");
				// Rarity 0 rows are per-character prices keyed by chara_id; other rows are
				// per-rarity prices keyed by R plus the number, so rare 4 is stored under R4.
				if ((int)data.RarityId == 0)
				{
					Static.SellRateParam.List.Add(key: data.CharaId,value: data);
				}
				else 
				{
					Static.SellRateParam.List.Add(key: "R"+rarity.ToString(),value: data);
				}
			}
		}
	}

	public static void master_abilityparam(IDictionary dictionary)
	{
		if(dictionary == null)
		{
			return;
		}


		Static.AbilityParam.DataList.Clear();
		// Id 0 is registered as null first, so an ability id of 0 on a character, enemy or boss
		// resolves to null.
		Static.AbilityParam.DataList.Add( (AbilityId)0 ,  null );
		
		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				Ability data = new Ability();
				data.AbilityId    = (AbilityId)getValue_int(dict, "id");
				data.AbilityName  = getValue_string(dict, "name");
				data.Type         = (Ability.nType)getValue_int(dict, "type");
				data.TargetAttach = (Attach)getValue_int(dict, "killer_target");

				Static.AbilityParam.DataList.Add( data.AbilityId ,  data );
			}
		}
	}

	public static void master_raideventparam(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		List<RaidEventParamUnit> ParamList =  new List<RaidEventParamUnit>();
		
		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				RaidEventParamUnit data = new RaidEventParamUnit();
				data.EventId = getValue_int(dict, "id");
				data.EventName  = getValue_string(dict, "name");
				data.TimeFlag.SetId(getValue_string(dict,"time_flag_id"));
				data.ChapterId = getValue_int(dict,"chapterId");
				data.Description = getValue_string(dict, "dDescription");
				ParamList.Add( data );	
			}
			// As with userparam, the array replaces the table at once, and a block without a list
			// sets it to null.
			Static.RaidEventParam.DataList = ParamList.ToArray();
		}
		else
		{
			Static.RaidEventParam.DataList = null;
		}
	}
	
	public static void master_attachparam(IDictionary dictionary)
	{
		if(dictionary == null) return;

		// Cleared before reading; attachments are keyed by their numeric id.
		Static.AttachParamManager.DataList.Clear();

		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				AttachParam data = new AttachParam();
				data.Id	= getValue_int(dict, "id");
				data.Name	= getValue_string(dict, "attach");
				data.AbirityName	= getValue_string(dict, "abirity");

				Static.AttachParamManager.DataList.Add(key : data.Id, value : data);
			}
		}
	}
	
	public static void master_systemparam(IDictionary dictionary)
	{
		if(dictionary == null) return;

		Static.ServerSystemParam.DataList.Clear();                   // データテーブル置き場を初期化

		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				// Every system parameter is kept as an id-to-text pair; the typed reads below,
				// getInt and getParam, go through this table.
				string id = getValue_string(dict, "id");
				string param = getValue_string(dict, "param");
				
				Static.ServerSystemParam.DataList.Add(key : id,value : param);
			}
		}
		
		// manage_address must be among the system params, since it is read by key right after
		// loading.
		UserStatus.ManageAddress = Static.ServerSystemParam.DataList["manage_address"];
		
		int boxMax = Static.ServerSystemParam.getInt(key : ServerSystemParam.Type.characterbox_max);
		
        // 錬金パラメータまわりの設定
        string tempstr = Static.ServerSystemParam.getParam("compose_attribute_magni");
        // compose_attribute_magni is a percentage, so 150 gives an AttributeRate of 1.5; all four
        // compose values must be integer text for int.Parse.
        Static.ComposeParamManager.AttributeRate = ((float)int.Parse(tempstr)) / 100f;
        Static.ComposeParamManager.MoneyBase = int.Parse(Static.ServerSystemParam.getParam("compose_money_base"));
        Static.ComposeParamManager.MoneyMaterialLuck = int.Parse(Static.ServerSystemParam.getParam("compose_money_material_luck"));
        Static.ComposeParamManager.MoneySourceLevel = int.Parse(Static.ServerSystemParam.getParam("compose_money_source_level"));

	}
	
	public static void master_evolveparam(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		Static.EvolveItemParamList.DataList.Clear();
		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			// Rows are gathered into a new dictionary keyed by rarity and swapped in after the
			// loop; two rows with the same rare value make Dictionary.Add throw.
			Dictionary<RarityId, EvolveItemParam> dataList = new Dictionary<RarityId, EvolveItemParam>();
			foreach( IDictionary dict in dict_list.Values )
			{
				EvolveItemParam unit = new EvolveItemParam();
				unit.Money = getValue_int(dict, "money");

				// The counts parts1 to parts6 map to PartsId 1 to 6, with missing counts as 0.
				unit.PartsNumList = new Dictionary<PartsId, int>();
				unit.PartsNumList.Add(key : (PartsId)1, value : getValue_int(dict, "parts1"));
				unit.PartsNumList.Add(key : (PartsId)2, value : getValue_int(dict, "parts2"));
				unit.PartsNumList.Add(key : (PartsId)3, value : getValue_int(dict, "parts3"));
				unit.PartsNumList.Add(key : (PartsId)4, value : getValue_int(dict, "parts4"));
				unit.PartsNumList.Add(key : (PartsId)5, value : getValue_int(dict, "parts5"));
				unit.PartsNumList.Add(key : (PartsId)6, value : getValue_int(dict, "parts6"));
				
				int rarity = getValue_int(dict, "rare");
				dataList.Add( key : (RarityId)rarity , value : unit );
			}
			
			Static.EvolveItemParamList.DataList = dataList;
		}
	}

	public static void master_friendshipcomboparam(IDictionary dictionary)
	{
		Debug.LogWarning("FriendShipComboParam");
		if(dictionary == null) return;
		
		Static.FriendshipComboParamList.DataList.Clear();
		
		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list == null) Debug.LogWarning("dict_list is null!!!!!!");
		
		if(dict_list != null)
		{
			Debug.LogWarning("count=" + dict_list.Count);
			var data = new Dictionary<int , FriendshipComboParam>();

			foreach( IDictionary dict in dict_list.Values)
			{
				var friendshipCombo = new FriendshipComboParam();
				
				friendshipCombo.Id = getValue_int(dict, "id");
				// friendshipcombo_id is the key that master_characterparam looks up; int.Parse
				// throws when the value is missing or not numeric.
				friendshipCombo.FriendshipComboId = int.Parse(getValue_string(dict, "friendshipcombo_id"));
				friendshipCombo.Name = getValue_string(dict, "name");
				friendshipCombo.Type = getValue_int(dict, "type");
				friendshipCombo.Stage = getValue_int(dict, "stage");
				friendshipCombo.Power = getValue_int(dict, "power");
				friendshipCombo.Scale = getValue_int(dict, "scale");
				friendshipCombo.TimeValue = getValue_int(dict, "time");
				friendshipCombo.Count = getValue_int(dict, "count");
				friendshipCombo.Field1 = getValue_int(dict, "field1");
				friendshipCombo.Field2 = getValue_int(dict, "field2");
				friendshipCombo.Message = getValue_string(dict, "message");
				
				// Field1 also selects the friendly-fire skill data; a combo whose Field1 has no
				// entry keeps FriendlyFireSkillData unset.
				if(FriendlyFireSkillController.SkillDataList.FriendlySkillDatas.ContainsKey(key : friendshipCombo.Field1))
				{
					friendshipCombo.FriendlyFireSkillData	= FriendlyFireSkillController.SkillDataList.FriendlySkillDatas[key : friendshipCombo.Field1];
				}
				
				// Keyed by FriendshipComboId; a duplicate id makes Dictionary.Add throw, and the
				// shared table is replaced only after the loop finishes.
				data.Add(key : friendshipCombo.FriendshipComboId,value : friendshipCombo);
			}
			Static.FriendshipComboParamList.DataList = data;
		}
	}

	#region ゲーム情報系

	/// <summary>
	/// ユーザーステータスを解析
	/// </summary>
	public static void user_status(IDictionary dictionary)
	{
		if(dictionary == null) return;

		UserStatus.UserId         = getValue_string(dictionary, "userId");
		UserStatus.UserName       = getValue_string(dictionary, "name");
		UserStatus.QuestProgress  = getValue_int(dictionary, "questProgress");
		UserStatus.LoginCount     = getValue_int(dictionary, "loginDays");
		UserStatus.UpdateDateTimestamp    = getValue_int(dictionary, "updateDateTimestamp");
		UserStatus.Rank           = getValue_int(dictionary, "rank");
		UserStatus.Exp            = getValue_int(dictionary, "exp");
		// calc_stamina and calc_stamina_sec are paired with Time.realtimeSinceStartup taken at
		// this moment, giving a local reference time for the server's stamina values.
		UserStatus.Stamina        = getValue_int(dictionary, "calc_stamina");
		UserStatus.StaminaMax     = getValue_int(dictionary, "staminaMax");
		UserStatus.StaminaElapsedSec = getValue_int(dictionary, "calc_stamina_sec");
		UserStatus.StaminaAnalyseTime = Time.realtimeSinceStartup;
		UserStatus.MaxMonsterBoxNum        = getValue_int(dictionary, "boxMax");
		UserStatus.MaxFriendNum        = getValue_int(dictionary, "friendMax");
		UserStatus.UsingDeckId = getValue_int(dictionary, "deckId");
		UserStatus.DoCheckAge			= getValue_bool(dictionary, "do_check_age");
		UserStatus.PaymentMonth   = getValue_int(dictionary, "payment");
		UserStatus.PaymentLimit   = getValue_int(dictionary, "payment_limit");

		// A missing tuto_prog gives progress 0.
		UserStatus.TutorialProgress = getValue_int(dictionary, "tuto_prog",0);
	}

	/// <summary>
	/// 納品ボックスを解析
	/// </summary>
	public static void character_box(IDictionary dictionary)
	{
		if( dictionary != null )
		{
			// The stored box is dropped before parsing, so a block without a list leaves
			// CharacterList null.
			UserCharacter.CharacterList = null;
			
			List<Character> characterList = new List<Character>();
			
			// Dictionaryの中身を見る処理
			IDictionary dict_list = getValue_IDictionary(dictionary, "list");
			if(dict_list != null)
			{
				foreach( IDictionary dict in dict_list.Values )
				{
					if( dict == null ) continue;
					
					// newSlotCharacter fills the shared stat fields; the box-specific fields
					// follow.
					Character item = newSlotCharacter(dictionary : dict);
					item.SlotId = getValue_int(dict, "slot_id");
					// Only the exact value 1 counts as locked or new, so 2 reads as false.
					item.IsLock = getValue_int(dict, "is_protect") == 1 ? true : false;
					item.IsNew = getValue_int(dict, "is_new") == 1 ? true : false;
					item.Exp = getValue_int(dict, "exp");
					item.LuckBonusPoint = getValue_int(dict, "luck_bonus");
					// timestamp goes through getValue_long, so it may arrive as an int, a long or
					// numeric text.
					item.TimeStamp = getValue_long(dictionary : dict , key : "timestamp");
					
					characterList.Add( item );
				}
				UserCharacter.CharacterList = characterList.ToArray();
			}
		}
	}

	/// <summary>
	/// デッキを解析
	/// </summary>
	public static void user_deck(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		List<Deck> ParamList = new List<Deck>();

		// Dictionaryの中身を見る処理
		IDictionary dict_list = getValue_IDictionary(dictionary, "list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				Deck item = new Deck();
				item.DeckId    = (DeckId)getValue_int(dict, "deck_id");

				item.SlotId1    = getValue_int(dict, "slot_id_1");
				item.SlotId2    = getValue_int(dict, "slot_id_2");
				item.SlotId3    = getValue_int(dict, "slot_id_3");

				ParamList.Add( item );
			}
			UserDeck.DeckList = ParamList.ToArray();
		}
		else
		{
			// A deck block without a list sets DeckList to null.
			UserDeck.DeckList = null;
		}
	}

	/// <summary>
	/// クエスト情報を解析
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	public static void user_quest(IDictionary dictionary)
	{
		if(dictionary == null) return;

		
		// Quest progress is rebuilt from scratch each time the block arrives.
		UserQuestProgress.DataList.Clear();

		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				User.UserQuestProgress.UserQuestProgressUnit unit = new User.UserQuestProgress.UserQuestProgressUnit();
				unit.Id = (QuestId)getValue_int(dict, "quest_mid");
				unit.Progress = (QuestProgressType)getValue_int(dict, "progress");
				
				UserQuestProgress.DataList[unit.Id] = unit;
			}
		}
	}

	/// <summary>
	/// イベントクエスト情報を解析
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	public static void user_event_quest_progress(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		UserEventQuestProgress.DataList.Clear();

		// Dictionaryの中身を見る処理
		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				User.UserQuestProgress.UserQuestProgressUnit unit = new User.UserQuestProgress.UserQuestProgressUnit();
				unit.Id = (QuestId)getValue_int(dict, "quest_mid");
				unit.Progress = (QuestProgressType)getValue_int(dict, "progress");
				
				UserEventQuestProgress.DataList[unit.Id] = unit;
			}
		}
	}

	/// <summary>
	/// ヘルパーユーザー情報を解析
	/// </summary>
	public static void get_helper_list(IDictionary dictionary)
	{
		// The helper entries sit one level deeper, under helper_list; a null block or missing key
		// passes null and so clears the helper list.
		get_helper_list_helper_list(dictionary:getValue_IDictionary(dictionary, "helper_list"));
	}
	/// <summary>
	/// ヘルパーユーザー情報を解析
	/// </summary>
	public static void get_helper_list_helper_list(IDictionary dictionary)
	{

		// Cleared before parsing, so a missing list leaves HelperUserInfoList null rather than
		// keeping the earlier helpers.
		HelperList.HelperUserInfoList = null;
		
		List<HelperUserInfo> helperList = new List<HelperUserInfo>();
		
		// Dictionaryの中身を見る処理
		if(dictionary != null)
		{
			foreach( IDictionary dict in dictionary.Values )
			{
				HelperUserInfo item = new HelperUserInfo();

				// is_friend and okini are numbers where any non-zero value means true.
				int value = getValue_int(dictionary : dict, key : "is_friend");
				item.IsFriend = (value != 0 ? true : false);
				
				value = getValue_int(dictionary : dict, key : "okini");
				item.IsFavorites = (value != 0 ? true : false);

				// A missing f_point gives 0.
				item.FriendPoint = getValue_int(dictionary : dict, key : "f_point",0);
				
				// Profile fields come from the nested character_info object; when it is missing,
				// Character is null and UserId, Name and Rank take their empty defaults.
				IDictionary dictPlayer = getValue_IDictionary(dict, "character_info");
				//キャラ情報
				var character = newSlotCharacter(dictionary:dictPlayer);
				item.Character = character;
				item.UserId = getValue_string(dictPlayer, "userId");
				item.Name  = getValue_string(dictPlayer, "name");
				item.Rank  = getValue_int(dictPlayer, "rank");
				helperList.Add( item );
			}

			HelperList.HelperUserInfoList = helperList.ToArray();
		}
	}

	
	/// <summary>
	/// クエスト開始を解析
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	public static void quest_start(IDictionary dictionary)
	{
		// An error response stops here and leaves the earlier quest selection data as it was.
		SelectQuestInfo.IsError = getValue_bool ( dictionary: dictionary , key: "error");
		if(SelectQuestInfo.IsError)
		{
			return;
		}
		
		// IsRaidEventQuest is set before the disposition list is parsed, because that parser reads
		// it to decide whether to take boss HP and rates.
		SelectQuestInfo.IsRaidEventQuest = getValue_bool ( dictionary : dictionary , key : "is_raid_event" );
		DataRaidEventInfo.SelectQuestRaidInfo = null;
		if(SelectQuestInfo.IsRaidEventQuest)
		{
			// MakeUserRaidInfo returns null when raidinfo is missing or its id is 0.
			DataRaidEventInfo.SelectQuestRaidInfo = MakeUserRaidInfo ( dictionary : getValue_IDictionary ( dictionary : dictionary, key: "raidinfo" ) );
		}
		
		//ドロップ内容を解析（辞書型入れ子）
		quest_start_disposition_list
		(
			dictionary: getValue_IDictionary 
			(
				dictionary: dictionary , key: "disposition_list"
			)
		);
		
		// Spread drops are reset and rebuilt from spread_item_list; each drop_type text is
		// converted with StrToDropItemType.
		SelectQuestInfo.SpreadDropItemList = null;
		IDictionary spread_item_list = getValue_IDictionary( dictionary: dictionary ,  key : "spread_item_list" );
		if(null != spread_item_list)
		{
			List<SpreadDropItemInfo> succAddList = new List<SpreadDropItemInfo> ( );
			foreach ( IDictionary dict in spread_item_list.Values )
			{
				SpreadDropItemInfo	tempInfo	= new SpreadDropItemInfo ( );
				string		tempDropItrmType	= getValue_string ( dictionary : dict , key : "drop_type");
				tempInfo.DropItemType	= Mirabex.Data.StrToDropItemType ( type:tempDropItrmType );
				tempInfo.DropItemParam = getValue_int(dictionary : dict , key : "drop_param" );
				succAddList.Add ( tempInfo );
			}
			SelectQuestInfo.SpreadDropItemList = succAddList.ToArray ()  ;
		}
	}

	public static void quest_start_disposition_list(IDictionary dictionary)
	{
		// The map table is cleared even when no disposition list came, so a quest without maps
		// leaves it empty.
		SelectQuestInfo.MapParamList.Clear ();
		
		if(dictionary != null)
		{
			foreach( IDictionary dict in dictionary.Values )
			{
	
				QuestMapParamUnit questMapParam = new QuestMapParamUnit();
				questMapParam.MapId = getValue_int( dictionary : dict , key : "map_id" );
				questMapParam.MapEnemyInfoList = null;
				
				List<QuestMapParamUnit.MapEnemyInfo> infoList = new List<QuestMapParamUnit.MapEnemyInfo>();
				
				//ザコ敵
				int count = getValue_int ( dictionary : dict , key : "enemy_count" );
				for ( int i=1 ; i < count ; i++ )
				{
					QuestMapParamUnit.MapEnemyInfo enemyInfo = new QuestMapParamUnit.MapEnemyInfo ( );
					enemyInfo.EnemyMId = getValue_int ( dictionary : dict , key : "enemy_mid_"+i );
					enemyInfo.x = getValue_float ( dictionary : dict , key : "x_"+i );

					enemyInfo.y = getValue_float ( dictionary : dict , key : "y_"+i );
					enemyInfo.Type = QuestMapParamUnit.MapEnemyInfo.EnemyType.Type_Enemy;
					string tempDropType = getValue_string ( dictionary : dict , key : "drop_type_"+i);
					enemyInfo.DropItemType = Mirabex.Data.StrToDropItemType ( type:tempDropType );
					enemyInfo.DropItemParam = getValue_int ( dictionary : dict , key : "drop_param_"+i);
					infoList.Add( enemyInfo );
				}
				
				//ボス
				QuestMapParamUnit.MapEnemyInfo bossInfo = new QuestMapParamUnit.MapEnemyInfo ( );
				// Every map gets one boss-slot entry appended after its regular enemies, even when
				// is_boss is 0, in which case it is typed as a sub-boss.
				bossInfo.EnemyMId = getValue_int ( dictionary : dict , key : "boss_mid" );
				bossInfo.x = getValue_float ( dictionary : dict , key : "boss_x" );
				bossInfo.y = getValue_float ( dictionary : dict , key : "boss_y" );
				string	bossDropType = getValue_string ( dictionary : dict , key : "boss_drop_type"	);
				bossInfo.DropItemType = Mirabex.Data.StrToDropItemType ( type : bossDropType );
				bossInfo.DropItemParam = getValue_int ( dictionary : dict , key : "boss_drop_param"	);

				if (0 == getValue_int(dictionary : dict , key : "is_boss") )
				{
					bossInfo.Type = QuestMapParamUnit.MapEnemyInfo.EnemyType.Type_SubBoss;
				}
				else
				{
					bossInfo.Type = QuestMapParamUnit.MapEnemyInfo.EnemyType.Type_Boss;
					// Raid HP and rate values are read only for a real boss in a raid event quest;
					// other bosses keep the MapEnemyInfo defaults.
					if(SelectQuestInfo.IsRaidEventQuest)
					{
						bossInfo.Hp = getValue_int ( dictionary : dict , key : "boss_hp"	);
						bossInfo.HpRate = getValue_float ( dictionary : dict , key : "boss_hp_rate"	);
						bossInfo.AtkRate = getValue_float ( dictionary : dict , key : "boss_atk_rate"	);
					}
				
				}


				
				
				infoList.Add( bossInfo );
				questMapParam.MapEnemyInfoList = infoList.ToArray();
				
				// Maps are keyed by map_id.
				SelectQuestInfo.MapParamList.Add(key : questMapParam.MapId , value : questMapParam );
			}
		}
	}

	/// <summary>
	/// クエスト結果を解析
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	public static void quest_result(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		// Reset runs before any field is filled, so fields absent from this response keep whatever
		// Reset leaves.
		QuestResult.Reset();
		
		QuestResult.IsRaidLoss = getValue_bool ( dictionary : dictionary , key : "is_raid_loss" );
		
		//リザルト表示用データ
		QuestResult.Money   = getValue_int(dictionary, "money");           // 入手ゲームマネー
		QuestResult.Exp   = getValue_int(dictionary, "exp");               // 入手経験値
		QuestResult.PartsNumS    = getValue_int(dictionary, "get_parts_num_s");
		QuestResult.PartsNumM    = getValue_int(dictionary, "get_parts_num_m");
		QuestResult.PartsNumL    = getValue_int(dictionary, "get_parts_num_l");

		// Clear and speed rewards come back as default QuestResultRewardInfo objects when their
		// blocks are missing.
		QuestResult.RewardClear = quest_result_reward(dictionary: getValue_IDictionary(dictionary, "reward_clear"));
		QuestResult.RewardSpeed = quest_result_reward(dictionary: getValue_IDictionary(dictionary, "reward_speed"));

		IDictionary dictLuck = getValue_IDictionary(dictionary, "reward_luck");
		if(dictLuck != null)
		{
			// reward_luck is nested twice with numeric text keys, player index then slot, so an
			// entry at key 0 then key 1 fills RewardLuck[0][1]; both keys must parse as integers.
			foreach(string key1 in dictLuck.Keys)
			{
				IDictionary dictLuckPlayer = getValue_IDictionary(dictLuck, key1);
				if(dictLuckPlayer != null)
				{
					foreach(string key2 in dictLuckPlayer.Keys)
					{
						QuestResult.RewardLuck[int.Parse(key1)][int.Parse(key2)] = quest_result_reward(getValue_IDictionary(dictLuckPlayer, key2));
					}
				}
			}
		}
		
		{
			IDictionary dictCharacter = getValue_IDictionary(dictionary, "get_character_list");
			if(dictCharacter != null)
			{
				List<QuestResultGetCharacterInfo> tempList =  new List<QuestResultGetCharacterInfo>();
				foreach(IDictionary character_dic in dictCharacter.Values)
				{
					QuestResultGetCharacterInfo tempdata = new QuestResultGetCharacterInfo();
					tempdata.UserIndex = getValue_int(character_dic,"luck_player");
					tempdata.CharacterMId = getValue_int(character_dic,"mid");
					// is_new equal to 1 marks a first acquisition.
					tempdata.IsNew = getValue_int(character_dic,"is_new") == 1;
					tempList.Add(tempdata);
				}
				QuestResult.GetCharacterInfoList = tempList.ToArray()  ;
			}
		}
		
		{
			IDictionary dictParts = getValue_IDictionary(dictionary, "get_parts_list");
			if(dictParts != null)
			{
				List<QuestResultGetPartsInfo> tempList =  new List<QuestResultGetPartsInfo>();
				foreach(IDictionary part_dic in dictParts.Values)
				{
					// Drops of the same part are merged: the list is searched for an entry with
					// the same mid, whose Count is raised instead of a new entry being added. Mids
					// 4, 4 and 7 give two entries, part 4 with Count raised twice and part 7 once,
					// each holding the UserIndex of the last drop read for it.
					QuestResultGetPartsInfo tempdata = null;
					PartsId	tempId = (PartsId)getValue_int(part_dic,"mid");
					bool	isNotSame = true;
					foreach ( QuestResultGetPartsInfo info in tempList )
					{
						if(info.id == tempId)
						{
							tempdata = info;
							isNotSame = false;
							break;
						}
					}
					if(null == tempdata)
					{
						tempdata = new QuestResultGetPartsInfo();
					}
					tempdata.UserIndex	 = getValue_int(part_dic,"luck_player");
					tempdata.id = tempId;
					tempdata.Count ++ ;
					if(isNotSame)
					{
						tempList.Add(tempdata);
					}
				}
				QuestResult.GetPartsInfoList = tempList.ToArray()  ;
			}
		}
	}
	/// <summary>
	/// Maps the reward's type text to a reward kind; a null block or an unknown type returns the
	/// object with its default Type and Id.
	/// </summary>
	public static QuestResultRewardInfo quest_result_reward(IDictionary dictionary)
	{
		QuestResultRewardInfo result_reward = new QuestResultRewardInfo ( );
		
		if(dictionary == null) return result_reward;
		
		switch(getValue_string(dictionary, "type"))
		{
		case "money":
			result_reward.Type = QuestResultRewardInfo.nRewardType.nMoney;
			result_reward.Id = getValue_int(dictionary, "mid");
			break;
		case "parts":
			result_reward.Type = QuestResultRewardInfo.nRewardType.nParts;
			result_reward.Id = getValue_int(dictionary, "mid");
			break;
		case "character":
			result_reward.Type = QuestResultRewardInfo.nRewardType.nCharacter;
			result_reward.Id = getValue_int(dictionary, "mid");
			break;
		}
		return result_reward;
	}

	/// <summary>
	/// クエスト継続を解析
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	public static void quest_continue(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		// Reset runs before the result code is stored.
		QuestContinue.Reset();

		QuestContinue.Result = (Mirabex.QuestContinue.QuestContinueResult)getValue_int(dictionary, "result");
	}

	/// <summary>
	/// プレゼントボックス一覧を解析
	/// </summary>
	public static void presentbox(IDictionary dictionary)
	{
		// Cleared first, so a null block or a missing list leaves no presents.
		PresentBox.PresentList = null;
		
		if(dictionary != null)
		{
			IDictionary Presentlist = getValue_IDictionary(dictionary, "list");
			if(Presentlist != null)
			{
				List<Present> PresentArray = new List<Present>();
				// Listの中身を見る処理
				foreach( IDictionary dict in Presentlist.Values )
				{
					if( dict != null )
					{
						// 項目の追加
						Present present = new Present();
						present.PresentId         = getValue_int(dict, "id");
						present.PresentTitle      = getValue_string(dict, "subject");
						present.PresentText       = getValue_string(dict, "body");
						present.Status            = (Present.PresentStatus)getValue_int(dict, "status");
						// reciveDate must parse as a date.
						present.ReciveDate        = DateTime.Parse(getValue_string(dict, "reciveDate"));
						present.IsNew = false;
						
						// Only unreceived presents are flagged new.
						if ( present.Status == Present.PresentStatus.Unrecive )
							present.IsNew = true ;

						PresentArray.Add( present );
					}
				}
				PresentBox.PresentList = PresentArray.ToArray();
			}
		}
	}

	/// <summary>
	/// 隣人一覧を解析
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	public static void friendlistinfo(IDictionary dictionary)
	{
		if(dictionary != null)
		{
			UserFriendList.Status = (Mirabex.UserFriendList.FriendListStatus)getValue_int(dictionary: dictionary, key: "status");
			// Each list is set to null before being read, so a missing list clears the earlier
			// one.
			UserFriendList.FriendList = null;
			IDictionary friendlist = getValue_IDictionary(dictionary: dictionary, key: "friendlist");
			if(friendlist != null)
			{
				UserFriendList.FriendList = newFriendList(dictionary: friendlist);
			}
			UserFriendList.ReciveList = null;
			IDictionary reciveList = getValue_IDictionary(dictionary: dictionary, key: "reciveList");
			if(reciveList != null)
			{
				UserFriendList.ReciveList = newFriendList(dictionary: reciveList);
			}
		}
	}

	/// <summary>
	/// Used for friend lists, received requests and raid helpers; it returns null only for a null
	/// dictionary, and an empty one gives an empty array.
	/// </summary>
	private static Friend[] newFriendList(IDictionary dictionary)
	{
		if(dictionary != null)
		{
			List<Friend> ParamList = new List<Friend>();
			foreach( IDictionary dict in dictionary.Values )
			{
				Friend item = new Friend();
				// is_favorite and is_new default to false when absent.
				item.IsFavorite = getValue_bool(dictionary: dict, key: "is_favorite", default_param: false);
				item.IsNew = getValue_bool(dictionary: dict, key: "is_new", default_param: false);
				item.FriendPlayerStatus = newFriendPlayerStatus(dictionary: dict);
				ParamList.Add( item );
			}
			return ParamList.ToArray();
		}
		return null;
	}
	/// <summary>
	/// Player fields and the leader character are read from the same flat dictionary; updateDate
	/// must parse as a date.
	/// </summary>
	private static FriendPlayerStatus newFriendPlayerStatus(IDictionary dictionary)
	{
		if(dictionary != null)
		{
			FriendPlayerStatus result = new FriendPlayerStatus();
			result.UserID = getValue_string(dictionary, "userId");
			result.UserName = getValue_string(dictionary, "name");
			result.updateDate = DateTime.Parse(getValue_string(dictionary, "updateDate"));
			result.Rank = getValue_int(dictionary, "rank");
			result.Character = newSlotCharacter(dictionary);
			return result;
		}
		return null;
	}
	/// <summary>
	/// Returns null for a null dictionary, so a missing nested object gives a null Character to the
	/// caller.
	/// </summary>
	private static Character newSlotCharacter(IDictionary dictionary)
	{
		Character character = new Character();
		if(dictionary != null)
		{
			character.CharaId = getValue_int(dictionary, "chara_mid");
			
			character.HitPoint = getValue_int(dictionary, "hp");
			character.AttackPoint = getValue_int(dictionary, "atk");
			// Speed and its bonus are floats; the other stats are ints.
			character.SpeedPoint = getValue_float(dictionary, "speed");
			character.LuckPoint = getValue_int(dictionary, "luck");

			character.HitPointBonusPoint = getValue_int(dictionary, "hp_bonus");
			character.AttackBonusPoint = getValue_int(dictionary, "atk_bonus");
			character.SpeedBonusPoint = getValue_float(dictionary, "speed_bonus");
			character.LuckBonusPoint = getValue_int(dictionary, "luck_bonus");
			
			character.Level = getValue_int(dictionary, "level");
			return character;
		}
		return null;
	}

	/// <summary>
	/// 錬金結果を解析
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	public static void compose(IDictionary dictionary)
	{
		if(dictionary != null)
		{
			// Result 1 means success and fills the outcome flags; any other value stores the error
			// text and leaves the flags from the previous compose as they were.
			ComposeInfo.Result = getValue_int(dictionary, "result");
			
			if(ComposeInfo.Result == 1)
			{
				ComposeInfo.IsSuccess = getValue_int(dictionary, "is_success");
				ComposeInfo.IsLevelup = getValue_int(dictionary, "is_levelup");
				ComposeInfo.IsMaxLevel = getValue_int(dictionary, "is_max_level");
				ComposeInfo.IsBonusMaxHp = getValue_int(dictionary, "is_bonus_max_hp");
				ComposeInfo.IsBonusMaxAtk = getValue_int(dictionary, "is_bonus_max_atk");
				ComposeInfo.IsBonusMaxSpeed = getValue_int(dictionary, "is_bonus_max_speed");
				ComposeInfo.IsBonusMaxLuck = getValue_int(dictionary, "is_bonus_max_luck");
			}
			else
			{
				ComposeInfo.ErrorMessage = getValue_string(dictionary, "error");
			}
		}
	}

	/// <summary>
	/// 進化結果を解析
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	public static void evolve(IDictionary dictionary)
	{
		if(dictionary != null)
		{
			EvolveInfo.Result = getValue_int(dictionary, "result");
			
			// On result 1 the error text is emptied; otherwise it takes the error field.
			if(EvolveInfo.Result == 1)
			{
				EvolveInfo.ErrorMessage = string.Empty;
			}
			else
			{
				EvolveInfo.ErrorMessage = getValue_string(dictionary, "error");
			}
		}
	}

	public static void itemList(IDictionary dictionary)
	{
		if(dictionary != null)
		{
			UserStatus.OrbFreebie = getValue_int(dictionary, "orb_f", 0);
			UserStatus.OrbPaid    = getValue_int(dictionary, "orb_p", 0);
			UserStatus.GameMoney  = getValue_int(dictionary, "money", 0);
			// A new 14-slot array is built every time; slot i holds PartsId i + 1 with its count
			// read from a fixed key, so slot 3 is PartsId 4 from p041. Missing counts are 0.
			UserStatus.PartsItemList = new User.PartsItem[14];
			
			UserStatus.PartsItemList[0] = new User.PartsItem((PartsId)1 , getValue_int(dictionary, "p010", 0));
			UserStatus.PartsItemList[1] = new User.PartsItem((PartsId)2 , getValue_int(dictionary, "p020", 0));
			UserStatus.PartsItemList[2] = new User.PartsItem((PartsId)3 , getValue_int(dictionary, "p030", 0));
			UserStatus.PartsItemList[3] = new User.PartsItem((PartsId)4 , getValue_int(dictionary, "p041", 0));
			UserStatus.PartsItemList[4] = new User.PartsItem((PartsId)5 , getValue_int(dictionary, "p042", 0));
			UserStatus.PartsItemList[5] = new User.PartsItem((PartsId)6 , getValue_int(dictionary, "p043", 0));
			UserStatus.PartsItemList[6] = new User.PartsItem((PartsId)7 , getValue_int(dictionary, "p044", 0));
			UserStatus.PartsItemList[7] = new User.PartsItem((PartsId)8 , getValue_int(dictionary, "p045", 0));
			UserStatus.PartsItemList[8] = new User.PartsItem((PartsId)9 , getValue_int(dictionary, "p051", 0));
			UserStatus.PartsItemList[9] = new User.PartsItem((PartsId)10 , getValue_int(dictionary, "p052", 0));
			UserStatus.PartsItemList[10] = new User.PartsItem((PartsId)11 , getValue_int(dictionary, "p053", 0));
			UserStatus.PartsItemList[11] = new User.PartsItem((PartsId)12 , getValue_int(dictionary, "p054", 0));
			UserStatus.PartsItemList[12] = new User.PartsItem((PartsId)13 , getValue_int(dictionary, "p055", 0));
			UserStatus.PartsItemList[13] = new User.PartsItem((PartsId)14 , getValue_int(dictionary, "p060", 0));
			
			UserStatus.GachaPoint = getValue_int(dictionary, "f_point", 0);
		}
	}

	public static void collectiontable(IDictionary dictionary)
	{
		if(dictionary != null)
		{
			// Only a present list replaces the collection data; without it the earlier collection
			// stays.
			IDictionary dict_list = getValue_IDictionary(dictionary, "list");
			if(dict_list != null)
			{
				// Dictionaryの中身を見る処理
				CharacterCollection.DataList.Clear();
				CharacterCollection.CharacterList = null;
				List<Character> characterList = new List<Character>();
				foreach( IDictionary dict in dict_list.Values )
				{
					CharacterCollectionUnit unit = new CharacterCollectionUnit();
					unit.CharaId = (CharaId)getValue_int(dict, "chara_mid");

					unit.Status  = (Mirabex.CharacterCollection.nStatus)getValue_int(dict, "collect_status");
					CharacterCollection.DataList.Add(key : unit.CharaId, value : unit);
					
					// MakeCollectionData may return null, in which case the character is still
					// recorded in DataList but left out of CharacterList.
					Character item = Character.MakeCollectionData ( CharaId : unit.CharaId );
					if ( item != null )
						characterList.Add( item );
				}
				CharacterCollection.CharacterList = characterList.ToArray ( );
			}
		}
	}

	public static void partsevolve(IDictionary dictionary)
	{
		if(dictionary != null)
		{
		}
	}
	

	
	public static void missiontable(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		IDictionary dict_list = getValue_IDictionary(dictionary, "list");
		// The mission list is replaced only when the block carries a list.
		if(dict_list != null)
		{
			// The records
			MissionList.List = null;
			
			List<Mission> Work = new List<Mission>();
			foreach( IDictionary dict in dict_list.Values )
			{
				Mission item = new Mission();
				item.Id            = (MissionId)getValue_int(dict, "mission_id");
				item.MissionName   = getValue_string(dict, "name");
				item.MissionText   = getValue_string(dict, "comment");
				item.Status        = (Mission.MissionStatus)getValue_int(dict, "mission_status");
				item.Type          = (Mission.MissionType)getValue_int(dict, "mission_type");
				item.QuestId       = getValue_string(dict, "quest_id");
				// Each mission carries one reward item with a type text, an id and a count.
				item.Item          = new Item();
				item.Item.Type     = getValue_string(dict, "reward_type");
				item.Item.ItemId   = getValue_int(dict, "reward_id");
				item.Item.ItemNum  = getValue_int(dict, "reward_num");
				
				Work.Add( item );
			}
			MissionList.List = Work.ToArray();
		}
	}

	public static void gacha_schedule(IDictionary dictionary)
	{
		if(dictionary == null) return;

		IDictionary dict_list = getValue_IDictionary(dictionary, "list");
		// The schedule table is rebuilt only when a list is present; otherwise the earlier
		// schedules stay.
		if(dict_list != null)
		{
			// The records
			GachaInfo.GachaScheduleList.Clear();
			
			foreach( IDictionary dict in dict_list.Values )
			{
				GachaSchedule data = new GachaSchedule();
				data.Id      = getValue_int(dict, "id");
				data.BannerNameList = null;
				List<string> tempBannelNameList = new List<string> ( );
				// Up to three banner names are gathered, skipping empty ones: bannerName1 x, an
				// empty bannerName2 and bannerName3 y give {x, y}, and three empty names leave
				// BannerNameList null.
				for(int i = 1; i <= 3; i++)
				{
					string bannerName = getValue_string(dict, "bannerName" + i);
					if (0 < bannerName.Length )
						tempBannelNameList.Add ( bannerName ) ;
				}
				if(0 < tempBannelNameList.Count)
					data.BannerNameList = tempBannelNameList.ToArray ( ) ;
					
				// Both startDate and endDate must parse as dates.
				data.StartDate = DateTime.Parse(getValue_string(dict, "startDate"));
				data.EndDate   = DateTime.Parse(getValue_string(dict, "endDate"));
				// Schedules are keyed by id.
				GachaInfo.GachaScheduleList.Add(key : data.Id, value : data);
			}
		}
	}
	
	
	//ガチャカウントダウンスケージュール
	public static void gacha_countdown_schedule(IDictionary dictionary)
	{
		
		if(dictionary == null) return;

		IDictionary dict_list = getValue_IDictionary(dictionary, "list");
		if(dict_list != null)
		{
			// The records
			GachaInfo.GachaCountDownScheduleList.Clear();
			
			foreach( IDictionary dict in dict_list.Values )
			{
				// Same banner and date handling as gacha_schedule, with the countdown character,
				// percent, total and message added.
				GachaCountDownSchedule data = new GachaCountDownSchedule();
				data.Id      = getValue_int(dict, "id");
				data.charaId = getValue_int(dict, "charId");
				data.percent = getValue_int(dict, "percent");
				data.totalNumber = getValue_int(dict, "totalNumber");
				data.textMessage = getValue_string(dict, "textMessage");
				data.BannerNameList = null;
				List<string> tempBannelNameList = new List<string> ( );
				
				for(int i = 1; i <= 3; i++)
				{
					string bannerName = getValue_string(dict, "bannerName" + i);
					if (0 < bannerName.Length )
						tempBannelNameList.Add ( bannerName ) ;
				}
				if(0 < tempBannelNameList.Count)
					data.BannerNameList = tempBannelNameList.ToArray ( ) ;
					
				data.StartDate = DateTime.Parse(getValue_string(dict, "startDate"));
				data.EndDate   = DateTime.Parse(getValue_string(dict, "endDate"));
				GachaInfo.GachaCountDownScheduleList.Add(key : data.Id, value : data);
			}
		}
	}


	//カウントダウンガチャ新カウント数nan回目
	public static void gacha_countdown_discharge(IDictionary dictionary)
	{
		
		if(dictionary == null) return;

		// A missing discharge value stores 0.
		GachaInfo.CountDownGachaDischarge = getValue_int(dictionary, "discharge");
	}
	
    /// <summary>
    /// ガチャ実行結果、を解析
    /// </summary>
    /// <param name="dictionary">解析用辞書データ</param>
    public static void gacha_info(IDictionary dictionary)
    {
        if (dictionary == null) return;

		// The earlier gacha result is dropped before the status is checked; only status 1 builds a
		// new list, and any other status leaves it null.
		int statusResult = getValue_int(dictionary, "status");
				
		GachaInfo.GachaResultList = null;
		if(statusResult == 1)
		{
			IDictionary dictGetCharaInfo = getValue_IDictionary(dictionary, "characters");
			List<GachaResult> tempList = new List<GachaResult>();
			
			foreach(IDictionary dictInfo in dictGetCharaInfo.Values)
			{
				var gachaResult = new GachaResult();
				IDictionary dictCharaInfo = getValue_IDictionary(dictInfo, "character");
				//キャラ情報
				Character character = newSlotCharacter(dictionary : dictCharaInfo);
				gachaResult.GetCharacter = character;
				
				//初入手
				var value = getValue_int(dictInfo, "is_new");
				// Any positive is_new marks a first acquisition for the collection.
				var isNewCollection = (0 < value ? true : false);
				gachaResult.IsNewCollection = isNewCollection;
				
				tempList.Add( gachaResult );
			}
			GachaInfo.GachaResultList = tempList.ToArray();
		}
	}

	/// <summary>
	/// 検索したユーザー情報を解析
	/// </summary>
	public static void search_friend(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		Mirabex.Data.SearchFriendStatu = (nSearchFriendStatu)getValue_int(dictionary, "status");
		
		// SearchFriend is reset here and set again only for a successful search that includes
		// leader_info.
		Mirabex.Data.SearchFriend = null;
		if(Mirabex.Data.SearchFriendStatu == nSearchFriendStatu.success)
		{
			IDictionary dictPlayer = getValue_IDictionary(dictionary, "leader_info");
			if(dictPlayer != null)
			{
                Mirabex.Data.SearchFriend = new Friend();
				Mirabex.Data.SearchFriend.FriendPlayerStatus = newFriendPlayerStatus(dictionary: dictPlayer);
			}
		}
	}

	#endregion	//ゲーム情報系

	#region Raid
	public static void raid_ranking(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		// Block 1 holds the top ranking and block 2 the ranking around the player; each list is
		// replaced only when its block is present.
		IDictionary dict_list = getValue_IDictionary(dictionary, "1");
		if(dict_list != null)
		{
			DataRaidEventInfo.TopRankingList = null;
		
			List<RaidRankingInfo>	tempInfo	= new List<RaidRankingInfo> ( );

			foreach( IDictionary dictSub in dict_list.Values )
			{
				RaidRankingInfo tempInfoSub	= new RaidRankingInfo ( );
				tempInfoSub.Rank		= getValue_int		( dictionary : dictSub , key : "rank" );
				tempInfoSub.Score		= getValue_int		( dictionary : dictSub , key : "score" );
				tempInfoSub.UserID		= getValue_string	( dictionary : dictSub , key : "userId" );
				IDictionary dictUser = getValue_IDictionary(dictionary : dictSub , key: "userInfo");
				// Name and user rank come from nested userInfo and the leader character id from
				// leaderInfo; missing nested objects give an empty name and 0 values.
				tempInfoSub.UserName	= getValue_string	( dictionary : dictUser , key : "name" );
				tempInfoSub.UserRank	= getValue_int		( dictionary : dictUser , key : "rank" );
				IDictionary dictCharacter = getValue_IDictionary(dictionary : dictSub , key: "leaderInfo");
				tempInfoSub.CharaId		= (CharaId)getValue_int		( dictionary : dictCharacter , key : "chara_mid" );
				tempInfo.Add ( tempInfoSub );
			}
			DataRaidEventInfo.TopRankingList = tempInfo.ToArray ( );
		}


		dict_list = getValue_IDictionary(dictionary, "2");
		if(dict_list != null)
		{
			DataRaidEventInfo.MyRankingList = null;
		
			List<RaidRankingInfo>	tempInfo	= new List<RaidRankingInfo> ( );

			foreach( IDictionary dictSub in dict_list.Values )
			{
				RaidRankingInfo tempInfoSub	= new RaidRankingInfo ( );
				tempInfoSub.Rank		= getValue_int		( dictionary : dictSub , key : "rank" );
				tempInfoSub.Score		= getValue_int		( dictionary : dictSub , key : "score" );
				tempInfoSub.UserID		= getValue_string	( dictionary : dictSub , key : "userId" );
				IDictionary dictUser = getValue_IDictionary(dictionary : dictSub , key: "userInfo");
				tempInfoSub.UserName	= getValue_string	( dictionary : dictUser , key : "name" );
				tempInfoSub.UserRank	= getValue_int		( dictionary : dictUser , key : "rank" );
				IDictionary dictCharacter = getValue_IDictionary(dictionary : dictSub , key: "leaderInfo");
				tempInfoSub.CharaId		= (CharaId)getValue_int		( dictionary : dictCharacter , key : "chara_mid" );
				tempInfo.Add ( tempInfoSub );
				// The player's own row is found by comparing with UserStatus.UserId; if no row
				// matches, MyRankingInfo keeps its earlier value.
				if(tempInfoSub.UserID == UserStatus.UserId)
				{
					DataRaidEventInfo.MyRankingInfo = tempInfoSub;
				}
			}
			DataRaidEventInfo.MyRankingList = tempInfo.ToArray ( );
		}
	}
	public static void raid_history(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		IDictionary dict_list = getValue_IDictionary(dictionary, "list");
		if ( null != dict_list )
		{
			DataRaidHistory.RaidHistoryList = null;
		
			// Only the first history entry's raidId is checked: if a raid id was stored before
			// (above 0) and differs, the badge is switched on, and then the new id is stored. A
			// stored 15 and a first entry of 16 turn the badge on and store 16, while a stored 0
			// only stores the new id; the badge is never switched off here.
			bool	histDataFlag	= false;
			List<RaidHistory>	tempInfo	= new List<RaidHistory>();
			foreach( IDictionary dictSub in dict_list.Values )
			{
				RaidHistory tempInfoSub	= new RaidHistory ( );
				tempInfoSub.RaidBossName	= getValue_string	( dictionary : dictSub , key : "bossName" );
				tempInfoSub.RaidBossLevel	= getValue_int	( dictionary : dictSub , key : "bossLevel" );
				tempInfoSub.GetPoint		= getValue_int	( dictionary : dictSub , key : "getPoint" );
				tempInfoSub.PlayerId		= getValue_string		( dictionary : dictSub , key : "playerId" );
				tempInfoSub.PlayerName		= getValue_string		( dictionary : dictSub , key : "playerName" );
				tempInfoSub.isBeatDown		= getValue_bool	( dictionary : dictSub , key : "isBeatDown" );
				tempInfo.Add ( tempInfoSub );
				
				if ( false == histDataFlag )
				{
					// A missing raidId gives 0.
					int checkRaidId = getValue_int ( dictionary : dictSub , key : "raidId",0 );
					if ( ( 0 < DataRaidHistory.CheckRaidId ) && ( checkRaidId != DataRaidHistory.CheckRaidId   ) )
					{
						DataRaidHistory.IsBadgeEnable = true ;
					}
					DataRaidHistory.CheckRaidId = checkRaidId ;
					histDataFlag = true;
				}
			}
			DataRaidHistory.RaidHistoryList = tempInfo.ToArray();
		}
	}
	public static void raid_result(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		// Results arrive in three numbered sub-blocks, 1 for outcome and scores, 2 for the
		// player's rank and 3 for the helpers, each read only when present.
		IDictionary dictSub = getValue_IDictionary(dictionary, "1");
		
		if(dictSub != null)
		{
			DataRaidResult.IsWin				= getValue_bool	( dictionary : dictSub , key : "isWin" );
			DataRaidResult.IsHost					= getValue_bool	( dictionary : dictSub , key : "isHost" );
			DataRaidResult.RaidScore				= getValue_int	( dictionary : dictSub , key : "raidScore" );
			DataRaidResult.HostRaidScore				= getValue_int	( dictionary : dictSub , key : "hostRaidScore" );
			DataRaidResult.RaidScoreTotal				= getValue_int	( dictionary : dictSub , key : "raidScoreTotal" );
		}
		
		dictSub = getValue_IDictionary(dictionary, "2");
		
		if(dictSub != null)
		{
			DataRaidResult.RaidRanking				= getValue_int	( dictionary : dictSub , key : "rank" );
		}
		
		dictSub = getValue_IDictionary(dictionary, "3");
		
		if(dictSub != null)
		{
			
			// Helpers are parsed with the same builder as friend lists.
			DataRaidResult.HelperList = newFriendList(dictionary: dictSub);
		}
		
	}
	public static void my_raid_info(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		// Stored as null when the block's id is 0 or missing.
		DataRaidEventInfo.MyRaidInfo = MakeUserRaidInfo ( dictionary : dictionary );
	}
	public static void raid_help_list(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		IDictionary dict_list = getValue_IDictionary(dictionary, "list");
		// Without a list the help info is cleared to null before the badge logic below runs.
		if ( null == dict_list )
		{
			DataRaidEventInfo.HelpRaidInfo = null ;
		}
		if ( null != dict_list )
		{
			List<UserRaidInfo>	tempInfo	= new List<UserRaidInfo> ( );
			foreach( IDictionary dictSub in dict_list.Values )
			{

				if(dictSub == null)
				{
					continue;
				}
				UserRaidInfo tempInfoSub	= MakeUserRaidInfo ( dictionary : dictSub );
				tempInfo.Add ( tempInfoSub );
			}
			DataRaidEventInfo.HelpRaidInfo = tempInfo.ToArray ( );
		}
		// A CheckHelpRaidDate at or before the fixed timestamp in this comparison means no help
		// list has been checked yet. On that first check the badge turns on if any raid is flagged
		// new and the stored date rises to the newest createDate; with no list the badge is off
		// and the date is set one second past that timestamp, so the next call takes the other
		// branch.
		if(DataRaidEventInfo.CheckHelpRaidDate <= System.DateTime.Parse("2014-01-01 00:00:00"))
		{
			if(DataRaidEventInfo.HelpRaidInfo != null)
			{
				//最初の取得
				foreach ( UserRaidInfo raidInfo in DataRaidEventInfo.HelpRaidInfo )
				{
					if(true == raidInfo.IsNew)
					{
						DataRaidEventInfo.IsHelpBadgeEnable	= true ;
					}
					if(DataRaidEventInfo.CheckHelpRaidDate < raidInfo.createDate)
					{
						DataRaidEventInfo.CheckHelpRaidDate	= raidInfo.createDate;
					}
				}
			}
			else
			{
				DataRaidEventInfo.IsHelpBadgeEnable		= false ;
				DataRaidEventInfo.CheckHelpRaidDate		= System.DateTime.Parse("2014-01-01 00:00:01");
			}
		}
		else
		{
			// Later checks turn the badge on for any raid created after the stored date and
			// advance the stored date to it, so each newer raid lights the badge once.
			if(DataRaidEventInfo.HelpRaidInfo != null)
			{
				foreach ( UserRaidInfo raidInfo in DataRaidEventInfo.HelpRaidInfo )
				{
					if(DataRaidEventInfo.CheckHelpRaidDate < raidInfo.createDate)
					{
						DataRaidEventInfo.IsHelpBadgeEnable		= true ;
						DataRaidEventInfo.CheckHelpRaidDate		= raidInfo.createDate;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// An id of 0 or a missing id returns null instead of an empty record; createDate and endDate
	/// must parse as dates.
	/// </summary>
	public static UserRaidInfo MakeUserRaidInfo(IDictionary dictionary)
	{
		int raidId			= getValue_int ( dictionary : dictionary , key : "id" );
		if(raidId == 0) return null;
		UserRaidInfo tempUserRaidInfo = new UserRaidInfo ( );
		tempUserRaidInfo.RaidId              = raidId ;
		tempUserRaidInfo.Level          = getValue_int ( dictionary : dictionary , key : "level" );
		tempUserRaidInfo.QuestId            = getValue_int ( dictionary : dictionary , key : "quest_mid" );
		tempUserRaidInfo.createDate         = System.DateTime.Parse ( getValue_string ( dictionary : dictionary , key : "createDate" ) );
		tempUserRaidInfo.EndDate            = System.DateTime.Parse ( getValue_string ( dictionary : dictionary , key : "endDate" ) );
		tempUserRaidInfo.HostUserId         = getValue_string ( dictionary : dictionary , key : "hostUserId"     );
		tempUserRaidInfo.HostUserName       = getValue_string ( dictionary : dictionary , key : "hostUserName"   );
		// Current HP is the sum of the five parts hp1 to hp5, so 100, 200 and three missing values
		// give 300.
		tempUserRaidInfo.HpNow = getValue_int ( dictionary : dictionary , key : "hp1"    )
			+ getValue_int ( dictionary : dictionary , key : "hp2"    )
			+ getValue_int ( dictionary : dictionary , key : "hp3"    )
			+ getValue_int ( dictionary : dictionary , key : "hp4"    )
			+ getValue_int ( dictionary : dictionary , key : "hp5"    );
		tempUserRaidInfo.HpMax              = getValue_int ( dictionary : dictionary , key : "hp_max"            );
		tempUserRaidInfo.Score              = getValue_int ( dictionary : dictionary , key : "score"            );
		tempUserRaidInfo.BossId             = (BossId)getValue_int ( dictionary : dictionary , key : "boss_id"           );
		// is_new defaults to true when absent.
		tempUserRaidInfo.IsNew              = getValue_bool ( dictionary : dictionary , key : "is_new" , true          );
		return tempUserRaidInfo;
	}

	#endregion	//Raid
	
    #region チュートリアル系

	/// <summary>
	/// チュートリアルパラメータを解析
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	public static void tutorial_param(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		// Starter choices go into slots 1 to 3 of SelectCharaIdList; slot 0 is not written here.
		DataTutorial.SelectCharaIdList[1] = getValue_int(dictionary, "startup_chara_mid_1");
		DataTutorial.SelectCharaIdList[2] = getValue_int(dictionary, "startup_chara_mid_2");
		DataTutorial.SelectCharaIdList[3] = getValue_int(dictionary, "startup_chara_mid_3");

		DataTutorial.Slot2_CharaId = getValue_int(dictionary, "startup_chara_mid_sub1");
		DataTutorial.Slot3_CharaId = getValue_int(dictionary, "startup_chara_mid_sub2");
		DataTutorial.Slot4_CharaId = getValue_int(dictionary, "startup_chara_mid_sub3");
		
		// The third sub character is also passed to the tutorial manager as its fourth character.
		TutorialManager.GetInstance().Chara4thId = (CharaId)DataTutorial.Slot4_CharaId;
		
	}

	#endregion	//チュートリアル系

	#region レイドリワーズ
	public static void raid_reward_list(IDictionary dictionary)
	{
		// Cleared before any check, so a missing block or list leaves no rewards.
		DataRaidRewardManager.DataRaidRewardList = null;
		if(dictionary == null) return;
		IDictionary dict_category_List = getValue_IDictionary(dictionary, "list");
		if(dict_category_List == null) return;
		List<DataRaidRewardCategory> tempList = new List<DataRaidRewardCategory> ( ) ;
		foreach ( IDictionary dictCat in dict_category_List.Values )
		{
			if(dictCat == null) continue;
			DataRaidRewardCategory tempDataRaidRewardCategory	= new DataRaidRewardCategory ( );
			tempDataRaidRewardCategory.CategoryName		= getValue_string ( dictionary : dictCat , key : "category_name" );
			tempDataRaidRewardCategory.DataRaidRewardList	= null;
			IDictionary dict_list = getValue_IDictionary(dictCat, "list");
			if(dict_list != null)
			{
				List<DataRaidReward> tempList2	= new List<DataRaidReward> ( ) ;
				foreach ( IDictionary dictSub in dict_list.Values )
				{
					if(dictSub == null) continue;
					DataRaidReward tempDataRaidReward	= new DataRaidReward ( );
					string itemType = getValue_string(dictionary : dictSub , key : "itemType");
					// Card rewards carry a numeric itemId and level, luck and count in param1 to
					// param3; other rewards carry a text itemId and only a count in param1.
					if ( itemType == "card")
					{
						tempDataRaidReward.RewardType	= DropItemType.character;
						tempDataRaidReward.RewardId		= getValue_int(dictionary : dictSub , key : "itemId");
						tempDataRaidReward.Level		= getValue_int(dictionary : dictSub , key : "param1");
						tempDataRaidReward.Luck		= getValue_int(dictionary : dictSub , key : "param2");
						tempDataRaidReward.Num		= getValue_int(dictionary : dictSub , key : "param3");
					}
					else
					{
						string itemId			= getValue_string(dictionary : dictSub , key : "itemId");
						// The text money marks currency; any other text is a parts_id resolved
						// through DataListStr, which master_patrsparam fills, and RewardId stays 0
						// when the lookup gives null.
						if(itemId == "money")
						{
							tempDataRaidReward.RewardType	= DropItemType.money;
						}
						else
						{
							tempDataRaidReward.RewardType	= DropItemType.parts;
							PartsParamUnit unit = Static.PartsParam.DataListStr[ key : itemId ];
							if(unit != null)
							{
								tempDataRaidReward.RewardId		= (int)unit.Id;
							}
						}
						tempDataRaidReward.Num		= getValue_int(dictionary : dictSub , key : "param1");
					}
					
					tempList2.Add ( tempDataRaidReward );
				}
				tempDataRaidRewardCategory.DataRaidRewardList = tempList2.ToArray ( ) ;
			}
			
			tempList.Add ( tempDataRaidRewardCategory );
		}
		DataRaidRewardManager.DataRaidRewardList = tempList.ToArray ( ) ;
	}

	#endregion	//レイドリワーズ
	
	#region First Meeting

	public static void first_meeting(IDictionary dictionary)
	{
		// Set to false first, so a missing block reads as no meeting.
		QuestResult.IsMeeting = false;
		if(dictionary == null) return;

		QuestResult.IsMeeting = getValue_bool(dictionary, "is_meeting");
	}

	#endregion	//First Meeting


	/// <summary>
	/// シリアルコード使用結果を解析
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	public static void use_serialcode(IDictionary dictionary)
	{
		// Set to false first, so a missing block reads as a failed code.
		SerialCodeResult.IsSuccess = false;
		if(dictionary == null) return;
		SerialCodeResult.IsSuccess = getValue_bool(dictionary, "result");
	}
	public static void auth_key(IDictionary dictionary)
	{
		if(dictionary == null) return;

		PlayerPreference.AuthKey = getValue_string(dictionary, "key");
	}
	
	public static void information(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		// A missing page_max gives 0; the notice list is dropped before the new one is read.
		DataInformation.PageMax = getValue_int(dictionary, "page_max");
		DataInformation.DataList = null;
		
		IDictionary dictList = getValue_IDictionary(dictionary, "list");
		if(dictList != null)
		{
			List<DataInformationUnit> list = new List<DataInformationUnit>();
			
			foreach( IDictionary dict in dictList.Values )
			{
				if(dict == null) continue;
				
				DataInformationUnit unit = new DataInformationUnit();
				unit.Subject = getValue_string(dict, "subject");
				unit.Body = getValue_string(dict, "body");
				unit.Parameter = getValue_string(dict, "param");
				
				string date_str = getValue_string(dict, "startDate");
				// startDate must parse as a date.
				unit.Date = System.DateTime.Parse(date_str);
				
				list.Add(unit);
			}
			DataInformation.DataList = list.ToArray();
		}
		// Reading the notices clears the update flag that info_ver sets; in analyseAll order
		// info_ver runs after this block, so a version change in the same response can set it
		// again.
		DataInformationVersion.is_update = false;
	}
	
	public static void takeover_issue(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		DataTakeoverInformation.Code = getValue_string(dictionary, "code");
		string date_str = getValue_string(dictionary, "limit_date");
		// A failed issue sends no limit_date: the date is kept and the empty code gives the error.
		if( date_str != string.Empty )
		{
			DataTakeoverInformation.LimitDate = System.DateTime.Parse(date_str);
		}

		if( DataTakeoverInformation.Code == string.Empty )
		{
			DataTakeoverInformation.Resut = Mirabex.DataTakeoverInformation.ResultType.error;
		}
		else
		{
			DataTakeoverInformation.Resut = Mirabex.DataTakeoverInformation.ResultType.ok;
		}
	}
	public static void takeover_check(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		// The result code is cast straight to ResultType, together with the account name and rank
		// to show.
		DataTakeoverInformation.Resut = (Mirabex.DataTakeoverInformation.ResultType)getValue_int(dictionary, "result");
		DataTakeoverInformation.Name = getValue_string(dictionary, "name");
		DataTakeoverInformation.Rank = getValue_int(dictionary, "rank");
	}
	public static void takeover_decide(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		DataTakeoverInformation.Resut = (Mirabex.DataTakeoverInformation.ResultType)getValue_int(dictionary, "result");
	}
	public static void version_info(IDictionary dictionary)
	{
		if ( dictionary == null )
			return ;
		
		// Client and ClientNew default to 0 when missing.
		DataVersionInformation.Client          = getValue_int(dictionary, "c",0);
		
		DataVersionInformation.ClientNew          = getValue_int(dictionary, "v",0);
		DataVersionInformation.Resource        = getValue_int(dictionary, "r3");

		string date_str = getValue_string(dictionary, "d");
		// LastConnectDate and MasterUpdateDate are assigned from d and m before IsNextDay and
		// CalcIsNewMasterData are called; both texts must parse as dates.
		DataVersionInformation.LastConnectDate    = System.DateTime.Parse(date_str);
		DataVersionInformation.Daily              = DataVersionInformation.IsNextDay();
		string MasterDateStr = getValue_string(dictionary, "m");
		DataVersionInformation.MasterUpdateDate   = System.DateTime.Parse(MasterDateStr);
		DataVersionInformation.IsNewMasterData    = DataVersionInformation.CalcIsNewMasterData();

	}
	
	public static void payment_log(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		// The log is dropped first, so a block without a list leaves no entries while the page
		// numbers are still updated.
		DataPaymentLogManager.DataList = null;
		IDictionary dictList = getValue_IDictionary(dictionary, "list");

		DataPaymentLogManager.PageNow = getValue_int(dictionary, "now");
		DataPaymentLogManager.PageMax = getValue_int(dictionary, "max");
		
		if(dictList != null)
		{
			List<DataPaymentLog> list = new List<DataPaymentLog>();
			
			foreach( IDictionary dict in dictList.Values )
			{
				DataPaymentLog unit = new DataPaymentLog();
				
				string date_str = getValue_string(dict, "date");
				unit.Date = System.DateTime.Parse(date_str);
				
				int shop_id = getValue_int(dict, "shop_id");
				// DataShopInfo.Get resolves the product from the list that shopparam fills; in
				// analyseAll order shopparam comes after this block, so it sees the list from an
				// earlier response.
				unit.ProductInfo = DataShopInfo.Get(shop_id);
				
				list.Add(unit);
			}
			DataPaymentLogManager.DataList = list.ToArray();
		}
	}

	public static void shopparam(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		
		// The product list is dropped first, so a block without a list leaves none.
		DataShopInfo.ProductInfoList = null;
		IDictionary dictList = getValue_IDictionary(dictionary, "list");
		
		if(dictList != null)
		{
			List<ProductInfo> list = new List<ProductInfo>();
			
			foreach( IDictionary dict in dictList.Values )
			{
				ProductInfo unit = new ProductInfo();
				unit.Id = getValue_int(dict, "id");
				unit.Name = getValue_string(dict, "name");
				unit.Num_f = getValue_int(dict, "num_free");
				unit.Num_p = getValue_int(dict, "num_pay");
				unit.Price = getValue_int(dict, "price");
				unit.ProductId = getValue_string(dict, "product_id");
				unit.ResultsPointId = getValue_int(dict, "results_point_id");
				
				list.Add(unit);
			}
			DataShopInfo.ProductInfoList = list.ToArray();
		}
	}

	public static void chatword(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		string Msg = getValue_string(dictionary, "str");
		UserStatus.ChatString = Msg;
	}


	public static void servermasterver(IDictionary dictionary)
	{
		if(dictionary == null) return;

		Static.ServerMasterVer.DataList.Clear();

		IDictionary dict_list = getValue_IDictionary(dictionary,"list");
		if(dict_list != null)
		{
			foreach( IDictionary dict in dict_list.Values )
			{
				string id    = getValue_string(dict, "key");
				int ver = getValue_int(dict, "ver");
				
				// Each master table key maps to its version number.
				Static.ServerMasterVer.DataList.Add(key : id ,value : ver);
			}
		}

	}
	/// <summary>
	/// ID変更一覧を解析
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	public static void getUserId(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		UserStatus.UserId         = getValue_string(dictionary, "userId");
		// A missing is_super gives 0.
		UserStatus.isSuper		  = getValue_int(dictionary, "is_super", 0);
	}


	public static void info_ver(IDictionary dictionary)
	{
		if(dictionary == null) return;	
				
		string tempver = getValue_string(dictionary, "ver");
		
 		// The first version received is stored without raising the update flag; after that a
 		// different version sets is_update and an unchanged one leaves it as it was, so a stored 3
 		// followed by 4 sets it.
 		if(DataInformationVersion.ver == string.Empty) 
 		{
 		}
 		else if(DataInformationVersion.ver != tempver) 
		{
 			DataInformationVersion.is_update = true;
 		}

		DataInformationVersion.ver = tempver ;		
	}
	
	
	/// <summary>
	/// おまけガチャ情報のパース
	/// </summary>
	/// <param name="dictionary">解析用辞書データ</param>
	/// 
	public static void omakegacha(IDictionary dictionary)
	{
		if(dictionary == null) return;
		
		// is_exist accepts a boolean or a number and defaults to false; missing popup texts become
		// string.Empty.
		bool isExist = getValue_bool ( dictionary : dictionary , key : "is_exist");
		string title = getValue_string(dictionary, "popup_title");
		string text = getValue_string(dictionary, "popup_text");
		string image = getValue_string(dictionary, "popup_image");
		
		Mirabex.Data.GachaInfo.OmakeIsExist	= isExist ;
		Mirabex.Data.GachaInfo.OmakePopupTitle	= title ;
		Mirabex.Data.GachaInfo.OmakePopupText	= text ;
		Mirabex.Data.GachaInfo.OmakePopupImage	= image ;
	}

#endregion	//Analyser

}
