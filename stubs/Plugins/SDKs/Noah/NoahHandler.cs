// Stand-in for the Noah SDK's callback receiver: it keeps the connect and commit states that the SDK's answers set.
public class NoahHandler
{
	public enum eNoahState { START, EXEC, INSTALLED, FAILED }

	public static string consumer_key = string.Empty;
	public static string secret_key = string.Empty;
	public static string action_id = string.Empty;

	public static eNoahState m_Connectstate = eNoahState.START;
	public static eNoahState m_Comitstate = eNoahState.START;
}
