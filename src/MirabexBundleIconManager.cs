/*
 * Loads a character icon atlas texture and its TexturePacker JSON from an asset bundle, plus a
 * parts atlas JSON from Resources, then answers frame-rectangle, count and name lookups against
 * them. Start asks the bundle loader for the bundle, and CallbackGetIcon fills both dictionaries
 * before setting IsInit. The texture, rect and count getters return null or 0 until then.
 * Index-based lookups walk iconCharaData in enumeration order, so GetIconName and GetIconTableID
 * only agree while that order is unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class MirabexBundleIconManager : MonoBehaviour{

	// When All Effigy Mode is succeeded ,bundle an partial to referense atlas parts key name.
	private const string strIconAtlas = "IconAtlas";
	// effigy atlas is using for monster effigy chip icon
	private const string strIconChara = "Icon";
	private const string strIconParts = "IconParts";

	/// <summary>
	/// Set only at the end of CallbackGetIcon, after the texture and both dictionaries are filled;
	/// the guarded getters below check it first.
	/// </summary>
	public bool IsInit;

	Texture2D iconTexture;

	// all effigy texture parameters
	private	Dictionary<string, ImportTextureData> iconPartsData = new Dictionary<string, ImportTextureData>();
	private Dictionary<string, ImportTextureData> iconCharaData = new Dictionary<string, ImportTextureData>();

	void Start () {
		//アセットバンドル初期化
		var pab = GarbezaAssetBundleLoader.GetBundleLoader();
		if (pab == null) {
			return;
		}

		// CallbackGetIcon receives the loaded bundle; if no loader exists, nothing loads and
		// IsInit stays false.
		pab.LoadBundleObject (strIconChara, CallbackGetIcon, ".bytes");

	}

	void Update () {

	}

	void OnDestroy(){
	}

	// all effigy texture , button , iconName loaded from asset bundle
	void CallbackGetIcon(AssetBundleHandle handle) {
		Texture2D texture = null;
		TextAsset textJson = null;
		if (handle == null) {
			return;
		}
		AssetBundle assetBundle = handle.AssetBundle;
		if (assetBundle == null) {
			return;
		}
		texture = assetBundle.Load ("IconAtlasTexture") as Texture2D;
		textJson = assetBundle.Load ("IconAtlasJson") as TextAsset;
		// If either asset is missing, the method returns before IsInit is set, so every guarded
		// getter keeps returning null or 0.
		if (texture == null || textJson == null) {
			return;			
		}
		iconTexture = texture;

		// The parts JSON comes from Resources rather than the bundle; if it is absent,
		// iconPartsData stays empty and GetSpriteRect returns null for every name while IsInit
		// still becomes true.
		TextAsset text = Resources.Load("UI/Atlas/IconPartsAtlasJson") as TextAsset;
		if (text != null) {
			TexturePackerImporter.GetTPTextureData(iconPartsData, text.text);
		}
		if (textJson != null) {
			TexturePackerImporter.GetTPTextureData(iconCharaData, textJson.text);
		}
		IsInit = true;
	}

	public Texture2D GetIconTexture() {
		if (IsInit == false) {
			return null;			
		}	
		return iconTexture;
	}

	/// <summary>
	/// TexturePacker UV Rect Get method from Key name
	/// </summary>
	/// <returns>The sprite rect.</returns>
	/// <param name="strSpriteName">String sprite name.</param>
	public int[] GetSpriteRect(string strSpriteName) {
		if (IsInit == false) {
			return null;			
		}
		if (iconPartsData.ContainsKey (strSpriteName) == false) {
			return null;						
		}

		ImportTextureData tpTextureData;
		bool isContain = iconPartsData.TryGetValue (strSpriteName, out tpTextureData);
		if (isContain == false) {
			return null;						
		}
		return tpTextureData.frame;
	}

	public int[] GetIconCharaRect(string strSpriteName) {
		if (IsInit == false) {
			return null;			
		}
		if (iconCharaData.ContainsKey (strSpriteName) == false) {
			return null;						
		}

		ImportTextureData tpTextureData;
		bool isContain = iconCharaData.TryGetValue (strSpriteName, out tpTextureData);
		if (isContain == false) {
			return null;						
		}
		return tpTextureData.frame;

	}

	public int GetIconCharaNum() {
		if (IsInit == false) {
			return 0;			
		}
		return iconCharaData.Count;
	}

	/// <summary>
	/// Returns the key at zero-based position tableID in enumeration order; for example, 2 yields
	/// the third key. A negative tableID, or one not below the count, falls through the loop and
	/// returns an empty string.
	/// </summary>
	public string GetIconName(int tableID) {
		int num = 0;
		string ret = string.Empty;
		foreach(KeyValuePair<string,ImportTextureData> pair in iconCharaData) {
			if(tableID == num){
				ret = pair.Key;
				break;
			}
			num++;
		}
		return ret;
	}

	// convert IconNo to tableID
	public int GetIconTableID(int iconNo) {
		int num = 0;
		string viewStr = string.Format ("{0:D5}", iconNo);
		foreach(KeyValuePair<string,ImportTextureData> pair in iconCharaData) {
			if(pair.Key.EndsWith (viewStr)){
				break;
			}
			num++;
		}
		return num;		
	}

	// dump debug print
	public void DumpIconChara() {
		foreach(KeyValuePair<string,ImportTextureData> pair in iconCharaData) {
			Debug.LogWarning ("@@@ " + pair.Key);
		}
	}

}
