/*
 * Result state whose first Exec after Enter changes to the Main scene, then clears its step
 * delegate so the change is requested once per entry.
 */
using UnityEngine;

public class StateBattleResult : GarbezaStateBase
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
        Toolbox.SceneManager.ChangeScene("Main");
        mFuncState = null;
    }
}
