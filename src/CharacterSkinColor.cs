/// <summary>
/// 素体の色 (design_skin_color)。名前の一文字がテクスチャ名に入る
/// </summary>
public enum CharacterSkinColor : int
{
	O	= 1,
	W	= 2,
	B	= 3,
}
