// Stand-in for NGUI: UISprite, a widget showing one sprite of an atlas.
using UnityEngine;

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced }

	public UIAtlas atlas;
	public string spriteName;
	public Type type = Type.Simple;

	// Takes the sprite's size from the atlas; a sliced sprite with borders keeps its own size.
	public override void MakePixelPerfect()
	{
		UISpriteData sd = atlas != null ? atlas.GetSprite(spriteName) : null;
		if (sd == null) return;
		bool bordered = sd.borderLeft + sd.borderRight + sd.borderTop + sd.borderBottom > 0;
		if (type == Type.Simple || !bordered) SetDimensions(sd.width, sd.height);
	}
}
