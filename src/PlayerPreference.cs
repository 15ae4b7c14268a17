/*
 * Keeps player settings, credentials, server selections and debug toggles in static fields backed
 * by Unity PlayerPrefs. LoadPrefs must run once first: it resets the server choices to defaults,
 * builds the Programer flag table and reads the stored values, and several getters log an error
 * while it has not run. Most setters update a field and then call SavePrefs, which rewrites its
 * set of keys and flushes PlayerPrefs to disk. Boolean settings are held as 0/1 ints, and each of
 * the two 64-bit notification times is stored as two 32-bit halves.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Net.Sockets;

public static class PlayerPreference
{

	private const bool ignore = true;
	private const bool prein = false;

	private static int nowResourceVersion = 0;
	private static string stagingAuthKey = STAGING_AUTH_KEY;
	private const string NOWRESOURCEVERSION = "NowResourceVersion";

	private static int enableAudio = 0;
	private const string ENABLE_AUDIO = "EnableAudio";

	private static float volumeSe = 0;
	private static float volumeVoice = 0;
	private static float volumeMusic = 0;
	private const string VOLUME_SE = "VolumeSe";
	private const string VOLUME_VOICE = "VolumeVoice";
	private const string VOLUME_MUSIC = "VolumeMusic";
	
	private static long localNotificationTime1 = 0;
	private static long localNotificationTime2 = 0;
	private const string LOCALNOTIFICATION_TIME1_1 = "LocalNotificationTime1_1";
	private const string LOCALNOTIFICATION_TIME1_2 = "LocalNotificationTime1_2";
	private const string LOCALNOTIFICATION_TIME2_1 = "LocalNotificationTime2_1";
	private const string LOCALNOTIFICATION_TIME2_2 = "LocalNotificationTime2_2";

	private static string authKey = string.Empty;
	private static string debugAuthKey = string.Empty;
	private const string AUTH_KEY = "AuthKey";
	private const string DEBUG_AUTH_KEY = "DebugAuthKey";
	private const string STAGING_AUTH_KEY = "StagingAuthKey";

	private static int keyChainSavedFlag = 0;
	private const string KEYCHAIN_SAVED_FLAG = "KeyChainSavedFlag";

	private static ResourceServerType resourceServer = ResourceServerType.Release;
	private const string RESOURCE_SERVER = "ResourceServer";
	private const string RESOURCE_SERVER_STR = "ResourceServerStr";
	private const ResourceServerType resourceServerDefault = ResourceServerType.Release;

	private static int bundleLoadPrein = 0;
	private const string BUNDLE_LOADMODE = "AssetBundleLoadMode";

	private static ApplicationServerType applicationServer = ApplicationServerType.Def;
	private const string APPLICATION_SERVER = "ApplicationServer";
	private const string APPLICATION_SERVER_STR = "ApplicationServerStr";
	private const ApplicationServerType applicationServerDefault = ApplicationServerType.Def;
	private static int finalMode = 1;
	private const string FINALMODE = "FinalMode";

	private static string specialServer = string.Empty;
	private const string SPECIALSERVER = "SpecialServer";

	private static string specialServerLabel = string.Empty;
	private const string SPECIALSERVERLABEL = "SpecialServerLabel";

	private static string specialResource = string.Empty;
	private const string SPECIALRESOURCE = "SpecialResource";

	private static string specialResourceLabel = string.Empty;
	private const string SPECIALRESOURCELABEL = "SpecialResourceLabel";
	
	private static int loadDownRate = 0;
	private static int changeSceneRate = 0;
	private const string LOADDOWNRATE = "LoadDownRate";
	private const string CHANGESCENERATE = "ChangeSceneRate";
	
	private static int eventSkipButton = 0;
	private static int eventEditMode = 0;
	private static int eventViberateOff = 0;
	private static int cardLibraryDebug = 0;
	private const string EVENTSKIPBUTTON = "EventSkipButton";
	private const string EVENTEDITMODE = "EventEditMode";
	private const string EVENTVIBERATEOFF = "EventViberateOff";
	private const string CARDLIBRARYDEBUG = "CardLibraryDebug";

	private static AutoPlayState autoPlayMode = AutoPlayState.OFF;

	/// <summary>
	/// Set only at the end of LoadPrefs; the server, special-server, rate and Programer getters
	/// check it and log an error while it is false.
	/// </summary>
	private static bool loaded = false;

	/// <summary>
	/// NumOfResourceServerType is the last member and equals 9, the number of entries before it.
	/// </summary>
	public enum ResourceServerType {
		Release = 0,
		Staging,
		Nightly,
		WorkSpace,
		V3,
		Review,
		Beta,
		Custom,
		Special,
		NumOfResourceServerType
	};

	/// <summary>
	/// NumOfApplicationServerType likewise equals 4, the number of entries before it.
	/// </summary>
	public enum ApplicationServerType {
		Def = 0,
		Custom,
		Special,
		Staging,
		NumOfApplicationServerType
	};
	
	public enum AutoPlayState {
		OFF = 0,
		x1,
		x2,
		x8,
	};

	public static int NowResourceVersion {
		get {
			return nowResourceVersion;
		}

		set {
			nowResourceVersion = value;
			SavePrefs();
		}
	}


	public static bool EnableAudio {
		get {
			// Any nonzero stored value reads as true, so a value other than 0 or 1 loaded from
			// PlayerPrefs still enables audio.
			return (enableAudio == 0 ? false : true);
		}

		set {
			enableAudio = (value == true ? 1 : 0);
			SavePrefs();
		}
	}

	public static float VolumeSe {
		get {
			return volumeSe;
		}

		set {
			volumeSe = value;
			SavePrefs();
		}
	}

	public static float VolumeVoice {
		get {
			return volumeVoice;
		}

		set {
			volumeVoice = value;
			SavePrefs();
		}
	}

	public static float VolumeMusic {
		get {
			return volumeMusic;
		}

		set {
			volumeMusic = value;
			SavePrefs();
		}
	}

	/// <summary>
	/// The setter does not call SavePrefs; the new time reaches PlayerPrefs only when some later
	/// setter or caller runs SavePrefs.
	/// </summary>
	public static long LocalNotificationTime1 {
		get {
			return localNotificationTime1;
		}

		set {
			localNotificationTime1 = value;
		}
	}
	
	public static long LocalNotificationTime2 {
		get {
			return localNotificationTime2;
		}
		
		set {
			localNotificationTime2 = value;
		}
	}
	
	public static string AuthKey {
		get {
			return authKey;
		}
		
		set {
			authKey = value;
			SavePrefs();
		}
	}

	/// <summary>
	/// Reads and writes go to stagingAuthKey when ApplicationServer is Staging and to debugAuthKey
	/// otherwise, so changing ApplicationServer changes which key is seen; the check goes through
	/// the ApplicationServer getter, which logs an error if LoadPrefs has not run.
	/// </summary>
	public static string DebugAuthKey {
		get {
			if(ApplicationServer == PlayerPreference.ApplicationServerType.Staging) {
				return stagingAuthKey;
			}
			return debugAuthKey;
		}

		set {
			if(ApplicationServer == PlayerPreference.ApplicationServerType.Staging) {
				stagingAuthKey = value;
				SavePrefs();
			} else {
				debugAuthKey = value;
				SavePrefs();
			}
		}
	}

	public static bool KeyChainSavedFlag {
		get {
			return (keyChainSavedFlag == 0 ? false : true);
		}

		set {
			keyChainSavedFlag = (value == true ? 1 : 0);
			SavePrefs();
		}
	}

	public static bool UsePreInBundle {
		get {
			return (bundleLoadPrein == 0 ? false : true);
		}

		set {
			bundleLoadPrein = (value == true ? 1 : 0);
			SavePrefs();
		}
	}
	
	/// <summary>
	/// Logs an error but still returns the field when read before LoadPrefs, which resets it to
	/// Release.
	/// </summary>
	public static ResourceServerType ResourceServer {
		get {
			if(loaded == false) {
				Debug.LogError("PlayerPreference not load yet.");
			}
			return resourceServer;
		}
		
		set {
			resourceServer = value;
			SavePrefs();
		}
	}
	
	public static ApplicationServerType ApplicationServer {
		get {
			if(loaded == false) {
				Debug.LogError("PlayerPreference not load yet.");
			}
			return applicationServer;
		}
		
		set {
			applicationServer = value;
			SavePrefs();
		}
	}
	
	public static string SpecialServer {
		get {
			if(loaded == false) {
				Debug.LogError("PlayerPreference not load yet.");
			}
			
			return specialServer;
		}
		
		set {
			specialServer = value;
			SavePrefs();
		}
	}
	
	public static string SpecialServerLabel {
		get {
			if(loaded == false) {
				Debug.LogError("PlayerPreference not load yet.");
			}
			
			return specialServerLabel;
		}
		
		set {
			specialServerLabel = value;
			SavePrefs();
		}
	}
	
	public static string SpecialResource {
		get {
			if(loaded == false) {
				Debug.LogError("PlayerPreference not load yet.");
			}
			
			return specialResource;
		}
		
		set {
			specialResource = value;
			SavePrefs();
		}
	}
	
	public static string SpecialResourceLabel {
		get {
			if(loaded == false) {
				Debug.LogError("PlayerPreference not load yet.");
			}
			
			return specialResourceLabel;
		}
		
		set {
			specialResourceLabel = value;
			SavePrefs();
		}
	}
	
	public static bool IsLoadDownRate {
		get {
			if(loaded == false) {
				Debug.LogError("PlayerPreference not load yet.");
			}

			return (loadDownRate == 0 ? false : true);
		}

		set {
			loadDownRate = (value == true ? 1 : 0);
			SavePrefs();
		}
	}

	public static bool IsChangeSceneRate {
		get {
			if(loaded == false) {
				Debug.LogError("PlayerPreference not load yet.");
			}

			return (changeSceneRate == 0 ? false : true);
		}

		set {
			changeSceneRate = (value == true ? 1 : 0);
			SavePrefs();
		}
	}

	/// <summary>
	/// Only exactly 1 reads as true, unlike the nonzero test used by EnableAudio and similar flags;
	/// LoadPrefs resets it to 1.
	/// </summary>
	public static bool FinalMode {
		get {
			return finalMode == 1;
		}
		
		set {
			finalMode = (value == true ? 1 : 0);
			SavePrefs();
		}
	}
	
	private static int notEncrypted = 0;
	private const string NOT_ENCYPTED = "notEncrypted";
	/// <summary>
	/// Any int is kept, but only the value 1 turns on NetworkManager.DebugIsNotEncrypted, and that
	/// mirroring happens only if Toolbox.NetworkManager tests true at the moment of the set.
	/// </summary>
	public static int NotEncrypted {
		get {
			return notEncrypted;
		}
		
		set {
			notEncrypted = value;
			
			if(Toolbox.NetworkManager)
			{
				Toolbox.NetworkManager.DebugIsNotEncrypted = (notEncrypted == 1);
			}
			
			SavePrefs();
		}
	}
	
	/// <summary>
	/// Every saving setter calls this, so each single change rewrites all the keys listed here and
	/// then PlayerPrefs.Save flushes them to disk.
	/// </summary>
	public static void SavePrefs()
	{
		PlayerPrefs.SetInt( NOWRESOURCEVERSION, nowResourceVersion);
		PlayerPrefs.SetInt(ENABLE_AUDIO, enableAudio);
		
		PlayerPrefs.SetFloat(VOLUME_SE, volumeSe);
		PlayerPrefs.SetFloat(VOLUME_VOICE, volumeVoice);
		PlayerPrefs.SetFloat(VOLUME_MUSIC, volumeMusic);
		
		// The arithmetic right shift keeps the high 32 bits; shifting left then right and casting
		// to int keeps the low 32 bits. Example: 0x180000000 stores a high half of 1 and a low
		// half of int -2147483648.
		PlayerPrefs.SetInt(LOCALNOTIFICATION_TIME1_1, (int)(localNotificationTime1 >> 32));
		PlayerPrefs.SetInt(LOCALNOTIFICATION_TIME1_2, (int)((localNotificationTime1 << 32) >> 32));
		PlayerPrefs.SetInt(LOCALNOTIFICATION_TIME2_1, (int)(localNotificationTime2 >> 32));
		PlayerPrefs.SetInt(LOCALNOTIFICATION_TIME2_2, (int)((localNotificationTime2 << 32) >> 32));
		
		PlayerPrefs.SetString(AUTH_KEY, authKey);
		PlayerPrefs.SetString(DEBUG_AUTH_KEY, debugAuthKey);
		PlayerPrefs.SetInt(KEYCHAIN_SAVED_FLAG, keyChainSavedFlag);

		PlayerPrefs.Save();
	}
	
	public static void LoadPrefs()
	{
		// A second call returns at once, so values changed in PlayerPrefs after the first load are
		// not read again.
		if(loaded)
			return;
		
		// Server choices and FinalMode are reset to their defaults on each first load rather than
		// read from PlayerPrefs.
		resourceServer = ResourceServerType.Release;
		applicationServer = ApplicationServerType.Def;
		
		finalMode = 1;
		
		CrearProgramerFlag();
		
		nowResourceVersion = PlayerPrefs.GetInt( NOWRESOURCEVERSION, 0);

		// The default follows QualityManager's memory detection; if QualityManager has not
		// registered itself in Toolbox yet, GetMemoryAmount reports Low and audio defaults to off.
		int enableAudioDefault = QualityManager.EnableAudio() ? 1 : 0;
		enableAudio = PlayerPrefs.GetInt(ENABLE_AUDIO, enableAudioDefault);
		
		volumeSe = PlayerPrefs.GetFloat(VOLUME_SE, 1.0f);
		volumeVoice = PlayerPrefs.GetFloat(VOLUME_VOICE, 1.0f);
		volumeMusic = PlayerPrefs.GetFloat(VOLUME_MUSIC, 1.0f);
		
		long time1_1 = (long)PlayerPrefs.GetInt(LOCALNOTIFICATION_TIME1_1, 0);
		long time1_2 = (long)PlayerPrefs.GetInt(LOCALNOTIFICATION_TIME1_2, 0);
		// The mask is needed because casting a negative int to long sign-extends it; continuing
		// the example, -2147483648 becomes 0xFFFFFFFF80000000, the mask leaves 0x80000000, and the
		// OR with 1 shifted left by 32 restores 0x180000000.
		localNotificationTime1 = (time1_1 << 32) | (time1_2 & 0xFFFFFFFFL);

		long time2_1 = (long)PlayerPrefs.GetInt(LOCALNOTIFICATION_TIME2_1, 0);
		long time2_2 = (long)PlayerPrefs.GetInt(LOCALNOTIFICATION_TIME2_2, 0);
		localNotificationTime2 = (time2_1 << 32) | (time2_2 & 0xFFFFFFFFL);

		authKey = PlayerPrefs.GetString(AUTH_KEY, string.Empty);
		debugAuthKey = PlayerPrefs.GetString(DEBUG_AUTH_KEY, string.Empty);
		// Assigned directly rather than through NotEncrypted, so NetworkManager is not updated
		// here.
		notEncrypted = PlayerPrefs.GetInt(NOT_ENCYPTED, 0);

		// The fallback is the field's current value, which is 0 on the first load.
		keyChainSavedFlag = PlayerPrefs.GetInt(KEYCHAIN_SAVED_FLAG, keyChainSavedFlag);

		loaded = true;
	}

	/// <summary>
	/// Folds the six bytes from GetMacAddress big-endian into one number, reduces it modulo
	/// 1,000,000,000 and adds 9,000,000,000, so the result is always a ten-digit string from
	/// 9000000000 to 9999999999. Six bytes give less than 2^48, so the fold cannot overflow UInt64.
	/// Example: bytes 00 00 00 00 01 00 give 256 and the id "9000000256".
	/// </summary>
	public static string CreateMirabexId() {
		byte[] mac = GetMacAddress();
		
		UInt64 mirabexId = 0;
		if(mac != null) {
			foreach(byte m in mac) {
				mirabexId *= 256;
				mirabexId += m;
			}
		} else {
			mirabexId = 0;
		}
		
		mirabexId = (mirabexId % 1000000000) + 9000000000;

		return mirabexId.ToString();
	}
	
	private static byte[] GetMacAddress() {
		byte[] mac = new byte[6];

		// hash後のdevideUniqueIdendifierから適当に切り出す
		string id = SystemInfo.deviceUniqueIdentifier;

		// Walks backward from the end of the identifier: i = 0 puts the last two characters into
		// mac[5], and i = 5 puts the 11th and 12th characters from the end into mac[0]. The
		// identifier must end in at least 12 hex digits, or Substring or Convert.ToByte throws.
		for (int i = 0; i < 6; i++) {
			string m = id.Substring(id.Length - i * 2 - 2, 2);
			mac[5 - i] = System.Convert.ToByte(m, 16);
		}

		return mac;
	}
	
	/// <summary>
	/// Builds the table only while Programer is null, so later calls keep existing values; each
	/// flag starts at 0.
	/// </summary>
	private static void CrearProgramerFlag() {
		// 0 : 使用しない
		// 1 : 使う
		if(Programer == null) {
			Programer = new Dictionary<string, int>();
			Programer.Add("dev_a"			, 0);
			Programer.Add("dev_b"			, 0);
			Programer.Add("dev_c"			, 0);
			Programer.Add("dev_d"			, 0);
			Programer.Add("dev_e"			, 0);
			Programer.Add("dev_f"			, 0);
			Programer.Add("dev_g"			, 0);
			Programer.Add("dev_h"			, 0);
			Programer.Add("koukou_common"	, 0);
			Programer.Add("koukou_dbg01"	, 0);
			Programer.Add("koukou_dbg02"	, 0);
			Programer.Add("koukou_dbg03"	, 0);
			Programer.Add("koukou_dbg04"	, 0);
			Programer.Add("tutorial_dbg"	, 0);
			Programer.Add("beta_garbeza"		, 0);
			Programer.Add("beta_sc"			, 0);
			Programer.Add("easy_kill"		, 0);
		}
	}
	public static Dictionary<string, int> Programer;
	
	/// <summary>
	/// Keys are copied into a list first because assigning Programer[key] while enumerating
	/// Programer.Keys would invalidate the enumerator and throw. Each flag is read from a
	/// PlayerPrefs key equal to its own name, with a default of 1 for tutorial_dbg and 0 for the
	/// rest.
	/// </summary>
	private static void LoadProgramerFlag() {
		CrearProgramerFlag();
		
		List<string> keys = new List<string>();
		foreach(string key in Programer.Keys) {
			keys.Add(key);
		}

		foreach(string key in keys) {
			List<string> defaultPrograme = new List<string>();
			defaultPrograme.Add("tutorial_dbg");
			
			int value = 0;
			foreach(string s in defaultPrograme) {
				if(s == key) {
					value = 1;
					break;
				}
			}
			
			Programer[key] = PlayerPrefs.GetInt(key, value);
		}
	}
	
	/// <summary>
	/// Writes each flag under its own name but does not call PlayerPrefs.Save.
	/// </summary>
	private static void SaveProgramerFlag() {
		foreach(string key in Programer.Keys) {
			PlayerPrefs.SetInt(key, Programer[key]);
		}
	}
	
	/// <summary>
	/// The indexer throws KeyNotFoundException for a name not in the table, and the lookup fails
	/// outright if Programer has not been built yet.
	/// </summary>
	public static bool GetProgramerFlag(string name) {
		if(loaded == false) {
			Debug.LogError("PlayerPreference not load yet.");
		}
		
		return Programer[name] == 1;
	}
	
	/// <summary>
	/// Assigning through the indexer adds the name if it is not already present.
	/// </summary>
	public static void SetProgramerFlag(string name, bool flag) {
		Programer[name] = flag == true ? 1 : 0;
		SavePrefs();
	}
	
	public static bool EventSkipButton {
		get {
			return eventSkipButton == 1;
		}
		
		set {
			eventSkipButton = value == true ? 1 : 0;
			SavePrefs();
		}
	}

	public static bool EventEditMode
	{
		get
		{
			return eventEditMode == 1;
		}

		set
		{
			eventEditMode = value == true ? 1 : 0;
			SavePrefs();
		}
	}

	/// <summary>
	/// The setter changes only the in-memory value and does not call SavePrefs.
	/// </summary>
	public static bool EventViberateOff
	{
		get
		{
			return eventViberateOff == 1;
		}

		set
		{
			eventViberateOff = value == true ? 1 : 0;
		}
	}

	public static bool CardLibraryDebug
	{
		get
		{
			return cardLibraryDebug == 1;
		}

		set
		{
			cardLibraryDebug = value == true ? 1 : 0;
		}
	}

	/// <summary>
	/// True for every state except OFF, including x1, which runs at normal speed.
	/// </summary>
	public static bool AutoPlayMode {
		get {
			return autoPlayMode != AutoPlayState.OFF;
		}
	}
	
	public static AutoPlayState GetAutoPlayState()
	{
		return autoPlayMode;
	}
	
	public static void SetAutoPlayState(AutoPlayState state)
	{
		autoPlayMode = state;
		SavePrefs();

		// SavePrefs runs before the time scale changes; OFF and x1 both set Time.timeScale to 1,
		// x2 sets it to 2 and x8 sets it to 8.
		switch(GetAutoPlayState()){
			case AutoPlayState.OFF:
			case AutoPlayState.x1:
				Time.timeScale = 1f ;
				break;
			case AutoPlayState.x2:
				Time.timeScale = 2f ;
				break;
			case AutoPlayState.x8:
				Time.timeScale = 8f ;
				break;
		}
	}
}
