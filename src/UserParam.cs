/// <summary>
/// Per-level user table. get scans DataList, which must be assigned first, and returns the first
/// unit at that level or null.
/// </summary>
public class UserParam
{
    public UserParam()
    {
		DataList = null;
    }
	
    public UserParamUnit[] DataList { get; set; }
	
    public UserParamUnit get(int level)
    {
		foreach(UserParamUnit unit in DataList) {
			if (unit.Level == level) {
				return unit;
			}
		}
		return null;
    }
}
