using System.Collections.Generic;

namespace Mirabex
{
	/// <summary>
	/// クエスト開始時にサーバーから受け取るマップ配置と分散ドロップ
	/// </summary>
	public class SelectQuestInfo
	{
		public SelectQuestInfo()
		{
			MapParamList = new Dictionary<int, QuestMapParamUnit>();
			SpreadDropItemList = null;
		}

		public bool IsError { get; set; }

		public bool IsRaidEventQuest { get; set; }

		/// <summary>
		/// map_id (1 から) ごとのマップ
		/// </summary>
		public Dictionary<int, QuestMapParamUnit> MapParamList { get; set; }

		public SpreadDropItemInfo[] SpreadDropItemList { get; set; }

		public int GetMapCount()
		{
			return MapParamList.Count;
		}

		/// <summary>
		/// Callers pass map ids from 1; an id the quest lacks gives null.
		/// </summary>
		public QuestMapParamUnit getMapParamUnit(int mapId)
		{
			QuestMapParamUnit unit;
			MapParamList.TryGetValue(mapId, out unit);
			return unit;
		}
	}
}
