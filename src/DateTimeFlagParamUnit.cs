using UnityEngine;
using System;

public class DateTimeFlagParamUnit
{
	private bool initialized;
    private DateTime CalcStartDate;
    private DateTime CalcDay;

	public string time_flag_id {	get; set; }
	public bool flag { get; set; }

    public enum nType
    {
	        everyday = 0,
	        weekday = 1,
	        date = 2,
	         max
    };

    public nType CheckType { get; set; }

	public DayOfWeek StartDayOfWeek { get; set; }
	public DateTime StartDate { get; set; }
	public TimeSpan StartTime { get; set; }
	public TimeSpan EffectiveTime { get; set; }
	
	public DateTimeFlagParamUnit ()
	{
		initialized = false;
	}
	
	/// <summary>
	/// The start day is worked out from the day of now and cached for that day, so a daily or
	/// weekday unit moves on to the next day or week once now passes midnight.
	/// </summary>
	private DateTime GetStartDate (DateTime now)
	{
		if (initialized && CalcDay == now.Date) {
			return CalcStartDate;
		}

	    // Uses the date of the server time passed to IsEnable.
	    DateTime start_day = now.Date;

	    switch (CheckType) {
	    case nType.everyday:
	    	break;
	    case nType.weekday:
	        // Steps back at most six days to the most recent StartDayOfWeek, today included.
	        for (int i = 0; i < 7; i++) {
	            if (start_day.DayOfWeek == StartDayOfWeek) {
					break;
	            }
	            TimeSpan subday = new TimeSpan (1, 0, 0, 0);
	            start_day -= subday;
	        }
	        break;
	    case nType.date:
	    	start_day = StartDate;
	        break;
	    }

		// Drops any time of day, so StartTime is always counted from midnight.
		CalcStartDate = new DateTime (start_day.Year, start_day.Month, start_day.Day, 0, 0, 0);
		CalcDay = now.Date;
		initialized = true;
	
		return CalcStartDate;
	}
    
    public bool IsEnable (DateTime now)
    {
		DateTime start_date = GetStartDate (now);
		DateTime effective_start = start_date + StartTime;
		DateTime effective_end = effective_start + EffectiveTime;

        // The window includes its start and excludes its end.
        if (effective_start <= now && now < effective_end) {
            return true;
        }
        
		return false;
    }
    
    public TimeSpan GetRemainingTimeSpan (DateTime now)
    {
		DateTime start_date = GetStartDate (now);
		DateTime effective_start = start_date + StartTime;
		DateTime effective_end = effective_start + EffectiveTime;

        // Can be positive before the window opens, since only the end is compared.
        TimeSpan remain = effective_end - now;
        TimeSpan zero = TimeSpan.Zero;
        if (remain < zero) {
            return zero;
        }
        return remain;
    }
}
