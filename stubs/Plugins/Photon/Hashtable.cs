// Stand-in for Photon Unity Networking: ExitGames.Client.Photon.Hashtable, the key and value table of room and player properties (a missing key reads as null).
namespace ExitGames.Client.Photon
{
	public class Hashtable : System.Collections.Hashtable
	{
	}
}
