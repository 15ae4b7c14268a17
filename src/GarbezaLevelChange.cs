/*
 * Loads a scene by name for debug scene changes. Start takes the target name from
 * Toolbox.SceneManager.SceneChangeParameter.debugSceneName, then clears assets, loads the level
 * and destroys its own object. The static instance lets outside code remove a loader that is still
 * running, through Destroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//----------------------------------------
// シーン変更ツール
//----------------------------------------
public class GarbezaLevelChange : MonoBehaviour
{
	static GarbezaLevelChange	instance = null;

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
		string  scene = Toolbox.SceneManager.SceneChangeParameter.debugSceneName;

		instance = this;
		// Without this, the level load that this object starts would destroy it, and the coroutine
		// would stop before it cleans up.
		DontDestroyOnLoad( this.gameObject );

		// 不要なリソースの除外
		yield return StartCoroutine( ClearResource( false ) );

		// レベルの読み込み開始
		yield return StartCoroutine( LoadLevel( scene ) );

		instance = null;
		Destroy( this.gameObject );
	}

	// リソースを除去する
	IEnumerator ClearResource( bool keep_assets )
	{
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
			// The first IsUnloading check comes one frame after Unload is requested. Polling then
			// goes on each frame until unloading reports done.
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

	// シーンの読み込みが終わるのを待つ
	IEnumerator LoadLevel( string scene )
	{
		Application.LoadLevel( scene );
		while( Application.isLoadingLevel )
		{
			yield return null;
		}
	}
}
