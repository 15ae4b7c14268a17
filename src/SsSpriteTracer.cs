using UnityEngine;

/// <summary>
/// Spriteのトレーサ.
/// </summary>
public class SsSpriteTracer
{
	/// <summary>
	/// トレーサ.
	/// </summary>
	private SpriteStudioAnimTracer mTracer;

	/// <summary>
	/// Cached results of the last Update; the getters return these values and never query the
	/// tracer themselves.
	/// </summary>
	private Vector3				mPosition;

	private Vector3				mScale;

	private float				mRotation;

	private float				mTransparence;



	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public SsSpriteTracer()
	{
		// Nothing to do.
	}



	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize( GameObject parent )
	{
		// Calling this again while a tracer is present does nothing, so the object never holds a
		// second tracer component.
		if( parent != null && IsInitialized() == false ) {
			mTracer = parent.AddComponent<SpriteStudioAnimTracer>();
		}
	}

	/// <summary>
	/// 終了.
	/// </summary>
	public void Terminate()
	{
		if( IsInitialized() == true ) {
			Object.Destroy( mTracer );
			mTracer = null;
		}
	}



	/// <summary>
	/// 初期化済みかを返す.
	/// </summary>
	public bool IsInitialized()
	{
		return ( mTracer != null );
	}



	/// <summary>
	/// Spriteをセット.
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	public void SetSprite( SsSprite sprite )
	{
		// Set replaces every traced sprite; AddSprite keeps the ones already added.
		ClearSprite();
		AddSprite( sprite );
	}

	/// <summary>
	/// Spriteをセット(単一パーツ).
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	/// <param name="partsName">パーツ名.</param>
	public void SetSprite( SsSprite sprite, string partsName )
	{
		ClearSprite();
		AddSprite( sprite, partsName );
	}

	/// <summary>
	/// Spriteを追加.
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	public void AddSprite( SsSprite sprite )
	{
		if( mTracer != null && sprite != null ) {
			mTracer.AddSSAnim( sprite, SSAnimTraceAttr.SS_ALL );
		}
	}

	/// <summary>
	/// Spriteを追加(単一パーツ).
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	/// <param name="partsName">パーツ名.</param>
	public void AddSprite( SsSprite sprite, string partsName )
	{
		if( mTracer != null && sprite != null ) {
			mTracer.AddSSAnimEx( sprite, SSAnimTraceAttr.SS_ALL, partsName );
		}
	}

	/// <summary>
	/// Sprite削除.
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	public void RemoveSprite( SsSprite sprite )
	{
		if( mTracer != null && sprite != null ) {
			mTracer.RemoveSSAnim( sprite );
		}
	}

	/// <summary>
	/// Sprite全削除.
	/// </summary>
	public void ClearSprite()
	{
		if( mTracer != null ) {
			mTracer.RemoveAllSSAnim();
		}
	}



	/// <summary>
	/// トレースデータ更新.
	/// </summary>
	/// <param name="partsName">パーツ名.</param>
	public void Update( string partsName = "" )
	{
		if( mTracer != null ) {
			// A null name becomes an empty string, which is also the default and is passed
			// unchanged to the tracer.
			if( partsName == null ) {
				partsName = string.Empty;
			}

			if( mTracer.GetCurrentAnimState( out mPosition, out mRotation, out mScale, out mTransparence, partsName ) == true ) {
			} else {
				// When the state can't be read, the cache falls back to an identity transform with
				// transparence 0, so the getters never return stale values.
				mPosition		= Vector3.zero;
				mScale			= Vector3.one;
				mRotation		= 0.0f;
				mTransparence	= 0.0f;
			}
		} else {
			mPosition		= Vector3.zero;
			mScale			= Vector3.one;
			mRotation		= 0.0f;
			mTransparence	= 0.0f;
		}
	}

	/// <summary>
	/// 座標取得.
	/// </summary>
	/// <returns>座標.</returns>
	public Vector3 GetPosition()
	{
		return mPosition;
	}

	/// <summary>
	/// 拡大縮小取得.
	/// </summary>
	/// <returns>拡大縮小.</returns>
	public Vector3 GetScale()
	{
		return mScale;
	}

	/// <summary>
	/// 角度取得.
	/// </summary>
	/// <returns>角度.</returns>
	public float GetRotation()
	{
		return mRotation;
	}
	
	/// <summary>
	/// Quaternionでの角度取得.
	/// </summary>
	/// <returns>角度.</returns>
	public Quaternion GetRotationQuaternion()
	{
		// The rotation is in degrees around the Z axis; for example 90 gives a quarter turn in the
		// screen plane.
		return Quaternion.AngleAxis( GetRotation(), new Vector3( 0, 0, 1 ) );
	}

	/// <summary>
	/// 透過率取得.
	/// </summary>
	/// <returns>透過率.</returns>
	public float GetTransparence()
	{
		return mTransparence;
	}
}
