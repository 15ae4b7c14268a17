/*
 * Runs one server request as a Unity coroutine and handles its outcome. ConnectBase builds a form
 * from Params and the common fields, then posts it or takes a mock reply. It resends after
 * transport errors and parses the JSON reply through RequestResponce. On failure it shows a dialog
 * and waits for the player before retrying or resetting. Params are either Blowfish-encrypted into
 * one contents field or sent as they are, and each send gets a fresh nonce and timestamp. The
 * dialog callbacks and the coroutine share the wait_message flag, ConnectProcess tracks the stage,
 * and Delegate receives the final EndCode.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using static Mirabex.Data;

public class NetworkTaskBase
{

    /// <summary>
    /// Stage of the request cycle, set by ConnectBase as it moves from sending to parsing, error
    /// handling and the completion callback.
    /// </summary>
    public enum ConnectProcessType {
        None = 0,           // 初期化
        Setup,              // 共通パラメータセットアップ
        Connecting,         // 接続処理中
        Analyse,            // 通信結果中
        Delegate,           // デリゲートからの遷移待ち
        Error,              // エラー中  
    };

	// delcare enum
	// エラーコードの種類
	public enum ErrorDrawCode {
		/// <summary>
		/// The numeric value becomes the first two digits of the code shown in error dialogs; see
		/// ErrorDialogCode.
		/// </summary>
		Connect = 0x01,			// 通信接続エラー
		Server = 0x02,			// サーバー側でのエラー
		Json = 0x03,			// json解析時のエラー
		Http = 0x04,			// Httpエラー
		Other = 0x05,			// 予期せぬエラー
	}

  // 結果コード
	public enum EndCode {
		/// <summary>
		/// ConnectBase reports ErrorConnect only for an offline timeout; every other transport,
		/// parse or server failure becomes FatalError.
		/// </summary>
		Success = 0x00,			/* 正常終了 */
		ErrorConnect = 0x01,	/* 通信エラー */
		FatalError = 0x02,		/* 異常(アプリ側/通信側でも発生しない)のため再接続ボタンを出さない */
	}

	/// <summary>
	/// Used only while offline: each 1.0 s lapse counts down timeoutRetry, so with 5 the request
	/// gives up at the sixth lapse, about six seconds.
	/// </summary>
	private readonly float timeoutInterval = 1.0f;	/* タイムアウトなのでもう一度送る */
	private readonly int timeoutRetry = 5;			/* タイムアウトなのでもう一度送る回数 */
	/// <summary>
	/// Extra sends allowed after a transport error before it is reported, so a persisting error is
	/// sent up to 11 times per round.
	/// </summary>
	private readonly int errorRetryCount = 10;  // 試行回数

	/// <summary>
	/// Read once per instance at construction; getURL prepends it to every action.
	/// </summary>
	public string dns = CustomPreference.GetApplicationServerURL();

	private readonly string DialogTitle_Error = "通信エラーが発生しました";


	#region Proparty

	/// <summary>
	/// Request fields set by the caller; ConnectBase adds contents and the common fields with Add,
	/// so none of those keys may already be present or Add throws.
	/// </summary>
	public Dictionary<string, string>	Params { get; set; }			    /* ポストパラメータ */
	/// <summary>
	/// When set, the reply comes from NetworkMockGenerator for NowActionId and nothing is sent,
	/// even when offline.
	/// </summary>
	public   bool				Mock { get; set; }	  			      /* モックを返す */
	/// <summary>
	/// Also feeds the dialog error code and selects the login case in CodedParamsBase.
	/// </summary>
	public   int				NowActionId { get; set; }				  /* 呼び出しされたアクションID */
					 string				ResponceText { get; set; }			/* 通信後のレスポンス */
					 /// <summary>
					 /// Set from the server's errorCode on an ng reply; a negative value makes the
					 /// error dialog offer reset instead of retry.
					 /// </summary>
					 int				ErrorCode { get; set; }					/* 通信時のエラーコード */
					 string				ErrorText { get; set; }					/* 通信時のエラーテキスト */
					 string				ErrorUrl { get; set; }					/* 通信時のエラーURL */
					 NetworkManager.MaintenanceParam ErrorParamMenteSatate { get; set; }/* 通信時のメンテナンス状態 */
					 /// <summary>
					 /// Stays true only while the device is unreachable; the mock and send paths
					 /// clear it first.
					 /// </summary>
					 bool				isConnecting { get; set; }				/* 現在通信中? */
	private  float				interval;					/* インターバル時間 */
	private  int				retryCount;					/* リトライ回数 */

	/// <summary>
	/// Called once with the final EndCode, after all retries and dialogs.
	/// </summary>
	public Action<EndCode>				Delegate { get; set; }				/* 終了後コールするヤツ */
	/// <summary>
	/// Content blocks to parse from a reply; an empty list means every block.
	/// </summary>
	public List<NetworkTaskAnalyser.BlockType>	AnalyseList { get; set; }
	public bool							ShowConnectWindow { get; set; }			/* 通信中ウィンドウを出現させるかのフラグ */
	public ConnectProcessType           ConnectProcess { get; set; }      // 通信進行状況
	/// <summary>
	/// Raised by ErrorConnectStartup and cleared by the dialog buttons; ConnectBase yields each
	/// frame while it is set.
	/// </summary>
	private bool						wait_message = false;
	public  bool						isRetry { get; set; }
	public  bool						isNotEncrypted { get; set; }
	/// <summary>
	/// When set, an offline timeout produces an empty JSON object as a successful reply instead of
	/// an error.
	/// </summary>
	public  bool						isUnanableInOffline { get; set; }
	#endregion

  public NetworkTaskBase() {
		Params = new Dictionary<string, string>();
		Params.Clear();
		Delegate = null;
	    AnalyseList = new List<NetworkTaskAnalyser.BlockType>();
	    AnalyseList.Clear();
	    isRetry = true;
	    isNotEncrypted = false;
	    isUnanableInOffline = false;

	    ConnectProcess = ConnectProcessType.Setup;
  }

    // virtual function - 継承先の独自処理
    public virtual IEnumerator Connect()
    {yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 3.5f)); 
	}

	/// <summary>
	/// Fields sent in clear with every request; Add throws on an existing key, so this can run only
	/// once per dictionary. aid takes one number from the shared counter.
	/// </summary>
	public void AddCommonParameters(Dictionary<string, string> aDic) {
		aDic.Add("userId", UserStatus.UserId);
		aDic.Add("deviceId", Toolbox.NetworkManager.GetDeviceUniqueId());
		aDic.Add("app_ver", Mirabex.Data.Static.SystemParam.ClientRevision.ToString());
		aDic.Add("uid", UserStatus.UserId);
		aDic.Add("plf", GetPlatformCode());
		aDic.Add("acs", "mirabex");
		aDic.Add("aid", GetAid());
		aDic.Add("country", GetCountryCode());
	}

	/// <summary>
	/// Run it once per instance: a second call would Add contents and the common keys again and
	/// throw. Its waits are frame yields, so it must be driven as a coroutine.
	/// </summary>
	protected IEnumerator ConnectBase(string action) {
		ConnectProcess = ConnectProcessType.Connecting;

		if( ShowConnectWindow ) {
			Toolbox.NowLoadingManager.InstantShowNowLoading();
		}

		EndCode code = EndCode.Success;
		string notify = null;

		// Unencrypted mode keeps the caller's fields as form fields and sends an empty JSON object
		// as contents; otherwise all caller fields are serialized into the encrypted contents and
		// removed.
		if (isNotEncrypted || Toolbox.NetworkManager.DebugIsNotEncrypted || CustomPreference.UseCustomUserId) {
			Params.Add("contents", "{}");
		} else {
			string contents = CodedParams();
			Params.Clear();
			Params.Add("contents", contents);
		}

		// Added after encryption, so these fields are never inside contents.
		AddCommonParameters(Params);

		bool retryAll;
		// One round per retry chosen in the error dialog; Params is reused, so contents and aid
		// stay the same across rounds.
		do {
			int error_retry_count = errorRetryCount;
			float startTime;
			bool retryConnect;

			// Resends after transport errors while error_retry_count lasts, building a fresh form
			// each time.
			do {
				ConnectProcess = ConnectProcessType.Connecting;

				WWWForm form = null;
				form = new WWWForm();
				foreach (string key in Params.Keys)
				{
					form.AddField(key, Params[key]);
				}

				// Regenerated for every send, so each attempt carries a new nonce and timestamp.
				string nnc = GetNnc();
				form.AddField("nnc", nnc);
				form.AddField("tms", getUnixTimestamp());

				startTime = Time.realtimeSinceStartup;
				string url = getURL(action);

				foreach (string key in Params.Keys) {
					form.AddField(key, Params[key]);
				}

				isConnecting = true;
				interval = timeoutInterval;
				retryCount = timeoutRetry;

				// Loops until a reply or an error exists; when offline it waits out one interval
				// and then checks reachability again.
				while(true) {

					bool offline = false;

					if (Mock) {
						isConnecting = false;
						NetworkMockGenerator mock = new NetworkMockGenerator();
						ResponceText = mock.Get((NetworkManager.Type)NowActionId, 0);
						ErrorText = null;
					} else if (Application.internetReachability == NetworkReachability.NotReachable) {
						offline = true;
					}

					if (!offline && !Mock) {
						isConnecting = false;

						// Debug flags force an empty reply with error text, exercising the retry
						// and dialog paths without a real failure.
						if (Toolbox.NetworkManager.DebugIsErrorConnect) {
							ResponceText = string.Empty;
							ErrorText = "通信接続エラーテスト.";
						} else {

							// send
							WWW www = new WWW(url, form);
							// Yielding the WWW object resumes the coroutine when the transfer
							// ends; a null error means the transfer succeeded.
							yield return www; // wait

							if (Toolbox.NetworkManager.DebugIsErrorResponse) {
								ResponceText = string.Empty;
								ErrorText = "通信返り値エラーテスト.";
							} else {
								// 結果取得
								ResponceText = www.text;
								ErrorText = www.error;
							}

							www.Dispose ();
						}
					}

					
					// Runs only when offline: interval counts down frame by frame, and each lapse
					// lowers retryCount; once it drops below zero the request is abandoned.
					while (isConnecting) {
						interval -= Time.deltaTime;
						if (interval <= 0.0f) {
							retryCount--;
							if (retryCount < 0) {
								//タイムアウト処理 ！
								if( isUnanableInOffline ) {
									// Offline-tolerant tasks end here with a successful empty
									// reply.
									isConnecting = false;
									ResponceText = "{}";
									ErrorText = null;
									break;
								}
								ErrorText = Toolbox.SystemText.Get("net_msg_0001");
								isConnecting = false;
								code = EndCode.ErrorConnect;

								// Zeroing this skips the resend loop, so an offline timeout is
								// reported at once.
								error_retry_count = 0;
							}
							// Leaves after every lapse so the outer loop re-checks reachability;
							// if the device is back online the request is sent.
							break;
						}
						yield return 0;
					}

					if (!isConnecting) {
						break;
					}
					if (isConnecting) {
						// リトライはされたが、もう一度リトライ
						interval = timeoutInterval;
					}
				}

				retryConnect = false;
				// Any transport error, including debug ones, spends one resend and waits one
				// frame; server ng replies are not seen here.
				if (ErrorText != null && 0 < error_retry_count) {
					error_retry_count -= 1;
					yield return 0;
					retryConnect = true;
				}
			} while (retryConnect);


			float requiredTime = Time.realtimeSinceStartup - startTime;

			// エラー発生したら、戻り値返す
			if (ErrorText != null) {
				// Whatever the transport said, the player sees the generic message prefixed with
				// the Json code, e.g. [0312] for NowActionId 12.
				ErrorText = Toolbox.SystemText.Get("net_msg_0001");
				ErrorText = "ErrorCode:" + ErrorDialogCode(ErrorDrawCode.Json) + "\n" + ErrorText;
				
				// Only the offline timeout has already set ErrorConnect.
				if (code == EndCode.Success) {
					code = EndCode.FatalError;
				}
			} else {  
				ConnectProcess = ConnectProcessType.Analyse;
				startTime = Time.realtimeSinceStartup;
				try {
					// Parsed only after a clean transfer; server ng replies arrive as
					// MirabexNetworkException.
					code = RequestResponce(ResponceText);
				} 
				catch (MirabexNetworkException e) {
					code = EndCode.FatalError;

					// For error -5 the server message is shown alone; otherwise it is prefixed
					// with the code.
					if (ErrorCode == -5) {
						ErrorText = e.Message;
					} else {
						ErrorText =  "ErrorCode:" + ErrorDialogCode(ErrorDrawCode.Json);
						ErrorText = ErrorText + "\n" + e.Message;
					}

					// Kept so the error path can open the URL sent by the server.
					notify = e.Url;  // 埋め込みURL  

				} catch (Exception e) {
					// Any other parse failure, such as an empty reply or malformed JSON, gets a
					// fixed message.
					code = EndCode.FatalError;
					ErrorText = "\nErrorCode:" + ErrorDialogCode(ErrorDrawCode.Json);
					ErrorText = ErrorText + "\n" + Toolbox.SystemText.Get("net_msg_0002");
					notify = null;
				}
			}

			retryAll = false;
			// エラーの場合
			if (code != EndCode.Success) {
				ConnectProcess = ConnectProcessType.Error;
				// エラー時かつ埋め込みURLがあったら
				if ( notify != null) {
					// Split on spaces: "A B" opens B, a single token opens itself.
					string[] urls = notify.Split(' ');
					if (urls.Length >= 2) {
						Application.OpenURL(urls[1]);
					} else {
						Application.OpenURL(urls[0]);
					}
				}
				// Retry is offered unless the server sent a negative error code.
				isRetry = true;

				// サーバーの戻り値かつエラーだったら
				if( ErrorCode < 0 ) {
					isRetry = false;
				}

				// Shows one dialog, then yields each frame until a button clears wait_message.
				ErrorConnectStartup();
				while( ErrorConnectSelecting() ) {
					yield return 0;
				}

				// A retry restarts the outer round; otherwise the failure code goes to Delegate.
				if( isRetry ) {
					retryAll = true;
				}
			}
		} while (retryAll);

		// Reached on success or when the error dialog did not choose retry.
		if ( ShowConnectWindow ) {
			Toolbox.NowLoadingManager.StopNowLoading();
		}

		if (Delegate != null) {
			ConnectProcess = ConnectProcessType.Delegate;
			Delegate( code );
		}

		// None marks the task idle again.
		ConnectProcess = ConnectProcessType.None;
	}
    /// <summary>
    /// Parses the JSON reply. An ng statusHeader records ErrorCode, ErrorText, ErrorUrl and the
    /// maintenance state, then throws MirabexNetworkException; otherwise the contents block goes to
    /// NetworkTaskAnalyser and Success is returned.
    /// </summary>
    protected virtual EndCode RequestResponce(string text)
    {
		// エラーがあったら
		if (text == string.Empty) {
			// An empty reply throws a plain Exception, which ConnectBase reports with its generic
			// message.
			throw new Exception();
		}

		var code = EndCode.Success;
        // JSONからディクショナリ型に変換
        var dic = (System.Collections.IDictionary)JsonReader.Deserialize(text);
        // A missing or null statusHeader, a missing dataStatus, or any value other than ok or ng
        // counts as success.
        string key = "statusHeader";
        if (dic.Contains(key) && (dic[key] != null))
        {
            var dic_statusHeader = (System.Collections.IDictionary)dic[key];
            if (dic_statusHeader.Contains("dataStatus"))
            {
                switch (dic_statusHeader["dataStatus"].ToString())
                {
				case "ok":
					break;
				case "ng":
					ErrorCode = (int)dic_statusHeader["errorCode"];
					string msg = (string)dic_statusHeader["errorMessage"];
					ErrorText = msg;
					// An ng reply with an empty message is treated as malformed rather than as a
					// server error.
					if (ErrorText == string.Empty) {
						throw new Exception();
					}

					// ダイアログにERRLINK:パラメータが指定されていれば強制遷移URLを開く
					var dic_error_param = (System.Collections.IDictionary)dic_statusHeader["errorParam"];
					// errorParam is optional; an empty url is stored as null so no URL is opened.
					if (dic_error_param != null) {
						if (dic_error_param.Contains("url")) {
							ErrorUrl = dic_error_param["url"].ToString();
							if (ErrorUrl == string.Empty) {
								ErrorUrl = null;
							}
						}
						if (dic_error_param.Contains("mente_state")) {
							ErrorParamMenteSatate = (NetworkManager.MaintenanceParam)(int)dic_error_param["mente_state"];
						}
					}

					code = EndCode.FatalError;
					throw new MirabexNetworkException(ErrorText, ErrorUrl);
				default:
					break;
				}
			}
		}

        if (code == EndCode.Success) {
	        key = "contents";
	        if (dic.Contains(key) && (dic[key] != null))
	        {
	            var dic_contents = (System.Collections.IDictionary)dic[key];
					    // An empty AnalyseList parses every block; otherwise only the listed
					    // blocks, in list order.
					    if( AnalyseList.Count == 0 ) {
						    // 全て解析
						    NetworkTaskAnalyser.analyseAll(dic_contents);
					    } else {
							foreach( NetworkTaskAnalyser.BlockType block_type in AnalyseList ) {
								NetworkTaskAnalyser.analyse(block_type, dic_contents);
							}
					    }
        	}
        }

        return code;
	}

	/// <summary>
	/// Returns contents.errorInformation.message, or an empty string when contents or
	/// errorInformation is missing or null.
	/// </summary>
	protected string AnalyseErrorInfo(System.Collections.IDictionary dictionary) {
		string key = "contents";
		if (dictionary.Contains(key) && (dictionary[key] != null))
		{
			var dic_statusHeader = (System.Collections.IDictionary)dictionary[key];
			key = "errorInformation";
			if (dic_statusHeader.Contains(key) && (dic_statusHeader[key] != null))
			{
				var dic_errorInfo = (System.Collections.IDictionary)dic_statusHeader[key];
				return (string)dic_errorInfo["message"];
			}
		}

		return string.Empty;
	}
  
  protected virtual void RequestResponce_Mock()
  {
  }

	/// <summary>
	/// The action is appended with no separator: dns "D/", action "a" and user 7 give "D/a?uid=7".
	/// </summary>
	public string getURL(string action) {
		return dns + action + "?uid=" + UserStatus.UserId;
	}
  

    #region エラーダイアログ
	/// <summary>
	/// Raises wait_message first, then picks one dialog by ErrorCode: -5 outside emergency
	/// maintenance, -7 and -8 each get their own reset dialog, and others get retry or reset by
	/// isRetry. An emergency -5 falls through to the reset dialog, because negative codes clear
	/// isRetry.
	/// </summary>
	public void ErrorConnectStartup() {
		wait_message = true;

		if (ErrorCode == -5 && ErrorParamMenteSatate != NetworkManager.MaintenanceParam.emergency) {
			ErrorConnectMaintenance();
			return;
		}
		if (ErrorCode == -7) {
			ErrorConnectNGUser();
			return;
		}
		if (ErrorCode == -8) {
			ErrorConnectNonce();
			return;
		}
		if (isRetry) {
			string label = "リトライ";
			MirabexUIUtility.CreateErrorMessageBox(DialogTitle_Error ,
			                                       ErrorText,
			                                       label,
			                                       delegate() {
				// Only releases the wait; ConnectBase then starts another round.
				wait_message = false;
			},
			                                       null,
			                                       "NG"
			);
		} else {
			string label = Toolbox.SystemText.Get("lbl_btn_0010");
			MirabexUIUtility.CreateErrorMessageBox(DialogTitle_Error ,
			                                       ErrorText,
			                                       label,
			                                       CloseMsgWndSoftwareReset,
			                                       null,
			                                       "NG"
			);
		}
	}

	/// <summary>
	/// Flags maintenance globally; closing the message resets the software.
	/// </summary>
	public void ErrorConnectMaintenance() {
		DataVersionInformation.Maintenance = true;

		MirabexUIUtility.CreateErrorMessage(CloseMsgWndSoftwareReset, true, false, false, false);
	}

	/// <summary>
	/// Shows a fixed system message instead of the server text; its button resets.
	/// </summary>
	public void ErrorConnectNGUser() {
		string label = Toolbox.SystemText.Get("lbl_btn_0010");
		string comment = Toolbox.SystemText.Get("sys_msg_0037");
		MirabexUIUtility.CreateErrorMessageBox(DialogTitle_Error ,
		                                       comment,
		                                       label,
		                                       CloseMsgWndSoftwareReset,
		                                       null,
		                                       "NG"
		);
	}
	
	/// <summary>
	/// Same pattern as ErrorConnectNGUser, with its own fixed message.
	/// </summary>
	public void ErrorConnectNonce() {
		string label = Toolbox.SystemText.Get("lbl_btn_0010");
		string comment = Toolbox.SystemText.Get("net_msg_0011");
		MirabexUIUtility.CreateErrorMessageBox(DialogTitle_Error ,
		                                       comment,
		                                       label,
		                                       CloseMsgWndSoftwareReset,
		                                       null,
		                                       "NG"
		);
	}
	/// <summary>
	/// Polled each frame by ConnectBase; true while a dialog is open.
	/// </summary>
	public bool ErrorConnectSelecting() {
		return wait_message;
	}


	/// <summary>
	/// Releases the wait without resetting; both parameters are ignored.
	/// </summary>
	public void CloseMsgWnd( GameObject obj, MirabexCommonMessageBox msgBox ) {
		wait_message = false;
	}

	/// <summary>
	/// Releases the wait, then resets the software.
	/// </summary>
	public void CloseMsgWndSoftwareReset() {
		wait_message = false;
		MirabexSystem.SoftwareReset();
	}
	
	#endregion

#region 非公開メソッド

	/// <summary>
	/// Serializes every entry in Params to JSON and returns the encrypted Base64 text.
	/// </summary>
	private string CodedParams() {
		string contents = JsonWriter.Serialize(Params);
		string encodedParam = CodedParamsBase(contents);

		Debug.LogWarning( "Browfish:" + contents + " to " + encodedParam );
		return encodedParam;
	}

	/// <summary>
	/// Encrypts with Blowfish in ECB mode, keyed by the stored auth key, and Base64-encodes the
	/// bytes. Without an auth key nothing is encrypted: action 2 returns an empty string and any
	/// other action the literal "dummy".
	/// </summary>
	private string CodedParamsBase(string plain) {
		if (PlayerPreference.AuthKey == string.Empty) {
			if( NowActionId == 2 ) {	// Login
				return string.Empty;
			}
			return "dummy";
		}
		string key = PlayerPreference.AuthKey;
		BlowFishCS.BlowFish algorithm = new BlowFishCS.BlowFish(key);
		byte[] encryptedStringBytes = algorithm.Encrypt_ECB(System.Text.Encoding.UTF8.GetBytes(plain));
		return System.Convert.ToBase64String(encryptedStringBytes);
	}

	/// <summary>
	/// Lowercase hex, two characters per byte.
	/// </summary>
	private string ByteToHex(byte[] bytes) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		foreach (var b in bytes) {
			sb.Append(b.ToString("x2"));
		}
		return sb.ToString();
	}

    /// <summary>
    /// Both codes are constants sent with every request.
    /// </summary>
    public static string GetCountryCode()
	{
		return "japan";
	}

	public static string GetPlatformCode() {
		return "Android";
	}

	/// <summary>
	/// Pads the type and NowActionId to two digits each: Json (3) with action 12 gives [0312],
	/// while a three-digit action such as 105 is not cut, giving [03105]. The Http case appends
	/// httpCode.
	/// </summary>
	private string ErrorDialogCode(ErrorDrawCode errorType, string httpCode = "0") {
		string code;

		switch (errorType) {
		case ErrorDrawCode.Http:
			code = string.Format("[{0:D2}{1:D2}{2:D4}]", (int)errorType, NowActionId, httpCode);
			break;
		case ErrorDrawCode.Server:
		case ErrorDrawCode.Json:
		case ErrorDrawCode.Other:
		default:
			code = string.Format("[{0:D2}{1:D2}]", (int)errorType, NowActionId);
			break;
		}
		return code;
	}


    #endregion

		/* UTCのunixtimestamp */
	private static string getUnixTimestamp() {
		// Whole seconds since 1970-01-01 UTC as text; the fraction is truncated.
		System.DateTime  now = System.DateTime.Now;
		now = now.ToUniversalTime();

		//基準時刻
		System.DateTime baseTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
		//基準時刻からの経過秒数を求める
		return ((long)((TimeSpan)(now - baseTime)).TotalSeconds).ToString();
	}


	/// <summary>
	/// Static, so the count is shared by all tasks; two calls in the same second still differ.
	/// </summary>
	private static int IndexAid { get; set; }
	/// <summary>
	/// Format timestamp.aid.counter, e.g. 1000.aid.3.
	/// </summary>
	public string GetAid() {
		IndexAid++;
		return getUnixTimestamp() + ".aid." + IndexAid.ToString();
	}

	private static int IndexNnc { get; set; }
	/// <summary>
	/// Format timestamp.nnc.counter.md5-of-device-id.random; Random.Range excludes its upper bound,
	/// so the last part runs from 10000 to 99998.
	/// </summary>
	public string GetNnc() {
		IndexNnc++;
		string devUuid = Toolbox.NetworkManager.GetDeviceUniqueId();

		return getUnixTimestamp() + ".nnc." + IndexNnc.ToString() + "." + calcMd5(devUuid) + "." + UnityEngine.Random.Range(10000, 99999);
	}

	/// <summary>
	/// MD5 of the UTF-8 bytes as 32 lowercase hex characters.
	/// </summary>
	public static string calcMd5(string strToEncrypt){
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);

		System.Security.Cryptography.MD5CryptoServiceProvider md5 =
			new System.Security.Cryptography.MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);

		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		foreach (byte b in hashBytes) {
			sb.Append(b.ToString("x2"));
		}

		return sb.ToString();
	}

};
