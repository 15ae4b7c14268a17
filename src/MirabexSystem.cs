/*
 * Shuts the running game down for a restart. It raises isSoftwareReset, silences and disables
 * audio, drops any Bluetooth or Photon connection, destroys the persistent UI_Root, _Network and
 * _System objects and calls GarbezaSceneChange.Destroy. It then restores the system sleep timeout,
 * stores the requested scene in BootMain.NextScene and loads the SoftwareReset scene, whose
 * component clears the flag again.
 */
using System;

public static class MirabexSystem
{
	/** ソフトウェアリセット中に立つフラグ */
	public static bool isSoftwareReset = false;

	/** ソフトウェアリセット中かどうかのフラグを取得する */
	public static bool IsSoftwareReset()
	{
		return isSoftwareReset;
	}

	// =================================================================
	// ソフトウェアリセット
	// =================================================================
	public static void SoftwareReset()
	{
		// The cast to string selects the overload below, so the parameterless reset stores null as
		// the next scene.
		SoftwareReset( (string)null );
	}

	public static void SoftwareReset( string sceneName )
	{
		// Raised before any teardown step, and it stays true until SoftwareReset.Start lowers it
		// after cleanup in the next scene.
		isSoftwareReset = true;

		// サウンド停止
		Toolbox.AudioManager.StopMusic();
		Toolbox.AudioManager.StopCategory( "Se" );
		Toolbox.AudioManager.StopCategory( "Voice" );
		// Music and the Se and Voice categories are stopped before the manager is disabled.
		Toolbox.AudioManager.Disable();

		// 通信切断
		if ( Toolbox.BlueToothConnector.IsConnected )
		{
			// Each disconnect runs only while that link reports itself connected.
			Toolbox.BlueToothConnector.BlueToothDisconnect();
		}
		if ( Toolbox.PhotonConnector.IsConnected )
		{
			Toolbox.PhotonConnector.PhotonDisconnect();
		}

		// 常駐オブジェクト破棄
		UnityEngine.GameObject obj = UnityEngine.GameObject.Find( "UI_Root" );
		if ( obj != null )
		{
			UnityEngine.Object.Destroy( obj );
		}
		GarbezaSceneChange.Destroy();
		obj = UnityEngine.GameObject.Find( "_Network" );
		if ( obj != null )
		{
			UnityEngine.Object.Destroy( obj );
		}
		obj = UnityEngine.GameObject.Find( "_System" );
		if ( obj != null )
		{
			UnityEngine.Object.Destroy( obj );
		}

		// Hands screen dimming back to the device's own setting.
		UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;
		// A null sceneName is stored unchanged.
		BootMain.NextScene = sceneName;
		// The SoftwareReset scene's component finishes the teardown, then loads _Mirabex.
		UnityEngine.Application.LoadLevel( "SoftwareReset" );
	}

}
