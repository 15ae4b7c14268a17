/*
 * Collects the GarbezaUIParts found under this object into a name-keyed dictionary and offers
 * name-based operations on them: showing, hiding, destroying, and driving their SsSprite
 * animations through frame range, speed, loop count and finish callbacks. StartUpInit fills the
 * dictionary, registers this manager with Toolbox.ScreenSlideManager for fading, resets every part
 * and sets the initial active state, so it comes before the rest; DestroyUIObject removes the fade
 * registration. Several members reach fixed ancestors two and three levels up. Single-part methods
 * that index the dictionary directly throw KeyNotFoundException for an unknown name, while those
 * that check ContainsKey ignore it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MirabexUIPartsRootManager : MonoBehaviour {

	/// <summary>
	/// Filled by StartUpInit and afterwards changed through SetUIParts, ClearUIParts and
	/// DestroyUIPartsObject; GetUIParts hands out this same instance, so a caller's edits change it
	/// too.
	/// </summary>
	private Dictionary<string, GarbezaUIParts> UIParts = new Dictionary<string, GarbezaUIParts>();
    /// <summary>
    /// Set only at the end of StartUpInit, so a second call skips the whole setup, including fade
    /// registration, Reset and the active-state change.
    /// </summary>
    private bool isInit;

    public void StartUpInit(bool isActive = false)
    {
        // 二重初期化防止
        if (!isInit)
        {
            //ここでパーツ(画像)のフェード処理用配列に自身の情報を追加

            // フェードのため パーツ追加
            if (null != Toolbox.ScreenSlideManager) {
                Toolbox.ScreenSlideManager.AddFadeParts(this);
            }

            // UIPartsがなかったので追加
            GarbezaUIParts[] uiPartsList = this.GetComponentsInChildren<GarbezaUIParts>();

            // GetComponentsInChildren without includeInactive also returns a component on this
            // object itself and skips inactive children, so parts under inactive objects are not
            // registered.
            foreach(GarbezaUIParts parts in uiPartsList) {
                // Keys are GameObject names; a later child part with an already registered name is skipped.
                if (!UIParts.ContainsKey(parts.name)) {
                    UIParts.Add(parts.name, parts);
                }
            }


            //アニメーションの初期化
            InitializeUIParts();

            //アクティブ設定
            SetActive(isActive);

            isInit = true;
        }
    }

    public void SetActive(bool state = true)
    {
        // Acts on this GameObject; StartUpInit passes false by default, so a freshly initialised
        // layout starts hidden.
        gameObject.SetActive(state);
    }

    public void SetActiveSpecifiedObject(string partsName, bool state)
    {
        if( UIParts.ContainsKey(partsName)) {
            UIParts[partsName].gameObject.SetActive(state);
        }
    }

	public Dictionary<string, GarbezaUIParts> GetUIParts()
	{
		return UIParts;
	}
	
	public GarbezaUIParts GetUIParts(string partsName)
	{
		return UIParts [partsName];
	}

    //ソートが小さいパーツから順次UIPartsに格納する
    public void SetUIParts(string partsName, GarbezaUIParts parts)
    {
        // Dictionary.Add throws ArgumentException when the name is already registered, unlike
        // StartUpInit, which skips duplicates.
        UIParts.Add(partsName, parts);
    }

    /// <summary>
    /// 指定名のパーツをリストから外す。
    /// </summary>
    /// <param name="partsName">Parts name.</param>
    public void ClearUIParts(string partsName)
    {
        if( UIParts.ContainsKey(partsName)) {
            UIParts.Remove(partsName);
        }
    }




    //GuiObjectListから自身のオブジェクトを消去
    public void DestroyUIObject()
    {
        // フェード対象を削除
        if (null != Toolbox.ScreenSlideManager) {
            // The fade entry is removed first; the object then destroyed is the ancestor three
            // levels up, whose name GetName returns.
            Toolbox.ScreenSlideManager.RemoveFadeParts(this);
        }
        
        // オブジェクト削除
        Destroy(transform.parent.parent.parent.gameObject);
    }

    /// <summary>
    /// 指定パーツを削除する
    /// </summary>
    /// <param name="partsName">Parts name.</param>
    public void DestroyUIPartsObject(string partsName)
    {
        if (UIParts.ContainsKey (partsName)) {
            // Unity defers the actual destruction to the end of the frame, but the key is removed
            // at once, so the name can be reused through SetUIParts straight away.
            Destroy (UIParts [partsName].gameObject);
            UIParts.Remove (partsName);
        }
    }

    /// <summary>
    /// 指定のパーツが存在するか。
    /// </summary>
    /// <returns><c>true</c>, if UIParts key was contained, <c>false</c> otherwise.</returns>
    /// <param name="name">Name.</param>
    public bool ContainsUIPartsKey(string name)
    {
        return UIParts.ContainsKey(name);
    }

	public void InitializeUIParts ()
		{
        foreach (KeyValuePair<string, GarbezaUIParts> pair in UIParts)
        {
            // StartUpInit runs this after collecting the children and before applying the active
            // state.
            pair.Value.Reset();
        }
    }

    //スプライトアニメーションを再生する
    public void PlaySpriteAnimation(string partsName, bool isReverse = false)
    {
        // Forward play starts at StartFrame and reverse play at EndFrame, so either direction
        // begins at its own end of the range.
        if (UIParts[partsName].Type == GarbezaUIParts.PartsType.SsAnim)
        {
            if( isReverse == false ) {
                UIParts[partsName].SsAnim.AnimFrame = UIParts[partsName].SsAnim.StartFrame;
                UIParts[partsName].SsAnim.PlayDirection = SsAnimePlayDirection.Forward;
            }
            else {
                UIParts[partsName].SsAnim.AnimFrame = UIParts[partsName].SsAnim.EndFrame;
                UIParts[partsName].SsAnim.PlayDirection = SsAnimePlayDirection.Reverse;
            }
            UIParts[partsName].SsAnim.Play();
        }
    }

    //このレイアウト以下のスプライトアニメーションをすべて再生する
    public void PlaySpritesAnimation(bool isReverse = false)
    {
        foreach (KeyValuePair<string, GarbezaUIParts> pair in UIParts)
        {
            if (pair.Value.Type == GarbezaUIParts.PartsType.SsAnim)
            {
                UIParts[pair.Key].SsAnim.AnimFrame = UIParts[pair.Key].SsAnim.StartFrame;
                UIParts[pair.Key].SsAnim.PlayDirection = SsAnimePlayDirection.Forward;
                // Unlike PlaySpriteAnimation, this always starts from StartFrame and plays
                // forward.
                UIParts[pair.Key].SsAnim.UpdateAlways(true);
                UIParts[pair.Key].SsAnim.Play();
            }
        }
    }

	//指定名のスプライトアニメーションを停止する
	public void StopSpriteAnimation(string partsName)
	{	
		if(UIParts[partsName].Type == GarbezaUIParts.PartsType.SsAnim) {
			UIParts[partsName].SsAnim.Pause();
		}	
	}

    //このレイアウト以下のスプライトアニメーションのアニメーションフレームの範囲を設定する
    //-1以外が入ったら設定して、再生時はstartFrameから始める
    /// <summary>
    /// アニメーションフレームの設定
    /// </summary>
    /// <param name="startFrame">Start frame.</param>
    /// <param name="endFrame">End frame.</param>
    /// <param name="clearOnFinished">終了後非表示にするかどうか</param>
    public void SetSpritesAnimationFrameRange(float startFrame, float endFrame, bool clearOnFinished = false)
    {
        // A negative startFrame or endFrame leaves that end of every sprite's range unchanged,
        // since SetAnimRange only writes values of 0 or more.
        foreach (KeyValuePair<string, GarbezaUIParts> pair in UIParts)
        {
            if (pair.Value.Type == GarbezaUIParts.PartsType.SsAnim)
            {
                SetAnimRange(pair.Value.SsAnim, startFrame, endFrame, clearOnFinished);
            }// if
        }// for
    }

    /// <summary>
    /// アニメーションフレームの範囲を設定する
    /// </summary>
    /// <param name="startFrame">Start frame.</param>
    /// <param name="endFrame">End frame.</param>
    /// <param name="clearOnFinished">終了後非表示にするかどうか</param>
    public void SetSpriteAnimationFrameRange(string partsName, float startFrame, float endFrame, bool clearOnFinished = false)
    {
        if (UIParts[partsName].Type == GarbezaUIParts.PartsType.SsAnim)
        {
            SetAnimRange(UIParts[partsName].SsAnim, startFrame, endFrame, clearOnFinished);
        }
    }

    /// <summary>
    /// アニメーションフレームの範囲を作る・初期値より値が大きければ更新を行う
    /// </summary>
    /// <param name="sprite">Sprite.</param>
    /// <param name="startFrame">Start frame.</param>
    /// <param name="endFrame">End frame.</param>
    public void SetAnimRange (SsSprite sprite, float startFrame, float endFrame, bool clearOnFinished)
    {
        // スタートフレーム有効であった場合
        if (0 <= startFrame)
        {
            // 開始フレーム更新
            // 0.0999999991 が 0になるためCeilで切り上げた状態の整数を入力
            sprite._startAnimeFrame = Mathf.CeilToInt(startFrame);
            // 開始フレーム更新
            sprite._animeFrame = startFrame;
        }
        
        // エンドフレーム有効であった場合
        if (0 <= endFrame) // -1ならデフォルト値を使う
        {
            // For example, startFrame 2.3 sets _startAnimeFrame 3 and _animeFrame 2.3, and
            // endFrame 7.1 sets _endAnimeFrame 8.
            sprite._endAnimeFrame = Mathf.CeilToInt(endFrame);
        }

        //終了後非表示にする
        if (clearOnFinished)
        {
            // This replaces any finish callback already on the sprite; passing false leaves the
            // existing callback in place.
            sprite.AnimationFinished = this.ClearSpriteOnFinished;
        }
    }

    //特定のスプライトアニメーションのスピードを変更する
    public void SetSpriteAnimationSpeed(string partsName, float speed = 1)
    {
        if (UIParts[partsName].Type == GarbezaUIParts.PartsType.SsAnim)
        {
            UIParts[partsName].SsAnim.Speed = speed;
        }
    }
    
    //このレイアウト以下のスプライトアニメーションの再生スピードを変更する
    public void SetSpritesAnimationSpeed(float speed = 1)
    {
        foreach (KeyValuePair<string, GarbezaUIParts> pair in UIParts)
        {
            if (pair.Value.Type == GarbezaUIParts.PartsType.SsAnim)
            {
                UIParts[pair.Key].SsAnim.Speed = speed;
            }
        }
    }

    //特定のスプライトアニメーションのループ回数を設定する
    public void SetSpriteAnimationLoopNum(string partsName, int loopNum = 0)
    {
        if (UIParts[partsName].Type == GarbezaUIParts.PartsType.SsAnim)
        {
            UIParts[partsName].SsAnim.PlayCount = loopNum;
        }
    }

    //このレイアウト以下のスプライトアニメーションのループ回数を設定する
    public void SetSpritesAnimationLoopNum(int loopNum = 0)
    {
        foreach (KeyValuePair<string, GarbezaUIParts> pair in UIParts)
        {
            if (pair.Value.Type == GarbezaUIParts.PartsType.SsAnim)
            {
                UIParts[pair.Key].SsAnim.PlayCount = loopNum;
            }
        }
    }

    //スプライトアニメーションの終了時に呼び出されるメソッドを設定する
    public void SetSpritesAnimationFinishCallBack(SsSprite.AnimationCallback actionFinishCallBack)
    {
        foreach (KeyValuePair<string, GarbezaUIParts> pair in UIParts)
        {
            if (pair.Value.Type == GarbezaUIParts.PartsType.SsAnim)
            {
                // Assignment replaces rather than adds, so each animated part keeps only this
                // callback; passing null clears them as ClearSpritesFinishCallBack does.
                UIParts[pair.Key].SsAnim.AnimationFinished = actionFinishCallBack;
            }// if
        }// for
    }

    //特定のスプライトアニメーションの終了時に呼び出されるメソッドを設定する
    public void SetSpriteAnimationFinishCallBack(string partsName, SsSprite.AnimationCallback actionFinishCallBack)
    {
        if (UIParts[partsName].Type == GarbezaUIParts.PartsType.SsAnim)
        {
            UIParts[partsName].SsAnim.AnimationFinished = actionFinishCallBack;
        }
    }

    //指定スプライトアニメーションの終了時に非表示にする
    public void ClearSpriteOnFinished(SsSprite sprite)
    {
        // Deactivates the parent of the sprite's transform, which hides the sprite together with
        // everything else under that parent.
        sprite.transform.parent.gameObject.SetActive(false);
    }

    //全スプライトアニメーションの終了時に呼び出すメソッドを削除
    public void ClearSpritesFinishCallBack()
    {
        foreach (KeyValuePair<string, GarbezaUIParts> pair in UIParts)
        {
            if (pair.Value.Type == GarbezaUIParts.PartsType.SsAnim)
            {
                UIParts[pair.Key].SsAnim.AnimationFinished = null;
            }// if
        }// for
    }

    //指定スプライトアニメーションの終了時に呼び出すメソッドを削除
    public void ClearSpriteFinishCallBack(string partsName)
    {
        UIParts[partsName].SsAnim.AnimationFinished = null;
    }

    public void SetChildText(string objName, string text)
    {
        Transform tr = GarbezaUIUtility.FindChildRecursively(transform, objName);
        if (tr != null)
        {
            var textComponent = tr.GetComponent<GarbezaUIText>();
            if (textComponent != null)
            {
                // SystemID is set to the literal "default" before the label text is written;
                // SetChildTextId, by contrast, changes only SystemID and leaves Label.text as it
                // is.
                textComponent.SystemID = "default";
                textComponent.Label.text = text;
            }
        }
    }

    //指定の名前を持つ子供オブジェクトにIDがある場合はそれの書き換え
    public void SetChildTextId(string objName, string systemId)
    {
        Transform tr = GarbezaUIUtility.FindChildRecursively(transform, objName);
        if (tr != null)
        {
            var textComponent = tr.GetComponent<GarbezaUIText>();
            if (textComponent != null)
            {
                textComponent.SystemID = systemId;
            }
        }
    }

    //自分自身のオブジェクトの名前を取る
    public string GetName()
    {
        // Reads the ancestor three levels up, the same object DestroyUIObject destroys; a
        // shallower hierarchy makes a parent null and throws NullReferenceException.
        return transform.parent.parent.parent.name;
    }

    /// <summary>
    /// 座標係数シーケンス取得。
    /// </summary>
    /// <returns>The position setter.</returns>
    public UIObjectPosSetter GetPosSetter()
    {
        // Looks two levels up, one level below the object GetName reads, and yields null when that
        // object has no UIObjectPosSetter.
        UIObjectPosSetter setter = transform.parent.parent.gameObject.GetComponent<UIObjectPosSetter>();
        if( setter != null )
        {
            return setter;
        }
        return null;
    }

    public void SetActiveOnlySpecifiedObject(string partsName)
    {
        foreach (KeyValuePair<string, GarbezaUIParts> pair in UIParts)
        {
            // Every part is hidden first, then shown again if its GameObject name equals
            // partsName. The test uses the object name, not the key, and the two differ only for
            // parts added through SetUIParts under another name.
            UIParts[pair.Key].gameObject.SetActive(false);

            if( pair.Value.name == partsName )
            {
                UIParts[pair.Key].gameObject.SetActive(true);
            }
        }
    }

    public GarbezaUICommonButton GetButtonComponent(string partsName)
    {
        foreach (KeyValuePair<string, GarbezaUIParts> pair in UIParts)
        {
            // Matches on GameObject name rather than key and returns the first match that has a
            // GarbezaUICommonButton, or null if none has one; with several matches, the
            // dictionary's enumeration order decides.
            if (pair.Value.name == partsName)
            {
                var buttonComp = UIParts[pair.Key].GetComponent<GarbezaUICommonButton>();
                if (buttonComp != null)
                {
                    return buttonComp;
                }
            }
        }
        return null;
    }
}
