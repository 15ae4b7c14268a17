/// <summary>
/// 体型 (design_body)。A 以外は B のテクスチャ
/// </summary>
public enum CharacterBodyType : int
{
	Type_A	= 1,
}
