/*
 * Plays one full-screen movie through static entry points. Play and PlayPortraite store the URL,
 * finish callback, cancel flag and orientation in statics, then attach this component to the given
 * object. Update steps MovieMain, then MoviePlay, then MovieFinish. MovieFinish waits for
 * movieScreenEnv.isPlaying to clear, which only OnApplicationPause(false) does, then runs the
 * callback once and removes the component. Because the settings are static, every instance shares
 * one pending movie.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GarbezaMovieControl : MonoBehaviour {
	private enum Phase {
		MovieReady,
		MovieMain,
		MoviePlay,
		MovieFinish
	}

	private Phase phase;

	private struct MovieScreenEnv {
		public bool isPlaying;
	}
	private MovieScreenEnv movieScreenEnv;

	static private string movieFileName;
	static private System.Action finishCallback;
	static private bool isInputCancel = false;
	static private bool isPortrait = false;

// 再生可能かどうか
	static bool playMovie = false;

// 再生(動画名,GameObject,終了時コールバック,入力キャンセル可能か)
	static public void Play( string movieURL, GameObject go, System.Action finishCallback, bool isInputCancel=true ) {
		PlaySub( movieURL, go, finishCallback, isInputCancel, false );
	}

// 再生(動画名,GameObject,終了時コールバック,入力キャンセル可能か)
	static public void PlayPortraite( string movieURL, GameObject go, System.Action finishCallback, bool isInputCancel=true ) {
		PlaySub( movieURL, go, finishCallback, isInputCancel, true );
	}

	static private void PlaySub( string movieURL, GameObject go, System.Action finishCallback, bool isInputCancel, bool isPortrait ) {
		// A null object makes the call a no-op. No audio is stopped and no static is changed.
		if( go == null ) {
			return;
		}

		if( Toolbox.AudioManager != null ) {
			Toolbox.AudioManager.StopAll( 0.2f );
		}

		movieFileName = movieURL;
		go.AddComponent<GarbezaMovieControl>();

		playMovie = true;
		GarbezaMovieControl.finishCallback = finishCallback;
		GarbezaMovieControl.isInputCancel = isInputCancel;
		// The statics are set after AddComponent. This works because the new component reads them
		// only from Update, which runs after this call returns. A second call before the first
		// movie ends overwrites them.
		GarbezaMovieControl.isPortrait = isPortrait;
	}

// 再生中かどうか
	static public bool IsPlaying() {
		return playMovie;
	}

	/// <summary>
	/// Pausing applies the movie orientation and keeps the screen awake. Resuming restores Portrait
	/// and the system sleep setting, and clears isPlaying, which is what lets the MovieFinish phase
	/// end.
	/// </summary>
	void OnApplicationPause( bool pause ) {
		if( pause ) {
			SetMovieScreenEnv();
		} else {
			BackMovieScreenEnv();
			movieScreenEnv.isPlaying = false;
		}
	}

	void Start () {
		if( Toolbox.AudioManager != null ) {
			Toolbox.AudioManager.ResetGlobalVolume();
		}
		phase = Phase.MovieMain;
	}

	void OnDisable() {
		playMovie = false;
	}

	void Update () {
		switch( phase ) {
		case Phase.MovieReady:
			break;
		case Phase.MovieMain:
			if( playMovie ) {
				phase = Phase.MoviePlay;
			}
			break;
		case Phase.MoviePlay:
			StartCoroutine( PlayMovieIOS(movieFileName,isInputCancel) );
			// Moving to MovieFinish in the same frame makes the movie start exactly once.
			phase = Phase.MovieFinish;
			break;
		case Phase.MovieFinish:
			{
				// BackMovieScreenEnv 後の疑似ウェイト
				if( ! movieScreenEnv.isPlaying ) {
					if( finishCallback != null ) {
						finishCallback();
						finishCallback = null;
					}
					// Destroying the component runs OnDisable, which clears playMovie, so
					// IsPlaying reports false afterwards.
					Destroy( this, 0.0f );
				}
			}
			break;
		}
	}

	private void PlayMovie( string movie, bool isInputCancel ) {
		FullScreenMovieControlMode control;
		if( isInputCancel ) {
			control = FullScreenMovieControlMode.CancelOnInput;	// CancelOnInput
		} else {
			control = FullScreenMovieControlMode.Hidden;
		}
		Handheld.PlayFullScreenMovie( movie, Color.black, control );
	}

	IEnumerator PlayMovieIOS( string movie, bool isInputCancel ) {
		movieScreenEnv.isPlaying = true;
		PlayMovie( movie, isInputCancel );
		yield return null;
	}

	void SetMovieScreenEnv() {
		if( isPortrait ) {
			Screen.orientation = ScreenOrientation.Portrait;
		} else {
			Screen.orientation = ScreenOrientation.AutoRotation;
		}
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	void BackMovieScreenEnv() {
		Screen.orientation = ScreenOrientation.Portrait;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}
}
