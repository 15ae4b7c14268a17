/// <summary>
/// ボイスの種類 (char_category)
/// </summary>
public enum CharacterVoiceId : int
{
	VOICE_0001	= 1,
}
