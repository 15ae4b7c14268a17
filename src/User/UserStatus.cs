/*
 * Holds the player's account, currency, stamina and screen-to-screen selection state, plus
 * pass-through access to the quest and multiplay holders kept in Mirabex.Data. Stamina is not
 * ticked over time. Instead, Stamina and StaminaElapsedSec are stored along with
 * StaminaAnalyseTime, a realtime-since-startup reading. The two stamina methods recompute the
 * current points and the time to the next point from the seconds elapsed since that reading.
 */
using System;
using static Mirabex.Data;

namespace User
{
	public class UserStatus
	{
		public UserStatus ()
		{
			// Fourteen empty slots; each stays null until a PartsItem is placed in it.
			PartsItemList = new PartsItem[14];
			
			isSuper = 0;
		}

		public string UserId { get; set; }
		
		public int UserState { get; set; }
		
		public string UserName { get; set; }
		
		public int LoginCount { get; set; }

		//最終ログイン日時（ユーザー日付ではなくレコード更新日の意味）
		public int LastLoginTime { get; set; }

		//最終ログインボーナス受け取り日時
		public int LastLoginBonusAcquiredTime { get; set; }
		
		//始めて会った人数
		public int FirstMeetingNum { get; set; }
		public PartsItem[] PartsItemList { get; set; }
		public int UpdateDateTimestamp { get; set; }
		public int OrbFreebie { get; set; }
		public int OrbPaid { get; set; }

		public int GetOrbNum ()
		{
			// Total orbs count the free and paid kinds together.
			return OrbFreebie + OrbPaid;
		}
		public int GameMoney { get; set; }
		public int GachaPoint { get; set; }
		public int Rank { get; set; }
		public int BeforeRank { get; set; }
		public int Exp { get; set; }
		public int Stamina { get; set; }
		public int StaminaMax { get; set; }
		public float StaminaAnalyseTime { get; set; }
		public int StaminaElapsedSec { get; set; }

		public int MaxMonsterBoxNum { get; set; }
		public int MaxFriendNum { get; set; }
		
		public int UsingDeckId { get; set; }
		
		public QuestId SelectQuestId { get; set; }

		public int SelectQuestChapterId { get; set; }

		public HelperUserInfo SelectHelper { get; set; }

		public bool IsSelectQuestEvent { get; set; }

		public bool IsSelectQuestMulti { get; set; }

		/// <summary>
		/// ストーリー or ストーリー(リトライ) or イベント を判別する為の値
		/// </summary>
		public SelectedQuestMode QuestMode { get; set; }

		/// <summary>
		/// 進行度を 時折監査をかける箇所(プレイヤースキャン)で利用する
		/// 現状はストーリー(リトライ) 用の進行度の様だ
		/// 以前ストーリー を QuestStartProgress, ストーリー(リトライ) を QuestProgress と定義していた様だが
		/// ストーリー(リトライ) = QuestMode.QEST_STORY_RETRY
		/// </summary>
		public int QuestProgress { get; set; }
		
		/// <summary>
		/// ストーリー用の敵の進行度
		/// </summary>
		public int QuestStartProgress { get; set; }
		
		public bool IsTutorialBattle { get; set; }

		public int[] SelectedDeckSlot { get; set; }

		public int SelectedIconSlotId { get; set; }

		public int ListSortMethod { get; set; }

		public int SelectedBoxMenuIndex { get; set; }

		public bool FromComposeMaterialSelect { get; set; }
	
		public bool FromComposeCharaBoxPopup { get; set; }

		public bool FromComposeBaseSelect { get; set; }

		public int OldComposeBaseCharacterLevel { get; set; }

		public int TotalComposeExp { get; set; }

		public int TotalComposeNeedMoney { get; set; }

		public int TotalSaleAddMoney { get; set; }

		public int[] SelectedComposeMaterialSlotId { get; set; }

		public int GachaType { get; set; }

		public string FriendCode { get; set; }

		public int SelectedInvitationList { get; set; }

		public string FriendCodeURL { get; set; }
		
		public int inviteCount { get; set; }
		
		public string ManageAddress { get; set; }

		public bool DoCheckAge { get; set; }
		
		public int PaymentMonth { get; set; }
		
		public int PaymentLimit { get; set; }

		public bool canUseNoah { get; set; }
		
		public int TutorialProgress { get; set; }

		public int LocalTutorialProgress { get; set; }

		public bool isVisitedNotice { get; set; }
		
		public int isSuper { get; set; }

		public String ChatString { get; set; }

		// The battle reads these quest and multiplay holders through UserStatus; they are Data's.
		public Mirabex.SelectQuestInfo SelectQuestInfo { get { return Mirabex.Data.SelectQuestInfo; } }
		public Mirabex.QuestResultPostData QuestResultPostData { get { return Mirabex.Data.QuestResultPostData; } }
		public MultiPlay Multiplay { get { return Mirabex.Data.Multiplay; } }
		public Mirabex.NetworkMultiPlay NetworkMultiPlay { get { return Mirabex.Data.NetworkMultiPlay; } }
		
		public void Start ()
		{
			// The id is taken from CustomPreference, so it must be set there before Start is
			// called.
			UserId = CustomPreference.CustomUserId;
			
			SelectQuestId = QuestId.QuestId1;
			ManageAddress = "dummy";
		}
		
		
		public int GetStaminaCalc ()
		{
			// Seconds per stamina point, from the server parameter stamina_time. It must not be 0,
			// because it divides below.
			int add_time = Static.ServerSystemParam.getInt ("stamina_time", 180);

			int elapsedSec = StaminaElapsedSec;
			// StaminaAnalyseTime must be a Time.realtimeSinceStartup reading from the same run, so
			// that this difference is the number of seconds since that reading.
			int newElapsedSec = (int)(UnityEngine.Time.realtimeSinceStartup - this.StaminaAnalyseTime);

			// Points regained: with 180 s per point, 100 s carried over and 300 s since the
			// reading, (100 + 300) / 180 gives 2.
			int updateSec = (elapsedSec + newElapsedSec) / add_time;

			int nowStamina = Stamina + updateSec;

			// Caps the result at StaminaMax, however much time has passed.
			if (StaminaMax < nowStamina) {
				nowStamina = StaminaMax;
			}

			return nowStamina;
		}
		
		
		public string GetStaminaRegenerateTime ()
		{
			// Full stamina shows no timer.
			if (StaminaMax <= GetStaminaCalc ()) {
				return string.Empty;
			}

			int add_time = Static.ServerSystemParam.getInt ("stamina_time", 180);

			int elapsedSec = StaminaElapsedSec;
			int newElapsedSec = (int)(UnityEngine.Time.realtimeSinceStartup - this.StaminaAnalyseTime);

			int updateSec = (elapsedSec + newElapsedSec);
			// Seconds into the current point: the same 400 s give 400 % 180 = 40, which leaves 140
			// s, shown as 2:20.
			updateSec %= add_time;
			
			int nextRegSec = add_time - updateSec;

			int minutes = nextRegSec / 60;
			int second = nextRegSec % 60;

			// Seconds under 10 get a leading zero, so 65 s prints 1:05.
			return minutes.ToString () + ":" + (second < 10 ? "0" : string.Empty) + second.ToString ();
		}
	}
}
