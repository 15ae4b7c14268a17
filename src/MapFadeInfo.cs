/*
 * Holds fade settings for a map: an edge color plus fade-out and fade-in times.
 */
using UnityEngine;

//
// フェード情報
//
[System.Serializable]
public class MapFadeInfo : MonoBehaviour
{
    public Color mColor = new Color(0.5f,0.5f,0.5f,1.0f);	// エッジ色
    public float mFadeOutSec = 0.5f;													// フェードアウト
    public float mFadeInSec = 0.5f;														// フェードイン
}
