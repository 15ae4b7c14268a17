/// <summary>
/// サウンドキーの値. The game keeps these keys but reads nothing from them.
/// </summary>
[System.Serializable]
public class SsSoundKeyValue
{
}
