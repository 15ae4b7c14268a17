/*
 * Plays scripted 2D cutscenes: it loads a story's event, text and character-name tables from an
 * asset bundle, then steps through one story's rows, showing backgrounds, character sprites,
 * scrolling messages, custom actions and voices. SetupCutscene loads and parses the data, and
 * Update then raises init on the next frame. After that, PlayEvent loads the character bundles and
 * starts the first row. Each row is applied by SetNextStateObject and advanced by NextState.
 * Update advances Finish rows once finishFlag is set, and taps advance Tap rows. An End row either
 * calls StopEvent, which fades everything out and fires PlayFinished through EventEnd, or fires
 * PlayFinished directly when skipEnd was requested.
 */
#pragma warning disable 0072
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using JsonFx.Json;
using Mirabex;

[RequireComponent(typeof(MirabexCutsceneAction))]
public class Mirabex2DCutscene : MonoBehaviour
{
	//プレイヤー情報Resource置換文字列
	const string playerTag = "%PLAYER%";

	//データ
	public Dictionary<string, tStoryEvent> StoryEventData = null;
	/// <summary>
	/// Story IDs in the order they first appear in the imported event table, one entry per run of
	/// rows; ImportData appends to it and does not clear it.
	/// </summary>
	public List<string> EventList = null;
	/// <summary>
	/// Text rows keyed by the JSON row key, which event rows reference through textID.
	/// </summary>
	public Dictionary<string, tStoryText> StoryTextData = null;
    /// <summary>
    /// Display names keyed by character ID, looked up through a text row's chara field.
    /// </summary>
    public Dictionary<string, string> StoryCharaName = null;

	//ロード済みフラグ
	bool init = false;
	/// <summary>
	/// Set by the bundle-load callback in SetupCutscene and consumed by Update, which turns it into
	/// init on the following frame.
	/// </summary>
	bool startFlag = false;
	/// <summary>
	/// Invoked once by Update when loading finishes, then cleared.
	/// </summary>
	public Action CutsceneInit;

	//イベント進行中フラグ
	bool bEventPlay = false;
	public bool IsEventPlay { get { return bEventPlay; } }

    /// <summary>
    /// When set, Update calls it every frame with a line such as "ID = A_2 , state = Exec", or with
    /// an empty ID when no event is playing.
    /// </summary>
    public Action<string> OutputLog;

	/// <summary>
	/// One row of the event table. For a Bg row, charaID names the background bundle and texture
	/// rather than a character. voice holds the row's "Param" text.
	/// </summary>
	public struct tStoryEvent
	{
		public string	        storyId;
		public eStateTrigger	stateTrigger;
		public string		    charaID;
		public string		    textID;
		public eCharaPosition	charaPos;
		public eCharaDirection	charaDirection;
		public eFadeType	    fadeType;
		public string		    action;
		public string		    voice;

		/// <summary>
		/// Defaults used for fields the import switches do not match: an unknown trigger stays End,
		/// so such a row ends the event.
		/// </summary>
		public void Reset()
		{
			this.storyId = string.Empty;
			this.stateTrigger = eStateTrigger.End;
			this.charaID = string.Empty;
			this.textID = string.Empty;
			this.charaPos = eCharaPosition.Top;
			this.charaDirection = eCharaDirection.None;
			this.fadeType = eFadeType.None;
			this.action = string.Empty;
			this.voice = string.Empty;
		}
	}
	public struct tStoryText
	{
		public string chara;
		public string text;

		public void Reset()
		{
			this.chara = string.Empty;
			this.text = string.Empty;
		}
	}
	/// <summary>
	/// Progress through the playing event: playTarget is the story ID, and currentStateID is the
	/// row index appended to it to form the StoryEventData key.
	/// </summary>
	public struct tCurrentEventState
	{
		public string		playTarget;
		public int			currentStateID;
		public ePlayState	playState;
		public tStoryEvent	currentEvent;

		public void Reset()
		{
			this.playTarget = string.Empty;
			this.currentStateID = 0;
			this.playState = ePlayState.Init;
			this.currentEvent.Reset();
		}
	}

	MirabexCutsceneAction	actionFunc = null;
	/// <summary>
	/// Struct field; SetNextStateObject edits current.currentEvent, which is a copy, so the stored
	/// rows in StoryEventData keep their original values.
	/// </summary>
	tCurrentEventState		current;

	//GUI
	bool						finishFlag = false;
	/// <summary>
	/// Full-screen trigger collider that routes taps to OnTapCutsceneCollider; it is active only
	/// while an event plays.
	/// </summary>
	GameObject					goCutsceneTap = null;
	GameObject					goCutRoot = null;
    GameObject                  goSkipRoot = null;

    GarbezaAssetBundleLoader       bundleMngr;
	List<string>                strCharaList;
    string                      strStoryName;

	/// <summary>
	/// Indexes cutParts and cutFade; _Max gives the array length.
	/// </summary>
	enum cutsceneParts
	{
		Bg,
		Chara,
		Msg,
		NameLabel,
		MessageLabel,
		UpperBg,
		UnderBg,
		_Max
	};

	UIAtlas						bgAtlas;
	Material					bgMaterial = null;
	/// <summary>
	/// Filled in Start from children of goCutRoot found by name; a slot stays null if its child is
	/// missing.
	/// </summary>
	GarbezaUIParts[]				cutParts = null;
	MirabexCutsceneFade[]		cutFade = null;

	UIAtlas						currentCharaAtlas = null;
	Texture2D					currentCharaTexture = null;
	Material					currentCharaMaterial = null;
  /// <summary>
  /// One-shot callback: each place that fires it also sets it to null, so it runs at most once per
  /// assignment.
  /// </summary>
  public System.Action PlayFinished;
  public System.Action PlayStart;

	/// <summary>
	/// Init while a row is being applied, Exec once it has been applied, and Idle when the row
	/// waits for a tap.
	/// </summary>
	public enum ePlayState
	{
		Init,
		Exec,
		Idle,
	};

	public enum eStateTrigger
	{
		Bg,
		Tap,
		Finish,
		End,
		Wait,
	};

	public enum eCharaPosition
	{
		Top,
		Bottom,
		Custom,
	}

	public enum eCharaDirection
	{
		None,
		LeftIn,
		LeftOut,
		RightIn,
		RightOut,
		Custom,
	}

	public enum eFadeType
	{
		None,
		FadeIn,
		FadeOut,
	}

	/// <summary>
	/// Creates the data containers and fetches the bundle loader; Start and SetupCutscene both
	/// depend on these being set.
	/// </summary>
	void Awake()
	{
        StoryEventData = new Dictionary<string, tStoryEvent>();
		StoryEventData.Clear();
        StoryTextData = new Dictionary<string, tStoryText>();
		StoryTextData.Clear();
        StoryCharaName = new Dictionary<string, string>();
        StoryCharaName.Clear();
        EventList = new List<string>();
		EventList.Clear();

		startFlag = false;
		init = false;
        PlayFinished = null;
        OutputLog = null;

        bundleMngr = GarbezaAssetBundleLoader.GetBundleLoader();

        strCharaList = new List<string>();
        strStoryName = string.Empty;
	}

	/// <summary>
	/// Finds or builds the UI objects the cutscene draws into, attaches a fade component to each
	/// part, and prepares the copied atlases and the skip button.
	/// </summary>
	void Start()
	{
		bEventPlay = false;
		current.Reset();
		finishFlag = false;

		// Objects are looked up by name first, so an existing tap collider or cutscene root is
		// reused rather than duplicated.
		var goUIRoot = GameObject.Find("PanelTopGUI");

		goCutsceneTap = GameObject.Find("CutsceneTap");
		if (goCutsceneTap == null)
		{
			goCutsceneTap = GarbezaUIUtility.AddChild(goUIRoot, null);
			goCutsceneTap.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			goCutsceneTap.name = "CutsceneTap";

			// A 2048 by 2048 trigger box at z -1 catches taps across the screen in front of the
			// panel.
			BoxCollider tapCollider = goCutsceneTap.AddComponent<BoxCollider>();
			tapCollider.size = new Vector3(2048.0f, 2048.0f, 1.0f);
			tapCollider.isTrigger = true;

			UIEventTrigger trigger = goCutsceneTap.AddComponent<UIEventTrigger>();
			trigger.onClick.Add(new EventDelegate(OnTapCutsceneCollider));
		}
		goCutsceneTap.SetActive(false);

        var parentPanel = GameObject.Find("PanelFrontGUI");
        goCutRoot = GameObject.Find("CutSceneRoot");
		if (goCutRoot == null)
		{
            GameObject CutSceneRootPrefab = (GameObject)Resources.Load("Story/CutSceneRoot");
            goCutRoot = GarbezaUIUtility.AddChild(parentPanel, CutSceneRootPrefab);
			goCutRoot.name = "CutSceneRoot";
		}

        //ここにイベントに使うトランスフォームを登録していく
        actionFunc = this.gameObject.GetComponent<MirabexCutsceneAction>();
		// The action component reports completion through CustomActionFinish, which sets
		// finishFlag for Finish rows.
		if (actionFunc != null)
		{
			actionFunc.SetFinishCallback(CustomActionFinish);
		}

		// Both arrays are sized by _Max (7) and indexed by cutsceneParts. Every part starts hidden
		// and gets its own MirabexCutsceneFade.
		cutParts = new GarbezaUIParts[(int)cutsceneParts._Max];
		cutFade = new MirabexCutsceneFade[(int)cutsceneParts._Max];
        Transform transformTarget = null;
        transformTarget = GarbezaUIUtility.FindChildRecursively(goCutRoot.transform, "BgSprite");
        if (transformTarget != null)
		{
			cutParts[(int)cutsceneParts.Bg] = transformTarget.gameObject.GetComponent<GarbezaUIParts>();
			cutParts[(int)cutsceneParts.Bg].gameObject.SetActive(false);
			cutFade[(int)cutsceneParts.Bg] = transformTarget.gameObject.AddComponent<MirabexCutsceneFade>();
		}
        transformTarget = GarbezaUIUtility.FindChildRecursively(goCutRoot.transform, "Chara");
        if (transformTarget != null)
		{
			cutParts[(int)cutsceneParts.Chara] = transformTarget.gameObject.GetComponent<GarbezaUIParts>();
			cutParts[(int)cutsceneParts.Chara].gameObject.SetActive(false);
			cutFade[(int)cutsceneParts.Chara] = transformTarget.gameObject.AddComponent<MirabexCutsceneFade>();
		}
        
        transformTarget = GarbezaUIUtility.FindChildRecursively(goCutRoot.transform, "MessageSprite");
        if (transformTarget != null)
		{
			cutParts[(int)cutsceneParts.Msg] = transformTarget.gameObject.GetComponent<GarbezaUIParts>();
			cutParts[(int)cutsceneParts.Msg].gameObject.SetActive(false);
			cutFade[(int)cutsceneParts.Msg] = transformTarget.gameObject.AddComponent<MirabexCutsceneFade>();
		}

		transformTarget = GarbezaUIUtility.FindChildRecursively(goCutRoot.transform, "MessageLabel");
		if (transformTarget != null)
		{
			cutParts[(int)cutsceneParts.MessageLabel] = transformTarget.gameObject.GetComponent<GarbezaUIParts>();
			cutParts[(int)cutsceneParts.MessageLabel].gameObject.SetActive(false);
			cutFade[(int)cutsceneParts.MessageLabel] = transformTarget.gameObject.AddComponent<MirabexCutsceneFade>();
		}

		transformTarget = GarbezaUIUtility.FindChildRecursively(goCutRoot.transform, "NameLabel");
		if (transformTarget != null)
		{
			cutParts[(int)cutsceneParts.NameLabel] = transformTarget.gameObject.GetComponent<GarbezaUIParts>();
			cutParts[(int)cutsceneParts.NameLabel].gameObject.SetActive(false);
			cutFade[(int)cutsceneParts.NameLabel] = transformTarget.gameObject.AddComponent<MirabexCutsceneFade>();
		}

		transformTarget = GarbezaUIUtility.FindChildRecursively(goCutRoot.transform, "upperBG");
		if (transformTarget != null)
		{
			cutParts[(int)cutsceneParts.UpperBg] = transformTarget.gameObject.GetComponent<GarbezaUIParts>();
			cutParts[(int)cutsceneParts.UpperBg].gameObject.SetActive(false);
			cutFade[(int)cutsceneParts.UpperBg] = transformTarget.gameObject.AddComponent<MirabexCutsceneFade>();
		}

		transformTarget = GarbezaUIUtility.FindChildRecursively(goCutRoot.transform, "underBG");
		if (transformTarget != null)
		{
			cutParts[(int)cutsceneParts.UnderBg] = transformTarget.gameObject.GetComponent<GarbezaUIParts>();
			cutParts[(int)cutsceneParts.UnderBg].gameObject.SetActive(false);
			cutFade[(int)cutsceneParts.UnderBg] = transformTarget.gameObject.AddComponent<MirabexCutsceneFade>();
		}

		// Must run after the Chara slot is filled, because it assigns that sprite's atlas.
		InitCharaset();

        GameObject BGAtlasPrefab = (GameObject)Resources.Load("Story/BG/MirabexCutsceneBgAtlas");
		if (BGAtlasPrefab != null)
		{
			GameObject cloneBG = GarbezaUIUtility.AddChild(null, BGAtlasPrefab);
			bgAtlas = cloneBG.GetComponent<UIAtlas>();
			if (bgAtlas != null)
			{
				// The atlas gets its own copy of the material so that Bg rows can swap its
				// mainTexture without touching the loaded asset.
				bgMaterial = new Material(bgAtlas.spriteMaterial);
				bgAtlas.spriteMaterial = bgMaterial;
			}
		}

        GameObject STORY_SKIP_PREFAB = (GameObject)Resources.Load("Story/StorySkipButton");
        if (STORY_SKIP_PREFAB != null)
        {
            // The skip button only calls TapSkipButton, which fires PlayFinished; it does not stop
            // the event.
            goSkipRoot = GarbezaUIUtility.AddChild(goUIRoot, STORY_SKIP_PREFAB);
            var skipButton = goSkipRoot.GetComponentInChildren<GarbezaUICommonButton>();
            if (skipButton != null)
            {
                skipButton.OnTapDelegate = TapSkipButton;
                skipButton.gameObject.SetActive(true);
            }
        }
	}

	/// <summary>
	/// Drives the per-frame state machine: it completes the load handshake, reports state through
	/// OutputLog, and advances rows whose trigger does not wait for a tap.
	/// </summary>
	void Update()
	{
		// The load callback only raises startFlag, and init becomes true here a frame later, so
		// PlayEvent returns early until this has run.
		if (startFlag)
		{
			init = true;
			startFlag = false;

			if (this.CutsceneInit != null)
			{
				this.CutsceneInit();
				this.CutsceneInit = null;
			}
		}
	
        if(OutputLog != null){
			string output = string.Format( "ID = {0} , state = {1}",
											  bEventPlay ? current.playTarget + "_" + current.currentStateID : string.Empty,
												current.playState );
            OutputLog(output);
        }
        
		// An Exec row whose trigger is Finish or Bg moves on once finishFlag is set. Any other
		// trigger, such as Tap, moves to Idle, the only state in which OnTapCutsceneCollider acts.
		if (IsEventPlay && current.playState == ePlayState.Exec)
		{
			if (current.currentEvent.stateTrigger == eStateTrigger.Finish)
			{
				if (finishFlag)
				{
					NextState();
				}
			}
			else if (current.currentEvent.stateTrigger == eStateTrigger.Bg)
			{
				if (finishFlag)
				{
					NextState();
				}
			}
			else
			{
				current.playState = ePlayState.Idle;
			}
		}
	}

	/// <summary>
	/// Destroys the UI objects, the material copies made in Start and InitCharaset, and the cloned
	/// background atlas, then unloads every audio bank, including those ImportData loaded.
	/// </summary>
	void OnDestroy()
	{
		if (goCutsceneTap != null)
		{
			GarbezaUIUtility.SafeDestroy(goCutsceneTap);
		}

		if (goCutRoot != null)
		{
			GarbezaUIUtility.SafeDestroy(goCutRoot);
		}
        
        if(goSkipRoot != null){
            GarbezaUIUtility.SafeDestroy(goSkipRoot);
        }

		if (currentCharaMaterial != null)
		{
			Destroy(currentCharaMaterial);
		}

		if (bgMaterial != null)
		{
			Destroy(bgMaterial);
		}

		if (bgAtlas != null)
		{
			GarbezaUIUtility.SafeDestroy(bgAtlas.gameObject);
		}

		Toolbox.AudioManager.UnloadBankAll();
	}

	/// <summary>
	/// Clones the card atlas prefab under this object and gives it a fresh material copy;
	/// SetCharacter later swaps that copy's texture per character.
	/// </summary>
	void InitCharaset()
	{
		GameObject MIRABEX_CARD_ATLAS = (GameObject)Resources.Load("UI/Atlas/MirabexCardAtlas");
		Material MIRABEX_CARD_ATLAS_MAT = (Material)Resources.Load("UI/Atlas/MirabexCardAtlasMaterial");
		GameObject cloneChara = GarbezaUIUtility.AddChild(this.gameObject, MIRABEX_CARD_ATLAS);
		currentCharaAtlas = cloneChara.GetComponent<UIAtlas>();

		currentCharaMaterial = new Material(MIRABEX_CARD_ATLAS_MAT);
		currentCharaAtlas.spriteMaterial = currentCharaMaterial;
		cutParts[(int)cutsceneParts.Chara].Sprite.atlas = currentCharaAtlas;
	}

	/// <summary>
	/// Parses the "&lt;storyName&gt;JSon" text asset from the story bundle into StoryEventData,
	/// keyed "&lt;StoryID&gt;_&lt;index&gt;". If the bundle or asset is missing, it returns with
	/// the table left empty.
	/// </summary>
	void ImportData(string storyName)
	{
		StoryEventData.Clear();

        TextAsset script = null;
		// Expects the bundle to have been loaded by SetupCutscene's LoadBundleFromList before this
		// runs.
		var bundleHanlde = bundleMngr.GetBundleHandle(storyName);
		if (bundleHanlde != null && (bundleHanlde.AssetBundle != null))
        {
			script = bundleHanlde.AssetBundle.Load(storyName + "JSon") as TextAsset;
        }

		if (script == null)
		{
			return;
		}

        // The JSON root holds one object named after the asset, whose values are the rows.
        IDictionary jsonData = JsonReader.Deserialize(script.text) as IDictionary;
        IDictionary jsondict = jsonData[ script.name ] as IDictionary;

		int evCounter = 0;
		string eventId = "-1";
		foreach (string key in jsondict.Keys)
		{
			var jsonEvFmt = jsondict[key] as IDictionary;

			string toggleString = (string)jsonEvFmt["StoryID"];

			tStoryEvent evFmt = new tStoryEvent();
			evFmt.Reset();
			evFmt.storyId = toggleString;
			evFmt.charaID = (string)jsonEvFmt["CharaID"];
			evFmt.textID = (string)jsonEvFmt["TextID"];

			// Only Bg, Tap, Finish and End are recognised, so Wait cannot come from data. Any
			// other string leaves the End default from Reset.
			switch (((string)jsonEvFmt["StateTrigger"]))
			{
				case "Bg": evFmt.stateTrigger = eStateTrigger.Bg; break;
				case "Tap": evFmt.stateTrigger = eStateTrigger.Tap; break;
				case "Finish": evFmt.stateTrigger = eStateTrigger.Finish; break;
				case "End": evFmt.stateTrigger = eStateTrigger.End; break;
			}

			// Japanese labels map to the position enum; an unmatched label keeps Top.
			switch (((string)jsonEvFmt["Position"]))
			{
				case "上段": evFmt.charaPos = eCharaPosition.Top; break;
				case "下段": evFmt.charaPos = eCharaPosition.Bottom; break;
				case "カスタム": evFmt.charaPos = eCharaPosition.Custom; break;
			}

			// Unmatched direction labels keep None; for Top and Bottom rows, SetNextStateObject
			// later turns None into LeftIn or RightIn.
			switch (((string)jsonEvFmt["Direction"]))
			{
				case "なし": evFmt.charaDirection = eCharaDirection.None; break;
				case "左イン": evFmt.charaDirection = eCharaDirection.LeftIn; break;
				case "左アウト": evFmt.charaDirection = eCharaDirection.LeftOut; break;
				case "右イン": evFmt.charaDirection = eCharaDirection.RightIn; break;
				case "右アウト": evFmt.charaDirection = eCharaDirection.RightOut; break;
				case "カスタム": evFmt.charaDirection = eCharaDirection.Custom; break;
			}

			switch (((string)jsonEvFmt["Fade"]))
			{
				case "フェードイン": evFmt.fadeType = eFadeType.FadeIn; break;
				case "フェードアウト": evFmt.fadeType = eFadeType.FadeOut; break;
				default: evFmt.fadeType = eFadeType.None; break;
			}

			evFmt.action = (string)jsonEvFmt["Action"];
			evFmt.voice = (string)jsonEvFmt["Param"];
			// A Param with four slash-separated parts preloads the audio bank named by the first
			// part, using the second part as an integer. For "Bank/3/7/0", LoadBank("Bank", 3) is
			// called. A non-numeric second part makes int.Parse throw.
			if (evFmt.voice != string.Empty)
			{
				char[] seps = { '/' };
				string[] names = evFmt.voice.Split(seps);
				if (names.Length == 4)
				{
					int num = int.Parse(names[1]);
					Toolbox.AudioManager.LoadBank(names[0], num);
				}
			}

			// Rows of one story must be contiguous. For StoryIDs A, A, B the keys are A_0, A_1 and
			// B_0, and EventList gets A and B. If A appears again later, its counter restarts at 0
			// and Add throws on the duplicate key A_0.
			if (evFmt.storyId != eventId)
			{
				eventId = evFmt.storyId;
				evCounter = 0;
				EventList.Add(string.Format("{0}", eventId));
			}
			StoryEventData.Add(evFmt.storyId + "_" + evCounter, evFmt);
			evCounter++;
		}
	}

	/// <summary>
	/// Reads "&lt;storyName&gt;TextJSon" from the same bundle into StoryTextData. Each row's
	/// CharaID goes to chara, and its TextID field supplies the displayed text.
	/// </summary>
	void ImportTextData(string storyName)
	{
		StoryTextData.Clear();

        TextAsset script = null;

		AssetBundleHandle bundleHandle = bundleMngr.GetBundleHandle(storyName);
		if (bundleHandle != null && (bundleHandle.AssetBundle != null))
		{
			script = bundleHandle.AssetBundle.Load(storyName + "TextJSon") as TextAsset;
        }

		if (script == null)
		{
			return;
		}

		if (script == null)
		{
			return;
		}

        IDictionary jsonData = JsonReader.Deserialize(script.text) as IDictionary;
        IDictionary jsondict = jsonData[script.name] as IDictionary;

		foreach (string key in jsondict.Keys )
		{
            IDictionary jsonText = jsondict[key] as IDictionary;

			tStoryText txtFmt = new tStoryText();
			txtFmt.Reset();
			txtFmt.chara = (string)jsonText["CharaID"];
			txtFmt.text = (string)jsonText["TextID"];

			// Row keys must be unique; Dictionary.Add throws on a duplicate.
			StoryTextData.Add(key, txtFmt);
		}
	}

    /// <summary>
    /// Reads character display names from the asset "&lt;storyChara&gt;TextJson", searched in the
    /// current story's bundle (strStoryName) rather than in a bundle named storyChara.
    /// </summary>
    void ImportCharaName( string storyChara )
    {
        StoryCharaName.Clear();

        TextAsset script = null;

        AssetBundleHandle bundleHandle = bundleMngr.GetBundleHandle(strStoryName);
        if(bundleHandle != null && (bundleHandle.AssetBundle != null) ){
            script = bundleHandle.AssetBundle.Load(storyChara + "TextJson") as TextAsset;
        }

        if (script == null)
        {
            return;
        }

        if (script == null)
        {
            return;
        }

        IDictionary jsonData = JsonReader.Deserialize(script.text) as IDictionary;
        IDictionary jsondict = jsonData[script.name] as IDictionary;

        foreach (string key in jsondict.Keys)
        {
            IDictionary jsonText = jsondict[key] as IDictionary;

            string charaName = (string)jsonText["CharaName"];

            StoryCharaName.Add(key, charaName);
        }
    }

	public void DumpData()
	{
		foreach (KeyValuePair<string, tStoryEvent> kvp in StoryEventData)
		{
		}
	}

	public void DumpData(string eventID)
	{
		foreach (KeyValuePair<string, tStoryEvent> kvp in StoryEventData)
		{
			if (kvp.Key.StartsWith(eventID + "_"))
			{
			}
		}
	}

	/// <summary>
	/// Stops any playing event, then loads the story bundle asynchronously and imports all three
	/// tables in its callback. init stays false until Update sees startFlag.
	/// </summary>
	public void SetupCutscene( string strName , System.Action initFunc = null)
    {
		init = false;
		if (IsEventPlay)
		{
			StopEvent();
		}

        strStoryName = strName;

		if (bundleMngr != null)
		{
            List<string> bundleList = new List<string>();
            bundleList.Add(strName);

            bundleMngr.LoadBundleFromList(bundleList.ToArray(),()=>{

                ImportData(strName);
                ImportTextData(strName);
                ImportCharaName("StoryCharacter");

                // If any table comes back empty, startFlag is never set. init then stays false,
                // and PlayEvent refuses to start.
                if (StoryEventData.Count > 0 && StoryTextData.Count > 0 && StoryCharaName.Count > 0)
                {
				    startFlag = true;
				    if (initFunc != null)
				    {
					    CutsceneInit = initFunc;
				    }
                }

            },".bytes");
		}
	}

	/// <summary>
	/// Starts the story whose first row key is "&lt;eventID&gt;_0". It does nothing until
	/// SetupCutscene has finished, while another event plays, or for an unknown ID.
	/// </summary>
	public void PlayEvent(string eventID, bool skipEnd = false)
	{
		if (!init)
		{
			return;
		}
		if (IsEventPlay)
		{
			return;
		}
		if (!StoryEventData.ContainsKey(eventID + "_0"))
		{
			return;
		}

        // When true, an End row fires PlayFinished without calling StopEvent, so the scene stays
        // shown and IsEventPlay stays true.
        bSkipEnd = skipEnd;

		// Assumes every cutParts slot was found in Start; a null slot would throw here.
		foreach (GarbezaUIParts parts in cutParts)
		{
			parts.gameObject.SetActive(false);
		}

		if (bundleMngr != null)
		{
			strCharaList.Clear();

			// Collects each distinct non-empty charaID among this story's rows; these include
			// background names from Bg rows. Each is a bundle to load before play starts, and
			// EventEnd removes them again.
			foreach (KeyValuePair<string, tStoryEvent> kvp in StoryEventData)
			{
				if (!kvp.Key.StartsWith(eventID + "_"))
				{
					continue;
				}

				if (kvp.Value.charaID == string.Empty)
				{
					continue;
				}

				if (strCharaList.Contains(kvp.Value.charaID))
				{
					continue;
				}
				strCharaList.Add(kvp.Value.charaID);
			}

			// Playback begins only in the load callback, so bEventPlay and the tap collider switch
			// on after the character bundles are available.
			bundleMngr.LoadBundleFromList(strCharaList.ToArray(), ()=>{
				bEventPlay = true;
				goCutsceneTap.SetActive(true);
				NextState(eventID);

                if (PlayStart != null){
                    PlayStart();
                }
			},".bytes");
		}
	}

	/// <summary>
	/// Clears progress, disables taps and fades every part out over 0.2 seconds. Only the Bg fade
	/// carries EventEnd, so cleanup runs once, when the background finishes fading.
	/// </summary>
	public void StopEvent()
	{
		current.Reset();
		bEventPlay = false;
		if (goCutsceneTap != null)
		{
			goCutsceneTap.SetActive(false);
		}

		//BG
		cutFade[(int)cutsceneParts.Bg].Fade(false, 0.2f, EventEnd);
		cutFade[(int)cutsceneParts.Chara].Fade(false, 0.2f);
		cutFade[(int)cutsceneParts.Msg].Fade(false, 0.2f);
		cutFade[(int)cutsceneParts.MessageLabel].Fade(false, 0.2f);
		cutFade[(int)cutsceneParts.NameLabel].Fade(false, 0.2f);
		cutFade[(int)cutsceneParts.UpperBg].Fade(false, 0.2f);
		cutFade[(int)cutsceneParts.UnderBg].Fade(false, 0.2f);
	}

	/// <summary>
	/// Hides all parts after the fade-out, fires PlayFinished once and releases the character
	/// bundles listed by PlayEvent.
	/// </summary>
	private void EventEnd()
	{
		foreach (GarbezaUIParts parts in cutParts)
		{
			parts.gameObject.SetActive(false);
		}

        if (PlayFinished != null)
        {
            PlayFinished();
            PlayFinished = null;
        }

        if (bundleMngr != null)
        {
            bundleMngr.RemoveBundleFromList(strCharaList.ToArray());
        }
	}

	/// <summary>
	/// The first tap while text is scrolling finishes the scroll. A later tap advances the row only
	/// when its trigger is Tap. Taps are ignored unless the row is Idle.
	/// </summary>
	void OnTapCutsceneCollider()
	{
		if (IsEventPlay)
		{
			if (current.playState != ePlayState.Idle)
			{
				return;
			}

			// スクロールを飛ばす
			bool bCanSkipState = false;
			if (cutParts[(int)cutsceneParts.MessageLabel].Label.IsScrollPlay())
			{
				cutParts[(int)cutsceneParts.MessageLabel].Label.StopScroll();
				bCanSkipState = true;
			}
			if (bCanSkipState)
			{
				return;
			}

			if (current.currentEvent.stateTrigger == eStateTrigger.Tap)
			{
				NextState();
			}
		}
	}

	/// <summary>
	/// With an event ID it starts at row 0 and plays the opening animation of the background and
	/// upper and lower bars. Without one it advances to the next row. Either way it applies the row
	/// if its key exists.
	/// </summary>
	void NextState(string eventID = "")
	{
		if (eventID.Length > 0)
		{
			current.currentEvent = StoryEventData[eventID + "_0"];
			current.playTarget = eventID;
			current.currentStateID = 0;
			cutParts[(int)cutsceneParts.Bg].gameObject.SetActive(true);
			cutParts[(int)cutsceneParts.UpperBg].gameObject.SetActive(true);
			cutParts[(int)cutsceneParts.UnderBg].gameObject.SetActive(true);
			cutFade[(int)cutsceneParts.Bg].Fade(true);

			cutFade[(int)cutsceneParts.UpperBg].Fade(true);
			cutFade[(int)cutsceneParts.UnderBg].Fade(true);

			// Each bar is placed half its sprite height beyond its current position and slides
			// back over 0.5 seconds. For a height of 100, the upper bar starts 50 units higher,
			// and the lower bar starts 50 units lower.
			Vector3 targetPos = cutFade[(int)cutsceneParts.UpperBg].transform.localPosition;
			Vector3 orgPos = cutFade[(int)cutsceneParts.UpperBg].transform.localPosition;
			targetPos.y = cutParts[(int)cutsceneParts.UpperBg].Sprite.height / 2;
			cutFade[(int)cutsceneParts.UpperBg].Slide(0.5f, targetPos, orgPos);

			targetPos = cutFade[(int)cutsceneParts.UnderBg].transform.localPosition;
			orgPos = cutFade[(int)cutsceneParts.UnderBg].transform.localPosition;
			targetPos.y = cutParts[(int)cutsceneParts.UnderBg].Sprite.height / 2 * -1;
			cutFade[(int)cutsceneParts.UnderBg].Slide(0.5f, targetPos, orgPos);
		}
		else
		{
			// Advancing past the last row finds no key and returns. The previous row stays
			// current, and playState keeps its current value.
			++current.currentStateID;
		}

		string lookupID = current.playTarget + "_" + current.currentStateID;
		if (!StoryEventData.ContainsKey(lookupID))
		{
			return;
		}

		// Resetting to Init and clearing finishFlag stops Update from advancing again until
		// SetNextStateObject has applied this row.
		current.currentEvent = StoryEventData[lookupID];
		current.playState = ePlayState.Init;
		finishFlag = false;
    
		SetNextStateObject();
	}

	/// <summary>
	/// Applies the current row: it ends playback, swaps the background, or shows the character,
	/// fade, slide, message, custom action and voice. It then sets Exec so that Update can handle
	/// the row's trigger.
	/// </summary>
	void SetNextStateObject()
	{
		if (!IsEventPlay)
		{
			return;
		}

		// An End row returns before playState is set to Exec.
		if (current.currentEvent.stateTrigger == eStateTrigger.End)
		{
            if (!bSkipEnd)
            {
                StopEvent();
            }
            else
            {
                if (PlayFinished != null)
                {
                    PlayFinished();
                    PlayFinished = null;
                }
            }
			return;
		}

		// A Bg row loads the texture named by charaID from the bundle of the same name into the
		// background material, then moves straight on. Consecutive Bg rows therefore chain within
		// one call. With no bundle handle, the row stays in Init.
		if (current.currentEvent.stateTrigger == eStateTrigger.Bg)
		{
			if (bundleMngr != null)
			{
				var bundleHanlde = bundleMngr.GetBundleHandle(current.currentEvent.charaID);
                if (bundleHanlde != null)
                {
                    AssetBundle bundle = bundleHanlde.AssetBundle;
                    bgMaterial.mainTexture = bundle.Load(current.currentEvent.charaID) as Texture2D;

                    if (cutParts[(int)cutsceneParts.Bg].UseSpecialRenderQueue)
                    {
                        bgMaterial.renderQueue = cutParts[(int)cutsceneParts.Bg].targetRenderQ + cutParts[(int)cutsceneParts.Bg].SpecialRenderQueue;
                    }

                    cutParts[(int)cutsceneParts.Bg].Sprite.atlas = bgAtlas;

                    NextState();
                }
			}

			return;
		}

		// Top rows without a direction slide in from the left, and Bottom rows without a direction
		// slide in from the right. Custom rows do not call SetCharacter, so they show no new
		// character sprite.
		if (current.currentEvent.charaID.Length > 0)
		{
			if (current.currentEvent.charaPos == eCharaPosition.Top)
			{
				SetCharacter();
				if (current.currentEvent.charaDirection == eCharaDirection.None)
				{
					current.currentEvent.charaDirection = eCharaDirection.LeftIn;
				}
			}
      else if (current.currentEvent.charaPos == eCharaPosition.Bottom)
			{
				SetCharacter();
				if (current.currentEvent.charaDirection == eCharaDirection.None)
				{
					current.currentEvent.charaDirection = eCharaDirection.RightIn;
				}
			}
		}

		SetCharaFade();
		SetCharaSlide();

		// When a row has text, SetMessageText may run twice for the row, here and again from
		// CharaSlideFinish when the direction is None.
		if (current.currentEvent.textID.Length > 0)
		{
			SetMessageText();
		}

		//自作Actionを利用してカスタムな動きをさせたいときはつかってね
		if (current.currentEvent.action.Length > 0)
		{
			// The action string names a method on MirabexCutsceneAction. It is invoked with a null
			// target, so only static methods work. An unknown name is ignored.
			var info = typeof(MirabexCutsceneAction);
			var method = info.GetMethod(current.currentEvent.action);
			var args = new object[] { current.currentEvent.action, goCutRoot };
			if (method != null)
			{
				// Clears finishFlag just before invoking the action, so only CustomActionFinish
				// called afterwards lets a Finish row advance.
				if (current.currentEvent.stateTrigger == eStateTrigger.Finish)
				{
					finishFlag = false;
				}
				method.Invoke(null, args);
			}
		}


		// A voice is played only for a four-part Param. For "Bank/3/7/0", the item name comes from
		// GetAudioItemName("Bank", 3, 7) and plays with index 0.
		if (current.currentEvent.voice.Length > 0)
		{
			char[] seps = { '/' };
			string[] names = current.currentEvent.voice.Split(seps);
			if (names.Length == 4)
			{
				string fileName = Toolbox.AudioManager.GetAudioItemName(names[0], int.Parse(names[1]), int.Parse(names[2]));
				Toolbox.AudioManager.PlayVoiceWithIndex(fileName, int.Parse(names[3]));
			}
		}
		current.playState = ePlayState.Exec;
	}

	/// <summary>
	/// Registered with MirabexCutsceneAction in Start; the action name is ignored.
	/// </summary>
	void CustomActionFinish(string actionName)
	{
		finishFlag = true;
	}

	void MsgTraceFinish()
	{
		finishFlag = true;
	}

	void CharaTraceFinish()
	{
		//目的地に到着したがイベント進行に関係ないアニメーションを想定して空にしておく
	}

	/// <summary>
	/// Called directly only from SetCharaSlide when no slide runs. It shows the text, or sets
	/// finishFlag when there is no text, so a Finish row without text advances on the next Update.
	/// </summary>
	void CharaSlideFinish()
	{
		if (current.currentEvent.textID.Length > 0)
		{
			SetMessageText();
		}
		else
		{
			MsgTraceFinish();
		}
	}

	/// <summary>
	/// Unloads the previous character texture, then loads the texture named by charaID from its
	/// bundle into the shared character material and shows the sprite at full opacity.
	/// </summary>
	void SetCharacter()
	{
		//キャラのリソースの差し替え
		if (current.currentEvent.charaID.Length > 0)
		{
			if (currentCharaTexture != null)
			{
				Resources.UnloadAsset(currentCharaTexture);
			}

			//アセットバンドルを使う
			if (bundleMngr != null)
			{
				var bundleHanlde = bundleMngr.GetBundleHandle(current.currentEvent.charaID);
                if (bundleHanlde != null )
                {
                    AssetBundle bundle = bundleHanlde.AssetBundle;
                    currentCharaTexture = bundle.Load(current.currentEvent.charaID) as Texture2D;
                }
			}

			// If the texture fails to load, the sprite keeps whatever texture the material already
			// had.
			if (currentCharaTexture != null && currentCharaMaterial != null)
			{
				if (cutParts[(int)cutsceneParts.Chara].UseSpecialRenderQueue)
				{
					currentCharaMaterial.renderQueue = cutParts[(int)cutsceneParts.Chara].targetRenderQ + cutParts[(int)cutsceneParts.Chara].SpecialRenderQueue;
				}

				currentCharaMaterial.mainTexture = currentCharaTexture;
				currentCharaAtlas.spriteMaterial = currentCharaMaterial;
				cutParts[(int)cutsceneParts.Chara].Sprite.atlas = currentCharaAtlas;
			}
		}

		cutParts[(int)cutsceneParts.Chara].gameObject.SetActive(true);
		cutParts[(int)cutsceneParts.Chara].Sprite.alpha = 1.0f;

		// Resets the fade component after the sprite is forced visible, so the fade or slide that
		// follows starts from this state.
		cutFade[(int)cutsceneParts.Chara].Reset();
	}

	/// <summary>
	/// Returns the row's text with the player tag replaced, or an empty string for an unknown ID.
	/// </summary>
	string GetStoryText(string id)
	{
		//テキストデータから拾ってくる
		string text = string.Empty;
		if (!StoryTextData.ContainsKey(id))
		{
			return text;
		}

		text = ReplacePlayerName( StoryTextData[id].text );

		return text;
	}

	/// <summary>
	/// Replaces every "%PLAYER%" with the user's name. For example, "Hi %PLAYER%!" becomes "Hi "
	/// followed by the name and "!". A null or empty input gives an empty string.
	/// </summary>
	string ReplacePlayerName(string strTarget)
	{
		// 特殊対策 : 'strTarget'が 'Null'だった場合には 空文字を返す
		if (strTarget == null || strTarget.Length <= 0)
		{
			return string.Empty;
		}

		//プレイヤー名を差し替える
		return strTarget.Replace(playerTag, Mirabex.Data.UserStatus.UserName);
	}

	/// <summary>
	/// Shows the message box with scrolling text and the speaker's name. The fade-in plays only
	/// when the box was hidden before, so rows that follow reuse the open box.
	/// </summary>
	void SetMessageText()
	{
		if (current.currentEvent.textID.Length == 0)
		{
			return;
		}

		if (!StoryTextData.ContainsKey(current.currentEvent.textID))
		{
			return;
		}

		bool bPreActive = false;
		string emText = string.Empty;

		bPreActive = cutParts[(int)cutsceneParts.Msg].gameObject.activeSelf;
		cutParts[(int)cutsceneParts.Msg].gameObject.SetActive(true);
		cutParts[(int)cutsceneParts.MessageLabel].gameObject.SetActive(true);
		cutParts[(int)cutsceneParts.NameLabel].gameObject.SetActive(true);
		cutParts[(int)cutsceneParts.MessageLabel].Label.useScrollDisp = true;
		cutParts[(int)cutsceneParts.MessageLabel].Label.useArrow = true;
		cutParts[(int)cutsceneParts.MessageLabel].Label.PlayScroll();
		cutParts[(int)cutsceneParts.MessageLabel].Label.Text = GetStoryText(current.currentEvent.textID);
        // When the character ID has no name entry, TryGetValue leaves emText null, and
        // ReplacePlayerName turns that into an empty name label.
        StoryCharaName.TryGetValue(StoryTextData[current.currentEvent.textID].chara, out emText);
		cutParts[(int)cutsceneParts.NameLabel].Label.Text = ReplacePlayerName(emText);
		cutParts[(int)cutsceneParts.NameLabel].Label.UpdateParam (true);

		if (!bPreActive)
		{
			//メッセージフェードイン
			cutFade[(int)cutsceneParts.Msg].Fade(true);
			cutFade[(int)cutsceneParts.MessageLabel].Fade(true);
			cutFade[(int)cutsceneParts.NameLabel].Fade(true);
		}
	}

	/// <summary>
	/// With no fade, the character is set fully opaque; otherwise it fades in or out according to
	/// the row.
	/// </summary>
	void SetCharaFade()
	{
		if (current.currentEvent.fadeType == eFadeType.None)
		{
			cutParts[(int)cutsceneParts.Chara].Sprite.alpha = 1.0f;
			return;
		}

		cutFade[(int)cutsceneParts.Chara].Fade(current.currentEvent.fadeType == eFadeType.FadeIn);
	}

	/// <summary>
	/// Slides the character horizontally over 0.5 seconds between the centre and a point just past
	/// the screen edge. A direction of None skips the slide and calls CharaSlideFinish at once.
	/// </summary>
	void SetCharaSlide()
	{
		if (current.currentEvent.charaDirection == eCharaDirection.None)
		{
			CharaSlideFinish();
			return;
		}


		Vector3 startPos = cutFade[(int)cutsceneParts.Chara].transform.localPosition;
		Vector3 endPos = cutFade[(int)cutsceneParts.Chara].transform.localPosition;
		switch (current.currentEvent.charaDirection)
		{
			case eCharaDirection.LeftIn:
				// The off-screen point is half the base width plus 256. For a base width of 640,
				// LeftIn starts at x = -576, and RightOut ends at x = 576.
				startPos.x = (GarbezaUIResolution.baseSize.x / 2 + 256) * -1;
				endPos.x = 0;
				break;
			case eCharaDirection.LeftOut:
				startPos.x = 0;
				endPos.x = (GarbezaUIResolution.baseSize.x/2 + 256) * -1;
				break;
			case eCharaDirection.RightIn:
				startPos.x = GarbezaUIResolution.baseSize.x / 2 + 256;
				endPos.x = 0;
				break;
			case eCharaDirection.RightOut:
				startPos.x = 0;
				endPos.x = GarbezaUIResolution.baseSize.x / 2 + 256;
				break;
		}

		// Custom, and any direction not listed, leaves both points at the current position, so the
		// call moves nothing.
		cutFade[(int)cutsceneParts.Chara].Slide(0.5f, startPos, endPos);
	}

    bool bSkipEnd = false;

    /// <summary>
    /// Fires PlayFinished once and clears it; playback and visuals are left as they are.
    /// </summary>
    void TapSkipButton(GameObject skipButtonObj)
    {
        if (PlayFinished != null)
        {
            PlayFinished.Invoke();
            PlayFinished = null;
        }
    }

}
