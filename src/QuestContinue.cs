/*
 * Holds a three-state result that starts at None and that Reset sets back to None.
 */
namespace Mirabex
{
public class QuestContinue
{
	public enum QuestContinueResult
	{
		None,
		Success,
		Error,
	}

	public QuestContinue()
	{
		Reset();
	}

	public QuestContinueResult Result{ get; set; }

	public void Reset()
	{
		Result = QuestContinueResult.None;
	}
}
}
