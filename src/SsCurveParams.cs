/// <summary>
/// 補間カーブのパラメータ. The control values are offsets from their key, as SsInterpolation reads them.
/// </summary>
[System.Serializable]
public class SsCurveParams
{
	public SsInterpolationType	Type;
	public float				StartT;
	public float				StartV;
	public float				EndT;
	public float				EndV;

	/// <summary>
	/// True for a step key, which holds its value until the next key.
	/// </summary>
	public bool IsNone
	{
		get { return Type == SsInterpolationType.None; }
	}
}
