/*
 * Converts between a fixed design resolution and the device screen. The base size is computed
 * once, when the class is first used, and kept for the app's lifetime. Every screen-based value
 * reads Screen.width and Screen.height at each access. GarbezaUIScaler uses these rates to scale
 * positions and sizes.
 */
using UnityEngine;

/// <summary>
/// Resolutions management.
/// </summary>
public class GarbezaUIResolution
{
    const float mTouchMargin = 8.0f;

    /// <summary>
    /// Fixed after type initialisation. Reading calculateBaseSize again recomputes and logs, but
    /// does not change this value.
    /// </summary>
    static readonly Vector2 mBaseSize = calculateBaseSize;
    public static Vector2 baseSize { get { return mBaseSize; } }
    public static Vector2 baseCenter { get { return baseSize * 0.5f; } }

    public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }
    public static Vector2 screenCenter { get { return screenSize * 0.5f; } }
    public static float touchMargin { get { return mTouchMargin; } }

    /// <summary>
    /// Gives screen pixels per base unit on each axis; for example, 1080x1920 against 640x960 gives
    /// 1.6875 and 2.0. resolutionScale always follows the X rate.
    /// </summary>
    public static float resolutionRateX { get { return (float)Screen.width / baseSize.x; } }
    public static float resolutionRateY { get { return (float)Screen.height / baseSize.y; } }
    public static float resolutionScale { get { return resolutionRateX; } }

    public static float aspectRateX
    {
        get
        {
            // Above 1 when the screen is wider than the base shape; for example, 1080x1920 against
            // 640x960 gives 0.5625 / 0.6667 = 0.84375.
            float baseAspect = (float)mBaseSize.x / (float)mBaseSize.y;
            float currentAspect = (float)Screen.width / (float)Screen.height;
            return currentAspect / baseAspect;
        }
    }

    public static float aspectRateY
    {
        get
        {
            float baseAspect = (float)mBaseSize.y / (float)mBaseSize.x;
            float currentAspect = (float)Screen.height / (float)Screen.width;
            return currentAspect / baseAspect;
        }
    }

    public static float differenceScreenHeight
    {
        get
        {
            // Extra base-unit height left when the screen is fitted by width. With 1080x1920
            // against 640x960, 1920 / 1.6875 - 960 is about 177.8; the result never goes below 0.
            return Mathf.Clamp(((screenSize.y / resolutionRateX) - baseSize.y), 0, float.MaxValue);
        }
    }

    /// <summary>
    /// 基準Ｘ、基準Ｙを返す  
    /// </summary>
    public static Vector2 calculateBaseSize
    {
        get
        {
            // Uses 640x960 unless the screen matches one of the exact sizes listed below; any
            // other size, including landscape ones, keeps the default.
            Vector2 _returnSize = new Vector2(640, 960);

            Debug.Log("Screen width=" + Screen.width + ", height=" + Screen.height);

            if (Screen.width == 1532 && Screen.height == 2560)
            {
                _returnSize = new Vector2(800f, 1280f);
            }
            else if (Screen.width == 1440 && Screen.height == 2368)
            {
                _returnSize = new Vector2(720f, 1200f);
            }
            else if (Screen.width == 1440 && Screen.height == 2560)
            {
                _returnSize = new Vector2(780f, 1280f);
            }
            else if (Screen.width == 1440 && Screen.height == 2392)
            {
                _returnSize = new Vector2(750f, 1200f);
            }

            return _returnSize;
        }
    }
}
