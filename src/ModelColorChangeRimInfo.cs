/*
 * Animates a rim effect. Calc turns elapsed time into a blend rate and returns a new
 * MaterialRimInfo that is interpolated from a base rim toward this object's color, power and
 * offset. In cycle mode the rate swings 0 to 1 and back every two half cycles. In keep mode it
 * rises over the first half cycle, holds at 1, then falls during the last half cycle before mLife.
 */
using UnityEngine;

//
// リム情報
//
[System.Serializable]
public class ModelColorChangeRimInfo
{
	public float mOffset;
	public nType mType;
	public Color mColor = new Color(1.0f,1.0f,1.0f,0.0f);			// リム色
	public float mPower = 1.5f;																// リム遷移の強さ
	public float mHalfCycle = 0.35f;													// リム往復アニメ時間
	public float mLife = 3.5f;																// リム寿命

	public enum nType
	{
		cycle ,
		keep ,
	}

	//==============================================================================
	// 計算
	//==============================================================================

	// 往復
	static float _CalcCycle( float aTime , float aCycle )
	{
		// Time is mapped to degrees so that one aCycle spans 180°. The cosine is then flipped into
		// 0..1: time 0 gives 0, aCycle gives 1, and 2×aCycle gives 0 again. With 0.35 the rate at
		// 0.175 s is 0.5.
		float _rad_tmp = aTime * 180.0f / aCycle;

		float tmp = Mathf.Cos( _rad_tmp * Mathf.Deg2Rad );
		return tmp * 0.5f * -1.0f + 0.5f;
    }

	static float _CalcKeep( float aTime , float aCycle , float aLife )
	{
		// 変化充電
		if( aTime < aCycle ) {
			return _CalcCycle( aTime , aCycle );
		}

		// 終了間際
		if( aTime > aLife - aCycle ) {
			float _time = aLife - aTime;
			return _CalcCycle( _time , aCycle );
		}

		// 安定
		return 1.0f;
    }

	/// <summary>
	/// aBase is only read. The result is a new object, so the caller's base rim stays unchanged
	/// between frames.
	/// </summary>
	private MaterialRimInfo _Lerp( float rate , ref MaterialRimInfo aBase )
	{
		Color _color;
		_color = new Color();
		_color.r = Mathf.Lerp( aBase.mColor.r , mColor.r , rate );
		_color.g = Mathf.Lerp( aBase.mColor.g , mColor.g , rate );
		_color.b = Mathf.Lerp( aBase.mColor.b , mColor.b , rate );
		_color.a = Mathf.Lerp( aBase.mColor.a , mColor.a , rate );

		MaterialRimInfo _info;
		_info = new MaterialRimInfo();
		_info.mColor = _color;
		_info.mPower = Mathf.Lerp( aBase.mPower , mPower , rate );
		_info.mOffset = Mathf.Lerp( aBase.mOffset , mOffset , rate );

		return _info;
	}

	//==============================================================================
	// 往還計算
	//==============================================================================
	public MaterialRimInfo Calc( float aTime , ref MaterialRimInfo aBase )
	{
		float rate = 0.0f;
		// A rate of 0 returns values equal to the base, so a type that is neither cycle nor keep
		// leaves the rim at its base.
		if( this.mType == nType.cycle ) {
			rate = _CalcCycle( aTime , this.mHalfCycle );
		}
		else if( this.mType == nType.keep ) {
			rate = _CalcKeep( aTime , this.mHalfCycle , this.mLife );
		}

		return _Lerp( rate , ref aBase );
	}
}
