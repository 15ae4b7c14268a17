/*
 * Binds one time flag id and forwards enable and remaining-time queries for it to the shared
 * Static.TimeFlagParam.
 */
using UnityEngine;
using static Mirabex.Data;
using System;

public class TimeFlag
{
	private string time_flag_id;
	
	public TimeFlag (string id = "")
	{
		SetId (id);
	}

	public void SetId (string id)
	{
		time_flag_id = id;
	}

	public bool IsEnable ()
	{
		return Static.TimeFlagParam.IsEnable (time_flag_id);
	}
	
	public TimeSpan GetRemainingTimeSpan ()
	{
		return Static.TimeFlagParam.GetRemainingTimeSpan (time_flag_id);
	}
}
