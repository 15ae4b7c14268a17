/// <summary>
/// キャラボックスの枠番号
/// </summary>
public enum SlotId : int
{
}
