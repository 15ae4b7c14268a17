// Stand-in for SpriteStudio's player: SsImageFile, one image an animation's parts are cut from (its path, texture and size).
using UnityEngine;

[System.Serializable]
public class SsImageFile
{
	public string		path;
	public Texture2D	texture;
	public int			width;
	public int			height;
}
