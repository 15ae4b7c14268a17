/*
 * Holds the lottery-machine state built from master data: normal schedules and countdown schedules
 * keyed by id, the last draw results and a banner counter. The banner and schedule lookups walk
 * those dictionaries and keep the last schedule that is open now, as judged by each schedule's
 * IsEnable against TimeFlagParam.NowDateTime. The draw-count helpers do not store anything; they
 * read gacha points and orbs from Mirabex.Data.UserStatus on every call. GachaSchedule and
 * GachaCountDownSchedule share the same open-window test, and GachaResult pairs a drawn character
 * with a new-collection flag.
 */
using System;
using System.Collections.Generic;

namespace Mirabex
{
public class GachaInfo
{
	public GachaInfo() {
		// マスターから取ってきた抽選機スケジュールのリスト
		GachaScheduleList			= new Dictionary<int, GachaSchedule>();
		GachaCountDownScheduleList	= new Dictionary<int, GachaCountDownSchedule>();
		// 最後に抽選した結果をサーバーから取ってくる処理が挟まる間用
		GachaResultList				= null;
		// サーバーから最後に回した抽選機のバナー番号を取ってき、一時的に入れておく
		GachaBannerCounter 			= 0;
	}

	/// <summary>
	/// 抽選機のリスト
	/// </summary>
    public Dictionary<int, GachaSchedule> GachaScheduleList {
		get; set;
	}

    public Dictionary<int, GachaCountDownSchedule> GachaCountDownScheduleList {
        get; set;
    }


	/// <summary>
	/// 最後に抽選した結果を入れておく
	/// ポイント・オーブ消化したらGachaInfo()に値を入れている
	/// </summary>
	public GachaResult[] GachaResultList {
		get; set;
	}

	/// <summary>
	/// バナーの番号
	/// </summary>
	public int GachaBannerCounter {
		get; set;
	}
    /// <summary>
    /// カウントダウン残り何枚(ガチャ引いた枚数)
    /// </summary>
    public int CountDownGachaDischarge
    {
        get; set;
    }

	public string[] GetBannerNameList() {
		string[] ret = null;
		
		// When several schedules are open at once, the last one met while enumerating the
		// dictionary wins; when none are open, or all open ones lack banners, the result is null.
		foreach( var schedule in GachaScheduleList.Values ) {
			if( schedule.IsEnable() && ( schedule.BannerNameList != null ) ) {
				ret = schedule.BannerNameList;
			}
		}

		return ret;
	}

    public string[] GetCountDownBannerNameList()
    {
        string[] ret = null;

        // Uses the same filter as GetCountDownSchedule, but returns only the banner array and logs
        // the start date of each match.
        foreach (var schedule in GachaCountDownScheduleList.Values)
        {
            if (schedule.IsEnable() && (schedule.BannerNameList != null))
            {
                UnityEngine.Debug.Log("schedule.StartDate:" + schedule.StartDate);
                ret = schedule.BannerNameList;
            }
        }

        return ret;
    }

    public GachaCountDownSchedule GetCountDownSchedule()
    {
        GachaCountDownSchedule ret = null;

        // Returns the whole countdown schedule rather than its banners, with the same
        // last-match-wins rule and null when nothing is open.
        foreach (var schedule in GachaCountDownScheduleList.Values)
        {
            if (schedule.IsEnable() && (schedule.BannerNameList != null))
            {
                UnityEngine.Debug.Log("schedule.StartDate:" + schedule.StartDate);
                ret = schedule;
            }
        }

        return ret;
    }


	/// <summary>
	/// ガチャポイント
	/// </summary>
	public int GetGachaPoint() {
		return Mirabex.Data.UserStatus.GachaPoint;
	}

	/// <summary>
	/// ノーマルガチャ回せる数
	/// 100ポイントで1回
	/// </summary>
	public int GetNomalGachaCount() {
		// Integer division drops the remainder: 250 points give 2 draws and 99 give 0.
		return GetGachaPoint() / 100;
	}


	/// <summary>
	/// プレミアムガチャ回せる数
	/// 5オーブで1回
	/// オーブに有償オーブを含む
	/// </summary>
	public int GetPremiumGachaCount() {
		int orb = Mirabex.Data.UserStatus.GetOrbNum();
		// 23 orbs give 4 draws, with the 3 spare orbs ignored.
		return orb / 5;
	}

	/// <summary>
	/// プレミアムガチャ回せる数
	/// </summary>
	public int GetPremiumGacha10Count() {
		int premiumGachaCount = GetPremiumGachaCount();
		// Counts full ten-draw sets from the single-draw count: 50 orbs give 10 single draws and
		// so 1 ten-draw; 45 orbs give 9 and so 0.
		return premiumGachaCount / 10;
	}

    #region ガチャ券

    /// <summary>
    /// 0:ガチャ
    /// 1:プレミアムガチャ
    /// 2:プレミアム10連ガチャ
    /// </summary>
	public enum nGachaType {
		/// <summary>
		/// Ordinals run 0, 1, 2 in this order, matching the summary above.
		/// </summary>
		nomal,
		premium,
		premium10
	}

    #endregion



  
    public bool OmakeIsExist { get; set; }
    public string OmakePopupTitle { get; set; }
    public string OmakePopupText { get; set; }
    public string OmakePopupImage { get; set; }
}						
}

public class GachaSchedule
{
	public GachaSchedule() {
		BannerNameList = null;
	}

	public int Id {
		get; set;
	}

	/// <summary>
	/// ガチャの種類
	/// </summary>
	public Mirabex.GachaInfo.nGachaType GachaType {
		get; set;
	}

	/// <summary>
	/// ガチャ開催期間(開始)
	/// </summary>
	public DateTime StartDate {
		get; set;
	}

	/// <summary>
	/// ガチャ開催期間(終了)
	/// </summary>
	public DateTime EndDate {
		get; set;
	}

	/// <summary>
	/// 抽選機に出す画像の各タグのリストへのリスト
	/// </summary>
	public string[] BannerNameList {
		get; set;
	}

	/// <summary>
	/// 開催中か
	/// </summary>
	/// <returns><c>true</c>, 開催中, <c>false</c> 開催期間外.</returns>
	public bool IsEnable() {
		DateTime now = Mirabex.Data.Static.TimeFlagParam.NowDateTime();
		
		// The window is half-open: a schedule counts as open from StartDate itself up to, but not
		// including, EndDate.
		if( ( this.StartDate <= now ) && ( now < this.EndDate ) ) {
			return true;
		}
		
		return false;
	}
}

public class GachaCountDownSchedule
{
    public GachaCountDownSchedule()
    {
        BannerNameList = null;
    }
    /// <summary>
    /// ガチャID
    /// </summary>
    public int Id
    {
        get; set;
    }
    /// <summary>
    /// キャラクターID
    /// </summary>
    public int charaId
    {
        get; set;
    }
    /// <summary>
    /// 配分
    /// </summary>
    public int percent
    {
        get; set;
    }
    /// <summary>
    /// 配布枚数
    /// </summary>
    public int totalNumber
    {
        get; set;
    }
    /// <summary>
    /// メッセージ
    /// </summary>
    public string textMessage
    {
        get; set;
    }
    /// <summary>
    /// ガチャ開催期間(開始)
    /// </summary>
    public DateTime StartDate
    {
        get;
        set;
    }
    /// <summary>
    /// ガチャ開催期間(終了)
    /// </summary>
    public DateTime EndDate
    {
        get;
        set;
    }
    /// <summary>
    /// 抽選機に出す画像の各タグのリストへのリスト
    /// </summary>
    public string[] BannerNameList
    {
        get;
        set;
    }
    /// <summary>
    /// 開催中か
    /// </summary>
    /// <returns><c>true</c>, 開催中, <c>false</c> 開催期間外.</returns>
    public bool IsEnable()
    {
        DateTime now = Mirabex.Data.Static.TimeFlagParam.NowDateTime();

        // Same half-open test as GachaSchedule.IsEnable, with StartDate inclusive and EndDate
        // exclusive.
        if ((this.StartDate <= now) && (now < this.EndDate))
        {
            return true;
        }

        return false;
    }
}
						

[Serializable]
public class GachaResult {
	public GachaResult() {
		GetCharacter = null;
		IsNewCollection = false;
	}

	/// <summary>
	/// 元データ
	/// </summary>
	public Character GetCharacter {
		get; set;
	}

	public bool IsNewCollection {
		get; set;
	}
}
