/*
 * Wraps the mission array and reports how many missions still need attention for a badge.
 */
using System.Collections.Generic;

namespace Mirabex
{
public class MissionList {
	public Mission[] List;

	public MissionList() {
		List = null;
	}

	/// <summary>
	/// 未受け取りのミッションが何個あるか
	/// </summary>
	/// <returns>The badge info.</returns>
	public BadgeInfo GetBadgeInfo()
	{
		BadgeInfo ret = new BadgeInfo();
		if( List != null )
		{
			int cnt = 0;

			for( int i = 0; i < List.Length; i++ )
			{
				// Only New and Unrecive count. With a count above zero, Enable and IsNew are both
				// true; a null list returns the BadgeInfo exactly as its constructor left it.
				if( List[i].Status == Mission.MissionStatus.New || List[i].Status == Mission.MissionStatus.Unrecive )
				{
					cnt++;
				}
			}

			ret.Enable = ( cnt > 0 );
			ret.Count  = cnt;
			ret.IsNew  = ( cnt > 0 );
		}

		return ret;
	}

    public int getMissionListNum()
    {
        if (List == null)
        {
            return 0;
        }
        return List.Length;
    }
}
}
