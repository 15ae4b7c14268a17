/*
 * Fades or blinks every material under a map root by switching them to shader variants and driving
 * a "_FadeColor" value from a ColorFaderBase. Initialization collects the materials and fills
 * shader slots 1 and 2 with the variants it finds. FadeOut, FadeIn and Brink start the fader and
 * reserve a slot, and Update, called each frame, applies that slot once, advances the fader and
 * pushes its color. Initialization must succeed first, because mList and mFader are created only
 * there.
 */
#region USING

using UnityEngine;
using System.Collections.Generic;

#endregion

/// <summary>
/// MapManagerの配下のフェードを管理
/// </summary>
public class MapFade
{
	public MapFade() {
	}

	private List<MaterialShaderSet> mList;
	private ColorFaderBase mFader;
	private UnityEngine.Color mFadeOutColor;
	private UnityEngine.Color mFadeInColor;
	private int mFadeShader;  // 0:ダフォルト 1:FadeIn/Out 2:Brink
	private int mShaderId;
	/// <summary>
	/// When true, Update writes the color through Shader.SetGlobalColor, which reaches every shader
	/// reading _FadeColor, not only these materials.
	/// </summary>
	private bool mIsModeGlobal = true;

	/// <summary>
	/// MapManager配下の*.prefabをチェックしてテクスチャとシェーダをチェックします
	/// 
	/// *=通常テクスチャ
	/// *_BP=建物の影テクスチャ(影だけ)
	/// *_DVS=山岳街テクスチャ
	/// </summary>
	public bool OnInitialize(GameObject aRootObject, string aShaderKeyword = null) {
		List<MaterialShaderSet> list = new List<MaterialShaderSet>();
		ShaderUtil.CollectMaterials(aRootObject, ref list);
		return _Initialize(ref list, aShaderKeyword);
	}

	public bool Initialize(string aMapManagerGameObjName, string aShaderKeyword = null) {
		List<MaterialShaderSet> list = ShaderUtil.CollectMaterials2(aMapManagerGameObjName);
		return _Initialize(ref list, aShaderKeyword);
	}

	private bool _Initialize(ref List<MaterialShaderSet> list, string aShaderKeyword) {
		// An empty list returns false and leaves mList and mFader unset.
		if(list.Count == 0) {
			return false;
		}
		// ノーマルシェーダから、直にマージしたシェーダに差し替える
		Dictionary<string, Shader> dict = new Dictionary<string, Shader>();
		foreach(MaterialShaderSet aRoot in list) {
			if(aRoot.mShader == null || aRoot.mShader[0] == null) {
				// シェーダがない
				continue;
			}
			string org = aRoot.mShader[0].name;
			// The lookup is keyed by the original shader name, so materials that share a shader
			// share one lookup. For example, "Diffuse" maps to "Diffuse + MapColor".
			string findName = org + " + " + "MapColor";
			Shader sh = Shader.Find(findName);
			dict[org] = sh;
		}
		ShaderUtil.AttachShaderDictionary(list, dict, 1);

		// ノーマルシェーダから、直にマージしたシェーダに差し替える
		if(aShaderKeyword != null) {
			Dictionary<string, Shader> dict2 = new Dictionary<string, Shader>();
			foreach(MaterialShaderSet aRoot in list) {
				if(aRoot.mShader == null || aRoot.mShader[0] == null) {
					// シェーダがない
					continue;
				}
				string org = aRoot.mShader[0].name;
				string findName = org + " + " + aShaderKeyword;
				Shader sh = Shader.Find(findName);
				dict2[org] = sh;
			}
			ShaderUtil.AttachShaderDictionary(list, dict2, 2);
		}

		mList = list;
		mFader = new ColorFaderBase();
		// By default, fade out heads toward opaque black and fade in toward opaque white.
		mFadeOutColor = new UnityEngine.Color(0,0,0, 1);
		mFadeInColor = new UnityEngine.Color(1, 1, 1, 1);
		mFadeShader = 0;
		return true;
	}

	public void IsModeGlobal(bool aValue) {
		mIsModeGlobal = aValue;
	}

	public void FadeOutColor(UnityEngine.Color aColor) {
		mFadeOutColor = aColor;
	}

	public void FadeInColor(UnityEngine.Color aColor) {
		mFadeInColor = aColor;
	}

	private void UpdateShader() {
		if(mFadeShader != 0) {
			ShaderUtil.SetShader(mList, mFadeShader);
			mFadeShader = 0;	// 予約している必要はないので、フェードが始まったら解除してしまう
		}
	}

	public ColorFaderBase.nState State() {
		return mFader.State();
	}

	/// <summary>
	/// フェードをビジーかどうか
	/// </summary>
	public bool IsBusy() {
		return mFader.IsFadeBusy();
	}

	/// <summary>
	/// フェードアウトをする
	/// </summary>
	/// <param name="aSec"></param>
	public void FadeOut(float aSec) {

		// Fade out runs from the fade-in color to the fade-out color, and FadeIn runs the reverse,
		// so both use the same two endpoints.
		mFader.FadeOut(aSec, mFadeInColor, mFadeOutColor);
		mFadeShader = 1;		// Fade演出用シェーダ
	}

	/// <summary>
	/// フェードインをする
	/// </summary>
	/// <param name="aSec"></param>
	public void FadeIn(float aSec) {
		mFader.FadeIn(aSec, mFadeOutColor, mFadeInColor);
		mFadeShader = 1;		// Fade演出用シェーダ
	}

	public void Brink(float aSec, bool aIsOneShot) {
		// The blink oscillates from the fade-in color to the fade-out color and back.
		mFader.Brink(aSec, mFadeInColor, mFadeOutColor, aIsOneShot);
		mFadeShader = 2;		// 点滅演出用シェーダ
	}

	/// <summary>
	/// デフォルトに戻す
	/// </summary>
	public void Reset() {
		mFadeShader = 0;
		// Unlike the fade calls, this applies slot 0 at once instead of reserving it. Setting the
		// fader to nNone stops Update from pushing colors.
		ShaderUtil.SetShader(mList, mFadeShader);
		mFader.Reset();
	}

	/// <summary>
	/// Shader_Colorchanger + Fadeを使っているので
	/// _FadeColorの部分のみ色を変えれば
	/// マップ全体に影響を与えられる。
	/// </summary>
	public void Update() {
		UpdateShader();	// シェーダ切替を
		// Before any fade, or after Reset, Update only applies a pending shader slot.
		if(mFader.IsFadeStarted()) {
			mFader.Update();
			// End states are included, so the final color is written on the completing frame. A
			// finished fade out keeps rewriting its end color each frame until another call.
			if(mFader.IsFadeBusy() || mFader.IsFadeEnd()) {
				UnityEngine.Color col = mFader.Color();
				if(mIsModeGlobal) {
					Shader.SetGlobalColor("_FadeColor", col);
				} else {
					ShaderUtil.SetColor("_FadeColor", mList, col);
				}
			}
			// A finished fade in restores the default slot and the idle state. A finished fade out
			// stays in nFadeOutEnd with its shader and color held.
			if(mFader.IsFadeInEnd()) {
				// フェードインしたらマテリアル戻しておく
				Reset();
			}
		}
	}

	public int ShaderId() {
		return mShaderId;
	}
	/// <summary>
	/// Sets a slot directly, bypassing the fader; the next reserved slot or Reset replaces it.
	/// </summary>
	public void DebugShaderId(int aShaderId) {
		mShaderId = aShaderId;
		ShaderUtil.SetShader(mList, mShaderId);
	}
}
