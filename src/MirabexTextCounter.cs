/*
 * Animates a number on the GarbezaUIText on the same GameObject, counting from a start value to an
 * end value over m_timeRange seconds of real time. Update drives a state machine: StartCounter
 * moves it to Update, where the shown value is interpolated from elapsed time each frame. When the
 * time is used up it passes through Finish and Hold, and after a short frame delay it settles in
 * Wait. Callers poll IsFinishedCount and can cut a count short with ForceWait. If no GarbezaUIText
 * is found, it stops in Error and ignores later starts.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// テキストのカウンター
/// </summary>
public class MirabexTextCounter : MonoBehaviour 
{
    //<タイムチャート>
    public float m_timeRange;

    //カウンターステート
    enum CounterState
    {
        Init,   //初期化
        Wait,   //待機
        Update, //更新
        Finish, //終了
        Hold,   //硬直
        Error   //エラー
    }

    //ターゲットのテキスト
    private GarbezaUIText m_textTarget;
    //カウンターの状態
    private CounterState m_state;

    //開始値
    private int m_startValue;
    //終了値
    private int m_endValue;

    //開始した時間
    private float m_startTime;

    //稼働中フラグ
    private bool m_active;

    /// <summary>
    /// Number of frames spent in Hold after a count ends; WaitFrame caps the wait at 31 frames
    /// whatever this is set to.
    /// </summary>
    private int holdFrame = 15;
    /// <summary>
    /// 起動
    /// </summary>
    private void Awake()
    {
        m_state = CounterState.Init;
        m_textTarget = this.gameObject.GetComponent<GarbezaUIText>();

        m_startValue = 0;
        m_endValue = 0;
        m_startTime = 0.0f;

        m_active = false;
    }

    /// <summary>
    /// 開始
    /// </summary>
    void Start()
    {

    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
         switch(m_state)
        {
            case CounterState.Init:
                // When Awake already found the target this call changes nothing, so the state
                // stays Init until StartCounter runs, and IsFinishedCount reports Init as
                // finished.
                InitTextLabel();
                break;

            case CounterState.Wait:
                break;

            case CounterState.Update:
                UpdateCounter();
             break;

            case CounterState.Finish:
                m_textTarget.Label.text = m_endValue.ToString();
                m_endValue = 0;
                    m_startTime = 0.0f;

                m_state = CounterState.Hold;
                m_active = false;

                // The callback returns to Wait only if the state is still Hold, so a StartCounter
                // call during the hold keeps its Update state.
                StartWaitFrame(holdFrame, () =>
                {
                    if (m_state == CounterState.Hold)
                    {
                        m_state = CounterState.Wait;
                    }

                });
                break;

            case CounterState.Hold:
             break;
        
            case CounterState.Error:
              break;
        }
    }

    void StartWaitFrame(int frame, System.Action func)
    {
        StartCoroutine(WaitFrame(frame, func));
    }

    /// <summary>
    /// Yields one frame per loop and calls func once count reaches frame or passes safety. Frame 15
    /// waits 15 frames and frame 40 stops at 31. Frame 0 or less runs func at once, inside the
    /// StartCoroutine call.
    /// </summary>
    IEnumerator WaitFrame(int frame, System.Action func)
    {
        int count = 0;
        int safety = 30;

        while (true)
       {
            if (safety < count)
           {
                break;
           }

            if (frame <= count)
            {
                break;
            }

            yield return 0;
            count++;
        }

        func();
    }

    //======================================================
    // パブリック
    //======================================================
    /// <summary>
    /// カウンターを開始
    /// </summary>
    /// <param name="start">カウント開始値</param>
    /// <param name="end">カウント終了値</param>
    public void StartCounter(int start, int end)
    {
        if(m_state == CounterState.Error)
        {
            return;
        }

        m_active = true;

        m_startValue = start;
        m_endValue = end;
        // Real time since startup is used, so Time.timeScale does not slow or pause the count.
        m_startTime = Time.realtimeSinceStartup;

        if(m_textTarget != null)
        {
            m_textTarget.Text = m_endValue.ToString();
            m_textTarget.Label.text = m_startValue.ToString();

            //Updateへ
            m_state = CounterState.Update;
        }
    }
    //======================================================
    // プライベート
    //======================================================
    /// <summary>
    /// 初期化
    /// </summary>
    private void InitTextLabel()
    {
        if(m_textTarget == null)
        {
            m_textTarget = this.gameObject.GetComponent<GarbezaUIText>();

            if(m_textTarget == null)
            {
                m_state = CounterState.Error;
                return;
            }

            //Updateへ
            m_state = m_active ? CounterState.Update : CounterState.Wait;

            m_startTime = Time.realtimeSinceStartup;
            m_textTarget.Text = m_endValue.ToString();
            m_textTarget.Label.text = m_startValue.ToString();
        }
    }

    /// <summary>
    /// 経過時間から現在の割合を計算
    /// 0.0 ~ 1.0
    /// </summary>
    /// <returns></returns>
    private float CalcCurrentRange()
    {
        // ( 現在時刻 - 開始時刻 ) / タイムレンジ
        float range = ((Time.realtimeSinceStartup - m_startTime) / m_timeRange);

        //最小値保障
        if(range < 0)
        {
            range = 0.0f;
        }

        //最大値保障
        if(1 < range)
        {
            // Finish is only recorded here; UpdateCounter still shows the end value this frame,
            // and Update acts on Finish in the next frame.
            range = 1.0f;

            //更新を終了する
            m_state = CounterState.Finish;

        }
        return range;
    }

    /// <summary>
    /// カウンターの更新
    /// </summary>
    private void UpdateCounter()
    {
        //現在の割合を計算
        float range = CalcCurrentRange();
        //現在の値を計算
        var curValue = m_startValue + (int)((m_endValue - m_startValue) * range);

        // For example, start 0, end 100, m_timeRange 2 and 0.5 s elapsed give range 0.25 and show
        // 25; the int cast truncates, so 0.333 shows 33.
        m_textTarget.Label.text =  curValue.ToString();
    }

    public bool IsFinishedCount()
    {
        // Update, Finish, Hold and Error all report false here.
        return m_state == CounterState.Wait || m_state == CounterState.Init;
    }

    public void ForceWait()
    {
        // Stops a running count where it is, leaving the label at its last shown value, and makes
        // any pending Hold callback do nothing.
        m_state = CounterState.Wait;
    }
}
