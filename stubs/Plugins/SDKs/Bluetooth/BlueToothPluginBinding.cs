// Stand-in for the Bluetooth peer-to-peer plug-in binding: no radio here, so a search starts but finds no peers.
public static class BlueToothPluginBinding
{
	/// <summary>This device's peer id; the plug-in names the local peer, here a fixed local name.</summary>
	public static string MyPeerID = "local";

	public static bool IsSearching;

	public static string BlueToothGetMyPeerID()
	{
		return MyPeerID;
	}

	public static void BlueToothSessionSearchStart()
	{
		IsSearching = true;
	}
}
