/*
 * Drives a simple state machine built from GarbezaStateBase components on the same object. Update
 * calls whichever step the state_ delegate points to. ChangeState records the names and points it
 * at StateChange, which runs Exit on the old state and Enter on the new one, then switches to
 * StateUpdate, which calls Exec each frame. States are matched by comparing each component's full
 * type name with ActiveState or BeforeState.
 */
using UnityEngine;

public class GarbezaStateMachine : MonoBehaviour {
	private System.Action			state_;							//delegate関数で制御
	public string[]					StateTypes;						//利用するステートの名前
	public string					BeforeState;					//ひとつ前のステートの名前
	public string					ActiveState;					//現在のステートの名前
	private GarbezaStateBase[]			base_state_list_;				//ステートクラスを入れる配列

	//初期化(先に呼ばれる)
	void Awake()
	{
		// Only GarbezaStateBase components on this object take part. All of them start disabled
		// until StateChange enables the active one.
		base_state_list_	= this.gameObject.GetComponents<GarbezaStateBase>(); 
		foreach( GarbezaStateBase state in base_state_list_ )
		{
			state.enabled = false;
		}
	}
	void Start () {
		// A ChangeState call made before Start has already set the delegate, so StateInitialize
		// does not replace it.
		if( state_ == null ) {
			state_ = StateInitialize;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if( state_ != null ) {
			state_();
		}
	}

	private void StateInitialize()
	{
		// Passing ActiveState makes BeforeState equal to ActiveState, so the first StateChange
		// calls Exit and then Enter on that same state.
		ChangeState( ActiveState );
	}

	private void StateUpdate()
	{
		foreach( GarbezaStateBase state in base_state_list_ )
		{
			// Every component whose full type name, namespace included, matches is run. If none
			// matches, nothing runs.
			if( state.GetType().ToString().Equals( ActiveState ) )
			{
				state.Exec();
			}
		}
	}
	private void StateChange()
	{
		//ひとつ前のステートをOFF
		foreach( GarbezaStateBase state in base_state_list_ )
		{
			if( state.GetType().ToString().Equals( BeforeState ) )
			{
				//exit呼び出し
				state.Exit( ActiveState );
				state.enabled = false;
			}
		}
		//現在のステートをON
		foreach( GarbezaStateBase state in base_state_list_ )
		{
			if( state.GetType().ToString().Equals( ActiveState ) )
			{
				state.enabled = true;
				//enter呼び出し
				state.Enter( BeforeState );
			}
		}
		state_ = StateUpdate;
	}
	//引数に次のステートの名前を入れて変更作業
	public void ChangeState( string next_state )
	{
		BeforeState         = ActiveState;
		ActiveState         = next_state;
		// Only the delegate changes here. Exit and Enter run in the next Update.
		state_              = StateChange;
	}
	//引数にシーンの名前を入れてシーンチェンジを行う
	public void ChangeScene( string scene_name )
	{
		//ステートを切る
		foreach( GarbezaStateBase state in base_state_list_ )
		{
			if( state.GetType().ToString().Equals( ActiveState ) )
			{
				state.Exit( "" );
				state.enabled = false;
			}
		}
		state_ = null;
		Toolbox.SceneManager.ChangeScene( scene_name );
	}
	public void FinishState()
	{
		foreach( GarbezaStateBase state in base_state_list_ )
		{
			if( state.GetType().ToString().Equals( ActiveState ) )
			{
				//exit呼び出し
				state.Exit( "" );
				state.enabled = false;
			}
		}
		// With a null delegate, Update does nothing until ChangeState sets a new one.
		state_ = null;
	}
}
