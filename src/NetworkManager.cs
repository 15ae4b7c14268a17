using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Gestures.TransformGestures;
using TouchScript.Behaviors;
using static Mirabex.Data;

/// <summary>
/// ネットワークマネージャ クラス.
/// 通信を使用する際は必ずこのクラスを使用する.
/// </summary>
public class NetworkManager : MonoBehaviour, IManager{
	/// <summary>
	/// Webビューのプレハブ.
	/// </summary>
	public GameObject WebViewPrefab;
	/// <summary>
	/// Webビューオブジェクト.
	/// </summary>
	private GameObject WebViewObject = null;


	/// <summary>
	/// サーバーから返ってくる,メンテナンス情報のEnum.
	/// </summary>
	public enum MaintenanceParam {
		ok       = 0,
		nomal    = 1,
		emergency= 2,
	};

	/// <summary>
	/// サーバー通信タイプ.
	/// </summary>
	public enum Type {
		Simpletest = 0,		//0.
		Posttest,			//1.
		Startup,			//2.
		SaveDeck,			//3.
		HelperList,			//4.

		QuestStart,			//5.
		QuestStartMlt,		//6.
		QuestResult,		//7.
		QuestContinue,		//8.

		PresentRecive,		//9.
		PresentDelete,		//10.
		PresentDeleteAll,	//11.
		PresentProtect,		//12.

		RequestFriend,		//13.
		GrantFriend,		//14.
		RefuseFriend,		//15.
		RefuseFriends,		//16.
		CancelFriend,		//17.
		UpdateFriendInfo,	//18.
		SearchFriend,		//19.

		StrongCompose,		//20.
		EvolveCompose,		//21.
		SellCharacter,		//22.
		PartsEvolve,		//23.
		UpdateBoxChara,		//24.

		MissionCheck,		//25.
		MissionClear,		//26.

		NormalGacha,		//27.
		PremiumGacha,		//28.
		PremiumGacha10,		//29.

		ShopBoxExt,			//30.
		ShopStaminaMax,		//31.
		ShopUpdateItem,		//32.

		RaidRanking,		//33.
		RaidHistory,		//34.

		RaidEventResult,	//35.
		TutorialSetting,	//36.
		RaidSendHelp,		//37.
		UpdateName,			//38.
		FirstMeeting,		//39.
		TakeOverIssue,		//40.
		TakeOverCheck,		//41.
		TakeOverDecide,		//42.
		SerialCode,			//43.
		Information,		//44.
		SuspendReturn,		//45.
		PaymentLog,			//46.
		PaymentSetAge,		//47.
		GetUserInfo,		//48.
		ToHome,				//49.
		GetUserId,			//50.
		TutorialLog,		//51.

		InsertMultiLobbyData,			//52.
		SearchMultiLobbyDataByGEORange,	//53.
		HideMultiLobbyData,				//54.
		CountMultiLobbyDataByGEORange,	//55.
		InformationCheck,				//56.
		DeleteUserstatus,				//57.
		CustomItem,						//58.
		StageEdit,						//59.

		ReleaseAllData,					//60.
		AddCharacterAll,				//61.
		DebugCommand,					//62.
		AddCharacter,					//63.

		SetPushId,						//64.

		ReplaceNGWord,					//65.
		CountDownGachaDischarge,		//66.

		Max,							//67.
	};

	/// <summary>
	/// サーバー通信API名.
	/// </summary>
	private string[] actionName = {
		//0
		"debug/jsontest/simpletest",
		"debug/jsontest/posttest",
		"startup/start",
		"deck/save",
		"quest/get_helper_list",

		//5
		"quest/start",
		"quest/start",
		"quest/result",
		"quest/quest_continue",
		"mirabexpresentbox/recive",

		//10
		"mirabexpresentbox/delete",
		"mirabexpresentbox/delete_all",
		"mirabexpresentbox/protect",
		"mirabexfriendlist/request_friend",
		"mirabexfriendlist/grant_friend",

		//15
		"mirabexfriendlist/refuse_friend",
		"mirabexfriendlist/refuse_friends",
		"mirabexfriendlist/cancel_friend",
		"mirabexfriendlist/update_friend_info",
		"mirabexfriendlist/search_friend",

		//20
		"compose/start_compose",
		"evolve/start_evolve",
		"sell/sell_character",
		"partsevolve/parts_evolve",
		"characterbox/update_new_lock",

		//25
		"mission/mission_check",
		"mission/mission_clear",
		"gacha/normal_gacha",
		"gacha/premium_gacha",
		"gacha/premium_10_gacha",

		//30
		"userstatus/box_update",
		"userstatus/stamina_max",
		"userstatus/get_itemlist",
		"raideventstatus/get_ranking",
		"raideventstatus/get_history",

		//35
		"raideventresult/get_result",
		"startup/tutorial_setting",
		"raideventstatus/send_help",
		"userstatus/update_name",
		"firstmeeting/meeting_execute",

		//40
		"startup/takeover_issue",
		"startup/takeover_check",
		"startup/takeover_decide",
		//43
		"serialcode_mirabex/use_serialcode",
		"information_mirabex/get_inform",
		"startup/suspend_return",
		"userstatus/get_payment_log",
		"userstatus/set_payment_age",
		//48
		"userstatus/get_user_status",
		"startup/to_home",
		//50
		"startup/getUserId",
		"tutoriallog/insert",

		//52
		"multilobby/insert",
		"multilobby/select_by_geo_range",
		"multilobby/hide_by_user_id",
		"multilobby/count_by_geo_range",
		//56
		"information_mirabex/get_info_ver",
		"userstatus/debug_delete_user",
		"mirabexcommon/custom_item",
		"jsontest/simpletest",

		//60
		"mirabexcommon/release_all_data",
		"mirabexcommon/add_character_all",
		"mirabexcommon/debug_command",
		"mirabexcommon/add_character",

		//64
		"push/set_push_id",

		//65
		"ngwordchk/replace",
		//66
		"gacha/countdown_gacha_discharge",
		//67
		"max"
	};

	/// <summary>
	/// サーバーエラーコード.
	/// </summary>
	public enum ServerErrorCode : int {
		ok              = 0,
		serverError     = -1,
		timeOut         = -2,
		appliVersionUp  = -3,
		resourceVersionUp = -4,
		maintenance     = -5,			//メンテナンス.
		loginLimit      = -6,			//ログイン制限 テスト運用100人以下の時に出るエラー
		ngUser			= -7,
		nonce			= -8,
		max             = -9,
	};

	/// <summary>
	/// サーバー通信で格納されるタスク.
	/// NetworkGeneric_FNC型の通信もあり.
	/// </summary>
	private NetworkTaskBase task;

	/// <summary>
	/// 現在のサーバー通信タイプ.
	/// </summary>
	private Type taskType;

	/// <summary>
	/// デバッグ用. サーバーエラーコードを強制的に切り替える機能.
	/// </summary>
	public ServerErrorCode DebugErrorCode { get; set; }

	/// <summary>
	/// デバック用. Json暗号化処理を挟まないフラグ.
	/// </summary>
	public bool DebugIsNotEncrypted { get; set; }

	/// <summary>
	/// デバッグ用. 強制的に通信エラーさせるためのフラグ.
	/// </summary>
	public bool DebugIsErrorConnect { get; set; }

	/// <summary>
	/// デバッグ用. 強制的にレスポンスエラーさせるためのフラグ.
	/// </summary>
	public bool DebugIsErrorResponse { get; set; }

	// タスク構築時にサーバーからパラメータを取得するかどうかのフラグ.
	// パラメータを取得していないと,Connectで呼ばれるコールバックを呼ばない.
	private bool isSetParam;

	/// <summary>
	/// デバイスからUiqueIdを取得する
	/// </summary>
	/// <returns>The device unique identifier.</returns>
	public string GetDeviceUniqueId(){
        string keyChainValue = Toolbox.UICKeyChainStoreManager.GetKeyChain();
        if ((null == keyChainValue) || (Toolbox.UICKeyChainStoreManager.FAILED_MESSAGE == keyChainValue)){
            string deviceUiqueId = SystemInfo.deviceUniqueIdentifier;
            keyChainValue = Toolbox.UICKeyChainStoreManager.SetKeyChain(deviceUiqueId);             //KeyChainに保存
            if ((null != keyChainValue) && (Toolbox.UICKeyChainStoreManager.FAILED_MESSAGE != keyChainValue)){
                PlayerPreference.KeyChainSavedFlag = true;         //KeyChainに保存したらスマホのiCloudと同期するのでUserIdを保持するファイルは削除してもよくなった
            }
        }

        //40文字より長い時は前より40文字を切りとる
        int maxLength = 40;
        if (keyChainValue.Length < maxLength){
            maxLength = keyChainValue.Length;
        }
        string result = keyChainValue.Substring(0, maxLength);

        return result;
	}


    /// <summary>
    /// アワー処理.
    /// </summary>
    void Awake(){
        if( actionName.Length != (int)Type.Max + 1 ){

        }


		Toolbox.NetworkManager = this;

		this.DebugErrorCode = NetworkManager.ServerErrorCode.ok;
		this.DebugIsNotEncrypted  = false;
		this.DebugIsErrorConnect  = false;
		this.DebugIsErrorResponse = false;

		// 通信暗号化の解除.
		this.DebugIsNotEncrypted = ( PlayerPreference.NotEncrypted == 1 );
	}

	/// <summary>
	/// タスク構築.
	/// 事前に外部からパラメータをセットするため,
	/// Connectで通信開始する前に,Set_Paramennter_XXXXを呼び出すこと.
	/// しないと,パラメータなしで通信することになる.
	/// </summary>
	public void Setup(Type type, bool isRetry = true){
		this.task        = null;
		this.isSetParam = true;
		this.taskType	= type;

		// パラメータ用関数で一貫性を保つためのもので特に意味はない.
		switch(this.taskType){
		case Type.Simpletest:
		case Type.Posttest:
		case Type.Startup:
		case Type.SaveDeck:
		case Type.HelperList:

		case Type.QuestStart:
		case Type.QuestStartMlt:
		case Type.QuestResult:
		case Type.QuestContinue:

		case Type.PresentRecive:
		case Type.PresentDelete:
		case Type.PresentDeleteAll:
		case Type.PresentProtect:

		case Type.RequestFriend:
		case Type.GrantFriend:
		case Type.RefuseFriend:
		case Type.RefuseFriends:
		case Type.CancelFriend:
		case Type.UpdateFriendInfo:
		case Type.SearchFriend:

		case Type.StrongCompose:
		case Type.EvolveCompose:
		case Type.SellCharacter:
		case Type.PartsEvolve:
		case Type.UpdateBoxChara:

		case Type.MissionCheck:
		case Type.MissionClear:

		case Type.NormalGacha:
		case Type.PremiumGacha:
		case Type.PremiumGacha10:

		case Type.ShopBoxExt:
		case Type.ShopStaminaMax:
		case Type.ShopUpdateItem:
		
		case Type.RaidRanking:
		case Type.RaidHistory:

		case Type.RaidEventResult:
		case Type.TutorialSetting:
		case Type.RaidSendHelp:
		case Type.UpdateName:
		case Type.FirstMeeting:

		case Type.TakeOverIssue:
		case Type.TakeOverCheck:
		case Type.TakeOverDecide:
		case Type.SerialCode:
		case Type.Information:
		case Type.SuspendReturn:
		case Type.PaymentLog:
		case Type.PaymentSetAge:
		case Type.GetUserInfo:
		case Type.ToHome:
			case Type.GetUserId:
			case Type.TutorialLog:

		case Type.InsertMultiLobbyData:
		case Type.SearchMultiLobbyDataByGEORange:
		case Type.HideMultiLobbyData:
		case Type.CountMultiLobbyDataByGEORange:
			case Type.InformationCheck:
				case Type.DeleteUserstatus:
				case Type.CustomItem:
					case Type.StageEdit:

			case Type.ReleaseAllData:
			case Type.AddCharacterAll:
			case Type.DebugCommand:
			case Type.AddCharacter:

			case Type.SetPushId:

			case Type.ReplaceNGWord:
			case Type.CountDownGachaDischarge:
			this.task = new NetworkTaskGeneric(this.actionName[(int)this.taskType]);
			this.isSetParam = false;
			break;

		default:
			break;
		}

        this.task.isRetry = isRetry;
		this.task.NowActionId = (int)this.taskType;
		this.task.ShowConnectWindow = true;

		// APIのモックをオン/オフ
		this.task.Mock = false;

        // 暗号化処理を外す
        this.task.isNotEncrypted = false;
		
		// 初期パラメータのセット.
		switch(this.taskType){
		case Type.Simpletest:
		case Type.Startup:
			this.SetParam_Startup();			//2.
			break;
		}
	}

	/// <summary>
	/// 通信.
	/// コールバック関数を引数に渡す.
	/// EndCodeは2種類.
	/// Ok:無通信不具合.
	/// NG:通信不具合.
	/// </summary>
	public IEnumerator Connect(System.Action<NetworkTaskBase.EndCode> func = null){
		// Startup()でnullを渡しているので, 万一,Startup()で問題が生じていたら, ここのnull判定に引っ掛かる.
		if( this.task == null ) {
			DebugUtility.Assert(false, "task isn't Initialize! call Startup()");
		}
		// Set_Paramennter(_XXXX)で問題が生じていたら, ここのbit判定に引っ掛かる.
		if( this.isSetParam == false ) {
			DebugUtility.Assert(false, "Parametor isn't Initialize! call Set_Paramennter_XXXX()");
		}

		if(func != null){
			this.task.Delegate = func;
		}

 		return this.task.Connect();
	}

	/// <summary>
	/// オリジナルクラスのGServerからのみ呼び出す接続関数
	/// </summary>
	public void ConnectForOriginalClass(System.Action<NetworkTaskBase.EndCode> func = null){
		StartCoroutine(this.Connect(func));
	}

	/// <summary>
	/// コネクトの状態を確認する
	/// </summary>
	public NetworkTaskBase.ConnectProcessType ConnectProcess(){
		if( this.task == null ) {
            return NetworkTaskBase.ConnectProcessType.None;			
		}

		return this.task.ConnectProcess;
	}

	/// <summary>
	/// スタート処理.
	/// </summary>
	void Start() {
	}

	// ------------------------------------------------------------------
	// APIのリストと理由は別ファイルのpdfに記載.
	// ------------------------------------------------------------------
#if true
	public void WebViewOpen(string url){
		if(this.WebViewObject == null){
			this.WebViewObject = Instantiate(this.WebViewPrefab) as GameObject;
		}
	}
    public void WebViewClose(){
        if(this.WebViewObject == null){
			return;
		}
	}
#endif


	/// <summary>
	/// タスクチェック.
	/// </summary>
	private void _Check(Type aType, bool aIsSetParam = true) {
		if (this.task == null) {
			DebugUtility.Assert(false, "task isn't Initialize! call Startup()");
		}
		if (this.taskType != aType) {
			DebugUtility.Assert(false, "task isn't Initialize! call Startup()");
		}
		if (aIsSetParam) {
			this.isSetParam = aIsSetParam;
		}
	}

	/// <summary>
	/// 『送信テスト』通信
	/// </summary>
	/// <param name="text">Text.</param>
	public void SetParam_Posttest(string text){
		this._Check(Type.RaidRanking);
		
		this.task.Params.Add("raid_ranking_id", text);
	}

	/// <summary>
	/// 『ゲーム開始』通信.
	/// </summary>
	private void SetParam_Startup() {
		this._Check(Type.Startup);

		// 主にデバッグ用.
		if (CustomPreference.UseCustomUserId) {
			Mirabex.Data.UserStatus.UserId = CustomPreference.CustomUserId;
		}

		// 「サーバーマスターバージョン」と「クライアントリソース書き出しのバージョンと一致しているかどうか」を比較し合うためバージョンをParamsに格納。
		foreach( string key in Mirabex.Data.Static.ServerMasterVer.DataList.Keys ){
			task.Params.Add( key, Mirabex.Data.Static.ServerMasterVer.DataList[ key ].ToString() );
		}

		//webviewから受け取ったcurl
		string curl = PlayerPrefs.GetString ("url");
		if ( curl.Length > 0) {
			Uri uri = new Uri (curl);

			string[] keyValuePairsArray = uri.Query.TrimStart('?').Split(new char[]{'&'});		
			//Keyとvalueの対応を持つ
			Dictionary<string,string> keyValuePairs = new Dictionary<string, string> ();
			foreach (string keyValuePairsPair in keyValuePairsArray) {
				if (keyValuePairsPair.Length <=0) {
					continue;
				}

				string[] tmpArray = keyValuePairsPair.Split(new char[]{'='});
				if (tmpArray.Length < 2) {
					continue;
				}
				keyValuePairs.Add (tmpArray[0], tmpArray[1]);
			}
		
			if (keyValuePairs.ContainsKey ("friendCode")) {
				task.Params.Add ("friendCode", keyValuePairs ["friendCode"]);
			}
		}

		//使用端末情報
		task.Params.Add("os", SystemInfo.operatingSystem);
		task.Params.Add("product", SystemInfo.deviceModel);
		task.Params.Add("gdc", SystemInfo.graphicsDeviceName);
		task.Params.Add("sysmem", SystemInfo.systemMemorySize.ToString());
		task.Params.Add("vram", SystemInfo.graphicsMemorySize.ToString());
	}

	/// <summary>
	/// 『パーティ編成』通信.
	/// </summary>
	public void SetParam_SaveDeck(DeckId deck_id, int slot1,int slot2,int slot3){
		this._Check(Type.SaveDeck);
		
		task.Params.Add("deck_id", ((int)deck_id).ToString() );
		task.Params.Add("slot_id_1", slot1.ToString() );
		task.Params.Add("slot_id_2", slot2.ToString() );
		task.Params.Add("slot_id_3", slot3.ToString() );
		UserDeck.set(deck_id, slot1, slot2, slot3);
	}
		
	/// <summary>
	/// チャットの言葉置き換えリクエスト
	/// </summary>
	/// <param name="chatStr">Chat string.</param>
	public void SetParam_ChatWord(string chatStr){
		this._Check(Type.ReplaceNGWord);
		
		task.Params.Add("str", chatStr );
		this.task.ShowConnectWindow = false;
		this.task.isNotEncrypted = true;
	}

	/// <summary>
	/// 『helperlist・cpu対戦ルーム』通信.
	/// </summary>
	public void SetParam_HelperList(){
		this._Check(Type.HelperList);

		this.task.ShowConnectWindow = false;
	}

	/// <summary>
	/// 『クエスト開始』通信.
	/// </summary>
	public void SetParam_QuestStart(bool is_event,int quest_mid,int quest_start_timestamp = 0){
		this._Check(Type.QuestStart);

		QuestResultPostData.Reset();        // QuestResult用のQuestResultPostDataをリセット

		// クエストキャンセル時
		string is_restart_num = "0";
		if( 0 < quest_start_timestamp ){
			QuestResultPostData.quest_start_timestamp = quest_start_timestamp;
			is_restart_num = "1";
		} else {			
			QuestResultPostData.quest_start_timestamp = QuestResultPostData.Create_quest_start_timestamp();		// クエストスタート時間更新
		}
		QuestResultPostData.host_userId = UserStatus.UserId;	// ホストネットIDはそのまま自分のもの参照

		// レイドイベント中の時、
		if( is_event ){
			RaidEventParamUnit raidParamData = Static.RaidEventParam.GetAvailableEvent();
			if( raidParamData != null ){
				// 今開始されているレイドイベントと今持っているクエストデータが、同じレイドイベントIDの物か識別
				QuestParamUnit eventParam = Static.EventQuestParam.getQuestParam( (QuestId)quest_mid );
				if( (int)eventParam.ChapterId == raidParamData.ChapterId ){
					// レイドイベント開催中＆自分が参加している＆今からプレイするクエストがそのレイドイベント参加クエストの場合だけ、サーバーに送るように。
					// サーバーでのボス被ダメージcalc用の固定値を送信。
					float damageMag=1.2f;
					task.Params.Add("a", damageMag.ToString() );
					task.Params.Add("raid_event_id", raidParamData.EventId.ToString() );
					UserRaidInfo raidInfo = DataRaidEventInfo.MyRaidInfo;
					if ( DataRaidEventInfo.SelectHelpRaidInfo != null ){
						raidInfo = DataRaidEventInfo.SelectHelpRaidInfo;
					}
					if ( raidInfo != null ) {
						task.Params.Add("raid_id", raidInfo.RaidId.ToString() );
					}
					else task.Params.Add("raid_id", "0" ); 
				}
			}
		}

		task.Params.Add("is_event", (is_event ? "1" : "0") );
		task.Params.Add("quest_mid", quest_mid.ToString() );
		task.Params.Add("host_userId", QuestResultPostData.host_userId );
		task.Params.Add("quest_start_timestamp", QuestResultPostData.quest_start_timestamp.ToString() );
		task.Params.Add("is_restart", is_restart_num );

		task.Params.Add("deck_atk",UserDataManager.GetInstance().GetTotalAttack().ToString());
		task.Params.Add("deck_speed",UserDataManager.GetInstance().GetTotalSpeed().ToString());
		task.Params.Add("deck_hp",UserDataManager.GetInstance().GetTotalHp().ToString());

		this.task.ShowConnectWindow = false;
	}

	/// <summary>
	///	『クエストマス送り』通信(マルチプレイ用).
	/// </summary>
	public void SetParam_QuestStartMulti(bool is_event,int quest_mid,string  host_userId,int quest_start_timestamp ){
		this._Check(Type.QuestStartMlt);

		QuestResultPostData.Reset();        // QuestResult用のQuestResultPostDataをリセット

		QuestResultPostData.host_userId = host_userId;
		QuestResultPostData.quest_start_timestamp = quest_start_timestamp;		// クエストスタート時間更新
     
		task.Params.Add("is_event", (is_event ? "1" : "0" ) );
		task.Params.Add("quest_mid", quest_mid.ToString() );
		task.Params.Add("host_userId",  QuestResultPostData.host_userId);
		task.Params.Add("quest_start_timestamp", QuestResultPostData.quest_start_timestamp.ToString() );
		task.Params.Add("is_multi", "1" );

		task.Params.Add("deck_atk",UserDataManager.GetInstance().GetTotalAttack().ToString());
		task.Params.Add("deck_speed",UserDataManager.GetInstance().GetTotalSpeed().ToString());
		task.Params.Add("deck_hp",UserDataManager.GetInstance().GetTotalHp().ToString());


		this.task.ShowConnectWindow = false;
	}

	/// <summary>
	/// 『クエスト開始コンテニュー』通信.
	/// </summary>
	public void SetParam_QuestContinue(){
		this._Check(Type.QuestContinue);
		QuestContinue.Reset();
	}

	/// <summary>
	/// 『クエスト集計』通信.
	/// </summary>
	/// <param name="is_event">Is_event.</param>
	/// <param name="quest_mid">Quest_mid.</param>
	/// <param name="post">Post.</param>
	public void SetParam_QuestResult(int is_event, int quest_mid,Mirabex.QuestResultPostData post){
		this._Check(Type.QuestResult);

		//　ランクアップあったらUserStatus.Rankを現在のUserStatus.BeforeRankに
		UserStatus.BeforeRank = UserStatus.Rank;

		task.Params.Add("is_event", is_event.ToString() );
		task.Params.Add("quest_mid", quest_mid.ToString() );
		
		task.Params.Add("boss_turn", post.boss_turn.ToString() );
		task.Params.Add("player_luck_1", post.player_luck_1.ToString() );
		task.Params.Add("player_luck_2", post.player_luck_2.ToString() );
		task.Params.Add("player_luck_3", post.player_luck_3.ToString() );
		task.Params.Add("player_luck_4", post.player_luck_4.ToString() );
		task.Params.Add("money", post.money.ToString() );
		task.Params.Add("parts_s", post.parts_s.ToString() );
		task.Params.Add("parts_m", post.parts_m.ToString() );
		task.Params.Add("parts_l", post.parts_l.ToString() );

		int count = 1;

		foreach( PartsId p in post.PartsItemTypeList){
			task.Params.Add("parts_mid_" + count.ToString() , ((int)p).ToString() );
			count += 1;
		}
		count = 1;

		foreach( CharaId c in post.CharaIdList){
			task.Params.Add("character_id_" + count.ToString() , ((int)c).ToString() );
			count += 1;
		}

		task.Params.Add("host_userId", post.host_userId );
		task.Params.Add("quest_start_timestamp", post.quest_start_timestamp.ToString() );
		task.Params.Add("friend_chara_mid_1", post.friend_chara_mid_1.ToString() );
		task.Params.Add("friend_chara_mid_2", post.friend_chara_mid_2.ToString() );
		task.Params.Add("friend_chara_mid_3", post.friend_chara_mid_3.ToString() );
		task.Params.Add("friend_chara_mid_4", post.friend_chara_mid_4.ToString() );
		task.Params.Add("is_raid_loss", post.is_raid_loss ? "1" : "0" );
		if ( Mirabex.Data.UserStatus.SelectHelper == null ) {
			task.Params.Add("helper_userId", "0" );
		}
		else {
			task.Params.Add("helper_userId", Mirabex.Data.UserStatus.SelectHelper.UserId );
		}

		task.Params.Add("deck_atk",UserDataManager.GetInstance().GetTotalAttack().ToString());
		task.Params.Add("deck_speed",UserDataManager.GetInstance().GetTotalSpeed().ToString());
		task.Params.Add("deck_hp",UserDataManager.GetInstance().GetTotalHp().ToString());
	}

	/// <summary>
	/// 『プレゼント受け取り』のAPIをセット.
	/// </summary>
	public void SetParam_PresentRecive(Present present){
		this._Check(Type.PresentRecive);
		
		// プレゼントID.
		this.task.Params.Add("present_id", present.PresentId.ToString() );
	}

	/// <summary>
	/// 『プレゼント削除』のAPIをセット.
	/// </summary>
	public void SetParam_PresentDelete(Present present){
		this._Check(Type.PresentDelete);

		// プレゼントID.
		this.task.Params.Add("present_id", present.PresentId.ToString() );
	}

	/// <summary>
	/// 『プレゼント削除』のAPIをセット.
	/// </summary>
	public void SetParam_PresentDeleteAll(){
		this._Check(Type.PresentDeleteAll);

		// 全削除なので、ファイル名のみでいい.
	}

	/// <summary>
	/// 『プレゼント削除』のAPIをセット.
	/// </summary>
	public void SetParam_PresentProtect(Present present){
		this._Check(Type.PresentProtect);

		// プレゼントID.
		this.task.Params.Add("present_id", present.PresentId.ToString() );

		// 保護するかどうか.
		this.task.Params.Add("is_protect", present.IsProtected()==true ? "1" : "0" );

		// ローカル範囲のAPI.
		this.task.ShowConnectWindow = false;
	}

	/// <summary>
	/// 『フレンド申請』のAPIをセット.
	/// </summary>
	public void SetParam_RequestFriend(string targetId){
		this._Check(Type.RequestFriend);

		// 相手のユーザーID
		this.task.Params.Add("targetId", targetId );
	}

	/// <summary>
	/// 『フレンド承認』のAPIをセット.
	/// </summary>
	public void SetParam_GrantFriend(string targetId){
		this._Check(Type.GrantFriend);

		// 相手のユーザーID
		this.task.Params.Add("targetId", targetId );
	}

	/// <summary>
	/// 『フレンド拒否』のAPIをセット.
	/// </summary>
	public void SetParam_RefuseFriend(string targetId){
		this._Check(Type.RefuseFriend);

		// 相手のユーザーID
		this.task.Params.Add("targetId", targetId );
	}

	/// <summary>
	/// 『フレンド全拒否』のAPIをセット.
	/// </summary>
	public void SetParam_RefuseFriends(){
		this._Check(Type.RefuseFriends);
	}

	/// <summary>
	/// 『フレンド解除』のAPIをセット.
	/// </summary>
	public void SetParam_CancelFriend(string targetId){
		this._Check(Type.CancelFriend);

		// キャンセルの場合は、既にフレンドになった人としてる.
		// 相手のユーザーID
		this.task.Params.Add("targetId", targetId );
	}

	/// <summary>
	/// 『フレンド情報更新』のAPIをセット.
	/// </summary>
	public void SetParam_UpdateFriendInfo(Friend friend){
		this._Check(Type.UpdateFriendInfo);

		// 相手のユーザーID.
		this.task.Params.Add("targetId", friend.FriendPlayerStatus.UserID );

		// お気に入りフラグ.
		this.task.Params.Add("is_favorite", friend.IsFavorite==true ? "1" : "0" ); 

		// 新規フラグ.
		this.task.Params.Add("is_new", friend.IsNew==true ? "1" : "0" );
		
		// ローカル範囲のAPI.
		this.task.ShowConnectWindow = false;
	}

	/// <summary>
	/// 『フレンド検索』のAPIをセット.
	/// </summary>
	public void SetParam_SearchFriend(string friendCode){
		this._Check(Type.SearchFriend);

		// フレンドコード
		this.task.Params.Add("friendCode", friendCode );
	}

	/// <summary>
	/// 『合成(強化)』のAPIをセット.
	/// </summary>
	public void SetParam_StrongCompose(
		int source_slot_id,
		int material_slot_id_1,
		int material_slot_id_2 = 0,
		int material_slot_id_3 = 0,
		int material_slot_id_4 = 0,
		int material_slot_id_5 = 0
	){
		this._Check(Type.StrongCompose);

		this.task.Params.Add("source_slot_id", source_slot_id.ToString() );
		this.task.Params.Add("material_slot_id_1", material_slot_id_1.ToString() );
		this.task.Params.Add("material_slot_id_2", material_slot_id_2.ToString() );
		this.task.Params.Add("material_slot_id_3", material_slot_id_3.ToString() );
		this.task.Params.Add("material_slot_id_4", material_slot_id_4.ToString() );
		this.task.Params.Add("material_slot_id_5", material_slot_id_5.ToString() );

		//結果の計算しておく（計算が面倒なため.
		ComposeInfo.SourceCharacter = (Character)UserCharacter.getSlotId(source_slot_id).Clone();
	}

	/// <summary>
	/// 『合成(進化)』のAPIをセット.
	/// </summary>
	public void SetParam_EvolveCompose(SlotId source_slot_id){
		this._Check(Type.EvolveCompose);

		this.task.Params.Add("source_slot_id", source_slot_id.ToString() );

		//結果の計算しておく（計算が面倒なため.
		ComposeInfo.SourceCharacter = (Character)UserCharacter.getSlotId((int)source_slot_id).Clone();
	}

	/// <summary>
	/// 『合成(売却)』のAPIをセット.
	/// </summary>
	public void SetParam_SellCharacter(
		SlotId sell_slot_id_1,
		SlotId sell_slot_id_2,
		SlotId sell_slot_id_3,
		SlotId sell_slot_id_4,
		SlotId sell_slot_id_5,
		SlotId sell_slot_id_6,
		SlotId sell_slot_id_7,
		SlotId sell_slot_id_8,
		SlotId sell_slot_id_9,
		SlotId sell_slot_id_10
	){
		this._Check(Type.SellCharacter);

		this.task.Params.Add("sell_slot_id_1", sell_slot_id_1.ToString() );	
		this.task.Params.Add("sell_slot_id_2", sell_slot_id_2.ToString() );
		this.task.Params.Add("sell_slot_id_3", sell_slot_id_3.ToString() );
		this.task.Params.Add("sell_slot_id_4", sell_slot_id_4.ToString() );
		this.task.Params.Add("sell_slot_id_5", sell_slot_id_5.ToString() );
		this.task.Params.Add("sell_slot_id_6", sell_slot_id_6.ToString() );
		this.task.Params.Add("sell_slot_id_7", sell_slot_id_7.ToString() );
		this.task.Params.Add("sell_slot_id_8", sell_slot_id_8.ToString() );
		this.task.Params.Add("sell_slot_id_9", sell_slot_id_9.ToString() );
		this.task.Params.Add("sell_slot_id_10", sell_slot_id_10.ToString() );
	}
	
	/// <summary>
	/// 売却APIを送信
	/// </summary>
	/// <param name="slot_id_list">スロットIDのリスト</param>
	public void SetParam_SellCharacter(List<int> slot_id_list){
		this._Check(Type.SellCharacter);
		
		int count = 1;
		if (slot_id_list != null){
			foreach (int slot_id in slot_id_list){
				if (10 < count){
					break;
				}
				task.Params.Add("sell_slot_id_" + count, slot_id.ToString());
				count++;
			}
		}
		
		for (; count <= 10; count++){
			task.Params.Add("sell_slot_id_" + count, "0");
		}
	}

	/// <summary>
	/// 『パーツ進化』のAPIをセット.
	/// </summary>
	public void SetParam_PartsEvolve(PartsId parts_id){
		this._Check(Type.PartsEvolve);

		this.task.Params.Add("parts_id", parts_id.ToString() );	
	}
	
	/// <summary>
	/// 『挑戦者の道』のBOX更新のAPIをセット.
	/// </summary>
	public void SetParam_UpdateBoxChara(Character chara){
		this._Check(Type.UpdateBoxChara);		

		this.task.Params.Add("slot_id", chara.SlotId.ToString() );

		this.task.Params.Add("is_new", chara.IsNew==true ? "1" : "0");
		this.task.Params.Add("is_lock", chara.IsLock==true ? "1" : "0");

		this.task.ShowConnectWindow = false;
	}

	/// <summary>
	/// 『ミッションがクリア可能かどうか』のAPIをセット.
	/// </summary>
	public void SetParam_MissionCheck(MissionId mission_id){
		this._Check(Type.MissionCheck);

		this.task.Params.Add("mission_id", ( (int)mission_id ).ToString() );	
		this.task.ShowConnectWindow = false;
	}

	/// <summary>
	/// 『ミッションクリア』のAPIをセット.
	/// </summary>
	public void SetParam_MissionClear(MissionId mission_id){
		this._Check(Type.MissionClear);

		this.task.Params.Add("mission_id", ( (int)mission_id ).ToString() );	
	}

	/// <summary>
	/// 『通常ガチャ』のAPIをセット.
	/// </summary>
	public void SetParam_NormalGacha(int num){
		this._Check(Type.NormalGacha);

		this.task.Params.Add("num", num.ToString() );	
	}

	/// <summary>
	/// 『プレミアムガチャ』のAPIのセット.
	/// </summary>
	public void SetParam_PremiumGacha(){
		this._Check(Type.PremiumGacha);
	}

	/// <summary>
	/// 『プレミアムガチャ10回セット』のAPIセット.
	/// </summary>
	public void SetParam_PremiumGacha10(){
		this._Check(Type.PremiumGacha10);
	}

	/// <summary>
	/// ボックス拡張購入
	/// </summary>
	public void SetParam_ShopBoxExt(){
		this._Check(Type.ShopBoxExt);
	}

	/// <summary>
	/// スタミナ回復
	/// </summary>
	public void SetParam_ShopStaminaMax(){
		this._Check(Type.ShopStaminaMax);
	}

	/// <summary>
	/// デバッグアイテム購入
	/// </summary>
	/// <param name="orb_f"></param>
	/// <param name="orb_p"></param>
	public void SetParam_ShopUpdateItem(int orb_f, int orb_p ){
		this._Check(Type.ShopUpdateItem);

		if( Toolbox.DebugManager.Programer["dev_a"].flag ){
			this.task.Params.Add("orb_f", orb_f.ToString() );
			this.task.Params.Add("orb_p", orb_p.ToString() );
		}
	}

	/// <summary>
	/// デバック用にサーバー上のユーザー基本情報を削除する
	/// </summary>
	public void SetParam_DeleteUserstatus(){
		this._Check(Type.DeleteUserstatus);
		
		this.task.Params.Add("c1", "1" );
		this.task.Params.Add("c2", "1" );
		this.task.Params.Add("c3", "1" );
	}

	/// <summary>
	/// デバック用にサーバー上のアイテム個数をセットする
	/// </summary>
	public void SetParam_CustomItem(string itemId, int value){
		this._Check(Type.CustomItem);

		this.task.Params.Add("itemId", itemId );
		this.task.Params.Add("itemValue", value.ToString() );
	}

	/// <summary>
	/// クエスト編集用 デバック用にサーバー上のアイテム個数をセットする
	/// </summary>
	public void SetParam_StageEdit(string itemId, int value){
		this._Check(Type.StageEdit);
			
		this.task.Params.Add("itemId", itemId );
		this.task.Params.Add("itemValue", value.ToString() );
	}

	/// <summary>
	/// デバック用にサーバー上のピック次済みフラグを全削除
	/// </summary>
	public void SetParam_ReleaseAllData(){
		this._Check(Type.ReleaseAllData);
		
		// パラメータなし.
	}
	
	/// <summary>
	/// デバック用にマスタデータに登録されているキャラクターをすべて1体ずつ所持
	/// </summary>
	public void SetParam_AddCharacterAll(){
		this._Check(Type.AddCharacterAll);
		
		// パラメータなし.
	}

	/// <summary>
	/// デバック用にサーバー上でキャラクターを指定した数だけ増やす
	/// </summary>
	public void SetParam_AddCharacter(int chara_mid, int num){
		this._Check(Type.AddCharacter);
		
		this.task.Params.Add("chara_mid", chara_mid.ToString() );
		this.task.Params.Add("num", num.ToString() );
	}
    
	/// <summary>
	/// デバック用にサーバー上で編集タスクを行うコマンド
	/// </summary>
	public void SetParam_DebugCommand(string action, string param_csv){
		this._Check(Type.DebugCommand);
		
		this.task.Params.Add("action", action );
		this.task.Params.Add("param_csv", param_csv );
	}

	/// <summary>
	/// 『レイドランキング５位～１０位』のAPIのセット.
	/// </summary>
	public void SetParam_RaidRankingData(string text)
	{
		this._Check(Type.RaidRanking);
		
		this.task.Params.Add("raid_ranking_id", text);
	}	

	/// <summary>
	/// 『レイドイベント参加履歴』のAPIのセット.
	/// </summary>
	public void SetParam_RaidHistory(string text)
	{
		this._Check(Type.RaidHistory);
		
		this.task.Params.Add("raid_event_id", text);
	}	

	/// <summary>
	/// レイドイベント終了通信.
	/// </summary>
	public void SetParam_RaidResult(string raidEventId, string helperId, bool is_win, int damage,int raid_id)
	{
		this._Check(Type.RaidEventResult);
		
		this.task.Params.Add("raid_event_id", raidEventId);
		this.task.Params.Add("helper_id", helperId);
		this.task.Params.Add("is_win", is_win ? "1" : "0");
		this.task.Params.Add("damage", damage.ToString());
		this.task.Params.Add("raid_id", raid_id.ToString());
		
		this.task.ShowConnectWindow = false;
	}

	/// <summary>
	/// チュートリアルデータ設定通信.
	/// </summary>
	public void SetParam_TutorialSetting(string user_name, int select_index)
	{
		this._Check(Type.TutorialSetting);
		
		this.task.Params.Add("user_name", user_name);
		this.task.Params.Add("select_index", select_index.ToString());

		this.task.isNotEncrypted = true;
	}

	/// <summary>
	/// レイド救援要請発信(送った時点でサーバーでイベント参加やココに所属、救援要請送信済み(レイドボス救援要請ボタン)に)
	/// </summary>
	public void SetParam_RaidSendHelp(string raidEventId, string[] userIdList)
	{
		this._Check(Type.RaidSendHelp);
		
		this.task.Params.Add("event_id", raidEventId);
		if (userIdList != null)
		{
			int count = 1;
			foreach (string userId in userIdList)
			{
				this.task.Params.Add("helperId" + count, userId);
				count++;
			}
		}
	}
	
	/// <summary>
	/// 『名前設定』のAPIをセット.
	/// </summary>
	public void SetParam_UpdateName(string name){
		this._Check(Type.UpdateName);
		
		// プレイヤー名
		this.task.Params.Add("name", name);
		this.task.isNotEncrypted = true;
	}
	
	/// <summary>
	/// 『初対面』のAPIをセット.
	/// </summary>
	public void SetParam_FirstMeeting(string meetId1 = "", string meetId2 ="", string meetId3 ="", string meetId4 =""){
		this._Check(Type.FirstMeeting);
		
		this.task.Params.Add("meetId1", meetId1);
		this.task.Params.Add("meetId2", meetId2);
		this.task.Params.Add("meetId3", meetId3);
		this.task.Params.Add("meetId4", meetId4);
	}

	/// <summary>
	/// 引き継ぎコード発行。
	/// </summary>
	public void SetParam_TakeOverIssue(){
		this._Check(Type.TakeOverIssue);
	}

	/// <summary>
	/// 引き継ぎ可能か確認
	/// </summary>
	/// <param name="id"></param>
	/// <param name="code"></param>
	public void SetParam_TakeOverCheck(string id, string code){
		this._Check(Type.TakeOverCheck);
		
		this.task.Params.Add("target_uid", id);
		this.task.Params.Add("transCode", code);
		this.task.isNotEncrypted = true;
	}

	/// <summary>
	/// 引き継ぎ決定
	/// </summary>
	/// <param name="id"></param>
	/// <param name="code"></param>
	public void SetParam_TakeOverDecide(string id, string code){
		this._Check(Type.TakeOverDecide);
		
		this.task.Params.Add("target_uid", id);
		this.task.Params.Add("transCode", code);
		this.task.isNotEncrypted = true;
	}

	public void SetParam_SerialCode(string code){
		this._Check(Type.SerialCode);
		this.task.Params.Add("code", code);
		this.task.isNotEncrypted = true;
	}

	public void SetParam_Information(int num, int page){
		this._Check(Type.Information);
		this.task.Params.Add("num", num.ToString() );
		this.task.Params.Add("page", page.ToString() );
	}

	public void SetParam_SuspendReturn(){
		this._Check(Type.SuspendReturn);
		this.task.isNotEncrypted = true;		// 暗号化はしない
		this.task.isUnanableInOffline = true;	// オフラインの時は処理しない
		this.task.ShowConnectWindow = false;	// コネクトウィンドウ表示なし
	}

	public void SetParam_PaymentLog(int num, int page){
		this._Check(Type.PaymentLog);
		this.task.Params.Add("num", num.ToString() );
		this.task.Params.Add("page", page.ToString() );
	}

	public void SetParam_PaymentSetAge(int age){
		this._Check(Type.PaymentSetAge);
		this.task.Params.Add("age", age.ToString() );
	}


	public void SetParam_GetUserInfo(){
		this._Check(Type.GetUserInfo);
	}

	public void SetParam_ToHome(){
		this._Check(Type.ToHome);
	}

	public void SetParam_GetUserId(){
		this._Check(Type.GetUserId);
		string key = PlayerPreference.AuthKey;
		task.Params.Add("key", key );
		task.isNotEncrypted = true;
	}
	
	public void SetParam_TutorialLog(int tutorial_progress ){
		this._Check(Type.TutorialLog);
		this.task.Params.Add("prg", tutorial_progress.ToString() );
		this.task.isUnanableInOffline = true;	// オフラインの時は処理しない
	}

	/// <summary>
	/// マルチロビー府ちょさいの為、デバッグ用。
	/// </summary>
	/// <param name="lobbyData"></param>
	public void SetParam_InsertMultiLobbyData( NtMultiRoom lobbyData ){
		int QID = (int)lobbyData.QuestId;
		int _isEventQuest = ( lobbyData.IsEventQuest == true ) ? (1) : (0);
		int CMID	      = (int)lobbyData.CharaMid;
		int crarity       = (int)lobbyData.CharaRarity;
		int cAttr         = (int)lobbyData.CharaAttribute;
		string latlng     = string.Concat(new object[]{ "POINT(", lobbyData.Longitude, " ", lobbyData.Latitude, ")" });
		int iDisplay      = ( lobbyData.IsDisplay == true ) ? (1) : (0);
		
		
		this._Check(Type.InsertMultiLobbyData);
		
		task.Params.Add("name", lobbyData.Name );
		task.Params.Add("questId", QID.ToString() );
		task.Params.Add("isEventQuest", _isEventQuest.ToString() );
		
		task.Params.Add("rank", lobbyData.UserRank.ToString()  );
		
		task.Params.Add("charaMid", CMID.ToString() );
		task.Params.Add("charaLv", lobbyData.CharaLv.ToString() );
		task.Params.Add("charaRarity", crarity.ToString() );
		task.Params.Add("charaAttribute", cAttr.ToString() );
		task.Params.Add("charaLuck", lobbyData.CharaLuck.ToString() );

		task.Params.Add("password", lobbyData.Password.ToString() );    

		task.Params.Add("latlng", latlng );
		task.Params.Add("isDisplay", iDisplay.ToString() );
	}

	/// <summary>
	/// ロビーデータ一覧取得リクエスト
	/// </summary>
	public void SetParam_SearchMultiLobbyDataByGEORange( MultiLobbySearch multiLobbySearch){
		this._Check(Type.SearchMultiLobbyDataByGEORange);
		task.Params.Add("lng", multiLobbySearch.Longitude.ToString() );
		task.Params.Add("lat", multiLobbySearch.Latitude.ToString() );
		task.Params.Add("startLng", multiLobbySearch.StartLongitude.ToString() );
		task.Params.Add("startLat", multiLobbySearch.StartLatitude.ToString() );
		task.Params.Add("endLng", multiLobbySearch.EndLongitude.ToString() );
		task.Params.Add("endLat", multiLobbySearch.EndLatitude.ToString() );
		task.Params.Add("password", multiLobbySearch.Password.ToString() );
	}

	/// <summary>
	/// ロビーデータ非表示リクエスト
	/// </summary>
	public void SetParam_HideMultiLobbyData(string hideUserId){
		this._Check(Type.HideMultiLobbyData);
		task.Params.Add("hideUserId",hideUserId );
	}

	public void SetParam_InformationCheck(){
		this._Check(Type.InformationCheck);
	}


 	public void SetParam_SetPushId(string push_id ){
		this._Check(Type.SetPushId);
		task.Params.Add("pushId",push_id );
 		task.isNotEncrypted = true; //***要監視
 	}

	public void SetParam_CountDounDischarge(){
		this._Check(Type.CountDownGachaDischarge);
	}

}
