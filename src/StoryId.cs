/// <summary>
/// ストーリーのID (questparam の story_id_*)。0 はストーリー無し
/// </summary>
public enum StoryId : int
{
	NONE	= 0,
}
