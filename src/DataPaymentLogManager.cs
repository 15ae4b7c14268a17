/*
 * Holds one page of payment records with current and maximum page numbers, starting at page 1 of 1
 * with no list, and formats each record's date.
 */
using System;

namespace Mirabex
{
public class DataPaymentLogManager
{
	public DataPaymentLogManager()
	{
		this.DataList = null;
		this.PageNow = 1;
		this.PageMax = 1;
	}

	public DataPaymentLog[] DataList{ get; set; }
	public int PageNow{ get; set; }
	public int PageMax{ get; set; }
}
}

public class DataPaymentLog
{
	public DataPaymentLog()
	{
	}

	public DateTime Date{ get; set; }
	public ProductInfo ProductInfo{ get; set; }

	public string GetDateStr()
	{
		// Month and day are not zero-padded, so single-digit values stay one digit.
		return Date.Year.ToString() + "/" + Date.Month.ToString() + "/" + Date.Day.ToString();
	}
}
