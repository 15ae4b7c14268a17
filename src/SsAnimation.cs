using UnityEngine;

/// <summary>
/// アニメーションデータ: the parts and images of one SpriteStudio animation, played from frame 0 to EndFrame at FPS
/// frames a second. PartList[0] is the root part.
/// </summary>
public class SsAnimation : ScriptableObject
{
	public int				FPS = 30;
	public int				EndFrame;
	public SsPartRes[]		PartList = new SsPartRes[0];
	public SsImageFile[]	ImageList = new SsImageFile[0];
}
