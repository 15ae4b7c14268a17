/*
 * Color fade settings: start and end colors, two durations and an end mode. Lerp blends the two
 * colors channel by channel.
 */
using UnityEngine;

//
// エッジ情報
//
[System.Serializable]
public class ModelColorChangeFadeInfo
{
	public nEndMode mEndMode = nEndMode.none;
	public Color mStartColor = new Color(1.0f,1.0f,1.0f,0.0f);		// エッジ色
	public Color mEndColor = Color.white;		// エッジ色
	public float mSec = 1.0f;							// フェードアウト
	public float mSec2 = 0.3f;						// フェードイン

	public enum nEndMode
	{
		none ,		// そのまま
		loop ,		// ずっとループ
		end ,			// 戻ったら終了
		clear ,		// 通常色にする
		hide ,		// 模型を消す
	}

	//==============================================================================
	// ベクトル演算
	//==============================================================================

	public Color Lerp( float t )
	{
		// Mathf.Lerp clamps t to 0..1, so with the defaults t = 0.5 gives (1,1,1,0.5), and t
		// outside the range returns an end color.
		return new Color(
			Mathf.Lerp( mStartColor.r , mEndColor.r , t ) ,
			Mathf.Lerp( mStartColor.g , mEndColor.g , t ) ,
			Mathf.Lerp( mStartColor.b , mEndColor.b , t ) ,
			Mathf.Lerp( mStartColor.a , mEndColor.a , t )
		);
	}
}
