// Stand-in for the game's application server: the co-op players a user has met (firstmeeting/meeting_execute).
using System.Collections.Generic;

namespace GameServer
{
	public partial class UserState
	{
		public HashSet<string> Met = new HashSet<string>();
	}
}
