/*
 * Main-scene entry state. Enter sets the download text, subscribes tap effects, drops any Photon
 * or Bluetooth connection and unloads unused assets. The first Exec then starts Main scene setup,
 * and the setup's completion callback schedules StateNext. StateNext stops the loading display,
 * advances a finished tutorial battle, and opens either the notice screen or the home screen.
 */
using UnityEngine;

public class StateMainInitialize : GarbezaStateBase
{
    private System.Action mFuncState;

    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {

    }

    public override void Enter(string before)
    {
        Toolbox.SystemText.SetDownloadText();
 
        //---タップエフェクト用ジェスチャ購読
        Toolbox.TapEffectManager.SubscribeToGesture();

        //--- 接続状態だったら切断する
        if (Toolbox.PhotonConnector.IsConnected)
        {
            Toolbox.PhotonConnector.PhotonDisconnect();
        }
        if (Toolbox.BlueToothConnector.IsConnected)
        {
            Toolbox.BlueToothConnector.BlueToothDisconnect();
        }


        Resources.UnloadUnusedAssets();
        mFuncState = StateInitialize;
    }

    public override void Exec()
    {
        if (mFuncState != null)
        {
            mFuncState();
        }
    }

    public override void Exit(string next)
    {
    }

    private void StateInitialize()
    {
        // This is cleared before SetupScene, not after: if the callback runs synchronously,
        // clearing afterwards would wipe the StateNext it sets, and otherwise Exec idles until
        // setup finishes.
        mFuncState = null;

        //==============================
        // シーンのセットアップ
        //==============================
        Toolbox.SceneManager.SetupScene(SceneType.Main, 0, () =>
        {
            mFuncState = StateNext;
        });
    }

    private void StateNext()
    {
        Toolbox.NowLoadingManager.StopNowLoading();
		// チュートリアルでのバトル終了直後だったら
		// ローカルチュートリアルの進行を進める
		if (Mirabex.Data.UserStatus.IsTutorialBattle) {
			// This flag is reset so that the tutorial progress is advanced only once per tutorial
			// battle.
			Mirabex.Data.UserStatus.IsTutorialBattle = false;
			Mirabex.Data.UserStatus.LocalTutorialProgress = 13;
		}

		// 初めてじゃなかったらホームに進む
		if (!Mirabex.Data.UserStatus.isVisitedNotice) {
			Toolbox.UIManager.SetNextScreen("ScreenNotice", null, null);
			Mirabex.Data.UserStatus.isVisitedNotice = true;
		} else {
			Toolbox.UIManager.SetNextScreen("ScreenHome", null, null);
		}
        mFuncState = null;
    }
}
