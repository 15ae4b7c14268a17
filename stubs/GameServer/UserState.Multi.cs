// Stand-in for the game's application server: the co-op lobby row a user has put up (multilobby/insert), one a user.
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>A recruit in the co-op lobby: the fields multilobby/insert posts, with its position as numbers.</summary>
	public class LobbyRow
	{
		public JObject Fields;
		public double Longitude, Latitude;
		public int Password;
		public bool IsDisplay;
	}

	public partial class UserState
	{
		public LobbyRow Lobby;
	}
}
