/*
 * Wraps one SsSprite with its own playing and visible flags. Initialize loads or adopts the sprite
 * and leaves it stopped. PlaySprite, for subclasses, sets the frame range, loop count and finish
 * callback, then starts the sprite; StopSprite disables both the component and its renderer. The
 * setters touch the sprite only once one is bound, as checked by IsInitialized. Colour changes go
 * through SpriteStudioAnimUtility.SetSSAnimColor, and the returned material list is destroyed
 * before each new colour and again on Terminate, which also destroys the object loaded from
 * Resources, if any.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SpriteStudioのAnimationデータを使用してアニメーションを行うためのプレーヤー
/// </summary>
public class SsSpritePlayerBase {

    /// <summary>
    /// Resources prefix for the prefab route; Initialize appends the file name.
    /// </summary>
    private static readonly string kPrefabPath = "SpriteStudio/Prefabs/";
    /// <summary>
    /// Resources prefix for the SsAnimation route that Initialize2 uses.
    /// </summary>
    private static readonly string kDataPath = "SpriteStudio/_BuildData/AnimData/";

	public SsSprite sprite{
        get{
            return this.mSprite;
        }
    }

    // 再生対象
    SsSprite mSprite;
    /// <summary>
    /// Set only by the Resources-loading Initialize overloads; Terminate destroys this object, so a
    /// sprite passed to Initialize(SsSprite) is not destroyed through this field.
    /// </summary>
    SsSprite mSpriteSource;
    // 再生状態
    bool mIsPlaying;
    // 可視フラグ
    bool mIsVisible = true;
    // チェンジマテリアルリスト
    Dictionary<string, Material> mChangeMaterialList;
    /// <summary>
    /// 操作対象のGameObjectを取得する
    /// </summary>
    public GameObject gameObject
    {
        get { return mSprite != null ? mSprite.gameObject : null; }
    }
    /// <summary>
    /// 設置しているTransformを取得する
    /// </summary>
    public Transform transform
    {
        get { return mSprite != null ? mSprite.transform : null; }
    }

    /// <summary>
    /// spriteStudioの初期化を行う
    /// </summary>
    public void Initialize(string fileName, GameObject parent, bool isBundle = false)
    {
        // With isBundle true, nothing is loaded and mSpriteSource keeps its previous value, which
        // then becomes mSprite.
        if (isBundle)
        {
        }
        else
        {
            // Resourcesから再生成
            mSpriteSource = SpriteStudioAnimUtility.CreateSSAnimObject(fileName, kPrefabPath + fileName, parent);
        }
        mSprite = mSpriteSource;
        if (IsInitialized())
        {
            mSprite.gameObject.SetActive(true);
        }
        // Ends stopped, so a newly loaded sprite stays disabled and hidden until PlaySprite.
        StopSprite();
    }

    /// <summary>
    /// spriteStudioの初期化を行う(非Prefab版）
    /// </summary>
    public void Initialize2(string fileName, GameObject parent, bool isBundle = true)
    {
        // isBundle defaults to true here, so nothing is loaded unless false is passed.
        if (isBundle)
        {
        }
        else
        {
            // Resourcesから再生成
            mSpriteSource = SpriteStudioAnimUtility.CreateSSAnimObject2(fileName, kDataPath + fileName, parent);
        }
        mSprite = mSpriteSource;
        if (IsInitialized())
        {
            mSprite.gameObject.SetActive(true);
        }
        StopSprite();
    }
    
    /// <summary>
    /// spriteStudioの初期化を行う
    /// </summary>
    public void Initialize(SsSprite sprite)
    {
        mSprite = sprite;
        StopSprite();
    }

    /// <summary>
    /// 破棄
    /// </summary>
    public void Terminate()
    {
        // Materials from SetColor are destroyed first; the list reference is kept but emptied.
        SpriteStudioAnimUtility.DestroyMaterialList(mChangeMaterialList);
        if (mSpriteSource != null)
        {
            UnityEngine.Object.Destroy(mSpriteSource.gameObject);
        }
        mSpriteSource = null;
        mSprite = null;
        mIsPlaying = false;
        mIsVisible = true;
    }

    /// <summary>
    /// 初期化されているかどうかを判定する
    /// </summary>
    public bool IsInitialized()
    {
        return mSprite != null;
    }

    /// <summary>
    /// 再生中かどうかを判定する
    /// </summary>
    public bool IsPlaying()
    {
        if (IsInitialized())
        {
            // Needs both this player's flag, set by PlaySprite and cleared by StopSprite, and the
            // sprite's own state, so a sprite that has finished on its own reads as not playing.
            return mIsPlaying & mSprite.IsPlaying();
        }
        return false;
    }
    
    /// <summary>
    /// ループしているかどうかを判定する
    /// </summary>
    public bool IsLoop()
    {
        if (IsInitialized())
        {
            // PlayCount 0 is how PlaySprite marks looping; 1 means play once.
            return mSprite.PlayCount == 0;
        }
        return false;
    }

    /// <summary>
    /// 再生位置を設定する
    /// </summary>
    public void SetPosition(Vector3 position)
    {
        if (IsInitialized())
        {
            mSprite.transform.localPosition = position;
        }
    }

    /// <summary>
    /// 回転を設定する
    /// </summary>
    public void SetRotation(Quaternion rotation)
    {
        if (IsInitialized())
        {
            mSprite.transform.localRotation = rotation;
        }
    }
    
    /// <summary>
    /// Z軸回転を設定する
    /// </summary>
    public void SetRotationZ(float rotation)
    {
        // Angle in degrees about the z axis; for example, 90 gives a quarter turn.
        SetRotation(Quaternion.AngleAxis(rotation, new Vector3(0.0f, 0.0f, 1.0f)));
    }
    
    /// <summary>
    /// スケールを設定する
    /// </summary>
    public void SetScale(Vector3 scale)
    {
        if (IsInitialized())
        {
            mSprite.transform.localScale = scale;
        }
    }

    /// <summary>
    /// カラーを設定する
    /// </summary>
    public void SetColor(Color color)
    {
        if (IsInitialized())
        {
            // Earlier tint materials are destroyed before new ones are built; as the list is the
            // sprite's own dictionary, this also empties it.
            SpriteStudioAnimUtility.DestroyMaterialList(mChangeMaterialList);
            // Tints every part, since no part list is passed.
            mChangeMaterialList = SpriteStudioAnimUtility.SetSSAnimColor(sprite, color);
        }
    }

    /// <summary>
    /// 再生速が１を上回っていれば倍速などの再生倍率が設定できる
    /// </summary>
    public void SetSpeed(float speed)
    {
        if (IsInitialized())
        {
            mSprite.Speed = speed;
        }
    }

    /// <summary>
    /// 再生を指定フレームに設定する
    /// </summary>
    public void SetFrame(float frame)
    {
        if (IsInitialized())
        {
            mSprite.AnimFrame = frame;
        }
    }
    
    /// <summary>
    /// 再生中のフレームを取得する
    /// </summary>
    public float GetFrame()
    {
        if (IsInitialized())
        {
            return mSprite.AnimFrame;
        }
        return 0;
    }
    
    /// <summary>
    /// 最大フレームを取得する
    /// </summary>
    public int GetMaxFrame()
    {
        if (IsInitialized())
        {
            return mSprite._animation.EndFrame;
        }
        return 0;
    }

    /// <summary>
    /// 表示・非表示を設定する
    /// </summary>
    public void SetVisible(bool flg)
    {
        // The flag is stored even before initialization, and PlaySprite applies it later.
        mIsVisible = flg;
        if (IsInitialized())
        {
            // The renderer is shown only while playing, so making a stopped sprite visible keeps
            // it hidden until the next PlaySprite.
            mSprite.renderer.enabled = mIsVisible && IsPlaying();
        }
    }

    /// <summary>
    /// 表示・非表示を判定する
    /// </summary>
    public bool IsVisible()
    {
        return mIsVisible;
    }

	/// <summary>
	/// 強制的に更新を行う
	/// SS_UVで使用。
	/// </summary>
    public void ForceUpdate()
    {
        if (IsInitialized()){
            mSprite.UpdateAlways(true);
        }
    }

    /// <summary>
    /// 対象のパーツに対して、表示/非表示を設定を行う。(エフェクト周りの必須要件)
    /// 
    /// __ARGS__
    /// partsName：操作対象のパーツ
    /// flg　　　：表示非表示（true表示・false非表示）
    /// </summary>
	public void SetPartsVisible(string partsName, bool flg){
        if (IsInitialized())
        {
            // Returns without change when no part has this name.
            SsPart parts = mSprite.GetPart(partsName);
            if(parts != null){
                // Passes the inverse of flg as the hide setting.
                parts.SetPartsFixedHide(!flg);
            }
        }
    }

    /// <summary>
    /// 再生を行う
    /// </summary>
    protected void PlaySprite(int start, int end, bool isLoop, SsSprite.AnimationCallback finishCallback)
    {
        if (IsInitialized())
        {
            mIsPlaying = true;
            mSprite.enabled = true;
            // Visibility chosen earlier through SetVisible takes effect here.
            mSprite.renderer.enabled = mIsVisible;

            // The range is set and AnimFrame reset to start before Play, so each call restarts
            // from start.
            mSprite._endAnimeFrame   = end;
            mSprite._startAnimeFrame = start;
            mSprite.AnimFrame   = start;
            // Loop maps to PlayCount 0 and once to 1; IsLoop reads this back.
            mSprite.PlayCount   = isLoop ? 0 : 1;
            mSprite.AnimationFinished = finishCallback;
            mSprite.UpdateAlways(true);
            mSprite.Play();
        }
    }

    /// <summary>
    /// 停止を行う
    /// </summary>
    protected void StopSprite()
    {
        if (IsInitialized())
        {
            mIsPlaying = false;
            mSprite.enabled = false;
            mSprite.renderer.enabled = false;
        }
    }
}
