/*
 * Serializable texture-swap settings: a mode, a texture name, and how long the swap lasts.
 */
using UnityEngine;

//
// テクスチャ情報
//
[System.Serializable]
public class ModelColorChangeTexInfo
{
	public nMode mode_;
	public string texture_ = "mnb0000_df_A";	// テクスチャ名
	public nLife life_ = nLife.ThisCutOnly;

	public enum nLife
	{
		Infinity ,	// 消去されるまで
		ThisCutOnly ,	// カット終了で消去
		Erase ,	// リムとエッジをゆっくり消す
	}

	public enum nMode
	{
		tex ,
		final ,
	}
}
