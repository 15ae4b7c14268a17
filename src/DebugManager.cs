/*
 * Unity component that holds debug switches and test settings, per-developer flags persisted
 * through PlayerPreference, memory and camera queries, and a bridge to the on-screen debug log.
 * Awake builds the flag table and the battle set list. Start adds the GarbezaUIDebug component and
 * publishes this instance as Toolbox.DebugManager, so other code reaches it only after Start. The
 * log methods look up a GarbezaUIDebugItem under the object named DebugManager on first use and
 * keep it for later calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Mirabex.Data;

/// <summary>
/// デバッグマネージャー
/// </summary>
public class DebugManager : MonoBehaviour, IManager
{
	/// <summary>
	/// Named developer switch with no stored value of its own: each read or write of flag goes
	/// through PlayerPreference under key.
	/// </summary>
	public class ProgramerData
	{
		public string key;
		public string name;

		public ProgramerData(string key, string name) {
			this.key = key;
			this.name = name;
		}

		public bool flag {
			get { return PlayerPreference.GetProgramerFlag(key); }
			set { PlayerPreference.SetProgramerFlag(key,value); }
		}
	}

	private long use_scene_memory_size_;
	private GarbezaUIDebugItem log_;
	private Camera debug_camera_;

	public long USE_SCENE_MEMORY{ get { return use_scene_memory_size_; } }
	public bool USE_BATTLE_AUTODEBUG { get; set;}
	public int USE_BATTLE_AUTODEBUG_TYPE = 0;
	public int USE_BATTLE_AUTODEBUG_CONTINUE_PERCENT = 80;
	public bool USE_BATTLE_AUTOMULTIPLAY_DEBUG { get; set;}

	//	các mảng npc các nhân vật có scale thay đổi
	private Vector3[] BattleCharaScales = new Vector3[] {
		new Vector3 (1, 1, 1),
		new Vector3 (0.9f, 0.9f, 0.9f),
		new Vector3 (0.8f, 0.8f, 0.8f),
		new Vector3 (0.7f, 0.7f, 0.7f),
		new Vector3 (0.6f, 0.6f, 0.6f),
	};

	public bool FROM_DEBUGMENU_BATTLE { get; set;}
	public bool FROM_DEBUGMENU_QUEST { get; set;}
	public int BattleCharacterScaleType { get; set;}
	/// <summary>
	/// Indexes the five scales, so BattleCharacterScaleType must stay within 0 to 4. Type 0 is full
	/// size and each step shrinks by 0.1, so 2 gives 0.8.
	/// </summary>
	public Vector3 BattleCharacterScale { get { return BattleCharaScales[BattleCharacterScaleType]; }}

	//	capture cho môi trường debug
	public bool BattleDebugCamera { get; set; }
	public GameObject BattleDebugCameraMain { get; set; }
	public bool[] BattleDebugCameraEnables { get; set; }
	
	public bool IsMapTest { get; set; }
	public int MapTestNumber { get; set; }
	public int MapTestType { get; set; }

	public bool IsKoukouTest { get; set; }
	
	public bool IsTipsTest { get; set; } 
	public int TipsTestNumber { get; set; }
	
	
	/// <summary>
	/// True whenever a BGM row other than 0 is selected. Setting it to true picks row 1, and
	/// setting it to false goes back to row 0.
	/// </summary>
	public bool IsSoundTest {
		get { return soundSet!=0; }
		set { soundSet=value ? 1 : 0; }
	}

	/// <summary>
	/// Three rows of two BGM names: SoundSet picks the row, and the mode passed to GetCurrentBgmSet
	/// picks the column.
	/// </summary>
	public string[,] BgmSet = new string[,] {
		{ "Bgm03", "Bgm04" },
		{ "Bgm06", "Bgm07" },
		{ "Bgm08", "Bgm09" },
	};
	private int soundSet;
	/// <summary>
	/// Wraps around the three rows: any negative value becomes 2 and any value of 3 or more becomes
	/// 0, so stepping down from 0 or up from 2 cycles through them.
	/// </summary>
	public int SoundSet {
		set {
			if ( value < 0 ) soundSet = 2;
			else if ( value >= 3 ) soundSet = 0;
			else soundSet = value;
		}
		get {
			return soundSet;
		}
	}
	public string GetCurrentBgmSet(int mode)
	{
		// Only modes 0 and 1 have a column; 2 and above give an empty string.
		if (mode >= 2) {
			return string.Empty;
		}
		return BgmSet [soundSet, mode];
	}

	public Dictionary<string, ProgramerData> Programer;
	public List<string> BattleSetList;
	public string SelectedBattleSet;

	private void Awake ()
	{
		Profiler.enabled = true;
		use_scene_memory_size_ = 0;

		// Keys must be unique, because Dictionary.Add throws on a duplicate. Each key matches its
		// entry's own ProgramerData key, so lookups by key reach the matching preference.
		Programer = new Dictionary<string, ProgramerData>();
		Programer.Add("dev_a", new ProgramerData("dev_a","開発01"));
		Programer.Add("dev_b", new ProgramerData("dev_b","開発02"));
		Programer.Add("dev_c", new ProgramerData("dev_c","開発03"));
		Programer.Add("dev_d", new ProgramerData("dev_d","開発04"));
		Programer.Add("dev_e", new ProgramerData("dev_e","開発05"));
		Programer.Add("dev_f", new ProgramerData("dev_f","開発06"));
		Programer.Add("dev_g", new ProgramerData("dev_g","開発07"));
		Programer.Add("dev_h", new ProgramerData("dev_h","開発08"));
		Programer.Add("koukou_dbg01", new ProgramerData("koukou_dbg01","DBG01"));
		Programer.Add("koukou_dbg02", new ProgramerData("koukou_dbg02","DBG02"));
		Programer.Add("koukou_dbg03", new ProgramerData("koukou_dbg03","DBG03"));
		Programer.Add("koukou_dbg04", new ProgramerData("koukou_dbg04","DBG04"));
		Programer.Add("koukou_common", new ProgramerData("koukou_common", "COMMON"));
		Programer.Add("tutorial_dbg", new ProgramerData("tutorial_dbg", "TUTORIAL"));
		Programer.Add("beta_garbeza", new ProgramerData("beta_garbeza", "BETA_PN"));
		Programer.Add("beta_sc", new ProgramerData("beta_sc", "BETA_SC"));
		Programer.Add("easy_kill", new ProgramerData("easy_kill", "EASY_KILL"));

		BattleSetList = new List<string>();
	}

	private void Start ()
	{
		//	thêm mới thành phần UIDebug
		gameObject.AddComponent ("GarbezaUIDebug");
		
		// Published only here in Start, after Awake has built Programer and BattleSetList, so code
		// waiting on Toolbox.DebugManager finds them ready.
		Toolbox.DebugManager = this;
	}


	/// <summary>
	/// 移動中の合計メモリサイズ取得
	/// ゲームィ使っても反映されないから利用不可能
	/// </summary>
	/// <returns>The total memory size.</returns>
	public uint GetTotalMemorySize ()
	{
		return 0;
	}
	
	/// <summary>
	/// ランタイム中において消費した最大サイズ
	/// </summary>
	/// <returns>The peak memory size.</returns>
	private uint peakUsedHeapSize;
	public uint GetPeakMemorySize ()
	{
		return peakUsedHeapSize;
	}
	
	/// <summary>
	/// ヒープ テーブルサイズ (Includes mapped 保護 used, unused used and staticらしい)
	/// </summary>
	/// <returns>The mono heap size.</returns>
	public uint GetMonoHeapSize ()
	{
		return 0;
	}
	
	/// <summary>
	/// ヒープを実際に利用したサイズ
	/// </summary>
	/// <returns>The mono useds ize.</returns>
	public uint GetMonoUsedSize ()
	{
		return 0;
	}

	public uint GetObjectMemory (int type)
	{
		uint ret = 0;
		// Codes outside 0 to 6 fall to the default and return 0.
		switch (type) {
		case 0:// "ALL":
			ret += GetAllMemory ();
			break;
		case 1:// "Texture":
			ret += GetTextureMemory ();
			break;
		case 2:// "Mesh":
			ret += GetMeshMemory ();
			break;
		case 3:// "Material":
			ret += GetMaterialMemory ();
			break;
		case 4:// "AniamtionClip":
			ret += GetAnimationClipMemory ();
			break;
		case 5:// "AudioClip":
			ret += GetAudioClipMemory ();
			break;
		case 6:// "RenderTexture":
			ret += GetRenderTextureMemory ();
			break;
		default: break;
		}

		return ret;
	}
	
	/// <summary>
	/// Returns a new tInfo on each call, with its per-category table already allocated by Calc.
	/// </summary>
	public tInfo CalcMemoryInfo ()
	{
		tInfo info = new tInfo ();
		info.Calc ();
		return info;
	}
	
	/// <summary>
	/// Per-category tally of size and count, with one tOne slot for each nType value below nMax.
	/// </summary>
	public class tInfo
	{
		public enum nType {
			nAll,
			nTex,
			nAnim,
			nAudio,
			nMesh,
			nMat,
			nRenderTex,
			nEtc,
			nMax,
		};
		public struct tOne
		{
			public uint size_;
			public uint count_;
		}
		public tOne[] mOne;

		public tInfo ()
		{
		}

		/// <summary>
		/// Checks that the object belongs to the category. Textures exclude RenderTexture so that
		/// it is counted only under nRenderTex, and nAll and nEtc accept any object.
		/// </summary>
		bool _Check (nType aType, UnityEngine.Object aO)
		{
			switch (aType) {
			case nType.nTex:
				Texture tex = aO as Texture;
				if ( tex == null ) return false;
				if ( tex.GetType() == typeof(RenderTexture) ) return false;
				break;
			case nType.nAnim:
				AnimationClip anim = aO as AnimationClip;
				if ( anim == null ) return false;
				break;
			case nType.nMat:
				Material mat = aO as Material;
				if (mat == null) return false;
				break;
			case nType.nAudio:
				AudioClip clip = aO as AudioClip;
				if ( clip == null ) return false;
				break;
			case nType.nMesh:
				Mesh mesh = aO as Mesh;
				if ( mesh == null ) return false;
				break;
			case nType.nRenderTex:
				RenderTexture rtex = aO as RenderTexture;
				if ( rtex == null ) return false;
				break;
			}
			return true;
		}
		
		bool _Set (nType aType, UnityEngine.Object o)
		{
			if ( !_Check(aType, o) ) return false;
			return true;
		}
		
		public void Calc ()
		{
			// Allocates the table only once, with every size and count at zero; later calls leave
			// an existing table as it is.
			if ( mOne == null ) {
				mOne = new tOne[ (int)nType.nMax ];
				for (int i=0;i<(int)nType.nMax;i++) {
					mOne[i].size_ = 0;
					mOne[i].count_ = 0;
				}
			}
		}
	}

	private uint GetAllMemory()
	{
		return 0;
	}

	private uint GetTextureMemory ()
	{
		return 0;
	}

	private uint GetRenderTextureMemory ()
	{
		return 0;
	}

	private uint GetAnimationClipMemory ()
	{
		return 0;
	}

	private uint GetAudioClipMemory ()
	{
		return 0;
	}

	private uint GetMeshMemory ()
	{
		return 0;
	}

	private uint GetMaterialMemory ()
	{
		return 0;
	}

	public void SetSceneTotalMemory (long before)
	{
		use_scene_memory_size_ = GetTotalMemorySize () - before;
	}

	public void DebugCameraEnable (bool on)
	{

	}

	/// <summary>
	/// 行出力テスト
	/// </summary>
	/// <param name="text">Text.</param>
	public void Log1 (string text)
	{
		if (log_ == null) {
			log_ = GameObject.Find ("DebugManager").GetComponentInChildren<GarbezaUIDebugItem> ();
		}

		log_.OutputTrace01 = text;
	}

	/// <summary>
	/// 行出力テスト
	/// </summary>
	/// <param name="text">Text.</param>
	public void Log2 (string text)
	{
		// Looks the debug item up only while none is cached, then reuses it; if no item is found
		// under that object, the text is dropped.
		if (log_ == null) {
			log_ = GameObject.Find ("DebugManager").GetComponentInChildren<GarbezaUIDebugItem> ();
		}

		if (log_ != null) {
			log_.OutputTrace02 = text;
		}
	}
	
	/// <summary>
	/// バッファリングのログを出力
	/// </summary>
	/// <param name="text">Text.</param>
	public void LogBuffer (String text)
	{
		if (log_ == null) {
			log_ = GameObject.Find ("DebugManager").GetComponentInChildren<GarbezaUIDebugItem> ();
		}

		// Unity's object truth test also fails for a destroyed component, so a stale reference
		// skips the call.
		if (log_) {
			log_.AddLogBuffer (text);
		}
	}

	/// <summary>
	/// バッファリングログのロック
	/// </summary>
	/// <param name="flag">Flag.</param>
	public void LogBufferLock (bool flag)
	{
		if (log_ == null) {
			log_ = GameObject.Find ("DebugManager").GetComponentInChildren<GarbezaUIDebugItem> ();
		}
		
		if (log_) {
			log_.LockLogBuffer (flag);
		}
	}

	public void LogScenesCamera ()
	{
		int num = Camera.allCameras.Length;

		foreach (Camera c in Camera.allCameras) {
		}
	}

	public int GetScenesCameraNum ()
	{
		return Camera.allCameras.Length;
	}

	public string GetScenesCameraName (int index)
	{
		// Only indexes 1 to count-1 give a name; 0, negatives and indexes at or past the camera
		// count return null.
		if (index <= 0) {
			return null;
		}

		int num = Camera.allCameras.Length;
		if (num <= index) {
			return null;
		}
		
		Camera c = Camera.allCameras [index];
		return c.name;
	}

	/// <summary>
	/// アプリケーションを修理不可能にエラー終了させる (Debug用)
	/// </summary>
	/// <param name="text">Text.</param>
	public void FatalError (string text)
	{
	}
}
