using UnityEngine;
using System;

/// <summary>
/// In-Loop-Out.
/// </summary>
public class SsSpritePlayerInLoopOut : SsSpritePlayerBase
{
	/// <summary>
	/// Frame bounds for the three phases, kept as plain numbers; SetFrame does not check their
	/// order or range.
	/// </summary>
	private int		mInStartFrame;

	private int		mInEndFrame;

	private int		mLoopStartFrame;

	private int		mLoopEndFrame;

	private int		mOutStartFrame;

	private int		mOutEndFrame;



	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public SsSpritePlayerInLoopOut()
	{
		// Nothing to do.
	}


	/// <summary>
	/// In の开始フレーム.
	/// </summary>
	public int inStartFrame { get { return mInStartFrame; } }

	/// <summary>
	/// In の终了フレーム.
	/// </summary>
	public int inEndFrame { get { return mInEndFrame; } }

	/// <summary>
	/// Loop の开始フレーム.
	/// </summary>
	public int loopStartFrame { get { return mLoopStartFrame; } }

	/// <summary>
	/// Loop の终了フレーム.
	/// </summary>
	public int loopEndFrame { get { return mLoopEndFrame; } }

	/// <summary>
	/// Out の开始フレーム.
	/// </summary>
	public int outStartFrame { get { return mOutStartFrame; } }

	/// <summary>
	/// Out の终了フレーム.
	/// </summary>
	public int outEndFrame { get { return mOutEndFrame; } }



	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="inStartFrame">In の开始フレーム.</param>
	/// <param name="inEndFrame">In の终了フレーム.</param>
	/// <param name="loopStartFrame">LOOP の开始フレーム.</param>
	/// <param name="loopEndFrame">LOOP の终了フレーム.</param>
	/// <param name="outStartFrame">Out の开始フレーム.</param>
	/// <param name="outEndFrame">Out の终了フレーム.</param>
	public void Initialize( SsSprite sprite, int inStartFrame, int inEndFrame, int loopStartFrame, int loopEndFrame, int outStartFrame, int outEndFrame )
	{
		// The base sprite has to be bound first, so the frames set next apply to this sprite.
		Initialize( sprite );
		SetFrame( inStartFrame, inEndFrame, loopStartFrame, loopEndFrame, outStartFrame, outEndFrame );
	}


	/// <summary>
	/// Initializeで初期化する場合はこちら.
	/// </summary>
	public void Initialize( string fileName, GameObject parent, int inStartFrame, int inEndFrame, int loopStartFrame, int loopEndFrame, int outStartFrame, int outEndFrame, bool isBundle=false )
	{
		Initialize( fileName, parent, isBundle );
		SetFrame( inStartFrame, inEndFrame, loopStartFrame, loopEndFrame, outStartFrame, outEndFrame );
	}
	
	/// <summary>
	/// Initialize2で初期化する場合はこちら.
	/// </summary>
	public void Initialize2( string fileName, GameObject parent, int inStartFrame, int inEndFrame, int loopStartFrame, int loopEndFrame, int outStartFrame, int outEndFrame, bool isBundle )
	{
		// Same as the overloads above, except that the base is set up through Initialize2.
		Initialize2( fileName, parent, isBundle );
		SetFrame( inStartFrame, inEndFrame, loopStartFrame, loopEndFrame, outStartFrame, outEndFrame );
	}
	/// <summary>
	/// 各フレーム設定.
	/// </summary>
	/// <param name="inStart">In の开始フレーム.</param>
	/// <param name="inEnd">In の终了フレーム.</param>
	/// <param name="loopStart">Loop の开始フレーム.</param>
	/// <param name="loopEnd">Loop の终了フレーム.</param>
	/// <param name="outStart">Out の开始フレーム.</param>
	/// <param name="outEnd">Out の终了フレーム.</param>
	public void SetFrame( int inStart, int inEnd, int loopStart, int loopEnd, int outStart, int outEnd )
	{
		mInStartFrame   = inStart;
		mInEndFrame     = inEnd;
		mLoopStartFrame = loopStart;
		mLoopEndFrame   = loopEnd;
		mOutStartFrame  = outStart;
		mOutEndFrame    = outEnd;
	}



	/// <summary>
	/// In アニメーション再生.
	/// </summary>
	/// <param name="finishCallback">完了コールバック.</param>
	public void In( Action finishCallback = null )
	{
		if( IsInitialized() == true ) {
			// In plays once, and its end callback starts Loop before the caller's callback runs,
			// so the loop is already playing when that callback fires.
			PlaySprite( mInStartFrame, mInEndFrame, false, (sprite) => {
				Loop();

				if( finishCallback != null ) {
					finishCallback();
				}
			} );
		} else if( finishCallback != null ) {
			// When nothing is initialized the callback still runs right away, so callers waiting
			// on it never stall.
			finishCallback();
		}
	}

	/// <summary>
	/// Loop アニメーション再生.
	/// </summary>
	public void Loop()
	{
		if( IsInitialized() == true ) {
			// Loop repeats until Out or Stop replaces it, and it has no end callback.
			PlaySprite( mLoopStartFrame, mLoopEndFrame, true, null );
		}
	}

	/// <summary>
	/// Out アニメーション再生.
	/// </summary>
	/// <param name="finishCallback">完了コールバック.</param>
	public void Out( Action finishCallback = null )
	{
		if( IsInitialized() == true ) {
			PlaySprite( mOutStartFrame, mOutEndFrame, false, (sprite) => {
				// The sprite is stopped before the callback, so it stays on whatever Out leaves
				// showing instead of going back to Loop.
				StopSprite();

				if( finishCallback != null ) {
					finishCallback();
				}
			} );
		} else if( finishCallback != null ) {
			// Same as In: without an initialized sprite the callback runs at once.
			finishCallback();
		}
	}

	/// <summary>
	/// アニメーション強制停止.
	/// </summary>
	public void Stop()
	{
		StopSprite();
	}
}
