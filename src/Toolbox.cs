/// <summary>
/// Holds one static reference per manager so any code can reach it without a scene lookup. Managers
/// fill their own field: SystemConfigure in Awake, TaskSuspendWatcher and UICKeyChainStoreManager
/// in Start, and TapEffectManager in Start only while its field is still null. A field reads null
/// until its manager has run that step, so callers depend on scene load and script order. Clear
/// sets every field back to null except the three Photon ones, which keep their values.
/// </summary>
public static class Toolbox {
	static public SampleManager SampleManager = null;

	static public AssetManager AssetManager = null;
	static public SystemConfigure SystemConfigure = null;
	static public QualityManager QualityManager = null;
	static public BootSystem BootSystem = null;
	static public DebugManager DebugManager = null;
	static public ObjectManager ObjectManager = null;
	static public NowLoadingManager NowLoadingManager = null;
	static public BootNetwork BootNetwork = null;
	static public NetworkManager NetworkManager = null;
	static public GarbezaUIManager UIManager = null;
	static public LocationFinder LocationFinder = null;
	static public BlueToothConnector BlueToothConnector = null;
	static public BlueToothStateManager BlueToothStateManager = null;
	static public GarbezaSceneManager SceneManager = null;
	static public AudioManager AudioManager = null;
	static public GarbezaSystemText SystemText = null;
	static public CryptManager CryptManager = null;
	static public SaveLoadManager SaveLoadManager = null;
	static public ItemRewardManager ItemRewardManager = null;
	static public GarbezaStopWatch StopWatch = null;
	static public TapEffectManager TapEffectManager = null;
	static public MirabexScreenSlideManager ScreenSlideManager = null;
	static public TaskSuspendWatcher TaskSuspendWatcher = null;
	static public NoahStateManager NoahStateManager = null;
	static public UICKeyChainStoreManager UICKeyChainStoreManager = null;
	static public PhotonConnector PhotonConnector;
	static public PhotonConnectorReceiver PhotonConnectorReceiver;
	static public PhotonStateManager PhotonStateManager;

	static public void Clear() {
		SampleManager = null;
		AssetManager = null;
		SystemConfigure = null;
		QualityManager = null;
		BootSystem = null;
		DebugManager = null;
		ObjectManager = null;
		NowLoadingManager = null;
		BootNetwork = null;
		NetworkManager = null;
		UIManager = null;
		LocationFinder = null;
		BlueToothConnector = null;
		BlueToothStateManager = null;
		SceneManager = null;
		AudioManager = null;
		SystemText = null;
		CryptManager = null;
		SaveLoadManager = null;
		ItemRewardManager = null;
		StopWatch = null;
		TapEffectManager = null;
		ScreenSlideManager = null;
		TaskSuspendWatcher = null;
		NoahStateManager = null;
		UICKeyChainStoreManager = null;
	}
}
