// Stand-in for Photon Unity Networking: PhotonPlayer, one player of the room (actor number, name, custom properties).
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	/// <summary>The actor number in the current room, from 1; -1 outside a room.</summary>
	public int ID { get; internal set; }
	public string name { get; internal set; }
	public readonly bool isLocal;
	public Hashtable customProperties { get; internal set; }

	internal PhotonPlayer(bool isLocal, int id, string name)
	{
		this.isLocal = isLocal;
		ID = id;
		this.name = name ?? "";
		customProperties = new Hashtable();
	}

	/// <summary>Merges the values in here at once (a null value removes its key) and, inside a room, has the cloud merge them too and tell every player, this one included, through OnPhotonPlayerPropertiesChanged.</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		Merge(customProperties, propertiesToSet);
		PhotonNetwork.SendPlayerProperties(this, propertiesToSet);
	}

	internal static void Merge(Hashtable into, Hashtable values)
	{
		foreach (System.Collections.DictionaryEntry e in values)
		{
			if (e.Value == null) into.Remove(e.Key);
			else into[e.Key] = e.Value;
		}
	}

	public override string ToString()
	{
		return "#" + ID + " '" + name + "'";
	}
}
