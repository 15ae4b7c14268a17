/*
 * Detects device capabilities once in Awake and exposes them through static getters that read the
 * instance registered in Toolbox.QualityManager. Awake saves and lifts the global shader LOD,
 * picks a quality tier by platform, a texture compression format from the GPU name and a memory
 * tier, applies Unity QualitySettings by memory tier and then sets the shader LOD level.
 * Registration happens last, so until Awake finishes each static getter returns its fallback
 * value. OnDestroy restores the shader LOD captured at startup.
 */
using UnityEngine;

public class QualityManager : MonoBehaviour, IManager {
	public enum TextureCompression {
		ETC,
		DXT,
		ATC,
		PVRTC,
	}
	public enum MemoryAmount {
		Low,
		High,
	}
	public enum Quality {
		Low,
		High,
	}
	public enum ObjectQuality {
		Low,
		High,
	}
	public enum AssetQuality {
		Low,
		High,
	}
	
	private Quality quality;
	private TextureCompression textureCommpression;
	private MemoryAmount memoryAmount;
	private ShaderDepending.Level shaderLevel;
	private ObjectQuality objectQuality;
	private AssetQuality assetQuality;
	
	public bool Initialised;

	private bool autoQuality = true;
	
	/// <summary>
	/// Threshold in megabytes for SystemInfo.systemMemorySize: 512 or less is Low, and 513 or more
	/// is High.
	/// </summary>
	private readonly int lowMemoryAmount = 512;

	private ShaderDepending shaderDepending;

	void Awake()
	{
		shaderDepending = new ShaderDepending();
		// Init must run before ChangeLevel and Clear, because it records the LOD that OnDestroy
		// restores through Clear.
		shaderDepending.Init();
		
		if(autoQuality)
			AutoDetectQuality();

		CheckTextureCompression();
		CheckMemoryAmount();

		CheckShaderLevel();
		CheckObjectQuality();
		CheckAssetQuality();

		SetQualitySettings();
		shaderDepending.ChangeLevel(shaderLevel);

		Initialised = true;
		Toolbox.QualityManager = this;
	}

	void OnDestroy()
	{
		if(shaderDepending != null)
		{
			shaderDepending.Clear();
			shaderDepending = null;
		}
	}

	/// <summary>
	/// Besides the lower lodBias of 0.3, this tier sets maxQueuedFrames to 0, which the high tier
	/// leaves untouched.
	/// </summary>
	void SetLowQualitySettings()
	{
		QualitySettings.pixelLightCount = 1;
		QualitySettings.shadowProjection = ShadowProjection.StableFit;
		QualitySettings.shadowCascades = 1;
		QualitySettings.shadowDistance = 15.0f;
		
		QualitySettings.masterTextureLimit = 0;
		QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
		QualitySettings.lodBias = 0.3f;
		QualitySettings.maximumLODLevel = 0;
		QualitySettings.particleRaycastBudget = 4;
		QualitySettings.maxQueuedFrames = 0;
		QualitySettings.vSyncCount = 0;
		QualitySettings.antiAliasing = 0;
		
		QualitySettings.blendWeights = BlendWeights.TwoBones;
	}
	
	/// <summary>
	/// With shadow true, four cascades reach 150 units; otherwise one cascade reaches 15, the same
	/// as the low tier.
	/// </summary>
	void SetHighQualitySettings(BlendWeights weights, bool shadow)
	{
		QualitySettings.pixelLightCount = 1;
		QualitySettings.shadowProjection = ShadowProjection.StableFit;
		if(shadow) {
			QualitySettings.shadowCascades = 4;
			QualitySettings.shadowDistance = 150;
		} else {
			QualitySettings.shadowCascades = 1;
			QualitySettings.shadowDistance = 15;
		}
		
		QualitySettings.masterTextureLimit = 0;
		QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
		QualitySettings.lodBias = 1.0f;
		QualitySettings.maximumLODLevel = 0;
		QualitySettings.particleRaycastBudget = 4;
		QualitySettings.vSyncCount = 0;
		QualitySettings.antiAliasing = 0;

		QualitySettings.blendWeights = weights;
	}
	
	/// <summary>
	/// Chooses by memory tier, not by the quality field; the high tier is applied with two-bone
	/// blending and short single-cascade shadows.
	/// </summary>
	void SetQualitySettings()
	{
		if (memoryAmount == MemoryAmount.Low) {
			SetLowQualitySettings();
		} else {
			SetHighQualitySettings(BlendWeights.TwoBones, false);
		}
	}
	
	/// <summary>
	/// Non-Android platforms get DXT. On Android, each space-separated token of the GPU name is
	/// tested in order, and the first token that starts with one of the three prefixes decides the
	/// format; a name with no match keeps ETC.
	/// </summary>
	void CheckTextureCompression()
	{
		textureCommpression = TextureCompression.ETC;
		if (Application.platform == RuntimePlatform.Android) {
			string[] tokens = SystemInfo.graphicsDeviceName.Split(' ');
			foreach(string token in tokens) {
				if (token.StartsWith("Tegra")) {
					textureCommpression = TextureCompression.DXT;
					break;
				} else if (token.StartsWith("Adreno")) {
					textureCommpression = TextureCompression.ATC;
					break;
				} else if (token.StartsWith("PowerVR")) {
					textureCommpression = TextureCompression.PVRTC;
					break;
				}
			}
		} else {
			textureCommpression = TextureCompression.DXT;
		}
	}
	
	void CheckMemoryAmount()
	{
		int memAmount = SystemInfo.systemMemorySize;

		// A negative size reading is treated as High rather than Low.
		if (memAmount < 0) {
			memoryAmount = MemoryAmount.High;
		} else if (memAmount > lowMemoryAmount) {
			memoryAmount = MemoryAmount.High;
		} else {
			memoryAmount = MemoryAmount.Low;
		}
	}

	void AutoDetectQuality()
	{
		if (Application.platform == RuntimePlatform.Android) {
			quality = Quality.Low;
		} else {
			quality = Quality.High;
		}
	}

	void CheckShaderLevel()
	{
		
	}

	void CheckObjectQuality()
	{
		
	}

	void CheckAssetQuality()
	{
		assetQuality = AssetQuality.Low;
	}

	public static bool EnableImageEffect()
	{
		if(Toolbox.QualityManager == null) {
			return false;
		}
		// Image effects need both a registered manager and the High quality tier, which
		// AutoDetectQuality gives to every platform except Android.
		return Toolbox.QualityManager.quality == Quality.High;
	}
	
	public static TextureCompression GetTextureCompression()
	{
		if(Toolbox.QualityManager == null) {
			return TextureCompression.ETC;
		}
		return Toolbox.QualityManager.textureCommpression;
	}

	public static MemoryAmount GetMemoryAmount()
	{
		if(Toolbox.QualityManager == null) {
			return MemoryAmount.Low;
		}
		return Toolbox.QualityManager.memoryAmount;
	}
	
	public static ShaderDepending.Level GetShaderLevel()
	{
		if(Toolbox.QualityManager == null) {
			return ShaderDepending.Level.Low;
		}
		return Toolbox.QualityManager.shaderLevel;
	}

	public static ObjectQuality GetObjectQuality()
	{
		if(Toolbox.QualityManager == null) {
			return ObjectQuality.Low;
		}
		return Toolbox.QualityManager.objectQuality;
	}
	
	public static AssetQuality GetAssetQuality()
	{
		if(Toolbox.QualityManager == null) {
			return AssetQuality.Low;
		}
		return Toolbox.QualityManager.assetQuality;
	}
	
	public static bool EnableDynamicShadow()
	{
		return false;
	}
	
	/// <summary>
	/// Audio is on by default only on the High memory tier; PlayerPreference.LoadPrefs uses this as
	/// the default for its stored audio flag.
	/// </summary>
	public static bool EnableAudio()
	{
		return GetMemoryAmount() == MemoryAmount.High;
	}

	/// <summary>
	/// Calls Resources.UnloadUnusedAssets only on the Low tier, which includes the case where no
	/// QualityManager is registered.
	/// </summary>
	public static void UnloadUnusedAssets()
	{
		if(GetMemoryAmount() == MemoryAmount.High) {
			return;
		}

		Resources.UnloadUnusedAssets();
	}
}
