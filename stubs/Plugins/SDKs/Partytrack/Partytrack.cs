// Stand-in for the Partytrack analytics SDK: nothing is sent anywhere; the calls are kept so a host can read them back.
using System.Collections.Generic;

public static class Partytrack
{
	public const string ClientID = "client_id";

	/// <summary>Every call in order, e.g. "start 1 sample", "sendEvent 12", "sendPayment p1 1 JPY 120".</summary>
	public static readonly List<string> Calls = new List<string>();

	public static void start(int organizationId, string accessToken)
	{
		Calls.Add("start " + organizationId + " " + accessToken);
	}

	public static void start(int organizationId, string accessToken, bool debug)
	{
		Calls.Add("start " + organizationId + " " + accessToken);
	}

	public static void setConfigure(string key, string value)
	{
		Calls.Add("setConfigure " + key + " " + value);
	}

	public static void sendEvent(int eventId)
	{
		Calls.Add("sendEvent " + eventId);
	}

	public static void sendPayment(string itemName, int itemNum, string currency, double price)
	{
		Calls.Add("sendPayment " + itemName + " " + itemNum + " " + currency + " " + price);
	}
}
