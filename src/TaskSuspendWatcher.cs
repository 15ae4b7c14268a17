/*
 * Tracks whether the application is paused and runs registered callbacks on each change.
 * OnApplicationPause(true) sets Suspend and runs the suspend list in registration order; false
 * sets Running and runs the resume list. Start registers the instance in Toolbox.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TaskSuspendWatcher : MonoBehaviour , IManager {
    public enum TaskState{
        Running,
        Suspend
    }

    private TaskState state;
    public TaskState State(){
        return state;
    }
    
    /// <summary>
    /// Each list holds a given action at most once, because the Set methods ignore one already
    /// present.
    /// </summary>
    private List<Action> OnSuspendActions = new List<Action>();
    private List<Action> OnResumeActions = new List<Action>();

	private void Start()
	{
        Toolbox.TaskSuspendWatcher = this;
        state = TaskState.Running;
	}

    // 一時停止状態変化したら呼ばれる
    private void OnApplicationPause(bool pauseStatus) {

        if(pauseStatus){
            state = TaskState.Suspend;

            if( OnSuspendActions != null && 0 < OnSuspendActions.Count){
                // Callbacks must not add or remove single actions while running, because List's
                // enumerator throws when the list being walked changes. The RemoveAll methods are
                // fine here, since they swap in a new list instead of changing this one.
                foreach(Action action in OnSuspendActions){
                    action();
                }
            }

        } else {
            state = TaskState.Running;
            if( OnResumeActions != null && 0 < OnResumeActions.Count){
                foreach(Action action in OnResumeActions){
                    action();
                }
            }
        }
    }
    public void SetSuspendAction(Action action){
        if(OnSuspendActions.Contains(action) == false){
            OnSuspendActions.Add(action);
        }
    }

    public void RemoveSuspendAction(Action action){
        if(OnSuspendActions.Contains(action)){
            OnSuspendActions.Remove(action);
        }
    }
    public void RemoveAllSuspendActions(){
        OnSuspendActions = new List<Action>();
    }

    public void SetResumeAction(Action action){
        if(OnResumeActions.Contains(action) == false){
            OnResumeActions.Add(action);
        }
    }

    public void RemoveResumeAction(Action action){
        if(OnResumeActions.Contains(action)){
            OnResumeActions.Remove(action);
        }
    }
    public void RemoveAllResumeActions(){
        OnResumeActions = new List<Action>();
    }

}
