/*
 * Minimal screen whose sample button tap requests a switch to ScreenName.
 */
using UnityEngine;
using static Mirabex.Data;

public class ScreenSample : ScreenControllerBase
{
	//-------------------------------------------------
	// ボタン：サンプル
	void OnTapSample()
	{
		Toolbox.UIManager.SetNextScreen("ScreenName", null, null, true );

	}
}
