/*
 * Builds URLs for browser screens by appending an "action=true" query flag to the application
 * server URL. The enum overload maps a Type to an action name by indexing actionName. The string
 * overload adds a user grade and a quality flag for two of the actions, then appends addParam
 * unchanged.
 */
#region USING
using UnityEngine;
using System;
using System.Collections.Generic;
#endregion

//------------------------------------------------------------------------
/// <summary>
/// ブラウザ画面をLoadするURLを制御する
/// </summary>
//------------------------------------------------------------------------
public static class HTMLScreenURL {

	public enum Type {
		None=0,
		Gacha_top,
		Tensiongacha_top,
		Boxgacha_top,
		Elegacha_top,
		EntryTitle,
		ShopTop,
		HelpTop,
		InfomationTop,
		LoginBonusTop,
		RankingTop,
		HelpSmall,
		InputFriendID,
		BetaEnd,
		Raidhelp,
		Max,
	};

	/// <summary>
	/// Indexed by (int)Type, so the entry order must match the enum order. Index 0 serves None, and
	/// Max has no entry.
	/// </summary>
	static readonly string[] actionName =
	{""
		, "action_gacha_top"
		, "action_gacha_tensiontop"
		, "action_gacha_dailytop"
		, "action_gacha_eletop"
		, "action_screen_top"
		, "action_shop_top"
		, "action_help_top"
		, "action_information_top"
		, "action_loginbonus_top"
		, "action_ranking_eventtop"
		, "action_help_small"
		, "action_friendcode_top"
		, "action_beta_end"
		, "action_help_raidhelp"
	};

	/// <param name="type"></param>
	/// <param name="addParam"></param>
	public static string getURL(Type type, string addParam = "") {
		return getURL(actionName[(int)type], addParam);
	}

	private static Dictionary<string, int> sl = null;
	public static string getURL(string action, string addParam = "", bool aIsDefault2 = false) {
		// For example, "action_shop_top" with addParam "&x=1" gives the server URL followed by
		// "?action_shop_top=true&x=1".
		string retVal = CustomPreference.GetApplicationServerURL()
				+ "?"
				+ action
				+ "=true";

		switch(action) {
			case "action_screen_top":
			case "action_loginbonus_top":
				// The grade sent is always 0 here.
				retVal += "&usergrade=";
				{
					int usergrade = 0;
					retVal += usergrade.ToString();
				}
				{
					int ishigh = 0;
					// The flag is 1 only when the asset quality is High, and 0 for any other
					// quality.
					if( QualityManager.GetAssetQuality() == QualityManager.AssetQuality.High ) {
						ishigh = 1;
					}
					retVal += "&ishigh=" + ishigh.ToString();
				}
				break;
			case "action_gacha_eletop":
				break;
			default:
				break;
		}

		// Appended as given, so a caller's parameters must carry their own leading "&".
		retVal += addParam;
		return retVal;
	}
}
