/// <summary>
/// クエストのマップ一枚分の敵配置 (quest_start の disposition_list)
/// </summary>
public class QuestMapParamUnit
{
	public QuestMapParamUnit()
	{
	}

	public int MapId { get; set; }

	/// <summary>
	/// 雑魚が先、最後がボス(またはサブボス)
	/// </summary>
	public MapEnemyInfo[] MapEnemyInfoList { get; set; }

	public class MapEnemyInfo
	{
		public enum EnemyType
		{
			Type_Enemy,
			Type_SubBoss,
			Type_Boss,
		}

		public MapEnemyInfo()
		{
			Type = EnemyType.Type_Enemy;
			DropItemType = DropItemType.non;
		}

		public EnemyType Type { get; set; }

		/// <summary>
		/// 0 is an empty slot, -1 a boss shield
		/// </summary>
		public int EnemyMId { get; set; }

		public float x { get; set; }
		public float y { get; set; }

		public DropItemType DropItemType { get; set; }
		public int DropItemParam { get; set; }

		// レイドボスだけが持つ値
		public int Hp { get; set; }
		public float HpRate { get; set; }
		public float AtkRate { get; set; }
	}
}
