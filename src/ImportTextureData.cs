using UnityEngine;

public class ImportTextureData 
{
	// スプライト名
	public string name = string.Empty;
	// アトラス内のスプライト座標(x, y, w, h)
	public int[] frame;
	// uv回転
	public bool rotated = false;
	// 元より小さくなっているか
	public bool trimmed = false;
	// トリムされた後の座標
	public int[] spriteSourceSize;
	// トリム前のサイズ
	public int[] sourceSize;

}
