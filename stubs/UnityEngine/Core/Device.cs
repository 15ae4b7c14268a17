// Stand-in for Unity's engine: Screen, SystemInfo, LayerMask, Handheld, Caching, Profiler and the enums around them.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
	public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }
	public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
	public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	// A portrait phone screen by default; the host may set the size.
	public static class Screen
	{
		/// <summary>
		/// The host can set the size; in Unity Screen.width and Screen.height are read-only. The
		/// refresh rate is always 60.
		/// </summary>
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1136;
		public static float dpi { get; set; } = 326f;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		static string deviceId;
		// Stable for this machine unless the host sets one.
		public static string deviceUniqueIdentifier
		{
			get
			{
				// Derived from a SHA-1 of the machine name, so it is stable on one machine, and
				// the host can replace it; Unity's is read-only.
				if (deviceId == null)
					using (var sha = SHA1.Create())
						deviceId = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName))).Replace("-", "").ToLowerInvariant();
				return deviceId;
			}
			set { deviceId = value; }
		}
		public static string deviceModel { get; set; } = "StandIn Phone";
		public static string operatingSystem { get; set; } = "Android OS 4.4.2 / API-19";
		public static string graphicsDeviceName { get; set; } = "StandIn GPU";
		public static int graphicsMemorySize { get; set; } = 512;
		public static int systemMemorySize { get; set; } = 2048;
	}

	// Layer names are project settings: Unity's built-in ones, plus what the host defines (EngineHost.DefineLayer).
	public struct LayerMask
	{
		internal static readonly string[] names = new string[32];
		static LayerMask()
		{
			names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
		}
		int mask;
		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? names[layer] ?? "" : ""; }
		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
			return m;
		}
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path) { return PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full); }
		public static bool PlayFullScreenMovie(string path, Color bgColor) { return PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full); }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			// Nothing is played; the path is printed and true comes back at once. The colour and
			// control mode go unused, and the overload below drops the scaling mode.
			Console.Out.WriteLine("[Handheld.PlayFullScreenMovie] " + path);
			return true;
		}
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return PlayFullScreenMovie(path, bgColor, controlMode); }
	}

	// Nothing is downloaded into a cache here.
	public static class Caching
	{
		public static long spaceOccupied { get { return 0; } }
		public static bool CleanCache() { return true; }
	}

	public static class Profiler
	{
		public static bool enabled { get; set; }
	}

	// Android's Java bridge: there is no Java side, so calls answer default values (a Java object answers a blank one).
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		static T Answer<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("") : default(T); }
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }
		public void Call(string methodName, params object[] args) { }
		public T GetStatic<T>(string fieldName) { return Answer<T>(); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
