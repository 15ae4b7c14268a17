/*
 * Drives a screen-based UI by keeping one panel record per 2D and background layer, building each
 * named screen from a prefab config in Resources, and tearing down the previous screen's objects
 * on every switch. SetScreen destroys the old UI, pushes the outgoing name onto a back stack, then
 * calls CreateUI, which spawns the screen object, its prefabs and its ScreenControllerBase
 * controllers. SetNextScreen instead hands the target name to those controllers and calls
 * SetScreen directly only when there are none. Each frame Update checks whether every controller
 * reports IsEnd, runs the end callback stored for the current screen, and counts down a one-shot
 * timer. Start has to run before most calls, because it creates the layer data, the panel
 * dictionary and the messenger that the other methods rely on.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarbezaUIManager : MonoBehaviour, IManager {
	[SerializeField]
	private string m_screenName = string.Empty;
	/// <summary>
	/// Name of the current screen. It is also the key for end callbacks and the prefix of the
	/// "&lt;name&gt;_screen" object that DestroyUI looks up, so it must still hold the old name
	/// while DestroyUI runs.
	/// </summary>
	public string ScreenName {
		get { return m_screenName; }
	}

	[SerializeField]
	private List<string> m_backScreenName = new List<string>();
	/// <summary>
	/// When true, the next SetScreen skips pushing the outgoing name and then resets the flag, so
	/// each set (by SetBackScreen or through BackScreenState) covers exactly one transition.
	/// </summary>
	private bool m_backScreenState = false;
	public bool BackScreenState {
		set { m_backScreenState = value; }
	}

	public float DefaultFadeTime = GarbezaUIValues.DefaultAnimeTime;
	/// <summary>
	/// CreateUI looks under this path first and falls back to screenPrefabTestPath. For a screen
	/// named "Title" it tries "UI/ScreenPrefabs/Title" and then "Prefabs/Title".
	/// </summary>
	private string screenPrefabPath = "UI/ScreenPrefabs/";
	private string screenPrefabTestPath = "Prefabs/";
	// --------------------------------------------
	// 指定スクリーンが終了している場合に true
	private System.Action m_startFunc = null;
	/// <summary>
	/// Maps the screen that is leaving to the callback to run once its controllers finish. Update
	/// runs the callback and removes it, and SetNextScreen runs any pending one early before
	/// storing a replacement under the same key.
	/// </summary>
	private Dictionary<string, System.Action> m_endFuncDictionary = null;
	private bool m_isEndScreen = false;
	/// <summary>
	/// True only after Update has seen every controller end and the screen is still the one being
	/// asked about; SetScreen clears the flag at each switch.
	/// </summary>
	public bool IsEndScreen(string screen)
	{
		return (m_isEndScreen && m_screenName == screen);
	}

    /// <summary>
    /// One GarbezaUIPanelData per layer name from Layers2D and LayersBG, filled in Start; lookups
    /// for any other layer name return null.
    /// </summary>
    private Dictionary<string, GarbezaUIPanelData> m_panelDictionary = null;

	// タイムアウト中は true
	private float mTimer = 0.0f;
	/// <summary>
	/// Update invokes this once mTimer counts down past zero, then clears both the callback and the
	/// timer.
	/// </summary>
	private System.Action mTimerCallback = null;
	private bool mIsAppTimeOut = false;

	public bool IsAppTimeOut {
		get{ return mIsAppTimeOut; }
		set{ mIsAppTimeOut = value; }
	}

	// --------------------------------------------

	private GameObject m_screenController = null;

	private GarbezaUIMessenger m_messenger = null;
	/// <summary>
	/// Returns the screen object CreateUI last assigned to the messenger. It is null before Start
	/// and after DestroyUI has destroyed the screen object.
	/// </summary>
	public GameObject MessageTarget {
		get { return (m_messenger != null) ? m_messenger.mainScene : null; }
	}

	// --------------------------------------------

	private List<ScreenControllerBase> m_screenControllerBaseList = null;
	/// <summary>
	/// Returns the live list. CreateUI appends to it and DestroyUI clears it, so callers that hold
	/// the reference see those changes.
	/// </summary>
	public List<ScreenControllerBase> ScreenControllerBaseList {
		get { return m_screenControllerBaseList; }
	}

	/// <summary>
	/// Found by object name "Camera2D" in Start. When it is missing, SetEventReceiver only records
	/// the flag.
	/// </summary>
	private UICamera m_2DCamera = null;

    private GarbezaUILayerData m_layerData = null;
	/// <summary>
	/// These properties read m_layerData, which exists only after Start, so they throw a
	/// NullReferenceException if used earlier.
	/// </summary>
	public Dictionary<string, int> LayersBG { get { return m_layerData.LayersBG; } }
	public Dictionary<string, int> Layers2D { get {	return m_layerData.Layers2D; } }
	public Dictionary<string, int> DebugLayers { get { return m_layerData.DebugLayers; } }
	public Dictionary<string, int> Layers3D { get { return m_layerData.Layers3D; } }
	public Dictionary<string, int> AllLayers { get { return m_layerData.AllLayers; } }

	/// <summary>
	/// Objects with these names are treated as shared. SetEnabled and non-forced DestroyPanel leave
	/// them alone; a forced DestroyPanel still removes them when they are registered entries.
	/// </summary>
	private bool IsDestroyableObject(GameObject go) {
		return (go.name != "Fader" && go.name != "VerticalBand" && go.name != "CommonLoading" && go.name != "CommonConnecting");
	}

	/// <summary>
	/// Set when Fade starts an animation and cleared by the delegate Fade appends after the
	/// caller's callback.
	/// </summary>
	private bool m_isFading = false;
	public bool IsFading {
		get { return m_isFading; }
	}

	private bool m_isFadeOut = false;
	public bool IsFadeOut {
		get { return m_isFadeOut; }
	}

	/// <summary>
	/// Layer of the most recent fade-out. A later fade-in clears IsFadeOut but leaves this value
	/// unchanged.
	/// </summary>
	private int m_fadeOutLayer = 0;
	public int FadeOutLayer {
		get { return m_fadeOutLayer; }
	}

	/// <summary>
	/// Unlike IsFading, which is a flag set by Fade, this asks every GarbezaUIFade under the
	/// FadeGUI panel directly. It is true if any of them is mid-fade.
	/// </summary>
	public bool IsFadingObject {
		get {
			GameObject fadeGuiRoot = GetPanel("FadeGUI");
			if (fadeGuiRoot != null) {
				GarbezaUIFade[] fadeComponents = fadeGuiRoot.GetComponentsInChildren<GarbezaUIFade>();
				foreach (GarbezaUIFade fadeComponent in fadeComponents) {
					if (fadeComponent.IsFading) return true;
				}
			}

			return false;
		}
	}

	private bool editMode = false;
	public bool IsEditMode {
		get { return editMode; }
		set { editMode = value; }
	}

	// ----------------------------------------------------------------------------

	private void Awake () {
		// Registered in Awake so Toolbox.UIManager is set before Start, whose first SetScreen
		// reaches CreateUI and calls CreateUIObject through Toolbox.
		Toolbox.UIManager = this;
	}

	// Use this for initialization
	void Start () {

        // The order matters: layer data and panels must exist before SetScreen, because DestroyUI
        // walks m_panelDictionary and CreateUI uses GetPanel.
        m_layerData = new GarbezaUILayerData();
        
        GameObject tmpCam = GameObject.Find("Camera2D");
        m_2DCamera = (tmpCam != null) ? tmpCam.GetComponent<UICamera>() : null;
        
        m_panelDictionary = new Dictionary<string, GarbezaUIPanelData>();

        // Dictionary.Add throws if a layer name appears in both Layers2D and LayersBG, so the two
        // sets must not overlap.
        foreach (string key in m_layerData.Layers2D.Keys)
        {
            m_panelDictionary.Add(key, new GarbezaUIPanelData(key));
        }

        foreach (string key in m_layerData.LayersBG.Keys)
        {
            m_panelDictionary.Add(key, new GarbezaUIPanelData(key));
        }

        m_screenControllerBaseList = new List<ScreenControllerBase>();

		m_screenController = GarbezaUIUtility.GetGameObject("_ScreenController", gameObject);
		// The messenger must exist before SetScreen, because CreateUI assigns mainScene on it
		// unconditionally.
		m_messenger = m_screenController.AddComponent< GarbezaUIMessenger >();
		DontDestroyOnLoad(m_screenController);

		// A screen name left empty in the inspector falls back to "ScreenSample".
		if (m_screenName.Length == 0) {
			SetScreen("ScreenSample");
		} else {
			SetScreen(m_screenName);
		}
				
		atlasDictionary = new Dictionary<string, UIAtlas>();
		// Indexes every GameObject in Resources/UI/Atlas that carries a UIAtlas, keyed by its
		// texture name. Two atlases with the same texture name would make Add throw. The index is
		// built after the first SetScreen.
		Object[] objs = Resources.LoadAll("UI/Atlas", typeof(GameObject));
		foreach (Object o in objs) {
			UIAtlas atlas = ((GameObject)o).GetComponent<UIAtlas>();
			if (atlas != null) atlasDictionary.Add(atlas.texture.name, atlas);
		}
	}
	
	// Update is called once per frame
	void Update () {

		// Only runs when at least one controller exists, and requires all of them to report IsEnd.
		// Because the callback is removed after it fires, it runs once even though m_isEndScreen
		// stays true on later frames.
		if (m_screenControllerBaseList != null && 0 < m_screenControllerBaseList.Count) {
			bool flag = true;
			foreach (ScreenControllerBase controller in m_screenControllerBaseList) {
				if (controller.IsEnd() == false) {
					flag = false;
					break;
				}
			}
			
			if (flag) {
				m_isEndScreen = true;
				
				// m_endFuncDictionary is created only by SetNextScreen. If the controllers end
				// before that has ever been called, there is no callback to run.
				if (m_endFuncDictionary != null && m_endFuncDictionary.ContainsKey(m_screenName)) {
					m_endFuncDictionary[m_screenName]();
					m_endFuncDictionary.Remove(m_screenName);
				}
			}
		}

		// Example with mTimer at 0.5 and 0.2 s frames: it goes to 0.3, then 0.1, then -0.1, and
		// the callback fires on the third frame before the timer is reset to 0.
		if (0.0f < mTimer) {
			mTimer -= Time.deltaTime;
			
			if (mTimer < 0.0f) {
				if (mTimerCallback != null) mTimerCallback();
				
				mTimer = 0.0f;
				mTimerCallback = null;
			}
		}
	}

	/// <summary>
	/// Drops the screen state and callbacks, and destroys every cached RGBA16 material through
	/// CleanRGBA16Tex2D.
	/// </summary>
	private void OnDestroy() {
	
		m_screenName = string.Empty;
		
		m_backScreenName = null;

		m_startFunc = null;

		if (m_endFuncDictionary != null) {
			m_endFuncDictionary.Clear();
		}

		if (m_panelDictionary != null) {
			m_panelDictionary.Clear();
		}

		m_endFuncDictionary = null;
		
		m_panelDictionary = null;

		CleanRGBA16Tex2D();
	}

	// ----------------------------------------------------------------------------

	private bool m_inputFlag = true;
	public bool InputFlag { get { return m_inputFlag; } }

	/// <summary>
	/// Applies to every Layers2D layer except DebugGUI, so that layer keeps receiving input.
	/// InputFlag records the request even when no camera was found.
	/// </summary>
	public void SetEventReceiver(bool flag) {

		foreach (string name in Layers2D.Keys) {
			if (name != "DebugGUI") {
				SetEventReceiver(name, flag);
			}
		}

		m_inputFlag = flag;
	}

	/// <summary>
	/// Only this layer's bit is changed. For a layer at index 8 the mask is 256: disabling clears
	/// bit 256 and leaves the other layers' bits as they were.
	/// </summary>
	private void SetEventReceiver(string layer, bool flag) {

		if (m_2DCamera == null) return;

		// refs #5301
		// 全ての入力を止める場合はマスクごと止めてしまうので
		// 指定されたレイヤー名のマスクのみビットを落とす
		int layerMask = 1 << LayerMask.NameToLayer(layer);
		if (flag) {
			m_2DCamera.eventReceiverMask |= layerMask;
		} else {
			m_2DCamera.eventReceiverMask &= ~layerMask;
		}
	}

    /// <summary>
    /// Returns null for names that were not registered in Start. The int overload goes through
    /// LayerToName, so an unnamed index also gives null.
    /// </summary>
    private GarbezaUIPanelData GetPanelData(string layer)
    {
        GarbezaUIPanelData panelData = null;
        if (m_panelDictionary.ContainsKey(layer)) panelData = m_panelDictionary[layer];
        return panelData;
    }

    private GarbezaUIPanelData GetPanelData(int layer)
    {
        return GetPanelData(LayerMask.LayerToName(layer));
    }

    /// <summary>
    /// Returns null when the layer has no panel record. bCreate is passed through so
    /// GarbezaUIPanelData can build the panel on demand.
    /// </summary>
    public GameObject GetPanel(int layer, bool bCreate = false) {
        GameObject obj = null;
        GarbezaUIPanelData panelData = GetPanelData(layer);
        if (panelData != null) obj = panelData.GetPanel(bCreate);
        return obj;
	}

    public GameObject GetPanel(string layer, bool bCreate = false) {
		return GetPanel(LayerMask.NameToLayer(layer), bCreate);
	}

    /// <summary>
    /// The layer must be one registered in Start, because the panel data is dereferenced directly.
    /// </summary>
    public GameObject GetAnchor(int layer, GarbezaUIValues.Anchor side)
    {
        return GetPanelData(layer).GetAnchor(side);
	}

    public GameObject GetAnchor(string layer, GarbezaUIValues.Anchor side)
    {
        return GetAnchor(LayerMask.NameToLayer(layer), side);
	}

    /// <summary>
    /// Forced DestroyPanel checks this before calling GetAnchor, so it only walks anchors that
    /// exist.
    /// </summary>
    private bool IsExistAnchor(int layer, GarbezaUIValues.Anchor side)
    {
        return GetPanelData(layer).IsExistAnchor(side);
	}

    private bool IsExistAnchor(string layer, GarbezaUIValues.Anchor side)
    {
        return GetPanelData(layer).IsExistAnchor(side);
	}

	/// <summary>
	/// The parent's layer is copied down the new hierarchy, so AddObject files the object under the
	/// parent's panel. After that, every UIEventTrigger inside gets an onClick delegate to
	/// "OnTap_&lt;trigger object name&gt;" on each controller present at the moment of the call. A
	/// button named "Start" would call OnTap_Start.
	/// </summary>
	public GameObject CreateUIObject(GameObject parent, string name, GameObject prefab, bool destroy = true) {
		GameObject go;

		if (prefab != null) {
			go = GarbezaUIUtility.AddChild(parent, prefab);
		}
		else {
			go = GarbezaUIUtility.AddChild(parent);
		}
		
		GarbezaUIUtility.SetLayerRecursively(go, parent.layer);
		go.name = name;

		AddObject(parent.layer, go, destroy);

		UIEventTrigger[] uiEventTriggers = go.GetComponentsInChildren<UIEventTrigger>();
		foreach (UIEventTrigger uiEventTrigger in uiEventTriggers) {
			foreach (ScreenControllerBase controller in m_screenControllerBaseList) {
				uiEventTrigger.onClick.Add(new EventDelegate(controller, "OnTap_" + uiEventTrigger.gameObject.name));
			}
		}

		return go;
	}

    /// <summary>
    /// Searches only registered entries, not their children, and returns the first match in the
    /// dictionary's enumeration order. Entries whose object was destroyed are skipped.
    /// </summary>
    public GameObject GetGameObject(string name)
    {
        foreach (GarbezaUIPanelData panelData in m_panelDictionary.Values)
        {
            foreach (GarbezaUIPanelData.ObjectData obj in panelData.ObjDataList)
            {
                if (obj.go != null && obj.go.name == name) return obj.go;
            }
        }

        return null;
	}

    public GameObject GetGameObject(int layer, string name)
    {
        GarbezaUIPanelData panelData = GetPanelData(layer);
        if (panelData != null)
        {
            foreach (GarbezaUIPanelData.ObjectData obj in panelData.ObjDataList)
            {
                if (obj.go != null && obj.go.name == name) return obj.go;
            }
        }

        return null;
	}

    public GameObject GetGameObject(string layer, string name)
    {
        return GetGameObject(LayerMask.NameToLayer(layer), name);
	}

	/// <summary>
	/// Collects every registered object that has not been destroyed, across all panels.
	/// </summary>
	public List<GameObject> GetAllGameObjets() {
        List<GameObject> gameObjectList = new List<GameObject>();

        foreach (GarbezaUIPanelData panelData in m_panelDictionary.Values) {
            foreach (GarbezaUIPanelData.ObjectData obj in panelData.ObjDataList) {
                if (obj.go != null) {
                    gameObjectList.Add(obj.go);
                }
            }
        }

		return gameObjectList;
	}

    /// <summary>
    /// Returns the smallest local z among registered objects, starting from 0, so the result is
    /// never positive. Objects with go's name are skipped. With entries at z 0, -10 and -30 it
    /// returns -30; with no other entries it returns 0.
    /// </summary>
    public float GetMostForwardPositionZ(int layer, GameObject go = null)
    {
        List<GarbezaUIPanelData.ObjectData> objDataList = GetPanelData(layer).ObjDataList;
		float retZ = 0.0f;
        
        if (objDataList != null) {
            foreach (GarbezaUIPanelData.ObjectData obj in objDataList)
            {
                if (obj.go == null) {
                    continue;
                }
                
                // 自己参照トラブルは起こさない
                if (go != null && go.name == obj.go.name) {
                    continue;
                }
                
                if (obj.go.transform.localPosition.z < retZ) {
                    retZ = obj.go.transform.localPosition.z;
                }
			}
		}

		return retZ;
	}

    /// <summary>
    /// Adds an entry and returns false when Contains already finds an equal one. The layer must be
    /// registered in Start, because the panel data is dereferenced directly.
    /// </summary>
    public bool AddObject(int layer, GameObject go, bool destroy = true, bool bCreateCamera = true)
    {
        bool result = false;
        List<GarbezaUIPanelData.ObjectData> objDataList = GetPanelData(layer).ObjDataList;
        if (objDataList != null)
        {
            GarbezaUIPanelData.ObjectData newObj = new GarbezaUIPanelData.ObjectData(go, destroy);
            if (!objDataList.Contains(newObj))
            {
                objDataList.Add(newObj);
                result = true;
            }
		}
		
		return result;
	}

    public bool AddObject(string layer, GameObject go, bool destroy = true, bool bCreateCamera = true)
    {
        return AddObject(LayerMask.NameToLayer(layer), go, destroy, bCreateCamera);
    }

    /// <summary>
    /// Removes the first entry whose object matches. The loop breaks right after Remove, because
    /// continuing to enumerate a modified List would throw.
    /// </summary>
    public bool RemoveObject(int layer, GameObject go)
    {
		bool result = false;
        List<GarbezaUIPanelData.ObjectData> objDataList = GetPanelData(layer).ObjDataList;
		if (objDataList != null) {
            foreach (GarbezaUIPanelData.ObjectData obj in objDataList)
            {
                if (obj.go == go)
                {
                    result = objDataList.Remove(obj);
                    break;
                }
			}
		}
		return result;
	}

    public bool RemoveObject(string layer, GameObject go)
    {
        return RemoveObject(LayerMask.NameToLayer(layer), go);
	}

    /// <summary>
    /// Enables or disables registered objects, skipping the shared named objects listed in
    /// IsDestroyableObject.
    /// </summary>
    public void SetEnabled(int layer, bool flag)
    {
        List<GarbezaUIPanelData.ObjectData> objDataList = GetPanelData(layer).ObjDataList;
        foreach (GarbezaUIPanelData.ObjectData obj in objDataList)
        {
            if (IsDestroyableObject(obj.go))
            {
                GarbezaUIUtility.SetEnabled(obj.go, flag);
            }
        }
	}

    public void SetEnabled(string layer, bool flag)
    {
        SetEnabled(LayerMask.NameToLayer(layer), flag);
	}

    /// <summary>
    /// Works in two phases. First, registered entries flagged for destruction (or all of them when
    /// forced) are handled: destroyed objects are dropped and live ones are destroyed, with the
    /// shared names kept unless bForce is set. Second, only when forced, children placed directly
    /// under the anchors are also destroyed.
    /// </summary>
    public void DestroyPanel(int layer, bool bForce = false)
    {
        List<GarbezaUIPanelData.ObjectData> objDataList = GetPanelData(layer).ObjDataList;

		// パネルとして登録されているGameObject
        if (objDataList != null)
        {
            // Removals are gathered here and applied after the loop, because removing from
            // objDataList inside its foreach would throw InvalidOperationException.
            List<GarbezaUIPanelData.ObjectData> removeObjDataList = new List<GarbezaUIPanelData.ObjectData>();
            foreach (GarbezaUIPanelData.ObjectData obj in objDataList)
            {
                if (obj.destroy || bForce)
                {
                    if (obj.go == null)
                    {
                        removeObjDataList.Add(obj);
                    }
                    else if (IsDestroyableObject(obj.go) || bForce)
                    {
                        GarbezaUIUtility.SafeDestroy(obj.go);
                        removeObjDataList.Add(obj);
                    }
                }
			}

            foreach (GarbezaUIPanelData.ObjectData obj in removeObjDataList)
            {
                objDataList.Remove(obj);
            }
		}

		// パネルに手動で入れているGameObject
		if (bForce)
        {
            // This walks every value of the Anchor enum and destroys each anchor's children,
            // sparing the shared names even though the call is forced.
            if (GetPanel(layer, false) != null)
            {
                foreach (GarbezaUIValues.Anchor place in System.Enum.GetValues(typeof(GarbezaUIValues.Anchor)))
                {
                    if (IsExistAnchor(layer, place))
                    {
                        GameObject anchor = GetAnchor(layer, place);
                        foreach (Transform t in anchor.transform)
                        {
                            if (IsDestroyableObject(t.gameObject))
                            {
                                GarbezaUIUtility.SafeDestroy(t.gameObject);
                            }
                        }
                    }
                }
            }
            else
            {
                GameObject panel = GetPanel(layer);
                if (panel != null)
                {
                    foreach (Transform t in panel.transform)
                    {
                        if (IsDestroyableObject(t.gameObject))
                        {
                            GarbezaUIUtility.SafeDestroy(t.gameObject);
                        }
                    }
                }
            }
		}
	}

    public void DestroyPanel(string layer, bool bForce = false)
    {
        DestroyPanel(LayerMask.NameToLayer(layer), bForce);
    }

	/// <summary>
	/// Sets the screen.
	/// </summary>
	public bool SetScreen(string screenName) {
		
		// Passing false removes only entries registered with destroy set, so objects such as the
		// Fader, which Fade registers with false, survive screen changes.
		bool destroy = false;

		m_isEndScreen = false;

		ClearSlideManager();

		// DestroyUI looks up "<m_screenName>_screen", so it has to run before m_screenName is
		// replaced below.
		DestroyUI(destroy);
		
		// Every forward move pushes the outgoing name, except an empty name or the name of the
		// screen being set. A back move consumes the flag once, so only one transition skips the
		// push.
		if (!m_backScreenState) {
			// Going from "Title" to "Menu" pushes "Title". Calling SetScreen("Title") while
			// already on "Title" pushes nothing.
			if (m_screenName.Length > 0 && m_screenName != screenName) {
				m_backScreenName.Add(m_screenName);
			}
		} else {
			m_backScreenState = false;
		}

		m_screenName = screenName;

		CreateUI(m_screenName);
		
		// The start callback is not cleared here, so it also runs on later SetScreen calls until
		// SetNextScreen replaces it.
		if (m_startFunc != null) {
			m_startFunc();
		}

		return true;
	}

	private void ClearSlideManager()
	{
		if (Toolbox.ScreenSlideManager != null) {
			Toolbox.ScreenSlideManager.Clear();
		}
	}

	/// <summary>
	/// Each call replaces the stored start callback, even with null, and drops any pending end
	/// callback keyed by the target name. A non-null EndFunc is stored under the current screen;
	/// any callback already stored there runs first. Controllers receive the fade, slide and target
	/// name and are expected to switch later themselves.
	/// </summary>
	public void SetNextScreen(string screenName, System.Action EndFunc = null, System.Action StartFunc = null, bool fade = false, bool slide = false) {
		bool isScreenControllerNull = true;

		m_startFunc = StartFunc;
		
		if (m_endFuncDictionary == null) {
			m_endFuncDictionary = new Dictionary<string, System.Action>();
		}

		if (m_endFuncDictionary.ContainsKey(screenName)) {
			m_endFuncDictionary.Remove(screenName);
		}

		if (EndFunc != null) {
			
			if (m_endFuncDictionary.ContainsKey(m_screenName)) {
				m_endFuncDictionary[m_screenName]();
				m_endFuncDictionary.Remove(m_screenName);
			}
			
			m_endFuncDictionary.Add(m_screenName, EndFunc);
		}
		
		if (m_screenControllerBaseList != null) {
			foreach (ScreenControllerBase controller in m_screenControllerBaseList) {
				controller.SetScreenChangeFade(fade);
				controller.SetScreenChangeSlide(slide);
				controller.SetNextScreen(screenName);
				isScreenControllerNull = false;
			}
		}

		// With no controllers to hand the change to, the screen is switched immediately.
		if (isScreenControllerNull) {
			SetScreen(screenName);
		}
	}
	
	/// <summary>
	/// The flag is set before SetNextScreen so the resulting SetScreen, whether it happens now or
	/// later, skips the push. Example: on C with stack [A, B], it goes to B and leaves [A].
	/// </summary>
	public void SetBackScreen() {
		if (0 < m_backScreenName.Count) {
			m_backScreenState = true;
			SetNextScreen(m_backScreenName[m_backScreenName.Count-1]);
			m_backScreenName.RemoveAt(m_backScreenName.Count-1);
		}
	}

	/// <summary>
	/// Goes through the overload with null callbacks, which also clears any stored start callback
	/// in SetNextScreen.
	/// </summary>
	public void SetBackScreen(bool fade) {
		SetBackScreen(null, null, fade, false);
	}

	public void SetBackScreen(System.Action endFunc, System.Action startFunc = null, bool fade = false, bool slide = false) {
		if (0 < m_backScreenName.Count) {
			m_backScreenState = true;
			SetNextScreen(m_backScreenName[m_backScreenName.Count-1],endFunc,startFunc,fade,slide);
			m_backScreenName.RemoveAt(m_backScreenName.Count-1);
		}
	}

	/// <summary>
	/// Returns the top of the back stack without removing it, or an empty string when the stack is
	/// empty.
	/// </summary>
	public string BackScreenName { get { return (0 < m_backScreenName.Count) ? m_backScreenName[m_backScreenName.Count-1] : string.Empty; } }

	/// <summary>
	/// Calls FuncFinalize on each controller before DestroyUI clears the list. With bAll,
	/// registered objects and anchor children on every layer except DebugGUI are destroyed as well.
	/// </summary>
	public void ClearScreen(bool bAll = false) {
		if (ScreenControllerBaseList != null) {
			foreach (ScreenControllerBase controller in ScreenControllerBaseList) {		
				controller.FuncFinalize();
			}
		}
		DestroyUI(bAll);
	}

	/// <summary>
	/// ToArray returns a copy, and SetBackScreenList builds a new list, so the two can save and
	/// restore the stack without sharing storage.
	/// </summary>
	public string[] GetBackScreenList() {
		return m_backScreenName.ToArray();
	}

	public void FlushBackScreenList() {
		m_backScreenName.Clear();
	}

	public void SetBackScreenList(string[] list) {
		m_backScreenName = new List<string>(list);
	}

	public void DeleteBackScreenListLastOne() {
		if (0 < m_backScreenName.Count) {
			m_backScreenName.RemoveAt(m_backScreenName.Count-1);
		}
	}

	public bool SetBgTexture(string strBgName, System.Action setBgCallback) {
		return false;
	}

    /// <summary>
    /// Does nothing for an empty name. If "&lt;name&gt;_screen" already exists in the scene,
    /// nothing is built, but the messenger is still pointed at it.
    /// </summary>
    private List<GarbezaUIPanelData.ObjectData>  CreateUI(string name)
    {
        if (name.Length == 0) {
            return null;
        }

        // レイアウトと画面用スクリプトを読み込みます。
        Object obj;
        GarbezaSceneConfig config = null;

        obj = Resources.Load(screenPrefabPath + name);
        if (obj == null) {
            obj = Resources.Load(screenPrefabTestPath + name);
        }
        
        if (obj != null) {
            config = ((GameObject)obj).GetComponent<GarbezaSceneConfig>();
        }
        
        // 画面オブジェクトが存在しなければ生成
        string strScreen = name + "_screen";
        // The controller script is added by the config's script name, or by the screen name when
        // no config prefab was found. In both cases Enter is called for every controller that has
        // not entered yet.
        GameObject screen = GameObject.Find(strScreen);
        if (screen == null) {
            screen = new GameObject(strScreen);
            if (config != null) {
                screen.AddComponent(config.ScreenScript.name);
                // 現在の GameObject に、指定した SceneConfig コンポーネントをアタッチして、参照を返します。
                GarbezaSceneConfig sceneConfig = screen.AddComponent<GarbezaSceneConfig>();
                sceneConfig.Prefabs = config.Prefabs;
                
                // Prefab から画面オブジェクトを生成
                foreach (GameObject obj2 in config.Prefabs)
                {
                    if (obj2 == null) continue;
                    // Each prefab's own layer selects the parent panel. Prefabs on layers without
                    // a panel are skipped and not added to objLists.
                    GameObject parent = GetPanel(obj2.layer);
                    if (parent != null) {
                        GameObject _go = Toolbox.UIManager.CreateUIObject(parent, obj2.name, obj2);
                        sceneConfig.objLists.Add(obj2.name, _go);
                    }
                }
                
                // GameObject がない場合は、スクリプトだけ追加して終了
            } else {
                screen.AddComponent(name);
            }
            
            // 画面用スクリプトを登録(既存チェック)
            ScreenControllerBase controller = screen.GetComponent<ScreenControllerBase>();
            if (controller != null && !m_screenControllerBaseList.Contains(controller)) {
                m_screenControllerBaseList.Add(controller);
            }
            
            // 画面用スクリプト
            foreach (ScreenControllerBase controller2 in m_screenControllerBaseList) {
                if (!controller2.IsEnter) {
                    // 画面情報の初期化は１回のみ
                    controller2.Enter();
                }
            }
        }
        
        // メッセージ送受信
        m_messenger.mainScene = screen;
        return null;
    }

	private void DestroyUI(bool bForce = false)
    {
		// The controller list is only cleared once Start has created the screen controller object.
		if (m_screenController != null) {
            m_screenControllerBaseList.Clear();
        }

		// Uses the current name, which SetScreen has not replaced yet, to find and destroy the
		// outgoing screen object before each panel is processed.
		string strScreen = m_screenName + "_screen";
		
		GameObject screen = GameObject.Find(strScreen);
		if (screen != null) {
            GarbezaUIUtility.SafeDestroy(screen);
            m_messenger.mainScene = null;
        }
		
		foreach (string key in m_panelDictionary.Keys)
        {
            // refs #5301 ゲーム中に DebugGUI レイヤー内のオブジェクトが削除されたら
            //            エラー画面を表示できないので削除対象から除外する
            DestroyPanel(key, key == "DebugGUI" ? false : bForce);
		}
	}
	
	private void Fade(bool isFadeOut, float time, Color color, int layer, System.Action callback = null, bool isSkip = false, UITweener.Method method = UITweener.Method.Linear) {
		
		// Each layer gets one Fader. The 3DGUI layer parents it to the panel, creating the panel
		// if needed; other layers parent it to the Center anchor. It is registered with destroy
		// false, so screen changes keep it.
		string _fader = "Fader";
		GameObject fader = GetGameObject(layer, _fader);
		if (fader == null) {
			// フェード用GameObjectが作成されていないなら、新規作成
			GameObject panel = null;
			if (layer == LayerMask.NameToLayer("3DGUI")) {
				panel = GetPanel(layer, true);
			}
			else {
				panel = GetAnchor(layer, GarbezaUIValues.Anchor.Center);
			}

            fader = GarbezaUIUtility.CreateGameObject(_fader, panel, "Prefabs/" + "UI_" + _fader);

            AddObject(layer, fader, false);
		}
		
		// Places the fader 50 units in front of the frontmost other object: with another object at
		// z -30 it goes to -80, and with none it goes to -50.
		float z = GetMostForwardPositionZ(layer, fader);
		fader.transform.localPosition = new Vector3(0.0f, 0.0f, z-50.0f);
		
		GarbezaUIFade fade = GarbezaUIUtility.GetComponent<GarbezaUIFade>(fader, true);
		if (fade != null) {
            m_isFading = true;
            System.Action newCallback;
			// The delegate appended here runs after the caller's callback, so IsFading is still
			// true while that callback runs. Without a GarbezaUIFade component, no flags change.
			if (callback != null)
            {
                newCallback = callback;
                newCallback += () => { m_isFading = false; };
			}
			else
            {
                newCallback = () => { m_isFading = false; };
			}

			if (isFadeOut) {
                m_isFadeOut = true;
                m_fadeOutLayer = layer;

                fade.FadeOut(time, color, newCallback, isSkip, method);
			} else {
                m_isFadeOut = false;

                fade.FadeIn(time, color, newCallback, isSkip, method);
			}
		}
	}

    public void FadeIn(float time, Color color, int layer, System.Action callback = null, bool isSkip = false, UITweener.Method method = UITweener.Method.Linear)
    {
        Fade(false, time, color, layer, callback, isSkip, method);
    }

    /// <summary>
    /// The string overloads convert the name with NameToLayer and use the int versions.
    /// </summary>
    public void FadeIn(float time, Color color, string layer, System.Action callback = null, bool isSkip = false, UITweener.Method method = UITweener.Method.Linear)
    {
        FadeIn(time, color, LayerMask.NameToLayer(layer), callback, isSkip, method);
    }

    public void FadeOut(float time, Color color, int layer, System.Action callback = null, bool isSkip = false, UITweener.Method method = UITweener.Method.Linear)
    {
        Fade(true, time, color, layer, callback, isSkip, method);
    }

    public void FadeOut(float time, Color color, string layer, System.Action callback = null, bool isSkip = false, UITweener.Method method = UITweener.Method.Linear)
    {
        FadeOut(time, color, LayerMask.NameToLayer(layer), callback, isSkip, method);
	}
	
	private Dictionary<string, UIAtlas> atlasDictionary;
	/// <summary>
	/// On success the rect holds the sprite's x, y, width and height within its atlas. If the atlas
	/// or sprite is missing it returns false and leaves a zero rect.
	/// </summary>
	public bool GetAtlasSpriteRect(string atlasName, string spriteName, out Rect rcArea) {
		rcArea = new Rect();
		bool result = false;
		UIAtlas atlas;
		bool isExist = atlasDictionary.TryGetValue(atlasName, out atlas);
		if (isExist) {
			UISpriteData spriteData = atlas.GetSprite(spriteName);
			if (spriteData != null) {
				rcArea.x = spriteData.x;
				rcArea.y = spriteData.y;
				rcArea.width = spriteData.width;
				rcArea.height = spriteData.height;
				result = true;
			}
		}
		
		return result;
	}

	/// <summary>
	/// テクスチャ名から置き換える16bitマテリアルを取得する
	/// </summary>
	private Dictionary<string, Material> RGBA16Mat = new Dictionary<string, Material>();

	/// <summary>
	/// The cache is keyed by the original material's main texture name. On a miss it loads
	/// "UI/Atlas/&lt;name&gt;_RGBA16", so a texture "Common" loads "UI/Atlas/Common_RGBA16". A
	/// clone of the material with that texture is cached and returned. When the texture is absent
	/// it returns null and caches nothing, so later calls try the load again.
	/// </summary>
	public Material GetRGBA16Tex2D(Material orgMat)
	{
		Material newMat;
		RGBA16Mat.TryGetValue(orgMat.mainTexture.name, out newMat);
		if (newMat != null) return newMat;

		Texture2D curTex = Resources.Load("UI/Atlas/" + orgMat.mainTexture.name + "_RGBA16") as Texture2D;
		if( curTex != null ) {
			newMat = new Material(orgMat);
			newMat.mainTexture = curTex;
			RGBA16Mat.Add(orgMat.mainTexture.name, newMat);
			return newMat;
		}
		return null;
	}

	/// <summary>
	/// The first material registered under a name wins. Materials added here are also destroyed by
	/// CleanRGBA16Tex2D.
	/// </summary>
	public void AddRGBA16Tex2D(string texname, Material mat)
	{
		if (!RGBA16Mat.ContainsKey(texname)) {
			RGBA16Mat.Add(texname, mat);
		}
	}

	/// <summary>
	/// 置き換えに使ったマテリアルを削除する
	/// </summary>
	public void CleanRGBA16Tex2D()
	{
		// Destroys every cached material, including ones passed in through AddRGBA16Tex2D, and
		// then empties the cache.
		foreach(var mat in RGBA16Mat) {
			if (mat.Value != null) {
				Object.Destroy(mat.Value);
			}
		}
		RGBA16Mat.Clear();
	}
}
