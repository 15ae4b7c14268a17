/*
 * Holds shared UI timing values, NGUI color markup strings, and the anchor and font enums.
 */
using UnityEngine;

/**
 * UIで使われる定数クラス.
 */ 
public static class GarbezaUIValues
{
	public static float TitleFadeTime		= 1.0f;
	/// <summary>
	/// Copied once when the class initializes, so later changes to TitleFadeTime do not carry over.
	/// </summary>
	public static float TitleTapWaitTime	= TitleFadeTime;
	
	public static float DefaultAnimeTime	= 0.2f;

	/// <summary>
	/// NGUI colour markup; the reveal in GarbezaUIText skips over such tags while a bracket is
	/// open.
	/// </summary>
	public static string FontWhite	= "[ffffff]";
	public static string FontGreen	= "[00ff12]";
	public static string FontRed	= "[ff7373]";
	public static string FontYellow	= "[fed200]";
	
	public static string FontLightGreen	= "[80ff8e]";

	public static string FontQuestTitle	= "[91fc06]";
	
	public static string FontOrange	= "[ee8945]";
	public static string FontSkyBlue= "[1181c9]";
	
	
	public static string FontCardInfoSimpleOrange		= FontOrange;
	public static string FontCardInfoSimpleRed			= "[ff2740]";
	public static string FontCardInfoSimpleYellow		= "[f8ff40]";
	
	/// <summary>
	/// Values 3, 7 and 8 equal NGUI's UIAnchor.Side Top, Bottom and Center, which GetParentAnchor
	/// casts directly.
	/// </summary>
	public enum Anchor
	{
		Top		= 3,
		Center	= 8,
		Bottom	= 7
	}
    
	public enum FontType
	{
		SciFiNormal = 0,
		SciFiHeader = 1,
		Heisei		= 3,
	}
	
	
	
	
}
