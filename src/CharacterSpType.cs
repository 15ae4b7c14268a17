/// <summary>
/// デフォルメの種類 (sp_flag)。SP だけがテクスチャ名に "SP" を付ける
/// </summary>
public enum CharacterSpType : int
{
	SP	= 2,
}
