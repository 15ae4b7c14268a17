/*
 * Runs startup after the start animation. A coroutine loads the _Network scene if it is absent,
 * waits for the network manager, runs the startup connection, then the boot download-list and
 * download phases, polling each once per frame. It then picks the next destination: the tutorial
 * when quest progress is zero, a resume-or-restart message box when suspended save data exists,
 * otherwise the Main scene after one second. The message box talks to the coroutine through the
 * static selecting field, which the button lambdas set and the coroutine polls.
 */
using System.Collections;
using UnityEngine;
using static Mirabex.Data;

/// <summary>
/// UnityAPI依存処理を収容したクラス
/// </summary>
public class ScreenStartup : ScreenControllerBase
{
    static System.Action xf;
    static int selecting;

    /// <summary>
    /// 本画面用初期化処理
    /// </summary>
    public override bool FuncStartAnimation()
    {
        // The coroutine runs on this component and true is returned at once, before any startup
        // step finishes.
        StartCoroutine(Coroutine_Startup());
        return true;
    }

    /// <summary>
    /// ダウンロード → ゲーム本編へ移行するまでのコルーチン処理群
    /// </summary>
    private IEnumerator Coroutine_Startup()
    {
        // 通信シーン追加
        if (GameObject.Find("_Network") == null)
        {
            // The additive load keeps the current scene; the loop below is needed because the
            // network manager exists only once the added scene has loaded.
            Application.LoadLevelAdditive("_Network");
        }

        // Networkシーンの挿入待ち
        while (!Toolbox.NetworkManager)
        {
            yield return 0;
        }
        // リスト通信開始
        Toolbox.NetworkManager.Setup(NetworkManager.Type.Startup, true);
        // Yielding the nested coroutine waits until Connect has fully finished.
        yield return StartCoroutine(Toolbox.NetworkManager.Connect(null));


        // データバージョン情報を更新
        PlayerPreference.NowResourceVersion = DataVersionInformation.Resource;


        // ダウンロードリスト一覧作成開始
        Toolbox.BootNetwork.DownloadList();
        // Each phase is polled once per frame; the download starts only after the list is done.
        while (!Toolbox.BootNetwork.IsDoneDownloadList)
        {
            yield return 0;
        }

        // ダウンロード開始
        Toolbox.BootNetwork.Download();
        while (!Toolbox.BootNetwork.IsDoneDownload)
        {
            yield return 0;
        }

        // Save data is removed and the flag cleared before the existence check below, so in that
        // case the suspended-quest branch is not taken.
        if (Toolbox.SaveLoadManager.IsContinueWindowOpend)
        {
            // つづきからで遊ぼうと選択した
            Toolbox.SaveLoadManager.RemoveSaveData();
            Toolbox.SaveLoadManager.IsContinueWindowOpend = false;
        }

        //バトル中に復帰のどちらで遊ぶかを選ぶ
        bool isQuestSuspended = Toolbox.SaveLoadManager.IsExistsSaveData();
        // Zero progress sends the player to the tutorial even when a suspended quest exists.
        bool isTutorial = UserStatus.QuestProgress == 0;

        Toolbox.SystemText.SetDownloadText();

        UserStatus.IsTutorialBattle = isTutorial;

        Toolbox.NoahStateManager.CloseBanner();

        if (isTutorial)
        {
            Toolbox.UIManager.SetNextScreen("ScreenTutorial", null, null, true, false);
        }
        else if (isQuestSuspended)
        {
            // selecting is static and outlives this instance, so it is reset to 0, meaning still
            // waiting, before the box is shown.
            selecting = 0;
            string objName = "MsgBoxStartupQuestSuspended";
            GameObject goMsg = GameObject.Find(objName);
            MirabexCommonMessageBox msgBox = null;
            if (goMsg == null)
            {
                GameObject panel = Toolbox.UIManager.GetPanel("FrontGUI", false);
                msgBox = MirabexCommonMessageBox.CreateCommonMessageBox(objName, panel);

                if (msgBox != null)
                {
                    var btns = new System.Collections.Generic.List<MirabexCommonMessageBox.MirabexMessageButtonState>();
                    // btn is a struct, so each Add stores a copy and reassigning its fields for
                    // the second button leaves the first intact.
                    MirabexCommonMessageBox.MirabexMessageButtonState btn;

                    // はじめから
                    btn.buttonText = Toolbox.SystemText.Get("lbl_btn_0001");
                    // 2 means start over.
                    btn.buttonTap = (obj, msgBox2) => { selecting = 2; };
                    btns.Add(btn);

                    //  途中から
                    btn.buttonText = Toolbox.SystemText.Get("lbl_btn_0000");
                    // 1 means resume the suspended quest.
                    btn.buttonTap = (obj, msgBox2) => { selecting = 1; };
                    btns.Add(btn);

                    msgBox.SetMessageBoxButtonFromText(btns.ToArray());
                    msgBox.SetMessageBoxStringFromID("sys_msg_0015", "sys_msg_0016");
                    msgBox.TransformRoot.transform.localPosition = new Vector3(0, 0);
                }
            }
            else
            {
                msgBox = goMsg.GetComponent<MirabexCommonMessageBox>();
                if (msgBox != null)
                {
                    // A box found by name is reused with its buttons reset rather than built
                    // again.
                    msgBox.ButtonReset();
                }
            }

            while (selecting == 0)
            {
                yield return 0;
            }

            // The half-second delay runs before the box is destroyed.
            yield return new WaitForSeconds(0.5f);
            if (msgBox != null)
            {
                Destroy(msgBox.gameObject);
            }

            if (selecting == 1)
            {
                /// 中断復帰用ローカルデータよりクエストの状態を復元
                LocalSave data = InterruptionManager.GetInstance().LoadLocalData();
                if (Toolbox.NetworkManager)
                {
                    Toolbox.NetworkManager.Setup(NetworkManager.Type.QuestStart, true);
                    Toolbox.NetworkManager.SetParam_QuestStart(data.isEventQuest, data.selectQuestId, data.timeStamp);
                    yield return StartCoroutine(Toolbox.NetworkManager.Connect(null));
                }

                //ストーリーがあるなら
                QuestId questId = UserStatus.SelectQuestId;
                
                QuestParamUnit param = UserStatus.IsSelectQuestEvent ? Static.EventQuestParam.getQuestParam(questId) : Static.QuestParam.getQuestParam(questId);
                // The opening story is shown only when the quest has a start story, neither
                // connector is in multiplayer and the saved state is not already past the start.
                if ((int)param.StoryIdStart > 0 && !Toolbox.PhotonConnector.IsMultiplay && !Toolbox.BlueToothConnector.IsMultiplay && !data.afterStart)
                {
                    Toolbox.UIManager.SetNextScreen("ScreenBeforeStoryView", null, null, false, false);
                }
                else
                {
                    Toolbox.SceneManager.ChangeScene("Battle");
                }
            }
            else
            {
                /// 中断復帰用ローカルデータの削除
                Toolbox.SaveLoadManager.RemoveSaveData();

                // Restart path: the suspended save was just removed, so this leads to Main the
                // same way as the plain path.
                Toolbox.AudioManager.StopMusic();
                Toolbox.SceneManager.ChangeScene("Main");
            }
        }
        else
        {

            // Plain path: wait one second, then stop music and enter Main.
            yield return new WaitForSeconds(1f);

            Toolbox.AudioManager.StopMusic();
            Toolbox.SceneManager.ChangeScene("Main");
        }

        yield return 0;
    }
    
    public void ShowPopupWindow()
    {
        // The error message's callback performs a software reset.
        MirabexUIUtility.CreateErrorMessage(() =>
        {
            MirabexSystem.SoftwareReset();
        }, true, true, true, true);
    }

    
}
