/*
 * Holds static client configuration. It returns fixed server base URLs and upload settings through
 * properties, reports flags for local asset bundles, a custom user id, audio, mock network and
 * offline mode, and builds display labels for the server choices held in PlayerPreference. All
 * state is static and shared by every caller for the life of the process. Reset restores the
 * defaults, and LoadPrefs runs its body only once.
 */
using System;
using UnityEngine;

public class CustomPreference
{
    private const string applicationServerFinal = "http://app.game-server.example/";
    private const string resourceServerFinal = "http://resource.game-server.example/resource-v3/";

	/// <summary>
	/// Returned by CustomUserId whenever custom ids are off, and copied into customUserId by Reset.
	/// </summary>
	private static string customUserIdDefault = "0";

    /// <summary>
    /// Appended to the application server base by GetApplicationServerURL.
    /// </summary>
    private static string SERVER_VERSIONING = "v1/";

    private const string resourceServerReview = "http://203.0.113.10/resource/review/";
    private const string resourceServerBeta = "http://203.0.113.10/resource/beta/";
    private const string resourceServerStaging = "http://dev1.game-server.example/resource/release/resource-v3/";
    private const string resourceServerNightly = "http://203.0.113.10/resource/nightly/";
    private const string resourceServerWorkspace = "http://203.0.113.10/resource/workspace/";
    private const string resourceServerV1 = "http://203.0.113.10/resource/v3/";
    private const string applicationServerStaging = "http://staging.game-server.example/";
    private const string uploadPassBaseFTP = "ftp://192.168.233.209/upload/resource/";
    private const string uploadUserNameFTP = "uploaduser";
    private const string uploadPasswordFTP = "<FTP_PASSWORD>";
    private const string USE_LOCALBUNDLE = "Use LocalBundle";
	private const string USE_LOCALBUNDLEPATH = "LocalBundle Path";
	private const string USE_PREINBUNDLE = "Use PreInBundle";
    private const string USE_CUSTOMUSERID = "Use Custom userId";
    private const string CUSTOMUSERID = "Custom userId ID";
    private const string ENABLE = "Use Custom Setting";
    private const string RESOURCESERVER = "Resource Server Path";
    private const string APPLICATIONSERVER = "Application Server Path";
    private const string ENABLE_AUDIO = "Use Audio";
    private const string MOCK_NETWORK = "Use MockNetwork";
    private const string NETWORK_OFFLINE = "Use NetworkOffline";

    private static string resourceServer = string.Empty;
    private static string applicationServer = string.Empty;
    private static bool useLocalBundle = false;
	private static string useLocalBundlePath;
    private static bool initialized = false;
    private static bool enable = false;
    private static bool useCustomUserId = false;
    private static string customUserId;
    private static bool enableAudio;
    private static bool mockNetwork;
    private static bool networkOffline;

    /// <summary>
    /// These three getters return the upload constants unchanged.
    /// </summary>
    public static string UploadPassBaseFTP
    {
        get { return uploadPassBaseFTP; }
    }

    public static string UploadUserNameFTP
    {
        get { return uploadUserNameFTP; }
    }

    public static string UploadPasswordFTP
    {
        get { return uploadPasswordFTP; }
    }

    public static bool EnableAudio
    {
        get
        {

            return enableAudio;
        }
    }

    public static bool MockNetwork
    {
        get
        {
            return mockNetwork;
        }
    }

    public static bool NetworkOffline
    {
        get
        {
            return networkOffline;
        }
    }

    /// <summary>
    /// Returns the fixed constant without consulting PlayerPreference.
    /// </summary>
    public static string GetResourceServerURL()
    {
        return resourceServerFinal;
    }

    /// <summary>
    /// The PreInBundle preference takes priority over the local bundle flag, and
    /// streamingAssetsPath gets a trailing slash so file names can be appended. Otherwise an empty
    /// string means no local bundles, and a configured folder is made absolute against the working
    /// directory with backslashes turned into forward slashes.
    /// </summary>
    public static string GetLocalBundlePath()
    {
		if(PlayerPreference.UsePreInBundle)
		{
			return Application.streamingAssetsPath + "/";
		}
		if (!useLocalBundle)
        {
            return string.Empty;
        }		
		string path = System.IO.Path.GetFullPath(useLocalBundlePath);
        return path.Replace("\\", "/");
    }

    public static bool UseLocalBundle
    {
        get
        {
            return useLocalBundle;
        }
    }

    public static string GetApplicationServerURL()
    {
        // Both parts end in a slash, so the result is the base, then the version segment, then a
        // trailing slash, ready for endpoint names to be appended.
        return applicationServerFinal + SERVER_VERSIONING;
    }

    /// <summary>
    /// A Special server shows its custom label, or "Special" when that label is empty; other types
    /// show the enum member name through ToString. A null label does not equal string.Empty, so it
    /// would be returned as null.
    /// </summary>
    public static string GetApplicationServerLabel()
    {
        if (PlayerPreference.ApplicationServer == PlayerPreference.ApplicationServerType.Special)
        {
            if (PlayerPreference.SpecialServerLabel != string.Empty)
            {
                return PlayerPreference.SpecialServerLabel;
            }
            else
            {
                return "Special";
            }
        }
        return PlayerPreference.ApplicationServer.ToString();
    }

    /// <summary>
    /// Uses the same rule as GetApplicationServerLabel, applied to the resource server settings.
    /// </summary>
    public static string GetResourceServerLabel()
    {
        if (PlayerPreference.ResourceServer == PlayerPreference.ResourceServerType.Special)
        {
            if (PlayerPreference.SpecialResourceLabel != string.Empty)
            {
                return PlayerPreference.SpecialResourceLabel;
            }
            else
            {
                return "Special";
            }
        }
        return PlayerPreference.ResourceServer.ToString();
    }

    public static bool UseCustomUserId
    {
        get
        {
            return useCustomUserId;
        }
    }

    /// <summary>
    /// Restores every setting: audio on; mock network, offline mode, custom ids and local bundles
    /// off; the id back to its default; and the bundle folder set to a path relative to the working
    /// directory.
    /// </summary>
    private static void Reset()
    {
        enable = false;
        useCustomUserId = false;
        customUserId = customUserIdDefault;
        resourceServer = string.Empty;
        applicationServer = string.Empty;
        enableAudio = true;
        mockNetwork = false;
        networkOffline = false;
        useLocalBundle = false;
        useLocalBundlePath = "./Bundles/";
    }

    public static string CustomUserId
    {
        get
        {
            // customUserId is used only while useCustomUserId is true, so an id left in the field
            // has no effect once the flag is off.
            return useCustomUserId ? customUserId : customUserIdDefault;
        }
    }

    /// <summary>
    /// Static state persists, so only the first call per process gets past the initialized guard
    /// and later calls return immediately.
    /// </summary>
    public static void LoadPrefs()
    {
        if (initialized)
            return;
        initialized = true;
    }
}
