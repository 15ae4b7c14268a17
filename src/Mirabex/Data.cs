/*
 * Holds the game's shared state as static properties of one class. Initialize creates a fresh
 * container for most of them, Start then starts UserStatus, and Clear sets them back to null.
 * Helpers that read these properties therefore work only between Initialize and Clear. The
 * remaining methods derive menu badge counts, compare the client revision with server-set
 * thresholds, send pending tutorial progress, and cancel a pull drag in whichever play mode is
 * active.
 */
using System;

namespace Mirabex
{
	public static class Data
	{
		/// <summary>
		/// Every property is public and settable, so any code can replace a container. Readers see
		/// null before Initialize and after Clear.
		/// </summary>
		public static Static Static { get; set; }
		public static DataVersionInformation DataVersionInformation { get; set; }
		public static DataStartupInfo StartupInfo { get; set; }
		public static User.UserStatus UserStatus { get; set; }
		public static User.UserCharacter UserCharacter { get; set; }
		public static User.UserDeck UserDeck { get; set; }
		public static User.UserQuestProgress UserQuestProgress { get; set; }
		/// <summary>
		/// Uses the same type as UserQuestProgress but is a separate instance that holds event
		/// quest progress.
		/// </summary>
		public static User.UserQuestProgress UserEventQuestProgress { get; set; }
		public static SelectQuestInfo SelectQuestInfo { get; set; }
		public static QuestResult QuestResult { get; set; }
		public static QuestResultPostData QuestResultPostData { get; set; }
		public static QuestContinue QuestContinue { get; set; }
		public static HelperList HelperList { get; set; }
		public static PresentBox PresentBox { get; set; }
		public static MissionList MissionList { get; set; }
		public static DataTango DataTango { get; set; }
		public static UserFriendList UserFriendList { get; set; }
		public static Friend SearchFriend { get; set; }
		public static nSearchFriendStatu SearchFriendStatu { get; set; }
		public static ComposeInfo ComposeInfo { get; set; }
		public static EvolveInfo EvolveInfo { get; set; }
		public static CharacterCollection CharacterCollection { get; set; }
		public static MultiPlay Multiplay { get; set; }
		public static NetworkMultiPlay NetworkMultiPlay { get; set; }
		public static GachaInfo GachaInfo { get; set; }
		public static DataRaidResult DataRaidResult { get; set; }
		public static DataShopInfo DataShopInfo { get; set; }
		public static DataRaidEventInfo DataRaidEventInfo { get; set; }
		public static DataRaidHistory DataRaidHistory { get; set; }
		public static DataRaidRewardManager DataRaidRewardManager { get; set; }
		public static SerialCodeResult SerialCodeResult { get; set; }
		public static DataInformation DataInformation { get; set; }
		public static DataTakeoverInformation DataTakeoverInformation{ get; set; }
		public static DataPaymentLogManager DataPaymentLogManager{ get; set; }
		public static DataInformationVersion DataInformationVersion { get; set; }

		/// <summary>
		/// Each call discards all previous containers. SearchFriend starts null rather than empty.
		/// StartupInfo and SearchFriendStatu are not assigned here and keep their earlier values.
		/// </summary>
		public static void Initialize()
		{
			Data.Static = new Static();

			Data.DataVersionInformation = new DataVersionInformation();

			Data.UserStatus = new User.UserStatus();
			Data.UserCharacter = new User.UserCharacter();
			Data.UserDeck = new User.UserDeck();
			Data.UserQuestProgress = new User.UserQuestProgress();
			Data.SelectQuestInfo = new SelectQuestInfo();
			Data.UserEventQuestProgress = new User.UserQuestProgress();
			Data.QuestResult = new QuestResult();
			Data.QuestResultPostData = new QuestResultPostData();
			Data.QuestContinue = new QuestContinue();
			Data.HelperList = new HelperList();
			Data.PresentBox = new PresentBox();
			Data.DataTango = new DataTango();
			Data.UserFriendList = new UserFriendList();
			Data.ComposeInfo = new ComposeInfo();
			Data.EvolveInfo = new EvolveInfo();
			Data.Multiplay = new MultiPlay();
			Data.NetworkMultiPlay = new NetworkMultiPlay();
			Data.CharacterCollection = new CharacterCollection();
			Data.MissionList = new MissionList();
			Data.GachaInfo = new GachaInfo();
			Data.SearchFriend = null;
			Data.DataRaidResult = new DataRaidResult();
			Data.DataShopInfo = new DataShopInfo();
			Data.DataRaidEventInfo = new DataRaidEventInfo();
			Data.DataRaidHistory = new DataRaidHistory();
			Data.DataRaidRewardManager = new DataRaidRewardManager();
			Data.SerialCodeResult = new SerialCodeResult();
			Data.DataInformation = new DataInformation();
			Data.DataTakeoverInformation = new DataTakeoverInformation();
			Data.DataPaymentLogManager = new DataPaymentLogManager();
			Data.DataInformationVersion = new DataInformationVersion();
		}

		/// <summary>
		/// Requires Initialize first, since UserStatus is null until then.
		/// </summary>
		public static void Start()
		{
			Data.UserStatus.Start();

		}

		/// <summary>
		/// After this call, the badge and revision helpers below dereference null containers until
		/// Initialize runs again.
		/// </summary>
		public static void Clear()
		{
			Data.Static = null;

			Data.DataVersionInformation = null;

			Data.UserStatus = null;
			Data.UserCharacter = null;
			Data.UserDeck = null;
			Data.UserQuestProgress = null;
			Data.UserEventQuestProgress = null;
			Data.SelectQuestInfo = null;
			Data.QuestResult = null;
			Data.QuestResultPostData = null;
			Data.QuestContinue = null;
			Data.HelperList = null;
			Data.PresentBox = null;
			Data.DataTango = null;
			Data.UserFriendList = null;
			Data.ComposeInfo = null;
			Data.EvolveInfo = null;
			Data.Multiplay = null;
			Data.NetworkMultiPlay = null;
			Data.CharacterCollection = null;
			Data.MissionList = null;
			Data.GachaInfo = null;
			Data.SearchFriend = null;
			Data.DataRaidResult = null;
			Data.DataShopInfo = null;
			Data.DataRaidEventInfo = null;
			Data.DataRaidHistory = null;
			Data.DataRaidRewardManager = null;
			Data.SerialCodeResult = null;
			Data.DataInformation = null;
			Data.DataTakeoverInformation = null;
			Data.DataInformationVersion = null;
		}

		/// <summary>
		/// Matching is exact and case-sensitive. Any other string, including null, maps to non.
		/// </summary>
		public static DropItemType StrToDropItemType( string type )
		{
			if (type == "parts") {
				return DropItemType.parts;
			}
			if( type == "character" ) {
				return DropItemType.character;
			}
			if (type == "money") {
				return DropItemType.money;
			}
			return DropItemType.non;
		}
		
		// 経験値入手クエストが実行可能かのBadgeInfoを返す
		public static BadgeInfo GetQuestBadgeInfo()
		{
			// Reports whether any playable experience quest exists. Regular quests are checked
			// first; event quests are checked only when none is found, and an event quest also
			// needs its chapter to exist and be playable.
			BadgeInfo info = new BadgeInfo();

			int count = 0;	// 経験値開放してるか
			foreach (QuestParamUnit qpu in Data.Static.QuestParam.QuestParamList.Values)
			{
				if (!qpu.IsPlayable()) {	// 開いてない
					continue;
				}
				if (qpu.IsExp) {	// 経験値入手ステージか
					count ++;	// セットした値数える
					// Stopping at the first match keeps count at 0 or 1, so this badge's Count
					// never exceeds 1.
					break;
				}
			}

			if (count <= 0) {	// 経験値入手開いてないとき
				foreach (QuestParamUnit qpu in Data.Static.EventQuestParam.QuestParamList.Values) {
					// A quest whose chapter id has no chapter entry is skipped rather than treated
					// as playable.
					EventQuestChapterParamUnit eqcpu = Data.Static.EventQuestChapterParam.getChapterParam((int)qpu.ChapterId);
					if (eqcpu == null) {
						continue;
					}
					if (!eqcpu.IsPlayable()) {
						continue;
					}
					if (!qpu.IsPlayable()) {
						continue;
					}
					if (qpu.IsExp) {
						count++;
						break;
					}
				}
			}

			info.Enable = 0 < count;
			info.Count = count;
			info.IsNew = 0 < count;
			
			return info;
		}
		
		// メールボックスバッジ用
		public static BadgeInfo	GetMailBadgeInfo()
		{
			BadgeInfo ret = new BadgeInfo();
			int	count = 0;
			ret.Enable	= 0 < count;
			ret.Count	= count;
			ret.IsNew	= 0 < count;
			
			return ret;
		}
		
		// プレゼントバッジ用
		public static BadgeInfo GetPresentBadgeInfo()
		{
			return Data.PresentBox.GetBadgeInfo();
		}
		
		// ミッションバッジ用
		public static BadgeInfo GetMissionBadgeInfo()
		{
			// MissionList here is the static property, so counting is done by the container
			// itself, as with the present badge.
			return MissionList.GetBadgeInfo();
		}
		
		// ガチャバッジ用	バッジ情報返す
		public static BadgeInfo GetGachaBadgeInfo()
		{
			BadgeInfo info = new BadgeInfo();

			// Enable and IsNew are both true whenever at least one normal gacha is counted.
			int count = GachaInfo.GetNomalGachaCount();

			info.Enable = 0 < count;
			info.Count  = count;
			info.IsNew  = 0 < count;

			return info;
		}
		
		// フレンドバッジ用
		public static BadgeInfo GetFriendBadgeInfo()
		{
			BadgeInfo info = new BadgeInfo();
				
			// A null ReciveList counts as zero requests. An array of 3 gives Count 3 with Enable
			// and IsNew true.
			int count = UserFriendList.ReciveList == null ? 0 : UserFriendList.ReciveList.Length;
			
			info.Enable = 0 < count;
			info.Count  = count;
			info.IsNew  = 0 < count;

			return info;
		}

		//キャンペーン招待オフ処理
		public static bool IsInviteOff()
		{
			// The feature counts as off once the client revision reaches the server threshold,
			// e.g. revision 120 against a threshold of 120 returns true. The two methods below
			// follow the same rule with their own thresholds.
			if( Data.Static.SystemParam.ClientRevision >= Data.Static.ServerSystemParam.getInt(ServerSystemParam.Type.invite_off_version) )
				return true;
			return false;
		}

		//提供企業誘導オフ処理
		public static bool IsOfferOff()
		{
			if( Data.Static.SystemParam.ClientRevision >= Data.Static.ServerSystemParam.getInt(ServerSystemParam.Type.offer_off_version) )
				return true;
			return false;
		}

		//Push通知オフ処理
		public static bool IsPushrOff()
		{
			if( Data.Static.SystemParam.ClientRevision >= Data.Static.ServerSystemParam.getInt(ServerSystemParam.Type.push_off_version) )
				return true;
			return false;
		}


		//KPIチュートリアル	ここで KPI送ってる
		public static void SetKPIConnectionOnSuspend()
		{
			// Sends only when local progress is ahead of the recorded progress and the
			// NetworkManager object still exists. Copying the local value first means a repeat
			// call with the same progress sends nothing.
			if(UserStatus.TutorialProgress < UserStatus.LocalTutorialProgress
				&& Toolbox.NetworkManager)	// NetworkManager生きてたら
			{
				UserStatus.TutorialProgress = UserStatus.LocalTutorialProgress;
				// The connection type is set up, then the tutorial number, then the connection
				// starts. The parameter must be set before Connect runs.
				Toolbox.NetworkManager.Setup( NetworkManager.Type.TutorialLog, true );
				Toolbox.NetworkManager.SetParam_TutorialLog( UserStatus.LocalTutorialProgress );	// チュートリアル番号は LocalTutorialProgress で確定してる
				Toolbox.NetworkManager.StartCoroutine( Toolbox.NetworkManager.Connect(null) );	// サーバー通信ここでやる
			}
		}

		/// <summary>
		/// 一時停止前の状態にもどす
		/// </summary>
		public static void CancelPullState()	// ただの引っ張り状態の中断やんけ
		{
			// Photon multiplay is checked first, then Bluetooth multiplay, then single play. Each
			// branch null-checks the whole lookup chain before use, because any manager may be
			// absent.
			if( Toolbox.PhotonConnector.IsMultiplay == true )
			{
				if( Container.TouchController != null && NetworkMultiTurnManager.GetInstance() != null
                	&& NetworkMultiTurnManager.GetInstance().GetAttackPlayer() != null && UserDataManager.GetInstance() != null )
				{
					NetworkMultiPlayerController stNtPlayerController = UserDataManager.GetInstance().GetNtMultiController(NetworkMultiTurnManager.GetInstance().GetAttackPlayer().name);
					// The pull is cancelled only when the attacking player's controller is in the
					// DragStarted state. CancelPull receives the attacking player object through
					// SendMessage.
					if( stNtPlayerController != null && stNtPlayerController.GetMyState() == (int)PlayerState.DragStarted )
					{
						Container.TouchController.SendMessage("CancelPull", NetworkMultiTurnManager.GetInstance().GetAttackPlayer());
					}
				}
			}
			else if (Toolbox.BlueToothConnector.IsMultiplay == true) {
				if (Container.TouchController != null && MultiTurnManager.GetInstance () != null
				    && MultiTurnManager.GetInstance ().GetAttackPlayer () != null && UserDataManager.GetInstance () != null) {
					MultiPlayerController stPlayerController = UserDataManager.GetInstance ().GetMultiController (MultiTurnManager.GetInstance ().GetAttackPlayer ().name);
					if (stPlayerController != null && stPlayerController.GetMyState () == (int)PlayerState.DragStarted) {
						Container.TouchController.SendMessage ("CancelPull", MultiTurnManager.GetInstance ().GetAttackPlayer ());
					}
				}
			}
			else
			{
				if( Container.TouchController != null && TurnManager.GetInstance() != null
					&& TurnManager.GetInstance().GetAttackPlayer() != null && UserDataManager.GetInstance() != null )
				{
					// In single play the controller is looked up by GetAttackPlayerName, not by
					// the GameObject name.
					PlayerController stPlayerController = UserDataManager.GetInstance().GetController(TurnManager.GetInstance().GetAttackPlayerName());
					if( stPlayerController != null && stPlayerController.GetMyState() == (int)PlayerState.DragStarted )
					{
						Container.TouchController.SendMessage("CancelPull", TurnManager.GetInstance().GetAttackPlayer());
					}
				}
			}
		}	
	}
}
