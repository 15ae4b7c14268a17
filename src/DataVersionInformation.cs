/*
 * Holds client and resource version numbers and the last startup, last connect and master update
 * dates. From these it derives whether a new day has begun and whether master data is newer than
 * the last startup.
 */
using UnityEngine;
using System;

namespace Mirabex
{
public class DataVersionInformation
{
	//クライアントのバージョン情報
	public Int32 Client { get; set; }

	//アップデート後の新しいクライアントバージョン
	public Int32 ClientNew { get; set; }

	//リソースのバージョン情報
	public Int32 Resource { get; set; }
	public bool IsInit { get; set; }

	public DateTime LastStartupDate { get;set; }
	public DateTime LastConnectDate { get;set; }
	public DateTime MasterUpdateDate { get;set; }
	
	public bool Daily { get; set; }				// デイリー
	public bool Maintenance { get; set; }		// メンテナンス
	
	public bool IsNewMasterData { get; set; }		// マスターデータ更新

	public DataVersionInformation ()
	{
		Client = 0;
		Resource = 0;
		Daily = false;
		Maintenance = false;

		IsInit = false;
		IsNewMasterData = false;
	}

	public bool IsNextDay()
	{
		// Gives false until IsInit is set, whatever the dates hold.
		if (!IsInit) {
			return false;
		}

		// Days turn over at 05:00. A startup at 02:00 on day D counts as day D-1, so the boundary
		// is 05:00 on D, and a connect at 06:00 on D returns true.
		DateTime lastDay = LastStartupDate - new TimeSpan(5,0,0);
		lastDay = new DateTime(lastDay.Year, lastDay.Month, lastDay.Day, 5,0,0) + new TimeSpan(1,0,0,0);

		if (lastDay <= LastConnectDate)
			return true;

		return false;
	}

	public bool CalcIsNewMasterData()
	{
		if(LastStartupDate <= MasterUpdateDate) {
			return true;
		}
		return false;
	}
}
}
