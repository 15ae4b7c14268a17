/*
 * Loads and caches card assets for the UI. On Start it reads the card-parts atlas JSON into a
 * sprite table, requests the effect bundle, and lists every bundle whose name starts with "card_"
 * under consecutive integer ids. IsInit becomes true only when the effect bundle callback runs,
 * and the public getters return null, 0 or empty until then. DownloadCardTexture queues names, and
 * Update issues one bundle load at a time. IsDownLoad blocks the next load until
 * CallbackGetTexture stores the texture, removes the entry and advances currentCounter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カードAssetBundle管理
/// </summary>
public class MirabexBundleCardManager : MonoBehaviour
{
	// フィールド //
	public bool IsInit = false;
	public bool IsDownLoad = false;

	private GarbezaAssetBundleLoader bundleMngr = null;
	private Dictionary<string, Texture2D> bundleDic = null;
	/// <summary>
	/// Maps each sprite name to its atlas rectangle data; filled once by LoadAtlasData and left
	/// empty when the atlas asset is missing.
	/// </summary>
	private Dictionary<string, ImportTextureData> cardPartsData = new Dictionary<string, ImportTextureData>();
	/// <summary>
	/// Queue of pending names keyed in the order they were added. loadCounter is the next key to
	/// write and currentCounter the next key Update reads, so entries are consumed first in, first
	/// out.
	/// </summary>
	private Dictionary<int, string> downloadList = null;
	private int loadCounter = 0;
	private int currentCounter = 0;
	private string strCurrentTexture = string.Empty;
	/// <summary>
	/// Effect prefabs indexed by attribute plus five per rarity step above 4; filled by
	/// CallbackCardEffect.
	/// </summary>
	private GameObject[] effects = new GameObject[16];
	/// <summary>
	/// Sequential id mapped to a card bundle name without its extension, as built in Start.
	/// </summary>
	private Dictionary<int, string> cardBundle = new Dictionary<int, string>();

	// メソッド //
	private void Start()
	{
		// Without a loader the component stays idle: Update returns early and IsInit never becomes
		// true.
		bundleMngr = GarbezaAssetBundleLoader.GetBundleLoader();
		if (bundleMngr == null) {
			return;
		}

		bundleDic = new Dictionary<string, Texture2D>();
		downloadList = new Dictionary<int, string>();
		loadCounter = 0;
		currentCounter = 0;

		IsDownLoad = false;

		// アトラスデータ読み込み
		LoadAtlasData();
		// カードエフェクトの読み込み
		bundleMngr.LoadBundleObject( "HomeEffect", CallbackCardEffect, ".bytes" );
		
		int counter = 0;
		string[] list = Toolbox.AssetManager.Dictionary.GetAllBundleNames();
		cardBundle.Clear();
		// Ids follow the order GetAllBundleNames returns. For example, the entries card_a.bytes,
		// x, card_b.bytes give 0→card_a and 1→card_b.
		foreach( var tmpStr in list ) {
			if( tmpStr.StartsWith( "card_") ) {
				string name = System.IO.Path.GetFileNameWithoutExtension( tmpStr );
				cardBundle.Add( counter, name );
				counter++;
			}
		}
	}

	private void Update()
	{
		if (bundleMngr == null) {
			return;
		}

		if (IsDownLoad) {
			return;
		}

		// 取得するカードがあるなら
		if (downloadList.Count > 0) {
			// 取得の準備
			strCurrentTexture = downloadList[currentCounter];
			// Only one request is in flight. strCurrentTexture must stay set until the callback,
			// because it names both the asset to load and the cache key.
			bundleMngr.LoadBundleObject( strCurrentTexture, CallbackGetTexture, ".bytes" );
			IsDownLoad = true;
		}
	}

	private void OnDestroy()
	{
	}

	private void LoadAtlasData()
	{
		TextAsset cardAtlasJson = Resources.Load( "UI/Atlas/CardPartsAtlasJson" ) as TextAsset;
		if( cardAtlasJson != null ) TexturePackerImporter.GetTPTextureData( cardPartsData, cardAtlasJson.text );
	}

	/// <summary>
	/// カードのダウンロードを開始
	/// </summary>
	/// <param name="cardName"></param>
	public bool DownloadCardTexture( string cardName, Action callback = null )
	{
		// Init終了チェック
		if( IsInit == false ) { return false; }
		if( bundleDic == null ) { return false; }
		if (bundleMngr == null) { return false; }

		// Queued without regard to IsDownLoad, so a call made during a download is picked up by
		// Update on a later frame.
		downloadList.Add(loadCounter++, cardName);
		return true;
	}
	/// <summary>
	/// カードデータを取得(取得不可・該当データがない場合はNullが返されます)
	/// </summary>
	/// <param name="cardName"></param>
	/// <returns></returns>
	public Texture2D GetCardTexture( string cardName )
	{
		// Init終了チェック
		if( IsInit == false ) { return null; }
		if( bundleDic == null ) { return null; }
		if( !bundleDic.ContainsKey( cardName ) ) { return null; }

		return bundleDic[ cardName ];
	}
	/// <summary>
	/// アトラスデータ取得
	/// </summary>
	/// <param name="strSpriteName"></param>
	/// <returns></returns>
	public int[] GetSpriteRect( string strSpriteName )
	{
		// Init終了チェック
		if( IsInit == false ) { return null; }

		if( !cardPartsData.ContainsKey( strSpriteName ) ) { return null; }
		ImportTextureData importData;
		bool result = cardPartsData.TryGetValue( strSpriteName, out importData );
		// frame holds x, y, w and h in atlas pixels, as parsed by TexturePackerImporter.
		if( result ) return importData.frame;
		return null;
	}

	// Effect
	public GameObject GetCardEffect( AttributeId attrID, RarityId rarityID )
	{
		// Init終了チェック
		if( IsInit == false ) { return null; }

		// 一定レアリティ未満にはエフェクトは付かない
		if( (int)rarityID < 4 ) return null;

		// Rarity 4 maps to slots 0–4, rarity 5 to 5–9 and rarity 6 to 10–14. For example,
		// attribute 2 at rarity 5 gives 2 + 1*5 = 7.
		return effects[ (int)attrID + ((int)rarityID - 4) * 5 ];
	}



	public int GetCardBundleCount()
	{
		if( IsInit == false ) return 0;

		return cardBundle.Count;
		
	}

	public string GetCardBundleName( int id )
	{
		if( IsInit == false ) return string.Empty;

		if( cardBundle.ContainsKey( id ) == false ) {
			return string.Empty;
		}

		string name = string.Empty;
		cardBundle.TryGetValue( id, out name );
		return name;
	}




	// コールバック ///////////////////////////////////////////////////////////
	private void CallbackGetTexture( AssetBundleHandle handle )
	{
		// テクスチャの取得
		Texture2D texture = null;
		// A name that is already cached is not reloaded, but its queue entry is still removed
		// below.
		if( handle != null && bundleDic.ContainsKey(strCurrentTexture) == false) {
			AssetBundle bundle = handle.AssetBundle;
			// A missing bundle skips this entry, so Update keeps issuing further downloads.
			if (bundle != null) {
				texture = bundle.Load(strCurrentTexture) as Texture2D;
				bundleDic.Add(strCurrentTexture, texture);
			}
		}
		// Removing the key and incrementing currentCounter together keeps Update reading the next
		// queued key. Clearing IsDownLoad last lets the next frame start the following load.
		downloadList.Remove(currentCounter);

		strCurrentTexture = string.Empty;
		currentCounter++;
		IsDownLoad = false;
	}

	private void CallbackCardEffect( AssetBundleHandle handle )
	{
		if( handle == null ) { return; }
		AssetBundle bundle = handle.AssetBundle;
		if( bundle == null ) { return; }

		effects[ 0 ] = null;


		effects[ 2 ] = bundle.Load( "e0403a" ) as GameObject;
		effects[ 4 ] = bundle.Load( "e0405a" ) as GameObject;
		effects[ 1 ] = bundle.Load( "e0402a" ) as GameObject;
		effects[ 3 ] = bundle.Load( "e0404a" ) as GameObject;
		effects[ 5 ] = bundle.Load( "e0406a" ) as GameObject;

		effects[ 7 ] = bundle.Load( "e0403b" ) as GameObject;
		effects[ 9 ] = bundle.Load( "e0405b" ) as GameObject;
		effects[ 6 ] = bundle.Load( "e0402b" ) as GameObject;
		effects[ 8 ] = bundle.Load( "e0404b" ) as GameObject;
		effects[ 10 ] = bundle.Load( "e0406b" ) as GameObject;

		effects[ 12 ] = bundle.Load( "e0403c" ) as GameObject;
		effects[ 14 ] = bundle.Load( "e0405c" ) as GameObject;
		effects[ 11 ] = bundle.Load( "e0402c" ) as GameObject;
		effects[ 13 ] = bundle.Load( "e0404c" ) as GameObject;
		effects[ 15 ] = bundle.Load( "e0406c" ) as GameObject;

		// Marks the manager ready only after the effect bundle has loaded. If the handle or bundle
		// is null above, IsInit stays false and SetCardSprite keeps waiting.
		IsInit = true;
	}
}
