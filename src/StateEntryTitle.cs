/*
 * Title entry state: Enter subscribes the tap effect to gestures, and the first Exec stops the
 * now-loading display and requests the ScreenTitle UI screen. It then clears its step, so this
 * happens once per entry.
 */
using UnityEngine;

public class StateEntryTitle : GarbezaStateBase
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
        //---タップエフェクト用ジェスチャ購読
        Toolbox.TapEffectManager.SubscribeToGesture();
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
        Toolbox.NowLoadingManager.StopNowLoading();
        Toolbox.UIManager.SetNextScreen("ScreenTitle", null, null);
        mFuncState = null;
    }
}
