/*
 * Handles the app coming back from the background. Once NetworkManager and SceneManager exist and
 * IsGameStart is true, a resume outside battle on one of the listed screens sends a SuspendReturn
 * request. If that request ends with Success, an error message box built with
 * MirabexSystem.SoftwareReset is added to the "FadeGUI" layer. Pausing, and resuming anywhere
 * else, do nothing.
 */
using UnityEngine;
using System;
using Mirabex;

public class DailyTimeManager : MonoBehaviour
{
	/// <summary>
	/// Keeps the message box that the resume callback created.
	/// </summary>
	private MirabexCommonMessageBox messageBox;

	// くつコンフィグから通信が可能かどうか判別する用のフラグ
	public bool IsGameStart;


	void Awake()
	{
		IsGameStart = false;

		messageBox = null;
	}

	/// <summary>
	/// Unity passes true when the app is sent to the background and false when it returns.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		// 起動前はここを通さない
		if(Toolbox.NetworkManager == null) {
			return;
		}
		// 起動前はここを通さない
		if(Toolbox.SceneManager == null) {
			return;
		}

		// くつコンフィグ前は処理を通さない
		if(IsGameStart == false) {
			return;
		}

		if(pause == false) {
			// アンポーズ
			if((Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenHome") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenQuestTop") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenQuestChapterList") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenQuestList") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenHelperList") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenQuestDeck") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenEventQuestChapterList") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenEventQuestList") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenMultiRecruitList") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenMultiSearchList") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenNtMultiRecruitList") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenNetworkMultiSearchList") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenBoxMenu") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenCharacterBox") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenGacha") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenFriendTop") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenMissionList") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenHelp") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenPresent") ||
				(Toolbox.SceneManager.IsBattle() == false &&
					Toolbox.UIManager.ScreenName == "ScreenRaidTop")
			) {			
				Toolbox.NetworkManager.Setup (NetworkManager.Type.SuspendReturn, true);
				Toolbox.NetworkManager.SetParam_SuspendReturn ();

				// The callback runs when the request ends; any other end code just returns, and a
				// null message box is not added.
				Toolbox.NetworkManager.StartCoroutine (Toolbox.NetworkManager.Connect (
					( NetworkTaskBase.EndCode code ) => {
						if(code == NetworkTaskBase.EndCode.Success) {
							messageBox = MirabexUIUtility.CreateErrorMessage(
								MirabexSystem.SoftwareReset,
								true, true, true, true);

							if(messageBox != null) {
								Toolbox.UIManager.AddObject("FadeGUI", messageBox.gameObject, true, true);
							}
						}
						return;
					}
				));
			}
		}
	}
}
