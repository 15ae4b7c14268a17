/*
 * Tints a map model through a MapFade controller. OnInitialize sets white as the fade-in color and
 * the info's color as the fade-out color, OnStart and OnEnd run the fades with the info's
 * durations, and Update advances the controller each frame.
 */
using UnityEngine;

public class BattleMapColor : MonoBehaviour
{
	//マップフェードの情報.
	private MapFadeInfo mInfo = null;
	//マップフェードのコントローラー.
	private MapFade mCtrl = null;

	public void OnInitialize(GameObject aModelRoot, MapFadeInfo aInfo)
	{
		mInfo = aInfo;

		//引数が空だったらこのオブジェクトを使う.
		if(aModelRoot == null)
			aModelRoot = this.gameObject;

		mCtrl = new MapFade();
		mCtrl.OnInitialize(aModelRoot, null);
		mCtrl.IsModeGlobal(false);
		mCtrl.FadeInColor(Color.white);//タイムリミット突入フェードは色でいじる.
		mCtrl.FadeOutColor(mInfo.mColor);//タイムリミット突入フェードは色でいじる.
	}

	//レベルの上昇などで数値が変化したなどの時使用.
	public void OnUpdateInfo(MapFadeInfo aInfo)
	{
		mInfo = aInfo;
		mCtrl.FadeOutColor(mInfo.mColor);//タイムリミット突入フェードは色でいじる.
	}

	//色のフェードアウト開始.
	public void OnStart()
	{
		if(mInfo == null)
			return;

		mCtrl.FadeOut(mInfo.mFadeOutSec);
	}

	//色のフェードイン開始（通常に戻る）.
	public void OnEnd()
	{
		if(mInfo == null)
			return;

		mCtrl.FadeIn(mInfo.mFadeInSec);
	}

	//使用してる素材を全て元に戻す.
	public void OnReset()
	{
		mCtrl.Reset();
	}

	//デバッグや実行中のパラメーター調整で使用.
	public void OnDebugUpdate(MapFadeInfo aInfo)
	{
		mInfo = aInfo;
	}

	void Update()
	{
		// OnInitialize has to run before the first Update, since mCtrl is used here without a null
		// check.
		mCtrl.Update();
	}
}
