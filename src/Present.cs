/*
 * Stores a player's gift list, counts the gifts not yet received for a badge, and finds gifts by
 * ID or position. Each gift has a status that can swap between received and protected, and formats
 * its receive time as a relative label.
 */
using System;
using static Mirabex.Data;
namespace Mirabex
{
public class PresentBox
{
	public Present[] PresentList;

	public PresentBox()
	{
		this.PresentList = null;
	}

	public BadgeInfo GetBadgeInfo()
	{
		BadgeInfo ret = new BadgeInfo();

		// Counts gifts whose Status is below Recive, that is Delete and Unrecive; Enable and IsNew
		// are both set when the count is positive, and a null list returns the BadgeInfo as
		// constructed.
		if (this.PresentList != null) {
			int num = 0;
			foreach (var p in this.PresentList) {
				if (p.Status < Present.PresentStatus.Recive) {
					num++;
				}
			}
			ret.Enable = (0 < num);
			ret.Count = num;

			ret.IsNew = (0 < num);
		}

		return ret;
	}

	public Present GetPresent(int PresentId)
	{
		if (this.PresentList != null) {
			// Linear search; the first match wins when IDs repeat.
			foreach (var p in this.PresentList) {
				if (p.PresentId == PresentId) {
					return p;
				}
			}
		}
		return null;
	}

	public Present GetPresentByIndex(int index)
	{
		if (this.PresentList != null) {
			// An index outside 0 to Length-1 returns null rather than throwing.
			for( int i = 0; i < this.PresentList.Length; i++ ) {
				if (i == index) {
					return this.PresentList[i];
				}
			}
		}
		return null;
	}

}
}


public class Present
{
	public enum PresentStatus
	{
		Delete = 0,
		Unrecive = 1,
		Recive = 2,
		Protected = 3,
		Provisional = 4,
		DeleteUnrecived = 100
	}
	
	public Present()
	{
		this.PresentId = 0;
		this.Status = PresentStatus.Unrecive;
		this.IsNew = false;
	}
	
	public int PresentId{ get; set; }
	public string PresentTitle{ get; set; }
	public string PresentText{ get; set; }
	public DateTime ReciveDate{ get; set; }
	public PresentStatus Status{ get; set; }
	public bool IsNew{ get; set; }
	public BaseItem PresentGift{ get; set; }
	public int PresentGiftNum{ get; set; }

	public void SetProtected(bool is_protected)
	{
		// Only Recive and Protected swap; any other status is left as it is.
		if (this.Status == PresentStatus.Recive && is_protected) {
			this.Status = PresentStatus.Protected;
		}
		if (this.Status == PresentStatus.Protected && !is_protected) {
			this.Status = PresentStatus.Recive;
		}
	}

	public bool IsProtected()
	{
		return (this.Status == PresentStatus.Protected);
	}

	public string GetReciveDateStr()
	{
		// Only the largest nonzero unit is shown; under a minute, or a receive time in the future,
		// returns an empty string.
		TimeSpan t = DateTime.Now - this.ReciveDate;

		if (0 < t.Days) {
			return t.Days + "日前";
		} else if (0 < t.Hours) {
			return t.Hours + "時間前";
		} else if (0 < t.Minutes) {
			return t.Minutes + "分前";
		}
		return string.Empty;
	}

	public void CheckNew()
	{
		this.IsNew = false;
	}
}
