/// <summary>
/// ユーザーデータキーの値. Num is the user number that the game reads to find a part.
/// </summary>
[System.Serializable]
public class SsUserDataKeyValue
{
	public int Num;
}
