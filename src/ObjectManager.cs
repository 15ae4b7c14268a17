/*
 * Loads assets from Toolbox.AssetManager.Group and instantiates them. It also prepares a loaded
 * map's lightmaps, ambient colour and colour and fade components. Separately, it runs a queue of
 * asynchronous preload requests: Load adds requests to objInfoList, and Update works through the
 * head request one name at a time. Each name is looked up in the asset bundle dictionary and
 * loaded with LoadAsync. IsLoading reports whether any request remains, and Unload runs
 * Resources.UnloadUnusedAssets, which IsUnloading tracks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectManager : MonoBehaviour {

	/// <summary>
	/// Set in Start and cleared in OnDestroy. MapLoad and LoadAndTextureChange call through it, so
	/// they need a started, living instance.
	/// </summary>
	public static ObjectManager Instance { get; private set; }

	void Start(){
		Instance = this;

		Toolbox.ObjectManager   = this;
	}

	public void OnDestroy(){
		Instance = null;
	}

	/// <summary>
	/// Surrounds the load with start and end marks that carry the asset name. typeof(Object)
	/// accepts an asset of any type.
	/// </summary>
	public Object CreateObject(string name){

		Toolbox.StopWatch.ShowLog("CreateObject_" + name + "_Start");
		Object obj = CreateObject (name, typeof(Object));
		Toolbox.StopWatch.ShowLog("CreateObject_" + name + "_End");

		return obj;
	}

	/// <summary>
	/// Returns null when Group.Load finds nothing. Otherwise it returns a new instance made by
	/// Instantiate.
	/// </summary>
	public Object CreateObject(string name,System.Type type){
		Object obj = Toolbox.AssetManager.Group.Load (name,type);
		if (obj == null) {
			return null;
		}
		return Instantiate (obj);
	}
	
	public Object CreateObject(string name,Vector3 offset,Quaternion offset_rot){
		return CreateObject (name, typeof(Object), offset,offset_rot);
	}

	/// <summary>
	/// Same as the two-argument form, but the new instance is placed at the given position and
	/// rotation.
	/// </summary>
	public Object CreateObject(string name,System.Type type,Vector3 offset,Quaternion offset_rot){
		Object obj = Toolbox.AssetManager.Group.Load (name,type);
		if (obj == null) {
			return null;
		}
		return Instantiate (obj, offset, offset_rot);
	}

	public GameObject LoadAndTextureChange(string objName, string headColorTexture)
	{
		return (GameObject)Instance.CreateObject(objName);
	}

	/// <summary>
	/// Returns null if the map prefab cannot be loaded. Otherwise it removes stray animation
	/// components, drops the baked "lightset" child, applies the map's lightmaps and ambient
	/// colour, and attaches the colour, fade and billboard components.
	/// </summary>
	public GameObject MapLoad(string mapName){

		Toolbox.StopWatch.ShowLog ("Map_Load_Start");

		GameObject	p = (GameObject)Instance.CreateObject (mapName);
		if (p == null) {
			return null;
		}

		DeleteAnimationComponent (p);

		//ライトマップ設定削除
		Transform lightset = p.transform.FindChild ("lightset");
		if(lightset!=null){
			GameObject.Destroy (lightset.gameObject);
		}

		//設定したものを登録している
		Instance.SetLightmapSetting (mapName);

		//アンビエント設定
		Transform amb = p.transform.FindChild ("AmbientLight");
		if (amb != null) {
			Light ambl = amb.GetComponent<Light> ();
			// The ambient colour is copied from the child light. The child is then deactivated so
			// it does not also light the scene.
			AmbientSetting.SetAmbient (ambl.color);
			amb.gameObject.SetActive (false);
		}

		// The BattleMapColor holder is parented to the map, so it is destroyed along with it. An
		// existing MapFadeInfo on the prefab is reused, and one is added only if none is there.
		GameObject m = new GameObject("BattleMapColor");
		m.transform.parent = p.transform;
		BattleMapColor bmc = m.AddComponent ("BattleMapColor") as BattleMapColor;
		MapFadeInfo mapFadeInfo = p.GetComponent<MapFadeInfo>();
		if( mapFadeInfo == null){
			mapFadeInfo = p.AddComponent<MapFadeInfo>();
		}
		bmc.OnInitialize (p, mapFadeInfo);

		p.AddComponent<AttachBillBoardY>();

		Toolbox.StopWatch.ShowLog ("Map_Load_End");
		return p;
	}

	//ライトマップ・プローブ（MAP・用）
	public void SetLightmapSetting(string map_name){	//ランタイムに仕込み
		// Clears the current settings, then loads assets named after the map. For example,
		// "Forest" gives probes "ForestLP", near lightmap "Forest_LMNear" and far lightmap
		// "Forest_LM". One LightmapData entry is added only if at least one of the two textures
		// exists, otherwise the lightmap array stays empty.
		LightmapSettings.lightProbes = null;
		LightmapSettings.lightmaps = new LightmapData[0];
		LightmapSettings.lightmapsMode = LightmapsMode.Single;

		//プローブ設定
		LightmapSettings.lightProbes = Toolbox.AssetManager.Group.Load (map_name+"LP") as LightProbes;

		//ライトマップ設定
		List<LightmapData> datas = new List<LightmapData>();
		LightmapData lmdata = new LightmapData();
		//near
		lmdata.lightmapNear = Toolbox.AssetManager.Group.Load (map_name + "_LMNear" , typeof(Texture2D)) as Texture2D;
		//far
		lmdata.lightmapFar = Toolbox.AssetManager.Group.Load (map_name + "_LM" , typeof(Texture2D)) as Texture2D;
		if( lmdata.lightmapFar != null || lmdata.lightmapNear != null){
			datas.Add(lmdata);
		}
		LightmapSettings.lightmaps = datas.ToArray ();
		LightmapSettings.lightmapsMode = LightmapsMode.Single;
	}

	//ライトマップ、プローブ 設定リセット
	public void ResetLightmapSetting(){	//ランタイムに仕込み
		LightmapSettings.lightProbes = null;
		LightmapSettings.lightmaps = new LightmapData[0];
		LightmapSettings.lightmapsMode = LightmapsMode.Single;
	}

	//------------------------------------------------------
	//
	// 非同期
	//
	//------------------------------------------------------
	class ObjectInfo{
		/// <summary>
		/// names and types are parallel arrays, and num indexes the entry now being loaded.
		/// isLoadEnd is set by LoadingAssetProc once that entry finishes.
		/// </summary>
		public Request		state;
		public AssetBundleHandle			handle;
		public string[]		names;
		public System.Type[]	types;
		public bool			isLoadEnd;
		public int			num;
	}
	/// <summary>
	/// Update moves a request from Wait to Read and back for each name, and treats NoUse and Error
	/// as no-ops.
	/// </summary>
	private enum Request{
		NoUse	= 0,
		Wait,
		Read,
		End,
		Error,
	};

	/// <summary>
	/// Unload sets this false, and UnloadAsync sets it true once UnloadUnusedAssets completes.
	/// </summary>
	private bool isUnloadFinish;

	/// <summary>
	/// Load calls made while this many requests are queued are dropped without notice.
	/// </summary>
	private readonly int loadLimit	= 128;
	private List<ObjectInfo> objInfoList = new List<ObjectInfo>(); 

	public void Load(string name){
		Load (name, typeof(Object));
	}

	public void Load(string name,System.Type type){
		if (objInfoList.Count >= loadLimit) {
			return;
		}
		ObjectInfo info = new ObjectInfo ();
		info.state	= Request.Wait;
		info.handle	= null;
		info.names	= new string[1];
		info.names [0] = name;
		info.types	= new System.Type[1];
		info.types[0] = type;
		info.isLoadEnd = false;
		info.num = 0;
		objInfoList.Add(info);
	}

	/// <summary>
	/// A null or empty array is ignored, and every name is loaded as typeof(Object).
	/// </summary>
	public void Load(string[] name){

		if (name == null) {
			return;
		}
		if (name.Length <= 0) {
			return;
		}

		if (objInfoList.Count >= loadLimit) {
			return;
		}
		ObjectInfo info = new ObjectInfo ();
		info.state		= Request.Wait;
		info.handle		= null;
		info.names		= new string[name.Length];
		info.types		= new System.Type[name.Length];
		for (int i = 0; i < name.Length; i++) {
			info.names[i]	= name[i];
			info.types[i]	= typeof(Object);
		}
		info.isLoadEnd = false;
		info.num = 0;
		objInfoList.Add(info);
	}

	/// <summary>
	/// type is indexed in parallel with name, so it needs at least name.Length entries or the copy
	/// loop throws.
	/// </summary>
	public void Load(string[] name,System.Type[] type){

		if (name == null) {
			return;
		}
		if (name.Length <= 0) {
			return;
		}
		if (objInfoList.Count >= loadLimit) {
			return;
		}
		ObjectInfo info = new ObjectInfo ();
		info.state		= Request.Wait;
		info.handle		= null;
		info.names		= new string[name.Length];
		info.types		= new System.Type[name.Length];
		for (int i = 0; i < name.Length; i++) {
			info.names[i]	= name[i];
			info.types[i]	= type[i];
		}
		info.isLoadEnd = false;
		info.num = 0;
		objInfoList.Add(info);
	}

	/// <summary>
	/// Stays true until Update removes the last request, including the one in progress.
	/// </summary>
	public bool IsLoading(){
		if (objInfoList.Count <= 0) {
			return false;
		}
		return true;
	}

	public void Unload(Object obj){
	}

	public void Unload(){
		isUnloadFinish = false;
		StartCoroutine(UnloadAsync ());
	}

	public bool IsUnloading(){
		return !isUnloadFinish;
	}

	/// <summary>
	/// Waits on the bundle request, then one extra frame, before flagging the entry as done for
	/// Update.
	/// </summary>
	private IEnumerator LoadingAssetProc(ObjectInfo info){
		AssetBundleRequest	request = info.handle.AssetBundle.LoadAsync(info.names[info.num],info.types[info.num]);
		yield return request;
		yield return 0;
		info.isLoadEnd = true;
	}

	private void LoadAssetStart(ObjectInfo info){
		info.isLoadEnd = false;
		StartCoroutine (LoadingAssetProc (info));
	}

	private IEnumerator UnloadAsync(){
		AsyncOperation async = Resources.UnloadUnusedAssets ();
		yield return async;
		isUnloadFinish = true;
	}

	/// <summary>
	/// Only the head of the queue is handled, one state step per frame. For names {"a","b"}: in
	/// Wait, "a" is found and its load starts, then Read waits; num 0 &lt; 1, so num becomes 1 and
	/// the state returns to Wait; "b" loads, and since num 1 &gt;= 1 the request is removed.
	/// </summary>
	void Update(){
		if (objInfoList.Count <= 0) {
			return;
		}

		ObjectInfo info = objInfoList [0];

		switch (info.state) {
		case Request.NoUse:
			break;

		case Request.Wait:
			info.handle = Toolbox.AssetManager.Dictionary.FindContaints (info.names [info.num]);
			if (info.handle != null && info.handle.AssetBundle != null) {
				LoadAssetStart (info);
				info.state = Request.Read;
			} else {
				// A name with no containing asset bundle is not loaded. The request enters Read
				// already marked finished.
				info.num++;
				info.isLoadEnd = true;
				info.state = Request.Read;
			}
			break;

		case Request.Read:
			if (info.isLoadEnd) {
				if (info.num >= info.names.Length - 1) {
					objInfoList.Remove (info);
				} else {
					info.num++;
					info.isLoadEnd = false;
					info.state = Request.Wait;
				}
			}
			break;

		case Request.Error:
			break;
		}
	}


	//Animationコンポーネントがアタッチされているが、再生していないパーティクルは
	//BattleEffectManagerから再生してもパーティクルが再生されないので
	//ここでアニメーションコンポーネントを消していく
	private void DeleteAnimationComponent( GameObject go )
	{
		// Animation components with no clips are destroyed immediately. Every Animator found is
		// destroyed with the deferred Destroy. The searches cover the root and its active
		// children.
		if( go == null )
		{
			return;
		}
		Animation[] anim_components = go.GetComponentsInChildren<Animation>();
		for( int i=0; i<anim_components.Length; i++ )
		{
			if( anim_components[i].GetClipCount() <= 0 )
			{
				DestroyImmediate( anim_components[i] );
			}
		}

		Animator[] animator_components = go.GetComponentsInChildren<Animator>();
		for( int i=0; i<animator_components.Length; i++ ){
			Destroy (animator_components[i]);
		}
	}
}
