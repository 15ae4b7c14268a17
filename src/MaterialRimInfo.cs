/*
 * Serializable rim settings: offset, color (default white) and power (default 0.15).
 */
using UnityEngine;

//
// リム情報
//
[System.Serializable]
public class MaterialRimInfo
{
	public float mOffset;
	public Color mColor = Color.white;		// リム色
	public float mPower = 0.15f;										// リム遷移の強さ
	public MaterialRimInfo() {}
}
