/// <summary>
/// アセットマネージャーの処理要求: set done, with an error text if it failed.
/// </summary>
public class AssetManagerRequest
{
	public bool isDone;
	public string error;
}
