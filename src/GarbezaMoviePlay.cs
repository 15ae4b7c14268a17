/*
 * Plays a movie stored as an asset bundle entry. It adds the platform extension to the name, asks
 * the asset dictionary for the entry's URL and hands it to GarbezaMovieControl on this same
 * object, with MovieFinish as the callback. The coroutine then waits until MovieFinish clears
 * movieWait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GarbezaMoviePlay : MonoBehaviour {
	private GUILayer			movieGuiLayer;
	private System.Action		movieFinish;
	private bool movieWait = true;

	// 再生
	public void PlayCutsceneMovie( string movieFileName, System.Action finish, bool isPortrait ) {
		movieWait = true;
		StartCoroutine( Movie( movieFileName, finish, isPortrait ) );
	}

	private IEnumerator Movie( string movieFileName, System.Action finish, bool isPortrait ) {
		movieFinish = finish;

		// Example: "Intro" becomes "Intro.mp4" on ios or android and "Intro.ogg" on any other
		// platform.
		string movieFileNameFull = movieFileName + ((SystemSetting.GetPlatform()==PlatformType.ios||SystemSetting.GetPlatform()==PlatformType.android)?".mp4":".ogg");

		AssetBundleHandle handle = Toolbox.AssetManager.Dictionary.Find(movieFileNameFull);
		string url = handle.GetURL();
		if( isPortrait ) {
			GarbezaMovieControl.PlayPortraite( url, this.gameObject, MovieFinish, true );
		} else {
			GarbezaMovieControl.Play( url, this.gameObject, MovieFinish, true );
		}

		while( movieWait ) {
			yield return null;

		}
	}

	private void MovieFinish() {
		if( movieFinish != null ) {
			movieFinish();
		}
		// The caller's callback runs before the wait flag is cleared, so it finishes before the
		// coroutine resumes.
		movieWait = false;

		if( movieGuiLayer != null ) {
			// カメラレンダーテクスチャの設定を戻す
			Destroy( movieGuiLayer );
			movieGuiLayer = null;
		}
	}
}
