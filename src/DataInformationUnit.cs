/*
 * A serializable information entry: subject, body, date and a parameter string. GetDateStr builds
 * "year/month/day" from the date without zero padding.
 */
using System;

[System.Serializable]
public class DataInformationUnit
{
	public DataInformationUnit ()
	{
	}

	public string Subject
	{
		get;set;
	}

	public string Body
	{
		get;set;
	}

	public DateTime Date
	{
		get;set;
	}

	public string Parameter
	{
		get;set;
	}

	public string GetDateStr()
	{
		return this.Date.Year.ToString() + "/" + this.Date.Month.ToString() + "/" + this.Date.Day.ToString();
	}
}
