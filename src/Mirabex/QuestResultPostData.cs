/*
 * Gathers what a player gains in one quest for the quest result request. Reset zeroes every field
 * and empties both lists, AddDropItem adds each pickup as it happens, and SetFriendChara stores
 * the party's characters as plain ints.
 */
using System;
using System.Collections.Generic;

namespace Mirabex
{
	/// <summary>
	/// クエスト集計でサーバーに送る内容. Reset at quest start, filled during the battle, sent by
	/// NetworkManager.SetParam_QuestResult.
	/// </summary>
	public class QuestResultPostData
	{
		public QuestResultPostData()
		{
			// Both lists are made only here. Reset clears them but never creates them, so they
			// must exist before Reset runs.
			PartsItemTypeList = new List<PartsId>();
			CharaIdList = new List<CharaId>();
			Reset();
		}

		// クエスト開始時刻(UNIX 秒). マルチではホストのドロップシード
		public int quest_start_timestamp;
		public string host_userId;

		public int boss_turn;
		public int player_luck_1;
		public int player_luck_2;
		public int player_luck_3;
		public int player_luck_4;

		// 拾ったお金の合計
		public int money;
		public int parts_s;
		public int parts_m;
		public int parts_l;

		// 拾ったパーツとキャラ、拾った数だけ並ぶ
		public List<PartsId> PartsItemTypeList;
		public List<CharaId> CharaIdList;

		public int friend_chara_mid_1;
		public int friend_chara_mid_2;
		public int friend_chara_mid_3;
		public int friend_chara_mid_4;

		public bool is_raid_loss;

		public void Reset()
		{
			quest_start_timestamp = 0;
			host_userId = string.Empty;
			boss_turn = 0;
			player_luck_1 = 0;
			player_luck_2 = 0;
			player_luck_3 = 0;
			player_luck_4 = 0;
			money = 0;
			parts_s = 0;
			parts_m = 0;
			parts_l = 0;
			PartsItemTypeList.Clear();
			CharaIdList.Clear();
			friend_chara_mid_1 = 0;
			friend_chara_mid_2 = 0;
			friend_chara_mid_3 = 0;
			friend_chara_mid_4 = 0;
			is_raid_loss = false;
		}

		/// <summary>
		/// 今の時刻を UNIX 秒で
		/// </summary>
		public int Create_quest_start_timestamp()
		{
			// TotalSeconds is a double, and the cast cuts off the fraction, so 90.7 seconds after
			// the epoch gives 90.
			return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}

		/// <summary>
		/// 拾ったものを足す. money adds its amount, parts and character their id; non is no drop.
		/// </summary>
		public void AddDropItem(DropItemType type, int param)
		{
			// A type with no case, such as non, changes nothing. Money drops of 50 and 30 leave
			// money at 80. Each part or character drop adds one entry, so picking up the same id
			// twice gives two entries.
			switch (type) {
			case DropItemType.money:
				money += param;
				break;
			case DropItemType.parts:
				PartsItemTypeList.Add((PartsId)param);
				break;
			case DropItemType.character:
				CharaIdList.Add((CharaId)param);
				break;
			}
		}

		/// <summary>
		/// マルチで一緒に戦ったプレイヤーのキャラ
		/// </summary>
		public void SetFriendChara(CharaId chara1, CharaId chara2, CharaId chara3, CharaId chara4)
		{
			friend_chara_mid_1 = (int)chara1;
			friend_chara_mid_2 = (int)chara2;
			friend_chara_mid_3 = (int)chara3;
			friend_chara_mid_4 = (int)chara4;
		}
	}
}
