// Stand-in for Unity's engine (UnityEngine): QualitySettings, RenderSettings and LightmapSettings with their enums; plain stores of what the game sets.
namespace UnityEngine
{
	public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }
	public enum ShadowProjection { CloseFit = 0, StableFit = 1 }
	public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
	public enum LightmapsMode { Single = 0, Dual = 1, Directional = 2 }

	public static class QualitySettings
	{
		public static int vSyncCount = 1;
		public static float shadowDistance = 150f;
		public static int shadowCascades = 1;
		public static ShadowProjection shadowProjection = ShadowProjection.StableFit;
		public static int pixelLightCount = 4;
		public static int particleRaycastBudget = 256;
		public static int maximumLODLevel;
		public static int masterTextureLimit;
		public static float lodBias = 1f;
		public static BlendWeights blendWeights = BlendWeights.FourBones;
		/// <summary>
		/// Any value is kept here; Unity accepts only 0, 2, 4 or 8 and rounds other values down.
		/// </summary>
		public static int antiAliasing;
		public static AnisotropicFiltering anisotropicFiltering = AnisotropicFiltering.Enable;
		public static int maxQueuedFrames = 2;
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static Color fogColor = Color.gray;
		public static float fogDensity = 0.01f;
		public static float fogStartDistance;
		public static float fogEndDistance = 300f;
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static float haloStrength = 0.5f;
		public static float flareStrength = 1f;
		public static float flareFadeSpeed = 3f;
		public static Material skybox;
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar;
		public Texture2D lightmapNear;
	}

	public sealed class LightProbes : Object { }

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps = new LightmapData[0];
		public static LightmapsMode lightmapsMode;
		public static LightProbes lightProbes;
	}
}
