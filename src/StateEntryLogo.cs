/*
 * Logo state that moves the state machine on to StateEntryTitle. Enter arms StateInitialize, the
 * first Exec swaps in StateNext, and the second Exec requests the change, so the logo state lasts
 * two Exec calls.
 */
using UnityEngine;

public class StateEntryLogo : GarbezaStateBase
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
        mFuncState = StateNext;
    }

    private void StateNext()
    {
        // Needs a GarbezaStateMachine on this same object, or ChangeState throws a null
        // reference.
        GarbezaStateMachine state_machine = gameObject.GetComponent<GarbezaStateMachine>();
        state_machine.ChangeState("StateEntryTitle");
        // This is cleared so that any later Exec on this instance does nothing until Enter runs
        // again.
        mFuncState = null;
    }
}
