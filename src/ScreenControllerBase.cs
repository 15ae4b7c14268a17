/*
 * Drives a screen through a fixed lifecycle as a per-frame state machine, calling virtual Func
 * hooks that derived screens override. Enter fetches the UI and slide managers, resets flags and
 * runs FuncInitialize; when that returns true the state moves to LoadBank and Update takes over.
 * Update then steps through the network wait, start animation, execution, end animation, asset
 * wait, finalization and end, using goto to run some following states in the same frame.
 * SetNextScreen or EndScreen start the exit, optionally with a fade or slide, and the End state
 * passes the stored next screen to the UI manager. m_timer restarts at zero on every state change.
 */
using UnityEngine;

/// <summary>
/// 画面基底クラス
/// </summary>
public abstract class ScreenControllerBase : MonoBehaviour
{
	//=================================================
	// 具象メンバ
	//=================================================
	public GarbezaUIManager UI;
	public MirabexScreenSlideManager ScreenSlideManager;

    /// <summary>
    /// サウンドセッターのデータベース名
    /// </summary>
    public string SEBank = string.Empty;
    /// <summary>
    /// Never cleared in this class, so LoadBank moves straight on to NetWork in the same frame.
    /// </summary>
    private bool m_isSEBank = true;

	//=================================================
	// プロパティ
	//=================================================
	/// <summary>
	/// 状態
	/// </summary>
	public enum eState
	{
	    /// <summary>
	    /// Order matters: Enter and Update advance with State + 1 and State++, so each value must
	    /// directly follow the state before it.
	    /// </summary>
	    Wait = 0,       ///< 待機
		Initialize,     ///< 初期化
        LoadBank,       ///< バンクロード
        NetWork,        ///< ローディング(ネットワーク)
		StartAnimation, ///< 開始演出
		Exec,           ///< 実行中
		EndAnimation,   ///< 終了演出
		AssetLoad,      ///< 次の画面のアセットロード
		Finalize,       ///< 終了処理
		End,            ///< 破棄
	}
	private eState m_state;				// 状態
	/// <summary>
	/// Seconds spent in the current state; the State setter zeroes it and Update adds
	/// Time.deltaTime every frame.
	/// </summary>
	public float m_timer;

	/// <summary>
	/// 状態取得
	/// </summary>
	public eState State
	{
		get { return m_state; }
		private set
		{
			m_state = value;
			m_timer = 0;
		}
	}

	/// <summary>
	/// 破棄フラグ
	/// </summary>
	public bool IsEnd()
	{
		return (State == eState.End);
	}

	//=================================================
	// 具象メンバ
	//=================================================
	/// <summary>
	/// 画面変更時にフェードするか
	/// </summary>
	public void SetScreenChangeFade(bool fade)
	{
		m_isFadeOut = fade;
	}

    public void SetScreenChangeSlide(bool slide)
    {
        m_isSlideOut = slide;
    }
    
	public bool m_isFadeOut;	// フェードアウトフラグ
	public bool m_isSlideOut;
    /// <summary>
    /// Control the automatic fade-in and slide-in after a successful network phase; clear them for
    /// a screen that reveals itself.
    /// </summary>
    public bool m_isAutoFadeIn = true;
    public bool m_isAutoSlideIn = true;
    
	/// <summary>
	/// 遅延開始
	/// </summary>
	public void SetWaitAppend(bool flag)
	{
		//------------------------------------------------
		// Waitの場合はInitializeの中で使用する
		//------------------------------------------------

		// Waitに入ったらフラグで解除する
		if (flag)
		{
			// If this runs inside FuncInitialize and it returns true, Enter's State + 1 turns Wait
			// into Initialize, which Update also ignores, so either way the screen waits for
			// SetWaitAppend(false).
			State = eState.Wait;
		}

		// Wait解除->StartAnimに移動する
		else
		{
			// 黒幕が閉じている場合/自動フラグがある、全レイヤじゃないとdefault以下が表示されてしまう
			if (UI.IsFadeOut && m_isAutoFadeIn)
			{
			    foreach (var layerKV in UI.Layers2D)
                {
                    UI.FadeIn(GarbezaUIValues.DefaultAnimeTime, Color.black, layerKV.Value, null, false);
                }
			}
			// Releasing the wait skips LoadBank and NetWork and goes straight to StartAnimation.
			State = eState.StartAnimation;
		}
	}

	/// <summary>
	/// BGM再生
	/// </summary>
	public void PlayBGM(string bgm = "")
	{
		// Null or empty names return early, so current music is neither replaced nor stopped.
		if(bgm == null || bgm == string.Empty){
			return;
		}
	    Toolbox.AudioManager.PlayMusic(bgm);
	}

	/// <summary>
	/// BGM停止
	/// </summary>
	public void StopBGM()
	{
        Toolbox.AudioManager.StopMusic();
	}

	//=================================================
	// 具象メンバ
	//=================================================
    private bool m_isEnter;
    /// <summary>
    /// While true the NetWork state waits; the end code stored by NetWorkEnd then decides whether
    /// to go on.
    /// </summary>
    private bool m_isNetwork;
    private NetworkTaskBase.EndCode m_networkEndCode;

    public void NetWorkStart()
    {
        m_isNetwork = true;
    }
    public void NetWorkEnd(NetworkTaskBase.EndCode code)
    {
        m_isNetwork = false;
        m_networkEndCode = code;
    }

	/// <summary>
	/// 実行処理
	/// 画面遷移するための準備を入れる
	/// </summary>
	public bool IsEnter
	{
		get { return m_isEnter; }
	}
	public void Enter()
	{
	    // Managers are fetched again on every Enter, overwriting any values set in the Inspector.
	    UI = Toolbox.UIManager;
        ScreenSlideManager = Toolbox.ScreenSlideManager;
	    m_isEnter = false;

        // 各フラグを初期化
        State = eState.Initialize;
        m_isFadeOut = false;
        m_isSlideOut = false;

        m_isNetwork = false;
        // Defaults to Success, so a screen that never starts a network task passes NetWork at
        // once.
        m_networkEndCode = NetworkTaskBase.EndCode.Success;

        // 初期化処理から始める開始への入り口
        bool isEndInitialize = FuncInitialize();
        //これが終わるまで入り口は開けない
        if (!isEndInitialize)
        {
            // The state stays Initialize, which Update ignores, so nothing advances until a later
            // Enter succeeds or another call changes the state.
            return;
        }
        
        m_isEnter = true;

        // Input stays off through loading and the start animation; it comes back after
        // FuncStartAnimation succeeds or when the network phase fails.
        UI.SetEventReceiver(false);

        // Initialize + 1 is LoadBank.
        State = State + 1;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		m_nextScreen = null;
	}

	/// <summary>
	/// 1フレーム目更新前処理
	/// </summary>
	void Start()
	{
	}

	/// <summary>
	/// 実行処理
	/// </summary>
	void Update()
	{
		bool isContinue;
		// Initialize has no case here, so that state does nothing.
		switch (State)
        {
			// 実行までの待機処理
			case eState.Wait:
				{
				}
				break;

            // サウンドバンクの読み込みチェック
            case eState.LoadBank:
                {
                    if (m_isSEBank)
                    {
                        State++;
                        // goto case runs the next state in this same frame instead of waiting a
                        // frame.
                        goto case eState.NetWork;
                    }
                }
                break;

            // ロード中
            case eState.NetWork:
				{
				    if (!m_isNetwork)
				    {
                        // On a failure code the screen stays in NetWork with input enabled until
                        // NetWorkEnd reports Success.
                        if (m_networkEndCode == NetworkTaskBase.EndCode.Success)
				        {
                        
                            // 通信成功
                            isContinue = FuncNetWork();
                            // Returning false keeps the screen in NetWork, so FuncNetWork is
                            // called again next frame; the early return also skips the timer
                            // increment.
                            if (!isContinue)
                            {
                                return;
                            }
                            
                            if (UI.IsFadeOut && m_isAutoFadeIn)
                            {
                                float time = GarbezaUIValues.DefaultAnimeTime;
                                bool isEnd = false;
                                // Only the fade-out layer is faded in here, whereas SetWaitAppend
                                // fades in every 2D layer.
                                UI.FadeIn(time, Color.black, UI.FadeOutLayer, null, isEnd);
                            }

                            // スライドイン
                            if (m_isAutoSlideIn)
                            {
                                ScreenSlideManager.FadeInParts(null);
                            }
                            
                            State++;
                            goto case eState.StartAnimation;
                        }
                        else
                        {
                            // 通信失敗
                            UI.SetEventReceiver(true);
                        }
				    }
				}
				break;

			// 開始演出
			case eState.StartAnimation:
				{
					// Waits until this screen's own flagged fade or slide has finished before
					// running the start hook.
					if (WaitAnimation())
					{
						isContinue = FuncStartAnimation();

						if (!isContinue)
						{
							return;
						}
						State++;

						UI.SetEventReceiver(true);
						goto case eState.Exec;
					}
				}
				break;

			// 実行中
			case eState.Exec:
				{
					// 実行
					FuncExec();
				}
				// FuncExec runs every frame and its result is ignored; only SetNextScreen or
				// EndScreen leave this state.
				break;

			// 終了演出
			case eState.EndAnimation:
				{
					if (WaitAnimation())
					{
						// FuncEndAnimation's result is ignored, and the state moves on as soon as
						// the transition ends.
						FuncEndAnimation();
						State++;
						goto case eState.AssetLoad;
					}
				}
				break;

			// 次のシーンのアセットを取得
			case eState.AssetLoad:
				{
					// SetNextScreen leaves the flag true, so this normally falls straight through
					// to Finalize.
					if (m_bAssetLoad == false)
					{
						break;
					}
				}
				goto case eState.Finalize;

			// 終了処理
			case eState.Finalize:
				{
					FuncFinalize();
					State = eState.End;
				}
				break;

			// 切断状態では処理をしない
			case eState.End:
				{
					// 遷移先が入っている場合
					if (!string.IsNullOrEmpty(m_nextScreen))
					{
                        // This runs on every frame spent in End, because m_nextScreen is only
                        // cleared in Awake.
                        Toolbox.UIManager.SetScreen(m_nextScreen);
					}
				}
				break;
		}

		// 全ての状態で処理が終わる
		m_timer += Time.deltaTime;
	}

	/// <summary>
	/// 次のシーンの実行
	/// </summary>
	private string m_nextScreen;
	private bool m_bAssetLoad;

	public void SetNextScreen(string screen)
	{
		m_nextScreen = screen;
		// Jumps to EndAnimation from any state; Update then waits for the fade or slide started
		// below before finalizing.
		State = eState.EndAnimation;

		// 次のシーンのアセットを取得
		m_bAssetLoad = false;
		m_bAssetLoad = true;

		// フェード中
		if (m_isFadeOut)
		{
			float time = GarbezaUIValues.DefaultAnimeTime;
			// WaitAnimation watches this fade through UI.IsFading only while m_isFadeOut is set.
			UI.FadeOut(time, Color.black, "FadeGUI", null, false);
		}
		if (m_isSlideOut)
		{
		    ScreenSlideManager.FadeOutParts(null);
		}
	}

	/// <summary>
	/// 自分のスクリプトを破棄
	/// </summary>
	public void EndScreen()
	{
		if (m_isFadeOut)
		{
			float time = GarbezaUIValues.DefaultAnimeTime;
			// The fade callback moves the screen to End; until then it sits in Wait, which Update
			// ignores.
			UI.FadeOut(time, Color.black, "FadeGUI", () =>
                       {
                           State = eState.End;
                       }, false);
			m_isFadeOut = false;
            State = eState.Wait;
            
            if (m_isSlideOut)
            {
                ScreenSlideManager.FadeOutParts(null);
                m_isSlideOut = false;
            }
		}
        // フェードをしていない場合はスライドだけ
        else if (m_isSlideOut)
        {
            // With no fade, only the slide's callback ends the screen.
            ScreenSlideManager.FadeOutParts(() =>
                {
                    State = eState.End;
                });
            m_isSlideOut = false;
            State = eState.Wait;
        }
		else
		{
		    // With no transition the screen ends now, and Update then switches to m_nextScreen if
		    // one was stored.
		    State = eState.End;
		}
	}

    #region 派生先で使う
    
	/// <summary>
	/// 初期化
	/// 実行できるかの条件を確認
	/// 戻り値で実際に実行状態に入る
	/// </summary>
	public virtual bool FuncInitialize()
	{
		// Returning false leaves the screen in Initialize; see Enter.
		return true;
	}

	/// <summary>
	/// 開始演出
	/// </summary>
	public virtual bool FuncStartAnimation()
    {
        return true;
    }

	/// <summary>
	/// 通信開始
	/// </summary>
	public virtual bool FuncNetWork()
	{
	    return true;
	}

	/// <summary>
	/// 実行
	/// </summary>
	public virtual bool FuncExec()
	{
		return true;
	}

	/// <summary>
	/// 終了演出
	/// </summary>
	public virtual bool FuncEndAnimation()
	{
		return true;
	}

	/// <summary>
	/// 終了処理
	/// 遷移先が呼ばれる前に通信切断など、破棄系の処理を入れる
	/// </summary>
	public virtual bool FuncFinalize()
	{
		return true;
	}

    #endregion 派生先で使う

	#region 関数
	/// <summary>
	/// 表示設定
	/// </summary>
	public void SetVisible(bool flag)
	{
        // Reads Toolbox.UIManager rather than the UI field, so it does not depend on Enter having
        // run; DebugGUI is skipped and left as it is.
        foreach (var kv in Toolbox.UIManager.AllLayers)
        {
            var layer = kv.Value;

            if (LayerMask.LayerToName(layer) == "DebugGUI")
            {
                continue;
            }
            
            var panel = Toolbox.UIManager.GetPanel(layer);
            if (panel != null)
            {
                // Layers with no panel are skipped.
                panel.GetComponent<UIPanel>().enabled = flag;
            }


        }
	}

	/// <summary>
	/// 表示更新設定
	/// </summary>
	public void SetEnabled(bool flag)
    {
        // Unlike SetVisible this goes through UI, so Enter or the Inspector must have assigned it.
        foreach (var kv in UI.AllLayers)
        {
            var layer = kv.Value;
            if(LayerMask.LayerToName(layer) == "DebugGUI")
            {
                continue;
            }
            
            UI.SetEnabled(layer, flag);
        }
	}
	#endregion 関数

	#region 共通処理
	/// <summary>
	/// Returns true once neither this screen's fade nor its slide is running; a transition this
	/// screen did not flag is not waited for.
	/// </summary>
	private bool WaitAnimation()
	{
		// フェード中
		if (m_isFadeOut && UI.IsFading)
		{
			return false;
		}
        
        // スライド中
        if (m_isSlideOut && ScreenSlideManager.IsFade())
        {
            return false;
        }
        
        return true;
	}
	#endregion 共通処理
}
