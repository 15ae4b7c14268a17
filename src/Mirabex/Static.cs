/*
 * Gathers every master table in one object. The constructor builds an empty instance of each
 * table, so each property is non-null from the start, and a loader can fill a table in place or
 * swap it out. The three rarity lookups build an id from the rarity's number and read it from
 * ServerSystemParam. They fall back to a fixed default when the server did not send that id. A
 * sent value that is not an integer makes int.Parse throw.
 */
namespace Mirabex
{
	/// <summary>
	/// マスターデータ置き場。Data.Static がひとつだけ持ち、NetworkTaskAnalyser.master_* が表ごとに詰め直す
	/// </summary>
	public class Static
	{
		public Static()
		{
			SystemParam = new SystemParam();
			ServerSystemParam = new ServerSystemParam();
			ServerMasterVer = new ServerMasterVer();
			UserParam = new UserParam();
			AbilityParam = new AbilityParam();
			FriendshipComboParamList = new FriendshipComboParamList();
			CharacterParamList = new CharacterParamList();
			EnemyParamList = new EnemyParamList();
			BossParamList = new BossParamList();
			ItemParam = new ItemParam();
			PartsParam = new PartsParam();
			QuestChapterParam = new QuestChapterParam();
			QuestParam = new QuestParam();
			EventQuestChapterParam = new EventQuestChapterParam();
			EventQuestParam = new EventQuestParam();
			TimeFlagParam = new DateTimeFlagParam();
			CharacterLevelupExpParam = new CharacterLevelupExpParam();
			SellRateParam = new SellRateParam();
			AttachParamManager = new AttachParamManager();
			EvolveItemParamList = new EvolveItemParamList();
			ComposeParamManager = new ComposeParamManager();
			RaidEventParam = new RaidEventParam();
		}

		//--------------------------------------------------
		public SystemParam SystemParam { get; set; }				// クライアント側の設定
		public ServerSystemParam ServerSystemParam { get; set; }	// systemparam
		public ServerMasterVer ServerMasterVer { get; set; }		// servermasterver
		public UserParam UserParam { get; set; }					// userparam
		public AbilityParam AbilityParam { get; set; }				// abilityparam
		public FriendshipComboParamList FriendshipComboParamList { get; set; }	// friendshipcomboparam
		public CharacterParamList CharacterParamList { get; set; }	// characterparam
		public EnemyParamList EnemyParamList { get; set; }			// enemyparam
		public BossParamList BossParamList { get; set; }			// bossparam
		public ItemParam ItemParam { get; set; }					// itemparam
		public PartsParam PartsParam { get; set; }					// partsparam
		public QuestChapterParam QuestChapterParam { get; set; }	// questchapterparam
		public QuestParam QuestParam { get; set; }					// questparam
		public EventQuestChapterParam EventQuestChapterParam { get; set; }	// eventquestchapterparam
		public EventQuestParam EventQuestParam { get; set; }		// eventquestparam
		public DateTimeFlagParam TimeFlagParam { get; set; }		// timeflagparam
		public CharacterLevelupExpParam CharacterLevelupExpParam { get; set; }	// characterlevelexpparam
		public SellRateParam SellRateParam { get; set; }			// sellrateparam
		public AttachParamManager AttachParamManager { get; set; }	// attachparam
		public EvolveItemParamList EvolveItemParamList { get; set; }	// evolveparam
		public ComposeParamManager ComposeParamManager { get; set; }	// systemparam の compose_*
		public RaidEventParam RaidEventParam { get; set; }			// master_raid_event

		/// <summary>
		/// レア度ごとの最大レベル。systemparam の max_level_rare{n}、無ければレベル表の上限
		/// </summary>
		public int GetMaxLevel(RarityId rarityId)
		{
			// A rarity numbered 3 reads max_level_rare3. The fallback
			// CharacterLevelupExpParam.MaxLevel is evaluated before the lookup even when the id is
			// present, so that table must not be null.
			return ServerSystemParam.getInt("max_level_rare" + (int)rarityId, CharacterLevelupExpParam.MaxLevel);
		}

		/// <summary>
		/// レア度ごとの最大ラック。systemparam の max_luck_rare{n}、無ければ 99
		/// </summary>
		public int GetMaxLuck(RarityId rarityId)
		{
			// With no max_luck_rare{n} sent, every rarity caps at 99, so only server values can
			// give rarities different caps.
			return ServerSystemParam.getInt("max_luck_rare" + (int)rarityId, 99);
		}

		/// <summary>
		/// 最大ラックに届いた時に足すボーナス。systemparam の max_luck_bonus_rare{n}、無ければ 0
		/// </summary>
		public int GetMaxLuckBonus(RarityId rarityId)
		{
			// The default of 0 means no bonus is added unless the server sends one for that
			// rarity.
			return ServerSystemParam.getInt("max_luck_bonus_rare" + (int)rarityId, 0);
		}
	}
}
