/*
 * Rescales its own transform once, from design units to the current screen, using
 * GarbezaUIResolution by either width or height. Start runs Scaling when isAutoScaling is set.
 * Position and scale can be switched off separately, and the z position is always kept.
 */
using UnityEngine;

/// <summary>
/// スケールタイプを使用して、Vecterの値を解像度比率にして返すクラス
/// </summary>
[AddComponentMenu("NGUI/GARBEZA/Scaler")]
public class GarbezaUIScaler : MonoBehaviour
{
    public enum ScaleType
    {
        ResolutionRateX,
        ResolutionRateY,
    };

    public ScaleType scaleType;
    public bool isSizeZScale = false;

    public bool isAutoScaling = true;                        // チェックすると勝手にスケールされます.
    public bool isTranslationScale = true;                // translationのスケールを使用するかどうか.
    public bool isSizeScale = true;                    // sizeのスケールを使用するかどうか.

    // Use this for initialization
    void Start()
    {
        // Scaling multiplies the current position, so calling it again compounds the position
        // change; the scale part is set absolutely.
        if (isAutoScaling)
        {
            Scaling();
        }
    }

    /// <summary>
    /// 自己完結でスケールしてくんなます.
    /// </summary>
    public void Scaling()
    {
        // 座標を変更.
        if (isTranslationScale)
        {
            Vector3 vecter = transform.localPosition;
            float temporary = vecter.z;

            switch (scaleType)
            {
                case ScaleType.ResolutionRateX:
                    vecter = vecter * GarbezaUIResolution.resolutionRateX;
                    // Dividing by aspectRateX turns the width rate into the height rate, so X mode
                    // uses the smaller of the two rates. For example, 1536x2048 against 640x960
                    // gives 2.4 / 1.125 = 2.133.
                    if (GarbezaUIResolution.aspectRateX > 1)
                    {
                        vecter = vecter / GarbezaUIResolution.aspectRateX;
                    }
                    break;
                case ScaleType.ResolutionRateY:
                    vecter = vecter * GarbezaUIResolution.resolutionRateY;
                    break;
            }
            vecter.z = temporary;
            transform.localPosition = vecter;
        }

        //サイズを変更.
        if (isSizeScale)
        {
            Vector3 vecter = Vector3.one;
            float temporary = vecter.z;

            // Scale is built from one and assigned, not multiplied onto the existing localScale.
            switch (scaleType)
            {
                case ScaleType.ResolutionRateX:
                    vecter = vecter * GarbezaUIResolution.resolutionRateX;
                    if (GarbezaUIResolution.aspectRateX > 1)
                    {
                        vecter = vecter / GarbezaUIResolution.aspectRateX;
                    }
                    break;
                case ScaleType.ResolutionRateY:
                    vecter = vecter * GarbezaUIResolution.resolutionRateY;
                    break;
            }

            // Z方向を拡大する？
            if (!isSizeZScale)
            {
                // The z scale stays 1 unless isSizeZScale is set.
                vecter.z = temporary;
            }

            transform.localScale = vecter;
        }
    }
}
