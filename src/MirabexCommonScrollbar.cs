/*
 * Drives a vertical scroll bar made of a Base track and a Bar thumb. Create spawns it from a
 * prefab and, by default, parents it under a freshly made scaler object that OnDestroy removes.
 * Initialize finds the two parts. SetBarSize then sizes both and stores their heights, which
 * SetRate uses to move the thumb. SetState and ScrollbarWakeup have empty bodies.
 */
using UnityEngine;

public class MirabexCommonScrollbar : MonoBehaviour {
	public enum nState{In, Main, Out};

	GarbezaUIParts paBase;
	GarbezaUIParts paBar;

	GarbezaUIScaler scaler;

	int baseHeight;
	int barHeight;
	/// <summary>
	/// Last rate passed to SetRate; GetRate returns it unchanged.
	/// </summary>
	float currentRate;

	public float FadeFrame = 5;

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// The scaler is this object's parent when built through Create, so destroying the bar also
	/// removes that wrapper.
	/// </summary>
	void OnDestroy()
	{
		if (null != scaler)
		{
			Object.Destroy(scaler.gameObject);
		}
	}

	/// <summary>
	/// バーの生成(スケーラ対応)
	/// </summary>
	public static MirabexCommonScrollbar Create(GameObject parent, float scrollBarLength = -1.0f, bool isScaler = true)
	{
		GameObject goScroll = GarbezaUIUtility.CreateGameObject("ScrollBar", parent, "UI/Common/ScrollBar");
		MirabexCommonScrollbar script = goScroll.GetComponent<MirabexCommonScrollbar>();
		// Falls back to adding the component when the prefab lacks it.
		if (null == script)	// 気休めの例外ケアだが必要?
		{
			// 本来ありえない様に思うが。
			script = goScroll.AddComponent<MirabexCommonScrollbar>();
		}


		if (isScaler)
		{
			// A new empty object is used because a scaler inside the prefab gets corrected.
			GameObject goScaler = GarbezaUIUtility.AddChild(parent);	// Prefab化したものではスケーラが補正かかってしまうため新規作成する
			goScaler.name = "ScrollBarScaler";
			// スケーラ親子付け
			goScroll.transform.parent = goScaler.transform;
			goScaler.AddComponent<GarbezaUIScaler>();
			script.SetScaler(goScaler.GetComponent<GarbezaUIScaler>());
		}

		// Runs after any re-parenting under the scaler.
		script.Initialize(scrollBarLength);
		return script;
	}
	
	public void Initialize(float scrollBarLength = -1.0f)
	{
		// パーツ初期化。
		Transform tr;
		GameObject go;
		tr = GarbezaUIUtility.FindChildRecursively(transform, "Base");
		if( tr != null )
		{
			go = tr.gameObject;
			paBase = go.GetComponent<GarbezaUIParts>();
		}
		tr = GarbezaUIUtility.FindChildRecursively(transform, "Bar");
		if( tr != null )
		{
			go = tr.gameObject;
			paBar = go.GetComponent<GarbezaUIParts>();
		}

		ScrollbarWakeup(true);

		// Rate starts at 0, the top.
		currentRate = 0.0f;

		SetState(MirabexCommonScrollbar.nState.In);
	}

	public void SetRate(float rate)
	{
		if (paBar == null)
		{
			return;
		}

		if (paBar.Sprite == null)
		{
			return;
		}

		currentRate = rate;
		// Example: base 400 and bar 100 give a range of 300; a rate of 0.5 moves the bar to y =
		// -150. The rate is not clamped. Before SetBarSize both heights are 0, so the bar stays at
		// 0.
		int posRange = baseHeight - barHeight;

		float y = posRange * rate;

		paBar.transform.localPosition = new Vector3( 0.0f, -y, 0.0f );

		ScrollbarWakeup(true);
	}

	public float GetRate()
	{
		return currentRate;
	}

	public void SetState(MirabexCommonScrollbar.nState state)
	{
	}

	public void SetBarSize(int iBaseSize, int iPageSize)
	{
		if (paBase == null)
		{
			return;
		}

		if (paBase.Sprite == null)
		{
			return;
		}

		if (paBar == null)
		{
			return;
		}

		if (paBar.Sprite == null)
		{
			return;
		}

		// base
		// サイズ設定は drawingDimensions を使用する。
		// 下記は実験過程で得られた情報
		// UISpriteは ローカル座標としてはスプライト画像の左下点が原点0になり、
		// x 正は右方向、y 正は上方向のルールで値を持っている。
		// また階層付きのオブジェクトならば子以下の情報もローカル座標で持ち、
		// スプライト画像の座標は 中心点を0としているが、
		// UISprite内では左下の原点ベースでローカル座標値が決められている。
		// Sprite側原点x+height/2, y+height/2 で 0,0に当たる
		Vector4 baseDims = paBase.Sprite.drawingDimensions;
		// drawingDimensions holds (left, bottom, right, top), so z - x is the width.
		int nowBaseWidth = (int)(baseDims.z - baseDims.x);

		paBase.Sprite.SetDimensions(nowBaseWidth, iBaseSize);

		// bar
		Vector4 barDims = paBar.Sprite.drawingDimensions;
		int nowBarWidth = (int)(barDims.z - barDims.x);
		// Reduces to iPageSize apart from float rounding; for example, base 400 and page 100 give
		// 100.
		int barHeight = (int)(iBaseSize * ((float)iPageSize / (float)iBaseSize));

		paBar.Sprite.SetDimensions(nowBarWidth, barHeight);

		// Hidden entirely when the page covers the whole content.
		if (iBaseSize <= iPageSize)
		{
			paBar.gameObject.SetActive(false);
			paBase.gameObject.SetActive(false);
		}
		else
		{
			paBar.gameObject.SetActive(true);
			paBase.gameObject.SetActive(true);
		}

		// Stored for SetRate.
		this.baseHeight = iBaseSize;
		this.barHeight = barHeight;
	}

	/// <summary>
	/// スクロールバーの起動、停止
	/// </summary>
	public void ScrollbarWakeup(bool bWakeUp)
	{
	}

	// ---------------------------------------
	// Scaler
	// ---------------------------------------
	public void SetScaler(GarbezaUIScaler garbezaUIScaler)
	{
		scaler = garbezaUIScaler;
	}
}
