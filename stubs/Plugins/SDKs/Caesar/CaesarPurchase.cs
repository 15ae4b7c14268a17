// Stand-in for the Caesar in-app billing plug-in: no store here, so nothing is ever paid; a purchase request ends failed.
public static class CaesarPurchase
{
	// Purchase states as the game reads them: 2 waiting, 3 success, 4 failed, 5 user cancel, 6 restore cancel.
	public const int StateNone = 0;
	public const int StateWait = 2;
	public const int StateSuccess = 3;
	public const int StateFailed = 4;

	/// <summary>Test-only: the state a purchase request ends in. Nothing in the game or the start sets it.</summary>
	public static int TestRequestResult = StateFailed;

	static int state = StateNone;

	public static string LastProductId;

	public static void PluginCreate()
	{
		state = StateNone;
	}

	public static void Initialize(string createPayloadUrl, string receiptCheckUrl, string cancelUrl, string saveFile, string isSuper, string userId)
	{
	}

	public static void InitializeLibrary()
	{
	}

	/// <summary>No purchase was left unfinished, so there is nothing to restore.</summary>
	public static bool IsRestorePurchase()
	{
		return false;
	}

	public static int GetPurchaseState()
	{
		return state;
	}

	public static void RequestPurchasing(string productId, string userId, string apkName)
	{
		LastProductId = productId;
		state = TestRequestResult;
	}
}
