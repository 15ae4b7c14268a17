/*
 * Keeps a clock that starts from the server time given to Init and advances by Unity's realtime
 * since startup. It answers time-flag queries by scanning every unit in DataList that has the
 * given id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DateTimeFlagParam
{
	public Dictionary<int, DateTimeFlagParamUnit> DataList { get; set; }
	public DateTime ServerDateTime { get; set; }
	private float SaveTime;
	
	public DateTimeFlagParam ()
	{
		DataList = new Dictionary<int, DateTimeFlagParamUnit>();
	}
	
	public void Init(DateTime date)
	{
		this.ServerDateTime = date;
		SaveTime = Time.realtimeSinceStartup;
	}

	public DateTime NowDateTime()
	{
		float nowSec = Time.realtimeSinceStartup;
		// Only whole seconds are added, so 2.9 elapsed seconds count as 2.
		float deltaSec = nowSec - SaveTime;
		TimeSpan delta = new TimeSpan(0,0,0,(int)deltaSec);
		DateTime now = ServerDateTime + delta;

		return now;
	}	
	
	public bool IsEnable (string time_flag_id)
	{
		bool result = false;
		DateTime now = NowDateTime();
		
		// When several matching units are active, the flag of the last one in the dictionary's
		// order wins; the result is false if none is active.
		foreach(DateTimeFlagParamUnit unit in DataList.Values) {
			if (unit.time_flag_id == time_flag_id && unit.IsEnable(now)) {
				result = unit.flag;
			}
		}
		
		return result;
	}
	
	public TimeSpan GetRemainingTimeSpan (string time_flag_id)
	{
		bool isFirstTimeSpan = true;
		TimeSpan result = TimeSpan.Zero;
		DateTime now = NowDateTime();
		
		foreach(DateTimeFlagParamUnit unit in DataList.Values) {
			if (unit.time_flag_id == time_flag_id) {
				TimeSpan new_time = unit.GetRemainingTimeSpan(now);
				if (TimeSpan.Zero < new_time) {
					// Takes the smallest positive remainder among the matching units, so 90 s and
					// 30 s give 30 s; the result is zero when none is positive.
					if (isFirstTimeSpan || new_time < result) {
						isFirstTimeSpan = false;
						result = new_time;
					}
				}
			}
		}
		
		return result;
	}
}
