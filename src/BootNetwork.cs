/*
 * Runs network startup once the system boot has registered. It connects to fetch the user id,
 * downloads the asset index, then downloads the "Common" asset group. Start launches each stage
 * through its public method and polls that stage's IsDone flag every frame before starting the
 * next. It then registers in Toolbox.BootNetwork.
 */
using UnityEngine;
using System.Collections;
using Mirabex;
using User;

public class BootNetwork : MonoBehaviour, IManager
{
	public bool autoSetup = true;

	// Use this for initialization
	void Awake ()
	{
		DontDestroyOnLoad(this.gameObject);
	}

	IEnumerator Start()
	{
		// Toolbox.BootSystem is set only after NetworkManager and AssetManager have registered, so
		// the stages below can use them.
		while(Toolbox.BootSystem == null) {
			yield return 0;
		}
		
		if(autoSetup) {
			// _Network
			SetupNetwork();
			while(IsDoneSetupNetwork == false) {
				yield return 0;
			}
			// _DownloadList
			DownloadList();
			while(IsDoneDownloadList == false) {
				yield return 0;
			}
			// _Download
			Download();
			while(IsDoneDownload == false) {
				yield return 0;
			}
		}
		// With autoSetup off, registration happens immediately and the stages must be started
		// through the public methods.
		Toolbox.BootNetwork = this;
		Debug.Log("_Network: [ALL OK]\n");
	}

	// -----------------------------------------------------------------
	// setup network
	public bool IsDoneSetupNetwork { get; private set; }
	public void SetupNetwork()
	{
		if(IsDoneSetupNetwork) {
			return;
		}
		StartCoroutine(SetupNetworkCoroutine());
	}

	IEnumerator SetupNetworkCoroutine()
	{
		if(IsDoneSetupNetwork) {
			yield break;
		}

		while(true) {
			string applicationServerDefault = CustomPreference.GetApplicationServerURL();
			Toolbox.NetworkManager.Setup(NetworkManager.Type.GetUserId, true);
			Toolbox.NetworkManager.SetParam_GetUserId();
			yield return Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(null));
			// If the request changed the stored application server URL, the request is sent again;
			// the loop ends once the URL stays the same.
			if(applicationServerDefault != CustomPreference.GetApplicationServerURL()) {
				Debug.Log("Retry StartUp...");
			} else {
				break;
			}

		}

		IsDoneSetupNetwork = true;
	}

	// -----------------------------------------------------------------
	// download list
	public bool IsDoneDownloadList { get; private set; }
	public void DownloadList()
	{
		if(IsDoneDownloadList) {
			return;
		}
		StartCoroutine(DownloadListCoroutine());
	}

	IEnumerator DownloadListCoroutine()
	{
		if(IsDoneDownloadList) {
			yield break;
		}
		
		while(true) {
			// request
			var request = Toolbox.AssetManager.DownloadIndex();
			
			// wait
			while(request.isDone == false) {
				yield return 0;
			}
			
			// retry on error
			if(request.error != null) {
				// There is no delay or attempt limit: a failed index request is reissued at once.
				continue;
			}
			break;
		}
		
		IsDoneDownloadList = true;
	}

	// -----------------------------------------------------------------
	// download
	public bool IsDoneDownload { get; private set; }
	public void Download()
	{
		if(IsDoneDownload) {
			return;
		}
		StartCoroutine(DownloadCoroutine());
	}

	IEnumerator DownloadCoroutine()
	{
		if(IsDoneDownload) {
			yield break;
		}

		// download
		var downloadRequest = Toolbox.AssetManager.DownloadGroupSet(null, new string[] { "Common"});
		Toolbox.AssetManager.SetLoadCountMonitor(downloadRequest);

		while(downloadRequest.isDone == false) {
			yield return 0;
		}

		Toolbox.AssetManager.SetLoadCountMonitor(null);

		// retry on error
		if(downloadRequest.Error != null) {
			// A failure starts a fresh copy of this coroutine and ends this one, so IsDoneDownload
			// stays false until an attempt succeeds.
			StartCoroutine(DownloadCoroutine());
			yield break;
		}
		Toolbox.AssetManager.Group[ "Common"].Lock = true;
		
		IsDoneDownload = true;
	}
}
