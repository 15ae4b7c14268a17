namespace Mirabex
{
	/// <summary>
	/// クエスト集計の結果 (quest_result, first_meeting)
	/// </summary>
	public class QuestResult
	{
		/// <summary>
		/// ラック報酬の添字はプレイヤー 1～4、報酬枠 1 から。0 も受け付ける
		/// </summary>
		private const int LUCK_PLAYER_MAX = 4;
		private const int LUCK_REWARD_MAX = 4;

		public QuestResult()
		{
			Reset();
		}

		public bool IsRaidLoss { get; set; }

		public int Money { get; set; }
		public int Exp { get; set; }
		public int PartsNumS { get; set; }
		public int PartsNumM { get; set; }
		public int PartsNumL { get; set; }

		// クリア報酬・スピード報酬
		public QuestResultRewardInfo RewardClear { get; set; }
		public QuestResultRewardInfo RewardSpeed { get; set; }

		/// <summary>
		/// [プレイヤー][報酬枠]. Every slot holds an info, so an unsent one reads as no reward.
		/// </summary>
		public QuestResultRewardInfo[][] RewardLuck { get; set; }

		/// <summary>
		/// null when the answer holds no list
		/// </summary>
		public QuestResultGetCharacterInfo[] GetCharacterInfoList { get; set; }
		public QuestResultGetPartsInfo[] GetPartsInfoList { get; set; }

		/// <summary>
		/// 初めて会ったプレイヤーがいたか
		/// </summary>
		public bool IsMeeting { get; set; }

		public void Reset()
		{
			IsRaidLoss = false;
			Money = 0;
			Exp = 0;
			PartsNumS = 0;
			PartsNumM = 0;
			PartsNumL = 0;
			RewardClear = new QuestResultRewardInfo();
			RewardSpeed = new QuestResultRewardInfo();
			RewardLuck = new QuestResultRewardInfo[LUCK_PLAYER_MAX + 1][];
			for (int i = 0; i < RewardLuck.Length; i++) {
				RewardLuck[i] = new QuestResultRewardInfo[LUCK_REWARD_MAX + 1];
				for (int j = 0; j < RewardLuck[i].Length; j++) {
					RewardLuck[i][j] = new QuestResultRewardInfo();
				}
			}
			GetCharacterInfoList = null;
			GetPartsInfoList = null;
			IsMeeting = false;
		}

		/// <summary>
		/// プレイヤー番号と報酬枠のラック報酬
		/// </summary>
		public QuestResultRewardInfo GetLuckRewardInfo(int playerNum, int rewardNum)
		{
			return RewardLuck[playerNum][rewardNum];
		}
	}
}
