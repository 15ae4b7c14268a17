/// <summary>
/// レイドイベント (master_raid_event)。届くまでは空、list の無い返事で null
/// </summary>
public class RaidEventParam
{
	public RaidEventParam()
	{
		// Starting empty, not null, lets GetAvailableEvent run its loop and return null before any
		// data arrives.
		DataList = new RaidEventParamUnit[0];
	}

	//--------------------------------------------------
	public RaidEventParamUnit[] DataList { get; set; }

	/// <summary>
	/// 開催中のイベント。期間内のものが複数あれば先の方
	/// </summary>
	public RaidEventParamUnit GetAvailableEvent()
	{
		if (DataList == null) {
			return null;
		}
		foreach (RaidEventParamUnit unit in DataList) {
			// TimeFlag must be non-null for every unit.
			if (unit.TimeFlag.IsEnable()) {
				return unit;
			}
		}
		return null;
	}
}
