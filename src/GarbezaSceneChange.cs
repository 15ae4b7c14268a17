/*
 * Carries out a scene change described by Toolbox.SceneManager.SceneChangeParameter. Start keeps
 * its object across loads and clears assets, honouring keepAssets. For game scenes other than
 * Entry, it then makes sure the _Network scene is present, downloads menu data for Main with state
 * MainHome, and waits for the scene manager's group setup. After that it asks UIManager for the
 * next screen, waits for its callback, hands the requested state to the StateMachine object and
 * destroys itself.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


//----------------------------------------
// シーン変更ツール
//----------------------------------------
class GarbezaSceneChange : MonoBehaviour
{
	static GarbezaSceneChange	instance = null;

	// 破棄
	public static void Destroy()
	{
		if( instance != null )
		{
			Destroy( instance.gameObject );
			instance = null;
		}
	}

	//--------------------------------------------------
	// コンポーネントイベント
	//--------------------------------------------------
	// 開始
	IEnumerator Start()
	{
		// Scene and state are read once here. sceneId and keepAssets are read later, so a change
		// to the parameter object during the run affects only those two.
		SceneType   scene   = Toolbox.SceneManager.SceneChangeParameter.scene;
		string      state   = Toolbox.SceneManager.SceneChangeParameter.state;

		instance = this;
		DontDestroyOnLoad( this.gameObject );

		// 不要なリソースの除外
		yield return StartCoroutine( ClearResource( Toolbox.SceneManager.SceneChangeParameter.keepAssets ) );

		// IsGameScene covers the values after None up to Raid. Entry is excluded here, so it skips
		// the network, download and group setup steps.
		if( scene.IsGameScene() && scene != SceneType.Entry )
		{
			yield return StartCoroutine( WaitNetwork() );

			int   sceneId = Toolbox.SceneManager.SceneChangeParameter.sceneId;

			yield return StartCoroutine( Download( scene, sceneId, state ) );
			yield return StartCoroutine( LoadGroup( scene, sceneId ) );
		}

		// レベルの読み込み開始
		yield return StartCoroutine( LoadLevel( scene ) );

		SetState( state );

		Log( "DestrySelf." );

		instance = null;
		Destroy( this.gameObject );
	}

	// リソースを除去する
	IEnumerator ClearResource( bool keep_assets )
	{
		Log( "ClearResource" );
		if( ! keep_assets )
		{
			Toolbox.AssetManager.Group.CloseAll();
		}
		else
		{
			Toolbox.AssetManager.Group.CloseDynamicAll();
		}

		if( Toolbox.ObjectManager ) {
			Toolbox.ObjectManager.Unload();
			yield return null;
			while( true ) {
				if( ! Toolbox.ObjectManager.IsUnloading() ) {
					break;
				}
				yield return null;
			}
		}
		else {
			yield return Resources.UnloadUnusedAssets();
		}

		System.GC.Collect();
	}

	IEnumerator WaitNetwork()
	{
		// The additive load runs only when no object named _Network exists, so repeated scene
		// changes don't add more copies.
		if( GameObject.Find( "_Network" ) == null )
		{
			Log( "Add _Network" );

			// ネットワーク用のシーンを読み込む
			Application.LoadLevelAdditive( "_Network" );
			while( Application.isLoadingLevel )
			{
				yield return null;
			}
		}
	}

	// 必要な素材のダウンロード
	IEnumerator Download( SceneType scene, int sceneId, string state )
	{
		// メインシーンのメニューホーム
		if( scene == SceneType.Main && state == "MainHome" )
		{
			yield return StartCoroutine( Toolbox.AssetManager.DownloadGroup("AllMenu" ));
		}
	}

	// グループのロード
	IEnumerator LoadGroup( SceneType scene, int sceneId )
	{
		switch( scene )
		{
		case SceneType.Main:
		{
			Log( "LoadGroup:Main" );
			Toolbox.SceneManager.SetupScene( scene, sceneId, null );
			// SetupScene clears isDoneSetupScene synchronously before starting its coroutine. This
			// poll therefore can't pass on a true left over from an earlier setup.
			while( ! Toolbox.SceneManager.isDoneSetupScene )
			{
				yield return null;
			}
		}
			break;

		default:
			break;
		}
		yield break;
	}
	
	
	private bool	isLoading;

	IEnumerator LoadLevel( SceneType scene )
	{
		Log( "Change:" + scene );
		GarbezaUIObject.SetDebugAtlasAppend();
		isLoading = true;
		// The callback given to SetNextScreen is the only thing that ends the wait below. If it
		// never runs, the scene change never finishes.
		Toolbox.UIManager.SetNextScreen( scene.ToString(), () => isLoading = false, null, false, false );
		while( isLoading )
		{
			yield return null;
		}
		Resources.Load( "Scene" + scene.ToString() );
		Log( "LoadedLevel:" + scene );
	}

	private void	SetState( string state )
	{
		// A null or empty state, or a missing StateMachine object, leaves the state as it is.
		// ChangeState itself takes effect only on the machine's next Update.
		if( string.IsNullOrEmpty( state ) )
		{
			return;
		}

		GameObject  objStateMachine = GameObject.Find( "StateMachine" );

		if( objStateMachine == null )
		{
			// ステートマシンがいない
			return;
		}
		GarbezaStateMachine    stateMachine    = objStateMachine.GetComponent<GarbezaStateMachine>();

		stateMachine.ChangeState( state );
		Log( "SetState:" + state );
	}

	private void	Log( string text )
	{
	}
}
