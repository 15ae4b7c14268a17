/// <summary>
/// スキル情報。キャラと敵のパラメータが枠だけ持つ (スキルの値は CharacterParam の Skill* にある)
/// </summary>
public class Skill
{
}
