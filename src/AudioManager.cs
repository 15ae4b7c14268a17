/*
 * Central audio component that survives scene loads and wraps AudioController. It keeps SE, voice
 * and music volumes in step with PlayerPreference, plays sounds through a single tracked voice
 * channel, and loads or unloads sound banks and background music from asset bundles. Music changes
 * are queued rather than run at once: PlayMusic and StopMusic store a coroutine in enumerator, and
 * the loop in Start runs it only while doing is false, so each music routine must clear doing on
 * every exit. Banks sit in numbered slots, so a bank already in a slot is not loaded twice and
 * UnloadBankAll can release them all.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour 
{
    // オーディオリソースはなるべくAudioControllerで管理する事
    // 比較的賑やかはなものはprimeVoiceを使わないようにする
    private const float DefaultFadeOutTimeBgm = 1f;
    private const float DefaultFadeOutTimeSe = 0.1f;

    public const int NumOfSlot = 10;
    private const string MusicCategory = "0.Music";

    /// <summary>
    /// Asset bundle of the current background music; it is non-null while a track is loaded, and
    /// PlayMusicRoutine unloads it before loading the next one.
    /// </summary>
    private AssetBundleHandle handle;
    /// <summary>
    /// Master on/off switch; when false, play calls return null, bank loads finish at once and
    /// UpdateVolumes sets the global volume to 0.
    /// </summary>
    private bool enableAudio;
    /// <summary>
    /// Id of the music that should be playing, kept even while audio is disabled so Recovery can
    /// start it again; any music stop sets it to null.
    /// </summary>
    public string currentMusic;
    /// <summary>
    /// Busy flag for the music queue: true while a music routine runs, and set in Awake so nothing
    /// runs before Start finishes initialising.
    /// </summary>
    public bool doing;
    /// <summary>
    /// Pending music request; a newer PlayMusic or StopMusic call replaces one that the Start loop
    /// has not yet picked up.
    /// </summary>
    public IEnumerator enumerator;
    /// <summary>
    /// Bank handles indexed by slot id, padded with nulls up to the highest slot used.
    /// </summary>
    private List<AssetBundleHandle> slot;
    /// <summary>
    /// Next slot id handed out by LoadBank; it only grows until UnloadBankAll resets it to 0.
    /// </summary>
    private int currentSlot;
    /// <summary>
    /// The one voice allowed to play at a time; Update clears it once the voice finishes, which
    /// lets a non-priority voice play again.
    /// </summary>
    public AudioObject voiceAudioObject;
    /// <summary>
    /// True once AudioController.Play returned an object for the current music; Recovery restarts
    /// music only when this is false.
    /// </summary>
    bool activeMusicAudioObject;
    public float volumeSe = 1.0f;
    public float volumeVoice = 1.0f;
    public float volumeMusic = 1.0f;
    /// <summary>
    /// Multiplier passed to AudioController.SetGlobalVolume, ramped from 0 to 1 by
    /// UpdateGlobalVolume.
    /// </summary>
    float globalVolume = 1.0f;
    /// <summary>
    /// Set by the first PlayRaidWarning call and never cleared in this class, so the warning plays
    /// at most once per instance.
    /// </summary>
    bool raidWarningPlayed;

    /// <summary>
    /// Largest number of simultaneously playing objects seen by MirabexSoundDump.
    /// </summary>
    int playPeakCounter;

    /// <summary>
    /// Last result of CalcAudioMemory, labels mapped to byte counts, formatted by
    /// AudioMemoryToString.
    /// </summary>
    private Dictionary<string, int> audioMemory;

    [SerializeField]
    public GUISkin skin;
    Rect rectGui;
    bool dispVolumeEditor;

    public void Disable()
    {
        enableAudio = false;
    }

    void Awake()
    {
        doing = true;
        DontDestroyOnLoad(gameObject);
        playPeakCounter = 0;
        slot = new List<AssetBundleHandle>();
    }

    /// <summary>
    /// Waits a frame if the boot system is not ready, loads the enabled state and volumes from
    /// PlayerPreference, registers itself in Toolbox and on the sound debug page, then loops
    /// forever as the music queue. Each frame it waits while a routine is busy, nothing is queued
    /// or AudioController.Instance is null; otherwise it marks itself busy and clears enumerator
    /// before starting the taken routine, so a request made during the run is kept for the next
    /// pass.
    /// </summary>
    IEnumerator Start()
    {
        if (Toolbox.BootSystem == null)
        {
            yield return 0;
        }
        // Clearing doing here opens the music queue that Awake kept closed.
        doing = false;
        enableAudio = PlayerPreference.EnableAudio && IsAudioSupported(); 
        volumeSe = PlayerPreference.VolumeSe;
        volumeVoice = PlayerPreference.VolumeVoice;
        volumeMusic = PlayerPreference.VolumeMusic;
        UpdateVolumes();
        Toolbox.AudioManager = this;
        GarbezaUIDebug.Instance.SetDebugLogFunc
        (
            GarbezaUIDebugItem.PageType.Sound, 
            MirabexSoundDump
        );

        while (true)
        {
            if (doing == true || enumerator == null || AudioController.Instance == null)
            {
                yield return 0;
            }
            else
            {
                doing = true;
                IEnumerator temp = enumerator;
                enumerator = null;
                yield return StartCoroutine(temp);
            }
        }
    }

    /// <summary>
    /// This per-frame check is what frees the voice channel; without it a finished voice would keep
    /// causing non-priority voices to be dropped.
    /// </summary>
    void Update()
    {
        if (voiceAudioObject != null && voiceAudioObject.IsPlaying() == false)
        {
            voiceAudioObject = null;
        }
    }
    
    public bool IsAudioSupported()
    {
        return QualityManager.EnableAudio();
    }

    public bool EnableAudio
    {
        get { return enableAudio; }
    }

    public void SetEnableAudio(bool flag)
    {
        // On hardware where QualityManager reports no audio support the call is ignored, including
        // the saved preference.
        if (IsAudioSupported() == false)
        {
            return;
        }
        enableAudio = flag;
        PlayerPreference.EnableAudio = flag;
        UpdateVolumes();
        if (enableAudio == true)
        {
            Recovery();
        }
        else
        {
            // StopAll clears currentMusic, so it is saved and put back; Recovery can then restart
            // that track when audio is turned on again.
            string music = currentMusic;
            StopAll(0f);
            currentMusic = music;
        }
    }

    /// <summary>
    /// Categories and the preference are written only when the value changes, so repeating the same
    /// volume does nothing.
    /// </summary>
    public void SetVolumeSe(float volume)
    {
        if (volumeSe != volume)
        {
            volumeSe = volume;
            UpdateVolumes();
            PlayerPreference.VolumeSe = volumeSe;
        }
    }

    public float GetVolumeVoice()
    {
        return volumeVoice;
    }

    public void SetVolumeVoice(float volume)
    {
        if (volumeVoice != volume)
        {
            volumeVoice = volume;
            UpdateVolumes();
            PlayerPreference.VolumeVoice = volumeVoice;
        }
    }

    public float GetVolumeSe()
    {
        return volumeSe;
    }

    public void SetVolumeMusic(float volume, bool isEffectFade = false)
    {
        if (volumeMusic != volume)
        {
            float diff = volumeMusic;
            volumeMusic = volume;
            UpdateVolumes();
            // With isEffectFade true the new volume is applied to the categories but not saved to
            // PlayerPreference.
            if (!isEffectFade)
            {
                PlayerPreference.VolumeMusic = volumeMusic;
            }

			// diff holds the previous volume; rising from 0 or below, e.g. 0 to 0.5, calls
			// Recovery to restart the current track if no music object is active.
			if ( diff <= 0.0f )
			{
				Recovery();
			}
        }
    }

    public float GetVolumeMusic()
    {
        return volumeMusic;
    }

    public void SetVolumeDefault()
    {
        SetVolumeMusic(1.0f);
        SetVolumeSe(1.0f);
        SetVolumeVoice(1.0f);
    }

    void SetVolumesZero()
    {
        foreach (AudioCategory category in AudioController.Instance.AudioCategories)
        {
            category.Volume = 0.0f;
        }
    }

    /// <summary>
    /// Chooses each category's volume by name suffix: "0.Music" gets volumeMusic,
    /// "BattleCommon.Voice" gets volumeVoice, and "BattleCommon.Se" or any other name gets
    /// volumeSe. It reads AudioController.Instance directly, so that instance must exist.
    /// </summary>
    void UpdateVolumes()
    {
        foreach(AudioCategory category in AudioController.Instance.AudioCategories)
        {
            if(category.Name.EndsWith(".Music"))
            {
                category.Volume = volumeMusic;
            }
            else if(category.Name.EndsWith(".Voice"))
            {
                category.Volume = volumeVoice;                
            }
            else
            {
                category.Volume = volumeSe;                
            }
        }
        AudioController.SetGlobalVolume(enableAudio ? globalVolume : 0.0f);
    }

    /// <summary>
    /// Drops the global volume to 0 and starts a ramp back up; while audio is disabled it does
    /// nothing, leaving the 0 set by UpdateVolumes.
    /// </summary>
    public void ResetGlobalVolume()
    {
        if(!enableAudio) return;
        globalVolume = 0;
        AudioController.SetGlobalVolume(globalVolume);
        StartCoroutine(UpdateGlobalVolume());
    }

    public IEnumerator UpdateGlobalVolume()
    {
        if(!enableAudio) yield break;
        while(globalVolume < 1)
        {
            // Adds half the frame time, so the ramp from 0 to 1 lasts about 2 seconds; at 60 fps
            // each frame adds about 0.0083.
            globalVolume += Time.deltaTime*0.5f;
            if(globalVolume > 1) globalVolume = 1;
            AudioController.SetGlobalVolume(globalVolume);
            yield return 0;
        }
        globalVolume = 1;
        AudioController.SetGlobalVolume(globalVolume);
        yield break;
    }

    /// <summary>
    /// primeVoice is true, so an id in a voice category interrupts any voice already playing.
    /// </summary>
    public AudioObject Play(string id)
    {
        return PlayAudio(id, true, false);
    }

    public AudioObject Play(string id, float volume, float delay)
    {
        return PlayAudio(id, true, false, volume, delay);
    }

    /// <summary>
    /// Stopping earlier instances first, with a 0.1 s fade, keeps this id from stacking on itself.
    /// </summary>
    public AudioObject PlaySingle(string id)
    {
        Stop(id, DefaultFadeOutTimeSe);
        return PlayAudio(id, true, false);
    }

    public AudioObject PlayRaidWarning()
    {
        if (raidWarningPlayed)
        {
            return null;
        }
        raidWarningPlayed = true;
        return PlayVoice("Warning01", true);
    }

    public AudioObject PlayAudio(string id, bool primeVoice, bool isVoice)
	{
        return PlayAudio(id, primeVoice, isVoice, 1f, 0f);
	}

    /// <summary>
    /// Returns null when id is null, audio is off, the id has no AudioItem, or one of the rules
    /// below drops the sound; otherwise it returns the object from AudioController.Play.
    /// </summary>
    public AudioObject PlayAudio(string id, bool primeVoice, bool isVoice, float volume, float delay)
    {
        if (id == null) return null;

        if (enableAudio == false)
        {
            return null;
        }

        AudioItem item = AudioController.GetAudioItem(id);
        if (item == null)
        {
            return null;
        }

        // InfoClose is skipped while TapOK_l or TapCancel is still playing, so the close sound is
        // not layered on a confirm or cancel tap.
        if (id == "InfoClose")
        {
            foreach (var p in AudioController.GetPlayingAudioObjects(false))
            {
                if (p.audioID == "TapOK_l" 
                    || p.audioID == "TapCancel")
                {
                    return null;
                }
            }
        }

        // Sounds in a .Voice category, or forced with isVoice, share the single voiceAudioObject
        // channel; primeVoice decides whether the new voice replaces the current one or is
        // dropped.
        if (item.category.Name.Contains(".Voice") || isVoice)
        {
            // "音声" 再生中の場合
            if (voiceAudioObject != null)
            {
                if (primeVoice == true)
                {
                    // "音声" を優先する場合は停止
                    voiceAudioObject.Stop(DefaultFadeOutTimeSe);
                }
                else
                {
                    // "音声" を優先しない場合はここで破棄
                    return null;
                }
            }

            voiceAudioObject = AudioController.Play(id, volume, delay, 0f);
            return voiceAudioObject;
        }

        return AudioController.Play(id, volume, delay, 0f);
	}

    /// <summary>
    /// Builds item ids from a two-letter type: BT with 3 and 7 gives BattleCh03_V_07, while BC, BS
    /// and CO ignore both numbers. Any other type returns null.
    /// </summary>
    public string GetAudioItemName(string voiceType, int charNumber, int voiceNumber)
    {
        string itemName = null;

        switch( voiceType )
        {
        case "BT":
            itemName = "BattleCh" + string.Format("{0:d2}_V_{1:d2}", charNumber, voiceNumber);
            break;
        case "BC":
            itemName = "BattleCommon";
            break;
        case "BS":
            itemName = "BattleCommon_S";
            break;
        case "CO":
             itemName = "Common";
            break;
        }

        return itemName;
    }

    /// <summary>
    /// A negative index leaves sub-item selection to AudioController; otherwise the given sub-item
    /// plays one unit in front of the current listener and bypasses the voiceAudioObject channel.
    /// With no current listener it returns null.
    /// </summary>
    public AudioObject PlayVoiceWithIndex(string id, int index = -1)
    {
        if (id == null) return null;

        if (enableAudio == false)
        {
            return null;
        }

        AudioItem item = AudioController.GetAudioItem(id);
        if (item == null)
        {
            return null;
        }

        if(index < 0)
        {
            return AudioController.Play(id);
        }

        AudioSubItem sub = item.subItems[index];

        AudioListener listener = AudioController.GetCurrentAudioListener();
        if(listener == null)
        {
            return null;
        }

        float volume = 1;
        float delay = 0;
        float timeOut = 0;
        bool faded = false;

        AudioObject obj =
            AudioController.Instance.PlayAudioSubItem(sub, volume, listener.transform.position + listener.transform.forward, null, delay, timeOut, faded, null);

        return obj;
    }
                
    /// <summary>
    /// Passes isVoice true, so the sound always uses the voice channel, whatever its category.
    /// </summary>
    public AudioObject PlayVoice(string id, bool primeVoice)
    {
        if (primeVoice == true)
        {
            StopVoicePlayers(DefaultFadeOutTimeSe);
        }
        return PlayAudio(id, primeVoice, true);
    }

    public void PlayVoiceContinue(string id)
    {
    }
    
    public void Stop(string id)
    {
        Stop(id, AudioManager.DefaultFadeOutTimeSe);
    }
    
    public void Stop(string id, float fadeOut)
    {
        AudioController.Stop(id, fadeOut);
    }
    
    /// <summary>
    /// Matches categories ending in .Music, .Voice and .Se, and also resets the music state through
    /// StopCategory("Music").
    /// </summary>
    public void StopAll(float fadeOut)
    {
        StopCategory("Music", fadeOut);
        StopCategory("Voice", fadeOut);
        StopCategory("Se", fadeOut);
    }

    /// <summary>
    /// Music stops with a 1 s fade by default, everything else with 0.1 s.
    /// </summary>
    public void StopCategory(string categoryId)
    {
        StopCategory(categoryId, (categoryId == "Music") ? DefaultFadeOutTimeBgm : DefaultFadeOutTimeSe);
    }
    
    public void StopCategory(string categoryId, float fadeOut)
    {
        // Suffix match, so "Voice" stops every bank's "<bank>.Voice" category at once.
        string categoryName = "." + categoryId;
        AudioObject[] array = AudioController.GetPlayingAudioObjects(false);
        foreach (AudioObject p in array)
        {
            if (p.category.Name.EndsWith(categoryName))
            {
                p.Stop(fadeOut);
            }
        }
        
        // Stopping music forgets the current track, so Recovery will not restart it.
        if (categoryId == "Music")
        {
            currentMusic = null;
            activeMusicAudioObject = false;
        }
    }

    void StopVoicePlayers(float fadeOut)
    {
    }

    public void PlayMusic(string id)
    {
        PlayMusic(id, 1);
    }

    /// <summary>
    /// BgmStop is a reserved id that stops music instead. Any other id is queued, and delay becomes
    /// the fade-out for the track being replaced (1 s through the one-argument overload).
    /// </summary>
    public void PlayMusic(string id, float delay)
    {
        if (id == null) return;

        if (id == "BgmStop")
        {
            StopMusic(); 
            return;
        }

        enumerator = PlayMusicRoutine(id, delay);
    }

    /// <summary>
    /// With no current track, PlayMusic receives null and returns at once.
    /// </summary>
    public void Recovery()
    {
        if(! activeMusicAudioObject)
		{
			PlayMusic(currentMusic);
		}
    }

    public void StopMusic()
    {
        StopMusic(1);
    }

    /// <summary>
    /// Queued the same way as PlayMusic, so it replaces a music request that has not started yet.
    /// </summary>
    public void StopMusic(float fadeOut)
    {
        enumerator = StopMusicRoutine(fadeOut);
    }

    /// <summary>
    /// Prefix match on category names, so a bank name matches the .Se and .Voice categories Load
    /// creates for it.
    /// </summary>
    bool IsCategoryLoaded(string bundleName)
    {
        AudioCategory[] categoryArray = AudioController.Instance.AudioCategories;
        foreach (AudioCategory category in categoryArray)
        {
            if (category.Name.StartsWith(bundleName))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Copies the Se and Voice categories of every AudioController prefab in the bundle into
    /// categories named after the bank: name BattleCh03 yields BattleCh03.Se and BattleCh03.Voice,
    /// reused if they already exist. Volumes are reapplied afterwards so the new categories follow
    /// the current settings.
    /// </summary>
    public void Load(string name, AssetBundle assetBundle)
    {
        UnityEngine.Object[] assetArray = assetBundle.LoadAll();
        int count = 0;
        foreach (UnityEngine.Object asset in assetArray)
        {
            if (asset is GameObject == false) continue;

            GameObject gameObject = asset as GameObject;
            AudioController audioController = gameObject.GetComponent<AudioController>();
            if (audioController == null) continue;

            foreach (AudioCategory sourceCategory in audioController.AudioCategories)
            {
                if (sourceCategory.Name != "Se" && sourceCategory.Name != "Voice") continue; // only "Se" and "Voice"
            
                string name_t = name + "." + sourceCategory.Name;
                AudioCategory destinationCategory = AudioController.GetCategory(name_t) ?? AudioController.NewCategory(name_t);
                
                foreach (AudioItem item in sourceCategory.AudioItems)
                {
                    // Items are kept across scene loads, and the same item can be started at most
                    // once per 1/60 s (about 16.7 ms).
                    item.DestroyOnLoad = false;
                    item.MinTimeBetweenPlayCalls = 1 / 60f;
                    AudioController.AddToCategory(destinationCategory, item);
                    ++count;
                }
            }
        }

        UpdateVolumes();
        UpdateAudioMemory();
    }

    /// <summary>
    /// Removes every category whose name starts with name, which covers both categories Load made
    /// for that bank; a shorter name would also remove other banks that share the prefix.
    /// </summary>
    public void Unload(string name)
    {
        AudioCategory[] categoryArray = AudioController.Instance.AudioCategories;
        foreach (AudioCategory category in categoryArray)
        {
            if (category.Name.StartsWith(name))
            {
                AudioController.RemoveCategory(category.Name);
            }
        }
        UpdateAudioMemory();
    }

    /// <summary>
    /// Hands out the next slot id and starts loading; callers poll the returned request's isDone.
    /// </summary>
    public LoadBankRequest LoadBank(string name)
    {
		LoadBankRequest request = new LoadBankRequest();
		StartCoroutine(LoadBank(currentSlot++, name, request));
		return request;
    }

    /// <summary>
    /// Uses the same type codes as GetAudioItemName but without the voice number: BT with 3 gives
    /// BattleCh03.
    /// </summary>
    private string getBankName(string voiceType, int charNumber)
    {
        string name = null;
        
        switch(voiceType)
        {
        case "BT":
            name = "BattleCh" + string.Format("{0:d2}", charNumber);
            break;
        case "BC":
            name = "BattleCommon";
            break;
        case "BS":
            name = "BattleCommon_S";
            break;
        case "CO":
            name = "Common";
            break;
        }

        return name;
    }
    
	public LoadBankRequest LoadBank(string voiceType, int charNumber)
    {
        return LoadBank(getBankName(voiceType, charNumber));
    }

	/// <summary>
	/// In the editor with event edit mode on, the combined EventAll bank is loaded instead if its
	/// bundle exists.
	/// </summary>
	public LoadBankRequest LoadCutsceneBank(string name)
    {
        if(UnityEngine.Application.isEditor)
        {
            if (PlayerPreference.EventEditMode)
            {
                // イベント編集は全部ロードしておく
                AssetBundleHandle bb = Toolbox.AssetManager.Dictionary.Find("SoundEventAll.se");
                if(bb != null)
                {
                    return LoadBank("EventAll");
                }
            }
        }

        // Capitalises the first letter, so "intro" looks for SoundIntro.se, and name must not be
        // empty. When no such bundle exists, the returned request is already done.
        string bankName = char.ToUpper(name[0]) + name.Substring(1);
        AssetBundleHandle ab;
        ab = Toolbox.AssetManager.Dictionary.Find("Sound"+bankName+".se");
        if (ab != null)
        {
            return LoadBank(bankName);
        }

        return new LoadBankRequest(){isDone = true};
    }

	/// <summary>
	/// Sets request.isDone on each way out: audio off, the handle already in some slot, or the
	/// download finishing. The lookup key is Sound&lt;name&gt;.se, e.g. SoundBattleCh03.se.
	/// </summary>
	private IEnumerator LoadBank(int slotId, string name, LoadBankRequest request)
	{
		if (! enableAudio)
		{
            request.isDone = true;
            yield break;
		}
		
		AssetBundleHandle handle = Toolbox.AssetManager.Dictionary["Sound" + name + ".se"];
		
		// The same bundle already sits in a slot, so it is not loaded twice.
		for (int i = 0; i < slot.Count; ++i)
		{
			if (slot[i] == handle)
			{
                request.isDone = true;
                yield break;
			}
		}
		
		// Releases whatever held this slot id before it is reused.
		UnloadBank(slotId);
		
		// Pads the list so that slot[slotId] exists; slotId 3 on an empty list adds four nulls.
		while (slotId >= slot.Count)
		{
			slot.Add(null);
		}
		slot[slotId] = handle;
		handle.Download();
		while (!handle.IsDone)
        {
            yield return 0;
        }
        request.isDone = true;
	}

	/// <summary>
	/// Removes the bank's audio categories before unloading its bundle, then empties the slot;
	/// out-of-range or empty slots are ignored.
	/// </summary>
	private void UnloadBank(int slotId)
	{
		if (slotId >= slot.Count)
        {
			return;
        }

		if (slot[slotId] != null)
        {
			Unload(slot[slotId].Name);
			slot[slotId].Unload(true);
			slot[slotId] = null;
		}
	}

	public void UnloadBankAll()
	{
		// Every slot in the list is released, however far currentSlot has grown.
		for (int i = 0; i < slot.Count; ++i)
        {
			UnloadBank(i);
		}
		currentSlot = 0;
		slot = new List<AssetBundleHandle>();
	}
    
    /// <summary>
    /// Runs from the Start queue. It stops and unloads the previous track, records id even when
    /// audio is off so Recovery can play it later, then downloads &lt;id&gt;.bgm and locks it. It
    /// then loads the GameObject named id, copies the items of its AudioController's first category
    /// into 0.Music and plays id.
    /// </summary>
    private IEnumerator PlayMusicRoutine(string id, float delay)
    {
        if( Toolbox.AssetManager.Dictionary == null) 
        {
            doing = false;
            yield break;
        }

        if(string.IsNullOrEmpty(id))
        {
            doing = false;
            yield break;
        }

        // Requesting the track that is already playing does nothing.
        if (currentMusic == id && activeMusicAudioObject == true)
        {
            // 既に同じ曲が流れている場合は何もせず戻る
            doing = false;
            yield break;
        }
        
        // 以前の BGM 終了
        if (handle != null)
        {
            yield return StartCoroutine(StopMusicRoutine(delay));
            yield return StartCoroutine(UnloadResource());
        }
        currentMusic = id;

        // Audio mute でも、引き継ぎを行う
        if (enableAudio == false)
        {
            doing = false;
            yield break;
        }

        // 次の BGM 読み込み
        handle = Toolbox.AssetManager.Dictionary[id + ".bgm"];
        handle.Download();
        while (! handle.IsDone)
        {
            yield return 0;
        }
        
        handle.Lock();
        // The "0." prefix keeps the .Music suffix that UpdateVolumes and StopCategory match on.
        AudioCategory category = AudioController.NewCategory(MusicCategory);
        AssetBundle assetBundle = handle.AssetBundle;
        yield return 0;
        AssetBundleRequest request = assetBundle.LoadAsync(id, typeof(GameObject));
        yield return request;
        UnityEngine.Object asset = request.asset;
        yield return 0;
        
        GameObject gameObject = asset as GameObject;
        AudioController audioController = gameObject.GetComponent<AudioController>();
        
        AudioCategory sourceCategory = audioController.AudioCategories[0];
        
        foreach (AudioItem item in sourceCategory.AudioItems)
        {
            item.DestroyOnLoad = false;
            AudioController.AddToCategory(category, item);
        }
        
        category.Volume = volumeMusic;
        
        AudioObject musicAudioObject = AudioController.Play(id);
        activeMusicAudioObject = (musicAudioObject != null);        
        UpdateAudioMemory();
        
        // Keeps the queue closed for 1 s after playback starts, so the next music request waits
        // that long.
        yield return new WaitForSeconds(AudioManager.DefaultFadeOutTimeBgm);
        doing = false;
    }

    /// <summary>
    /// Does nothing if no track is set. Otherwise it stops the music category, clears the music
    /// state, waits fadeOut plus 0.1 s (1.1 s for a fadeOut of 1) and then unloads the bundle.
    /// </summary>
    private IEnumerator StopMusicRoutine(float fadeOut)
    {
        if (currentMusic == null)
        {
            doing = false;
            yield break;
        }
        
        StopCategory("Music");
        currentMusic = null;
        activeMusicAudioObject = false;
        
        yield return new WaitForSeconds(fadeOut + AudioManager.DefaultFadeOutTimeSe);
        yield return StartCoroutine(UnloadResource());
        
        doing = false;
        UpdateAudioMemory();
    }

    private IEnumerator UnloadResource()
    {
        if (handle == null)
        {
            yield break;
        }
        
        AudioController.RemoveCategory(MusicCategory);      
        
        // RemoveCategoryから再生終了までには時間差がある
        yield return 0;
        
        // Releases the lock taken in PlayMusicRoutine before the bundle is unloaded; clearing
        // handle marks that no track is loaded.
        handle.Unlock();
        handle.Unload(true);
        handle = null;
    }   
    
    private int GetAudioClipMemory()
    {
        return 0;
    }
    
    public void Cleanup()
    {
    }

    /// <summary>
    /// Waits for Unity to release unused assets, then refreshes the memory table.
    /// </summary>
    public IEnumerator CleanupCoroutine()
    {
        yield return Resources.UnloadUnusedAssets();
        UpdateAudioMemory();
    }

    public void UpdateAudioMemory()
    {
        audioMemory = CalcAudioMemory();
    }
    
    public Dictionary<string, int> CalcAudioMemory()
    {
        Dictionary<string, int> result = new Dictionary<string, int>();
        result.Add("(Need Profiler)", 0);
        
        return result;
    }
    
    /// <summary>
    /// Converts byte counts to megabytes with one decimal and puts the total first: one entry of
    /// 3145728 bytes gives AudioTotal:3.0MB followed by &lt;label&gt;:3.0MB. Before the first
    /// UpdateAudioMemory it returns an empty string.
    /// </summary>
    public string AudioMemoryToString()
    {
        if (audioMemory == null)
        {
            return string.Empty;
        }
        int total = 0;
        string msg = string.Empty;
        foreach (KeyValuePair<string, int> pair in audioMemory)
        {
            msg += string.Format("{0}:{1:F1}MB\n", pair.Key, pair.Value / 1024.0f / 1024.0f);
            total += pair.Value;
        }
        msg = string.Format("{0}:{1:F1}MB\n", "AudioTotal", total / 1024.0f / 1024.0f) + msg;
        return msg;
    }

    /// <summary>
    /// Shows the volume window and stops the UI manager receiving events while it is open.
    /// </summary>
    public void DispVolumeEditor()
    {
        dispVolumeEditor = true;
        Toolbox.UIManager.SetEventReceiver(false);
    }

    [Conditional("MIRABEX_DEBUG")]
    void OnGUI()
    {
        if(!dispVolumeEditor) return;

        GUI.skin = skin;

        // Width and height equal the screen, so x and y are 0 and the window fills the screen.
        int width = Screen.width;
        int height = Screen.height;
        int x = (Screen.width-width)/2;
        int y = (Screen.height-height)/2;
        rectGui = new Rect(x,y,width,height);

        GUI.Window(0, rectGui, DrawVolumeEditor, "Volume Editor");
    }

    void DrawVolumeEditor(int windowId)
    {
        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace(); 

        GUILayout.Label("BGM");
        float bgm = GUILayout.HorizontalSlider(volumeMusic, 0f, 1f);

        GUILayout.Space(16);
        GUILayout.Label("SE");
        float se = GUILayout.HorizontalSlider(volumeSe, 0f, 1f);

        GUILayout.Space(16);
        GUILayout.Label("VOICE");
        float voice = GUILayout.HorizontalSlider(volumeVoice, 0f, 1f);

        GUILayout.FlexibleSpace(); 

        // All three setters run on any change; each ignores an unchanged value, so only the moved
        // slider takes effect.
        if(GUI.changed)
        {
            Toolbox.AudioManager.SetVolumeSe(se);
            Toolbox.AudioManager.SetVolumeVoice(voice);
            Toolbox.AudioManager.SetVolumeMusic(bgm);
        }

        GUILayout.EndVertical();

        // Closing hides the window and shows the debug menu again.
        if(GUILayout.Button("CLOSE"))
        {
            dispVolumeEditor = false;
            GarbezaUIDebug.Instance.SetVisibleMenu(true);
        }

        GUI.DragWindow();
    }

    /// <summary>
    /// Lists each playing object's id and volume for the sound debug page; the peak only updates
    /// when this dump is requested.
    /// </summary>
    string MirabexSoundDump()
    {
        string ret = string.Empty;
        AudioObject[] array = AudioController.GetPlayingAudioObjects(false);
        foreach(AudioObject p in array)
        {
            string tmp = string.Format("{0} : vol = {1}\n",p.audioID,p.volume);
            ret += tmp;
        }

        playPeakCounter = 
            (array.Length > playPeakCounter) ? array.Length : playPeakCounter;

        ret += "\nPeak Count >> " + playPeakCounter;

        return ret;
    }

	/// <summary>
	/// Completion flag returned by the LoadBank methods; isDone becomes true when loading finishes
	/// or is skipped.
	/// </summary>
	public class LoadBankRequest
	{
		public bool isDone;
	}
}
