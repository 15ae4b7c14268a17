/*
 * Runs main scene changes from one MonoBehaviour, reached through Toolbox.SceneManager.
 * ChangeScene records the request in SceneChangeParameter and blocks further requests through
 * isChangeScene. Its coroutine then ends the current state, replaces the objectSceneMain hierarchy
 * with an instance of the prefab "Scene/Scene<type>" and clears the flag. SetupScene downloads the
 * asset groups and bundles for a scene type and raises isDoneSetupScene when done, so other
 * coroutines can poll it. ChangeLevel takes a debug path that creates a GarbezaLevelChange object
 * to load a Unity level by name.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

// シーン
public class SceneChangeParameter
{
	public string		beforeScene;
	public SceneType	scene       = SceneType.None;
	public int			sceneId;
	public string		state;
	public bool			keepAssets  = false;

	// デバッグ用
	public string	debugSceneName;
}

// シーンタイプの列挙型に対する拡張メソッド
public static class SceneTypeExtention
{
	// メインのゲームで使用されているシーンかどうか
	public static bool IsGameScene( this SceneType scene_type )
	{
		// Relies on the declaration order of SceneType. Every value after None, up to and
		// including Raid, counts as a game scene.
		if( scene_type > SceneType.None && scene_type <= SceneType.Raid )
		{
			return true;
		}

		return false;
	}
} // SceneTypeExtention

public class GarbezaSceneManager : MonoBehaviour, IManager
{
	/// <summary>
	/// Filled by ChangeSceneCoroutine and ChangeLevelCoroutine and read by GarbezaSceneChange and
	/// GarbezaLevelChange. Only one change's parameters exist at a time.
	/// </summary>
	public SceneChangeParameter		SceneChangeParameter = new SceneChangeParameter();											// シーン変更時の情報
	public SceneType				ActiveSceneType{ get{ return activeSceneType; } }											// アクティブなシーン
	public SceneType				BeforeSceneType{ get{ return beforeSceneType; } }											// シーン変更直前のシーン?
	public int						ActiveSceneId{ get{ return activeSceneId; } }												// アクティブなID
	public void						SetSceneType( SceneType type ) { activeSceneType = type; }
	public bool						IsChangeScene{ get{ return isChangeScene; } }												// シーン切り替え中か
	public bool						isChangeFrameRate		= false;					// フレームレートを変更するか
	public bool						isDoneSetupScene		= false;					// シーンのセットアップが完了したか

	private SceneType				beforeSceneType			= SceneType.None;			// シーン変更直前のシーン
	private SceneType				activeSceneType			= SceneType.None;			// アクティブなシーン
	private int						activeSceneId;										// 現在のシーンのスタート位置
	private bool					isChangeScene			= false;					// シーン切り替え中か
	private GameObject				objectSceneMain			= null;						// ゲーム中のメインのシーン


	void Start()
	{
		// Other classes reach this manager through Toolbox.SceneManager, which is set only once
		// Start has run.
		Toolbox.SceneManager = this;
	}

	//----------------------------------------
	// メインのシーンを変更(ステートに任せる版)
	//----------------------------------------
	public void ChangeScene( string next_scene )
	{
		ChangeScene( next_scene, -1, string.Empty, false );
	}

	public void ChangeScene( string next_scene, string active_state )
	{
		ChangeScene( next_scene, -1, active_state, false );
	}

	public void ChangeScene( string next_scene, int next_scene_id)
	{
		ChangeScene( next_scene, next_scene_id, string.Empty, false );
	}

	public void ChangeScene( string next_scene, int next_scene_id, string active_state, bool keep_assets )
	{
		// Enum.Parse is case-sensitive here and throws ArgumentException for a name that isn't a
		// SceneType member. Example: "Battle" becomes SceneType.Battle.
		SceneType type = (SceneType)Enum.Parse( typeof(SceneType), next_scene );
		ChangeScene( type, next_scene_id, active_state, keep_assets );
	}

	// メインのシーンを変更(staticでも良いかも？)
	public void ChangeScene( SceneType type, int next_scene_id, string active_state, bool keep_assets )
	{
		// A request made while a change is running is dropped, not queued. The flag is cleared at
		// the end of the coroutine, including when the prefab is missing.
		if( IsChangeScene )
		{
			return;
		}
		isChangeScene = true;
		StartCoroutine( ChangeSceneCoroutine( type, next_scene_id, active_state, keep_assets ) );
	}

	//----------------------------------------
	// チェインジシーンの処理の大本
	//----------------------------------------
	private IEnumerator ChangeSceneCoroutine( SceneType type, int next_scene_id, string active_state, bool keep_assets )
	{
		// Keeping assets is honoured only when QualityManager reports High memory. Otherwise every
		// group is treated as closable.
		if( ! IsRitchMemory() ) {
			// メモリがリッチな時だけ許可する
			keep_assets = false;
		}

		// シーン遷移情報
		SceneChangeParameter.beforeScene = activeSceneType.ToString();
		SceneChangeParameter.scene       = type;
		SceneChangeParameter.sceneId     = next_scene_id;
		SceneChangeParameter.state       = active_state;
		SceneChangeParameter.keepAssets  = keep_assets;
		SceneChangeParameter.debugSceneName = string.Empty;

		// isChangeScene is already true when this coroutine starts, so the loop body does not run.
		while( ! isChangeScene )
		{
			yield return null;
			yield break;
		}

		// Tipsを表示する
		DispTips( type, active_state );

		Toolbox.NowLoadingManager.InstantShowNowLoading();

		// The running state gets Exit("") and is disabled before the scene hierarchy is replaced.
		GameObject  state_machine_obj   = GameObject.Find( "StateMachine" );

		if( state_machine_obj != null )
		{
			GarbezaStateMachine    state_machine   = state_machine_obj.GetComponent<GarbezaStateMachine>();

			state_machine.FinishState();
		}


		// シーンのタイプを変更
		beforeSceneType = activeSceneType;
		activeSceneType = type;

		SetMaxFrameRateForDebug();

		// Sceneの破棄
		if( objectSceneMain != null )
		{
			GameObject.DestroyObject( objectSceneMain );
		}

		// 次のシーンを用意
		objectSceneMain = new GameObject( type.ToString() );

		// Example: SceneType.Battle loads "Scene/SceneBattle".
		GameObject  goSceneResources    = Resources.Load( "Scene/Scene" + type.ToString() ) as GameObject;

		yield return null;

		// On a missing prefab the flag is reset, but the new empty objectSceneMain stays in place
		// until the next change destroys it.
		if( goSceneResources == null )
		{
			// シーンのタイプがおかしい
			isChangeScene = false;
			yield break;
		}

		// Instantiate is reached only when the prefab was found.
		GameObject  goScene = GameObject.Instantiate( goSceneResources ) as GameObject;
		// Parenting under objectSceneMain means the next change's DestroyObject also removes this
		// instance.
		goScene.transform.parent = objectSceneMain.transform;

		yield return null;

		if( goScene == null )
		{
			// シーンのタイプがおかしい
		}
		isChangeScene = false;
	}

	// 通信
	private IEnumerator NetworkRequest( SceneType type, string active_state )
	{
		// メインのシーンに戻ってきた時は通信しない
		if( IsGameScene( activeSceneType ) )
		{
			yield break;
		}
	}

	private void DispTips( SceneType type, string active_state )
	{
	}

	//Tipsを非表示にする
	private void HideTips( Action callback )
	{
	}

	// デバッグ用に上限FPSを切り替える
	private	void	SetMaxFrameRateForDebug()
	{
		// This applies only when the IsChangeSceneRate preference is set: Main gets 60, and every
		// other type, None included, gets 30.
		if( PlayerPreference.IsChangeSceneRate )
		{
			switch( activeSceneType )
			{
			case SceneType.Main:
				Application.targetFrameRate = 60;
				break;
			default:
				Application.targetFrameRate = 30;
				break;
			}
		}
	}

	// メインのシーンを変更(外部から実行)
	public void ChangeSceneDebugMenu()
	{
		ChangeScene( "DebugMenu", 0, string.Empty, false );
	}

	// メモリ量がリッチな事
	private bool IsRitchMemory()
	{
		return (QualityManager.GetMemoryAmount()==QualityManager.MemoryAmount.High);
	}

	// 他シーンのScene別アセットバンドルをDLしてロードする
	public void SetupScene( int scene_id, System.Action delegate_func )
	{
		// Only this overload records activeSceneId. It passes the current activeSceneType as the
		// scene type.
		activeSceneId = scene_id;
		SetupScene( activeSceneType, scene_id, delegate_func );
	}
	public void SetupScene( SceneType sceneType, int scene_id, System.Action delegate_func )
	{
		// Cleared before the coroutine starts, so pollers such as GarbezaSceneChange.LoadGroup
		// don't see a stale true.
		isDoneSetupScene = false;
		StartCoroutine( SetupSceneCoroutine( activeSceneType, scene_id, delegate_func ) );
	}

	private IEnumerator SetupSceneCoroutine( SceneType sceneType, int scene_id, System.Action delegate_func )
	{
		// ロード開始

		List<string>    groupList   = new List<string>();
		List<string>    assetBundleList	= new List<string>();

		// ステート毎にDLしたいグループを教えてもらう
		switch( sceneType )
		{
		case SceneType.Main:
			groupList.Add( "HomeCommon" );
			break;
		case SceneType.Battle:
			groupList.Add( "BattleCommon" );
			groupList.Add( "[Characters]" );
			groupList.Add( "[Field]" );
			groupList.Add( "[HissatsuEffect]" );
			assetBundleList.Add( "card_00011" );
			assetBundleList.Add( "card_00021" );
			assetBundleList.Add( "card_00031" );
			assetBundleList.Add( "card_00041" );
			assetBundleList.Add( "TangoJson" );

			assetBundleList.Add("Icon");
			break;
		}

		Toolbox.DebugManager.Log1( "[ffff00]Scene Load Now" );

		//============ DL

		string[]		groups  = groupList.ToArray();
		AssetManager.DownloadRequest	downloadRequest	
				= Toolbox.AssetManager.DownloadGroupSet( null, groups );
		// The load-count monitor is registered only when the download isn't already done, and it
		// is cleared after the wait below.
		if( ! downloadRequest.isDone )
		{
			// モニター登録
			Toolbox.AssetManager.SetLoadCountMonitor( downloadRequest );
		}

		// assetbundle

		GarbezaAssetBundleLoader   bundleMngr = GarbezaAssetBundleLoader.GetBundleLoader();
		// Bundles load with the ".bytes" suffix and are waited on before the group download, so
		// both finish before setup completes.
		if( bundleMngr!=null && assetBundleList.Count>0 )
		{
			bundleMngr.LoadBundleFromList( assetBundleList.ToArray(), null, ".bytes" );
			while( !bundleMngr.isDone )
			{
				yield return null;
			}
		}

		// 終了待ち

		while( ! downloadRequest.isDone )
		{
			yield return null;
		}

		// モニター解除
		Toolbox.AssetManager.SetLoadCountMonitor( null );

		Toolbox.DebugManager.Log1( "" );

		Toolbox.NowLoadingManager.StopNowLoading();

		// The delegate runs before isDoneSetupScene becomes true, so polling coroutines resume
		// only after it has returned.
		if( delegate_func!=null )
		{
			delegate_func();
		}
		isDoneSetupScene = true;
	}

	// ゲーム中のバトルシーンかどうか
	public bool IsBattle()
	{
		// Raid counts as a battle alongside Battle.
		switch( ActiveSceneType )
		{
		case SceneType.Battle:
		case SceneType.Raid:
			return( true );
		}
		return( false );
	}

	public string ActiveState()
	{
		GameObject  state_machine_obj   = GameObject.Find( "StateMachine" );
		if( state_machine_obj == null )
		{
			// An empty string means no StateMachine object exists.
			return( "" );
		}

		GarbezaStateMachine    state_machine   = state_machine_obj.GetComponent<GarbezaStateMachine>();
		return( state_machine.ActiveState );
	}


	//========================================
	// メインのシーンかどうか
	// シーンマネージャに寄せたかった・・
	//========================================
	private bool IsGameScene( SceneType scene_type )
	{
		return scene_type.IsGameScene();
	}

	//----------------------------------------
	// メインのシーンを変更(デバッグ用)
	//----------------------------------------
	public void ChangeLevel( string next_scene )
	{
		if( IsChangeScene )
		{
			return;
		}
		// Shares the isChangeScene guard with ChangeScene, so a debug change and a normal change
		// can't start together.
		isChangeScene = true;
		StartCoroutine( ChangeLevelCoroutine( next_scene ) );
	}

	//----------------------------------------
	// チェインジシーンの処理の大本
	//----------------------------------------
	private IEnumerator ChangeLevelCoroutine( string next_scene )
	{

		// isChangeScene was set just before this coroutine started, so the loop body does not run.
		while( ! isChangeScene )
		{
			yield return null;
			yield break;
		}

		// シーン遷移情報
		SceneChangeParameter.debugSceneName = next_scene;
		
		Toolbox.UIManager.ClearScreen( false );

		GameObject  state_machine_obj   = GameObject.Find( "StateMachine" );

		if( state_machine_obj != null )
		{
			GarbezaStateMachine    state_machine   = state_machine_obj.GetComponent<GarbezaStateMachine>();

			state_machine.FinishState();
		}


		// シーンのタイプを変更
		beforeSceneType = activeSceneType;
		// With None active, IsGameScene is false and the debug frame-rate switch picks 30.
		activeSceneType = SceneType.None;

		SetMaxFrameRateForDebug();

		// シーンを読み込む
		GameObject  goSceneChange   = new GameObject( "Change" );
		// GarbezaLevelChange reads debugSceneName, set above, in its own Start. isChangeScene is
		// cleared right after this object is created, before its level load ends.
		goSceneChange.AddComponent<GarbezaLevelChange>();
		isChangeScene = false;
	}
}
