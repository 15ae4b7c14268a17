/*
 * Public face of SsSpritePlayerBase: Play clamps the requested frame range to 0..GetMaxFrame and
 * wraps a plain Action as the sprite's finish callback, and Stop forwards to StopSprite.
 */
using UnityEngine;

/// <summary>
/// SpriteStudioAnimを使ったアニメ再生を簡易的に行うユーティリティ
/// </summary>
public class SsSpritePlayerSimple : SsSpritePlayerBase
{
    /// <summary>
    /// 再生を行う
    /// </summary>
    public void Play(bool isLoop, System.Action finishCallback = null)
    {
        Play(0, this.GetMaxFrame(), isLoop, finishCallback);
    }

    /// <summary>
    /// 再生を行う
    /// </summary>
    public void Play(int start, int end, bool isLoop, System.Action finishCallback = null)
    {
        if (this.IsInitialized()) {
            // Keeps both ends inside the animation; for example, with an EndFrame of 60, a request
            // for -5 to 80 plays 0 to 60.
            start = Mathf.Clamp(start, 0, this.GetMaxFrame());
            end = Mathf.Clamp(end, 0, this.GetMaxFrame());
            this.PlaySprite(start, end, isLoop, (SsSprite sprite) =>
                {
                    if (finishCallback != null)
                    {
                        finishCallback();
                    }
                });
        }
        else
        {
            // Without a sprite, the callback runs at once, so code waiting on completion still
            // goes on.
            if (finishCallback != null)
            {
                finishCallback();
            }
        }
    }

    /// <summary>
    /// 停止を行う
    /// </summary>
    public void Stop()
    {
        this.StopSprite();
    }
}
