// Stand-in for the game's application server: a user's raid points, one total a raid event (the raids themselves are
// shared between users and stand in Server.Raid.cs).
using System.Collections.Generic;

namespace GameServer
{
	public partial class UserState
	{
		public Dictionary<int, int> RaidPoints = new Dictionary<int, int>();   // raid event id -> points earned in it

		public int RaidPoint(int eventId)
		{
			int points;
			return RaidPoints.TryGetValue(eventId, out points) ? points : 0;
		}
	}
}
