/*
 * Extends the fade color settings with erase-edge parameters and two presets. ResetMode restores
 * the erase values, both durations and the clear end mode, then applies the preset colors and
 * shader index. ChangeMode applies only the preset colors and shader index and leaves timings and
 * erase values untouched. The white preset fades transparent white to white with shader index 2.
 * The black preset uses channel values of -2 with shader index 4.
 */
using UnityEngine;

//
// エッジ情報
//
[System.Serializable]
public class ModelColorChangeEraseInfo : ModelColorChangeFadeInfo
{
	public Texture mTexture;
	public Vector4 mEraseParam = new Vector4(2.0f,10.0f,0.3f,0);
	public float mEraseMaxPow = 2.0f;	// エッジ最大の厚さ（２だと倍）
	public float mMinWrap = 10.0f;	// エッジ発生範囲（大きくすると層が増える）
	public float mMaxWrap = 10.0f;	// エッジ発生範囲（大きくすると層が増える）
	public float mScrollSpeed = 0.3f;	// エッジ縮小速度（アニメ時間で除算）
	public int mUseShaderIndex = 2;

	public ModelColorChangeEraseInfo()
	{
		// Running the white reset here replaces the base class defaults, so mSec2 becomes 0.5
		// instead of 0.3 and the end mode becomes clear.
		ResetMode(nResetMode.nWhite);
	}

	public enum nResetMode
	{
		nWhite ,
		nBlack,
	}

	public void ResetMode( nResetMode aMode )
	{
		this.mEraseParam = new Vector4(2.0f,10.0f,0.3f,0);
		this.mSec = 1.0f;
		this.mSec2 = 0.5f;

		// 色情報
		this.mEndMode = nEndMode.clear;
		switch( aMode )
		{
			case nResetMode.nWhite:
				this.mStartColor = new Color(1.0f,1.0f,1.0f,0.0f);
				this.mEndColor = Color.white;
				this.mUseShaderIndex = 2;
				break;
			case nResetMode.nBlack:
				this.mStartColor = new Color(-2.0f,-2.0f,-2.0f,0.0f);
				this.mEndColor = new Color(-2.0f,-2.0f,-2.0f,1.0f);
				this.mUseShaderIndex = 4;
				break;
		}
	}

	public void ChangeMode( nResetMode aMode )
	{
		// 色情報
		switch( aMode )
		{
			case nResetMode.nWhite:
				this.mStartColor = new Color(1.0f,1.0f,1.0f,0.0f);
				this.mEndColor = Color.white;
				this.mUseShaderIndex = 2;
				break;
			case nResetMode.nBlack:
				this.mStartColor = new Color(-2.0f,-2.0f,-2.0f,0.0f);
				this.mEndColor = new Color(-2.0f,-2.0f,-2.0f,1.0f);
				this.mUseShaderIndex = 4;
				break;
		}
	}
}
