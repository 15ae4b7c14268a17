/*
 * Drives the rim shader values _RimPower, _RimOffset and _RimColor on every material under a
 * GameObject. Setup records each material's current rim values. The public methods only store a
 * target and pick a phase, and Update applies that phase on the next frame. Reset and Set are
 * applied in a single frame. The two fade modes blend by the remaining time on each frame and then
 * finish with one exact write. A rim power or offset below zero leaves that value alone when
 * setting or fading, but a reset still restores it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeMaterialColor : MonoBehaviour {

	// MARK: - 変数
	enum Phase
	{
		None,   // 何もしない
		Reset,  // 通常に戻す
		Set,    // モデルにRimの設定をする
		ChangeFrom, // モデルに徐々に設定した色を加算する
		ChangeTo,   // モデルを徐々に戻す
		LastOneChangeFrom, // 徐々に設定した色を変える最後の一回
		LastOneChangeTo, // 徐々に設定した色を変える最後の一回
	};
	/// <summary>
	/// tint holds the full fade duration and tintTime the time still left; ColorChange divides one
	/// by the other to get its blend factor.
	/// </summary>
	struct ColorValue
	{
		public float tintTime;

		public float tint;
		public float rimPower;
		public float rimOffset;
		public Color rimColor;
	}
	/// <summary>
	/// A material together with the rim values it had when Setup ran, used as the restore target
	/// and as the far end of each fade.
	/// </summary>
	struct MaterialValue
	{
		public Material material;
		public float rimPower;
		public float rimOffset;
		public Color rimColor;
	}
	/// <summary>
	/// Only Update reads this, so a change takes effect on the next frame, and a later call in the
	/// same frame replaces an earlier one.
	/// </summary>
	Phase phase = Phase.None;
	ColorValue rimColorValue;
	/// <summary>
	/// True while a fade runs and during the frame of its final write; it drops back to false on
	/// the next Update in Phase.None. Reset and Set never raise it.
	/// </summary>
	private bool isPlaying;

	public bool IsPlaying { get { return isPlaying; } }

	ListSTL<MaterialValue> defaultMaterialValueStack; //オリジナルの材質を保管しておく

	private void Awake()
	{
		defaultMaterialValueStack = new ListSTL<MaterialValue>();
		defaultMaterialValueStack.Clear();
	}

	//通常状態を保存する
	public void Setup()
	{
		Setup(this.gameObject);
	}
	/// <summary>
	/// Appends one entry for every material of every active Renderer in go and its children; a
	/// missing rim property is stored as 0 or black. Nothing clears the list, so a second call adds
	/// entries again, and those are written after the earlier ones on each pass. A null go leaves
	/// the list unchanged.
	/// </summary>
	public void Setup(GameObject go)
	{
		if (go == null) return;

		Renderer[] renderers = go.GetComponentsInChildren<Renderer>(false/*trueにすると非アクティブでも見つける*/);
		foreach (Renderer renderer in renderers)
		{
			foreach (Material material in renderer.materials)
			{
				MaterialValue value;
				value.material = material;
				if (material.HasProperty("_RimPower"))
				{
					value.rimPower = material.GetFloat("_RimPower");
				}
				else
				{
					value.rimPower = 0;
				}
				if (material.HasProperty("_RimOffset"))
				{
					value.rimOffset = material.GetFloat("_RimOffset");
				}
				else
				{
					value.rimOffset = 0;
				}
				if (material.HasProperty("_RimColor"))
				{
					value.rimColor = material.GetColor("_RimColor");
				}
				else
				{
					value.rimColor = Color.black;
				}
				defaultMaterialValueStack.PushBack(value);
			}
		}
	}

	//通常状態を反映する
	public void ResetColor()
	{
		this.phase = Phase.Reset;
	}

	//通常状態を反映する
	private void SetResetColor()
	{
		// With no stored materials there is nothing to write, so Setup must run first for any
		// phase to have an effect.
		if (defaultMaterialValueStack.Empty())
		{
			return;
		}

		foreach (MaterialValue value in defaultMaterialValueStack)
		{
			if (value.material.HasProperty("_RimPower"))
			{
				value.material.SetFloat("_RimPower", value.rimPower);
			}
			if (value.material.HasProperty("_RimOffset"))
			{
				value.material.SetFloat("_RimOffset", value.rimOffset);
			}
			if (value.material.HasProperty("_RimColor"))
			{
				value.material.SetColor("_RimColor", value.rimColor);
			}
		}
	}

	//高速に色を変える
	public void SetColor(Color col, float rimPower = -1f, float rimOffset = -1f)
	{
		// The default -1 for rimPower or rimOffset keeps that value as the material has it; the
		// color is always written.
		this.rimColorValue.tintTime = 0;
		this.rimColorValue.rimPower = rimPower;
		this.rimColorValue.rimOffset = rimOffset;
		this.rimColorValue.rimColor = col;
		this.phase = Phase.Set;
	}
	private void SetColor(ColorValue colorValue)
	{
		if (defaultMaterialValueStack.Empty())
		{
			return;
		}

		foreach (MaterialValue value in defaultMaterialValueStack)
		{
			// A negative power or offset skips that property and leaves the material's current
			// value in place.
			if (value.material.HasProperty("_RimPower") && colorValue.rimPower >= 0)
			{
				value.material.SetFloat("_RimPower", colorValue.rimPower);
			}
			if (value.material.HasProperty("_RimOffset") && colorValue.rimOffset >= 0)
			{
				value.material.SetFloat("_RimOffset", colorValue.rimOffset);
			}
			if (value.material.HasProperty("_RimColor"))
			{
				value.material.SetColor("_RimColor", colorValue.rimColor);
			}
		}
	}

	//徐々に色を変える
	public void StartColorChangeFrom(float tintTime, Color col, float rimPower = -1f, float rimOffset = -1f)
	{
		// The first frame shows col and the given values, the following frames blend back to the
		// stored values, and the fade ends with a full reset. Both times start equal, so the blend
		// factor begins at 0.
		rimColorValue.tintTime = tintTime;
		rimColorValue.tint = tintTime;
		rimColorValue.rimPower = rimPower;
		rimColorValue.rimOffset = rimOffset;
		rimColorValue.rimColor = col;
		phase = Phase.ChangeFrom;
	}
	public void StartColorChangeFrom(float tintTime, Color32 col, float rimPower = -1f, float rimOffset = -1f)
	{
		// Same as the Color overload; col converts implicitly from Color32, so channels of 0 to
		// 255 become 0 to 1.
		rimColorValue.tintTime = tintTime;
		rimColorValue.tint = tintTime;
		rimColorValue.rimPower = rimPower;
		rimColorValue.rimOffset = rimOffset;
		rimColorValue.rimColor = col;
		phase = Phase.ChangeFrom;
	}
	/// <summary>
	/// Writes one frame of a fade, then counts the remaining time down by Time.deltaTime and
	/// returns true once it falls below zero. Because the write comes before the subtraction, the
	/// first frame uses the full time. An empty list returns true at once, which ends the fade.
	/// </summary>
	private bool ColorChange(bool inverse)
	{
		if (defaultMaterialValueStack.Empty())
		{ //材料が登録されていないのに呼ばれたら抜ける
			return true;
		}

		float t;//材料に反映させる時間
		// Non-inverse t runs from 0 to 1, from the target toward the stored values; inverse t runs
		// from 1 to 0, the other way. Example: with tint 2 and tintTime 1.5 after 0.5 s, t is 0.25
		// non-inverse and 0.75 inverse.
		if(inverse){
			t = rimColorValue.tintTime/rimColorValue.tint;
		}else{
			t = 1 - rimColorValue.tintTime/rimColorValue.tint;
		}
		
		foreach (MaterialValue value in defaultMaterialValueStack)
		{
			if (value.material.HasProperty("_RimPower") && rimColorValue.rimPower >= 0)
			{
				float factor = Mathf.Lerp(rimColorValue.rimPower, value.rimPower, t);
				value.material.SetFloat("_RimPower", factor);
			}
			if (value.material.HasProperty("_RimOffset") && rimColorValue.rimOffset >= 0)
			{
				float factor = Mathf.Lerp(rimColorValue.rimOffset, value.rimOffset, t);
				value.material.SetFloat("_RimOffset", factor);
			}
			if (value.material.HasProperty("_RimColor"))
			{
				Color color = Color.Lerp(rimColorValue.rimColor, value.rimColor, t);
				value.material.SetColor("_RimColor", color);
			}
		}
		rimColorValue.tintTime -= Time.deltaTime;
		// The last blended frame usually stops short of the end state, so the caller writes the
		// exact end values in the matching LastOne phase.
		if (rimColorValue.tintTime < 0)
		{
			rimColorValue.tintTime = 0f;
			return true;
		}

		return false;
	}

	//徐々に戻す
	public void StartColorChangeTo(float tintTime, Color col, float rimPower = -1f, float rimOffset = -1f)
	{
		// Mirror of StartColorChangeFrom: the fade starts at the stored values, moves toward col
		// and ends with SetColor of the target.
		rimColorValue.tintTime = tintTime;
		rimColorValue.tint = tintTime;
		rimColorValue.rimPower = rimPower;
		rimColorValue.rimOffset = rimOffset;
		rimColorValue.rimColor = col;
		phase = Phase.ChangeTo;
	}
	public void StartColorChangeTo(float tintTime, Color32 col, float rimPower = -1f, float rimOffset = -1f)
	{
		rimColorValue.tintTime = tintTime;
		rimColorValue.tint = tintTime;
		rimColorValue.rimPower = rimPower;
		rimColorValue.rimOffset = rimOffset;
		rimColorValue.rimColor = col;
		phase = Phase.ChangeTo;
	}

	//ツイーン
	private void Update()
	{
		// Phase.None is the only place isPlaying is cleared.
		if (phase == Phase.None)
		{
			isPlaying = false;
			return;
		}

		switch (phase)
		{
			case Phase.Reset:
				SetResetColor();
				phase = Phase.None;
				break;
			case Phase.Set:
				SetColor(rimColorValue);
				phase = Phase.None;
				break;
			case Phase.ChangeFrom:
				isPlaying = true;
				if (ColorChange(false))
				{
					phase = Phase.LastOneChangeFrom;
				}
				break;
			// The final writes use exact end values: a reset after a fade-from, and SetColor with
			// the target after a fade-to.
			case Phase.LastOneChangeFrom:
				SetResetColor();
				isPlaying = true;
				phase = Phase.None;
				break;
			case Phase.ChangeTo:
				isPlaying = true;
				if (ColorChange(true))
				{
					phase = Phase.LastOneChangeTo;
				}
				break;
			case Phase.LastOneChangeTo:
				SetColor(rimColorValue);
				isPlaying = true;
				phase = Phase.None;
				break;
		}
	}

	// stack向けの関数だけでラッピングしたListSTLクラス
	private class ListSTL<T> : List<T>
	{
		public ListSTL()
			: base()
		{
		}
		public void PushBack(T item)
		{
			this.Add(item);
		}
		/// <summary>
		/// Removing from an empty list is ignored.
		/// </summary>
		public void PopBack()
		{
			if (Count > 0)
			{
				RemoveAt(Count - 1);
			}
		}
		public bool Empty()
		{
			return(Count <= 0);
		}
	}
}
