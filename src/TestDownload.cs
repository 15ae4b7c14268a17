/*
 * Runs a test sequence one step per frame: Update calls whatever state method funcState holds, and
 * each state moves on by reassigning funcState. The sequence waits for the Toolbox boot objects,
 * then downloads the battle asset group in a coroutine and creates object b01_A. After that it
 * loads the Common sound bank and plays TapOK before stopping. Both coroutines signal completion
 * through the shared isDoneSetupScene flag, so the flag is cleared before each load and polled by
 * the state that follows.
 */
using UnityEngine;
using System.Collections;

public class TestDownload : MonoBehaviour
{
    /// <summary>
    /// ** TEST **
    /// 状態遷移管理.
    /// </summary>
    private System.Action funcState = null;

    /// <summary>
    /// ** TEST **
    /// アクティブシーン
    /// </summary>
    private SceneType activeSceneType;

    /// <summary>
    /// ** TEST **
    /// シーン生成終了フラグ管理(Iterator向け）.
    /// </summary>
    private bool isDoneSetupScene = false;

    void Start()
    {
        this.isDoneSetupScene = false;
        // Start only arms the sequence; the work runs in Update from the next frame.
        this.funcState = this.StateStart;

    }

    void Update()
    {
        // A null funcState ends the sequence, and Update then does nothing.
        if (this.funcState != null)
        {
            this.funcState();
        }
    }

    /// <summary>
    /// TEST シーケンス.
    /// </summary>
    private void StateStart()
    {
        // ブート終了を待つ.
        if (Toolbox.BootSystem == null)
        {
            // Returning leaves funcState unchanged, so this check repeats every frame until both
            // boot objects exist.
            return;
        }

        // ブート終了を待つ
        if (Toolbox.BootNetwork == null)
        {
            return;
        }


        // バトルシーンの生成設定
        this.activeSceneType = SceneType.Battle;
        // The coroutine receives activeSceneType rather than the passed type, so it is assigned
        // just before this call.
        this.SetupScene(SceneType.Battle, 0, delegate ()
        {
        });

        this.funcState = this.StateLoad;
    }

    private void StateLoad()
    {
        if (this.isDoneSetupScene)
        {
            Toolbox.ObjectManager.CreateObject("b01_A");
            this.funcState = this.StateSound;
        } 
    }

    private void StateSound()
    {
        // The flag is still true from the scene download, so it is cleared first; otherwise
        // StateSoundLoad would play at once.
        this.isDoneSetupScene = false;
        this.StateLoadSEData();
        this.funcState = this.StateSoundLoad;

    }
    private void StateSoundLoad()
    {
        if (this.isDoneSetupScene)
        {
            Toolbox.AudioManager.Play("TapOK");
            this.funcState = null;
        }
    }

    /// <summary>
    /// シーン生成.
    /// </summary>
    public void SetupScene(SceneType sceneType, int scene_id, System.Action delegate_func)
    {
        // Cleared before the coroutine starts so StateLoad cannot act on a value left from an
        // earlier load.
        this.isDoneSetupScene = false;

        StartCoroutine(this.SetupSceneCoroutine(activeSceneType, scene_id, delegate_func));
    }

    IEnumerator SetupSceneCoroutine(SceneType sceneType, int scene_id, System.Action delegate_func)
    {
        System.Collections.Generic.List<string> groupList = new System.Collections.Generic.List<string>();

        // Main maps to Common and Battle to BattleCommon; any other type downloads an empty group
        // array.
        switch (sceneType)
        {
            case SceneType.Main:
                {
                    groupList.Add("Common");
                }
                break;
            case SceneType.Battle:
                {
                    groupList.Add("BattleCommon");
                }
                break;
            default:
                {
                }
                break;
        }
        string[] groups = groupList.ToArray();


        AssetManager.DownloadRequest request = Toolbox.AssetManager.DownloadGroupSet(null, groups);

        // The monitor is attached only while the request is pending and is detached once it
        // finishes.
        if (!request.isDone)
        {
            Toolbox.AssetManager.SetLoadCountMonitor(request);
        }

        while (!request.isDone)
        {
            // Yielding 0 resumes on the next frame, so the request is checked once per frame.
            yield return 0;
        }

        Toolbox.AssetManager.SetLoadCountMonitor(null);

        // 完了フラグたて.
        this.isDoneSetupScene = true;

    }

    /// <summary>
    /// True only when the reported memory amount is High.
    /// </summary>
    private bool IsRitchMemory()
    {
        // 高スペックデバイス？
        return QualityManager.GetMemoryAmount() == QualityManager.MemoryAmount.High;
    }

    /// <summary>
    /// シーン用SEの読み込み.
    /// </summary>
    private void StateLoadSEData()
    {
        StartCoroutine(this.LoadSe("Common"));
    }

    /// <summary>
    /// SEロードのコルーチン.
    /// </summary>
    /// <returns>The se.</returns>
    /// <param name="sebank">Sebank.</param>
    IEnumerator LoadSe(string sebank)
    {
        AudioManager.LoadBankRequest request = Toolbox.AudioManager.LoadBank(sebank);

        while (!request.isDone)
        {
            yield return 0;
        }

        // Sets the same flag as the scene download; StateSoundLoad polls it.
        this.isDoneSetupScene = true;


    }


 }
