/// <summary>
/// 章の中のステージ番号 (questparam の stage_id)
/// </summary>
public enum QuestStageId : int
{
}
