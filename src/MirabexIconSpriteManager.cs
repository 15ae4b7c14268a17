/// <summary>
/// Icon sizes of the Mirabex icon sprites. A size is handed to MirabexBundleIconSprite.SetIcon as
/// its render offset, where 0 keeps the default render queue.
/// </summary>
public class MirabexIconSpriteManager
{
	public enum Size
	{
		M = 0,
	}
}
