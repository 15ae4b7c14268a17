/*
 * Shows one card on a SpriteStudio animation part and manages its optional particle effect. A
 * static Init finds the GameSystem object and gets or adds the shared loader and
 * MirabexBundleCardManager, which all instances then use. SetCard normalizes the card name, waits
 * in a coroutine until the manager's IsInit, creates the SsSprite and loads the card bundle. The
 * load callback pulls out the texture, and SetCardTexture applies it to the Chara part and fires a
 * one-shot callback. Effects live under a root object of their own, which Update moves to follow
 * the card and OnDestroy destroys along with the loaded bundle and materials.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// カードAssetBundle取得
/// </summary>
public class MirabexBundleCardSprite : MonoBehaviour
{
	private const string			effectObjName = "CharaEffect";

	/// <summary>
	/// Fallback bundle used by SetCardTextureBundle when the requested bundle does not exist.
	/// </summary>
	private const string			defaultCardName = "card_00000";

	/// <summary>
	/// Shared by all instances and set once by Init. While the manager is null, most public methods
	/// do nothing.
	/// </summary>
	private static MirabexBundleCardManager	cardMngr = null;
	private static GarbezaAssetBundleLoader	bundleMngr = null;

	/// <summary>
	/// One-shot callback handed from SetCardSprite to SetCardTexture and cleared after it runs.
	/// </summary>
	private Action				setTextureCallback = null;
	private GarbezaUIParts			spCard = null;		///< SSAnim
	private SsSprite				cardSprite = null;
	private int					attr;				///< カードの属性
	private int					effect;				///< カードのエフェクト
	private int					rarityId;			///< レアリティ
	private GameObject			goEffect;			///< エフェクト
	private GameObject			goEffectParts;		///< エフェクト座標
	private GameObject			goEffectTransform;	///< エフェクト移動情報
	/// <summary>
	/// Material returned when the texture is applied; destroyed in OnDestroy.
	/// </summary>
	private Material			cardMaterial;		///< マテリアル
	/// <summary>
	/// Materials returned by SetColor, passed to DestroyMaterialList on destroy.
	/// </summary>
	private Dictionary<string, Material> mChangeMaterialList;

	/// <summary>
	/// Names of the current and previous load. SetCardTextureBundle compares them to skip a
	/// repeated request and to release the previous bundle.
	/// </summary>
	private string	bundleFileName = string.Empty;
	private string	prevbundleFileName = string.Empty;
	private string	textureFileName = string.Empty;
	private string	prevtextureFileName = string.Empty;

	public int DebugCharaID;


	// プロパティ //
	public int AttrID { get { return attr; } }
	public int EffectID { get { return effect; } }
	public int RarityID { get { return rarityId; } }


	// メソッド //
	private void Awake()
	{
		Init();
	}


	private void Update()
	{
		UpdateEffectPos();
	}


	private void OnDestroy()
	{
		// Releases the bundle last requested through SetCardTextureBundle, which may be the
		// default card.
		if( bundleFileName.Length > 0 ) {
			bundleMngr.RemoveBundleData( bundleFileName );
		}

		if( cardMaterial != null ) {
			Destroy( cardMaterial );
		}

		SpriteStudioAnimUtility.DestroyMaterialList( mChangeMaterialList );

		// goEffect is unparented in AddEffect, so it is not destroyed with the card unless it is
		// destroyed here.
		if( goEffect != null ) {
			GarbezaUIUtility.SafeDestroy( goEffect );
		}
	}


	/// <summary>
	/// カードマネージャーの生成
	/// </summary>
	/// <returns>true:生成成功 false:生成失敗</returns>
	public static bool Init()
	{
		// The field is static, so after the first success every later call returns at once.
		if( cardMngr != null ) { return true; }
		GameObject gameSystem = GameObject.Find( "GameSystem" );
		if( gameSystem != null ) {
			bundleMngr = gameSystem.GetComponent<GarbezaAssetBundleLoader>();
			if( bundleMngr == null ) {
				// Adds the components when they are missing, so the loader and manager live on the
				// GameSystem object. Without that object both stay null.
				bundleMngr = gameSystem.AddComponent<GarbezaAssetBundleLoader>();
			}
		}

		if( bundleMngr != null ) {
			cardMngr = bundleMngr.gameObject.GetComponent<MirabexBundleCardManager>();
			if( cardMngr == null ) {
			cardMngr = bundleMngr.gameObject.AddComponent<MirabexBundleCardManager>();
			}
		}
		return ( cardMngr != null ) ? true : false;
	}

	/// <summary>
	/// MirabexBundleCardManagerのPrefabを生成
	/// 生成しない場合は基本生成されないので、
	/// 読み込む際は注意して下さい。
	/// </summary>
	/// <returns></returns>
	public static MirabexBundleCardManager SetupMirabexBundleCardManager()
	{
		if( cardMngr != null ) { return cardMngr; }

		var result = Init();
		return result ? cardMngr : null;
	}

	/// <summary>
	/// カード数の取得（資産BundleのCardの数）
	/// </summary>
	public int GetCardBundleNum()
	{
		// カードマネージャーが見つかってない
		if (cardMngr == null) { return 0; }

		return cardMngr.GetCardBundleCount();
	}

	/// <summary>
	/// MirabexBundleCardSpriteコンポーネントを追加
	/// 既にオブジェクトを作成してから追加することを推奨
	/// </summary>
	public static MirabexBundleCardSprite CreateBundleCard( string newPartsName, Vector3 position, Vector3 scale, GameObject parent )
	{
		// SetCardSprite and SetCardDirect need a GarbezaUIParts of type SsAnim on this object and
		// stop without one.
		GameObject go = GarbezaUIParts.CreateSSAnim( parent );
		go.name = newPartsName;
		go.transform.localPosition = position;
		go.transform.localScale = scale;
		return go.AddComponent<MirabexBundleCardSprite>();
	}

	/// <summary>
	/// カードの設定
	/// .bytes抜き
	/// </summary>
	/// <param name="id"></param>
	public void SetCard( int id, Action delegate_func = null, int renderOffset = 0 )
	{
		// カードマネージャーが見つかってない
		if( cardMngr == null ) { return; }

		// An unknown id yields an empty name, which SetCardSprite turns into card_00000.
		string bundleName = cardMngr.GetCardBundleName( id );
		SetCard( bundleName, delegate_func, renderOffset );
	}

	public void SetCard( string cardName, Action delegate_func = null, int renderOffset = 0 )
	{
		StartCoroutine( SetCardSprite( cardName, delegate_func, renderOffset ) ); 
	}
	
	private IEnumerator SetCardSprite( string cardName, Action delegate_func, int renderOffset = 0 )
	{
		// Rebuilds the name from its second underscore segment with five-digit padding. For
		// example, card_12 becomes card_00012 and card_00012_x stays card_00012. A name without an
		// underscore gives card_00000, and int.Parse throws on a non-numeric segment.
		string[] cardFileName = cardName.Split('_');
		int dummyID = 0;
		if(cardFileName.Length > 1 && cardFileName[1] != null && cardFileName[1].Length > 0) {
			dummyID = int.Parse(cardFileName[1]);
		}
		string newCardName = string.Format("card_{0:D5}", dummyID);
		
		// カードマネージャーが見つかってない
		if( cardMngr == null ) {
			yield break;
		}

		// 読み込み待ち
		while( !cardMngr.IsInit )
		{
			// Resumes each frame until the manager's effect bundle has loaded.
			yield return 0;
		}

		// カードのSsAnimデータを取得
		spCard = gameObject.GetComponent<GarbezaUIParts>();
		if( spCard == null ) {
			yield break;
		}

		if( spCard.Type != GarbezaUIParts.PartsType.SsAnim ) {
			yield break;
		}

		// SsAnimを生成
		CreateCardSsAnim();
		if( spCard.SsAnim == null ) {
			yield break;
		}

		// 描画優先フラグが違ったら設定変更
		if( renderOffset != 0 ) {
			spCard.UseSpecialRenderQueue = true;
			spCard.SpecialRenderQueue = renderOffset;
		}

		// カードテクスチャ設定
		setTextureCallback = delegate_func;
		// The callback is stored rather than called, because the texture arrives later through
		// CallbackGetTexture.
		SetCardTextureBundle( newCardName );
	}

	/// <summary>
	/// Synchronous variant: the manager must already be ready, the texture is applied at once, and
	/// delegate_func runs before the method returns.
	/// </summary>
	public bool SetCardDirect( Texture2D cardTexture, Action delegate_func = null, int renderOffset = 0 )
	{
		// カードマネージャーが見つかってない
		if( cardMngr == null ) { return false; }

		// 読み込みに失敗している
		if( !cardMngr.IsInit )
		{
			return false;
		}

		// カードのSsAnimデータを取得
		spCard = gameObject.GetComponent<GarbezaUIParts>();
		if( spCard == null ) {
			return false;
		}

		if( spCard.Type != GarbezaUIParts.PartsType.SsAnim ) {
			return false;
		}

		// SsAnimを生成
		CreateCardSsAnim();
		if( spCard.SsAnim == null ) {
			return false;
		}

		// カードテクスチャ設定
		SetCardTexture( cardTexture );

		// 描画優先フラグが違ったら設定変更
		if( renderOffset != 0 ) {
			spCard.UseSpecialRenderQueue = true;
			spCard.SpecialRenderQueue = renderOffset;
		}
		// Called directly here rather than through setTextureCallback, so it runs even when
		// SetCardTexture found no Chara part.
		if( delegate_func != null ) { delegate_func(); }

		return true;
	}
	
	/// <summary>
	/// SsAnimの作成
	/// </summary>
	/// <returns></returns>
	private bool CreateCardSsAnim()
	{
		// The SsSprite is created once per object, and later calls reuse it.
		if( cardSprite != null ) {
			return true;
		}

		bool result = true;
		
		SsAnimation ssa = Resources.Load("UI/SsAnim/AnimData/mirabexcard_ssa") as SsAnimation;
		if( ssa != null )
		{
			cardSprite = spCard.gameObject.AddComponent<SsSprite>();
			cardSprite.Animation = ssa;
			cardSprite.PlayAtStart = false;
			spCard.SetSsAnim( cardSprite );
			cardSprite.Pause();
			// Kept hidden until SetCardTexture has a texture to show.
			cardSprite.renderer.enabled = false;
		}
		else{
			result = false;
		}
		
		return result;
	}
	
	
	/// <summary>
	/// カードパーツにテクスチャをつける(カード付きイラストなどを除いた部分)
	/// </summary>
	/// <param name="bundleName"></param>
	public bool SetCardTextureBundle( string bundleName, string textureName = "" )
	{
		if (bundleMngr == null) {
			return false;
		}

		prevbundleFileName = bundleFileName;
		bundleFileName = bundleName;
		prevtextureFileName = textureFileName;
		textureFileName = ( textureName != string.Empty ) ? textureName : bundleName;
		// Repeating the previous bundle and texture returns false without reloading, and the
		// bundle already loaded is kept.
		if ((textureFileName == prevtextureFileName) && (bundleFileName == prevbundleFileName))
		{
			return false;
		}

		// 一つ前にロードしていたものを削除
		if (prevbundleFileName.Length > 0)
		{
			// Released before the new load, so the loader holds only one card bundle per sprite.
			bundleMngr.RemoveBundleData(prevbundleFileName);
		}

		if ( bundleMngr.IsExistBundle( bundleName, ".bytes" ) == false )
		{
			// A missing bundle falls back to card_00000 for both the bundle and texture names.
			// bundleFileName is updated too, so OnDestroy releases the bundle actually loaded.
			bundleName = defaultCardName;
			bundleFileName = defaultCardName;
			textureFileName = defaultCardName;
		}
		
		bundleMngr.LoadBundleObject( bundleName, CallbackGetTexture, ".bytes" );
		return true;
	}

	/// <summary>
	/// カードパーツにテクスチャをつける(カード付きイラストなどを除いた部分)
	/// </summary>
	/// <param name="cardTexture"></param>
	public void SetCardTexture(Texture2D cardTexture)
	{
		// A null texture leaves the renderer hidden and keeps any pending callback for a later
		// call.
		if (cardTexture == null) {
			return;
		}

		SsPart ssPart = cardSprite.GetPart("Chara");
		if( ssPart != null ) {
			cardMaterial = SpriteStudioAnimUtility.SetSSAnimPartTexture( ssPart, cardTexture );
			cardSprite.UpdateAlways( true );
			cardSprite.renderer.enabled = true;

			if( setTextureCallback != null ) {
				// Cleared after one call, so a later SetCardTexture does not run it again.
				setTextureCallback();
				setTextureCallback = null;
			}
		}
	}

	/// <summary>
	/// カードフレームに色をつける
	/// </summary>
	/// <param name="col"></param>
	public void SetColor(Color col)
	{
		// カードマネージャーが見つかってない
		if (cardMngr == null) {
			return;
		}

		// The returned materials are kept so OnDestroy can destroy them.
		mChangeMaterialList = SpriteStudioAnimUtility.SetSSAnimColor( cardSprite, col, null );
	}

	/// <summary>
	/// 属性によるフレームカーソル表示切替
	/// </summary>
	/// <param name="attrId">属性(AttributeID)</param>
	public void SetAttributeBar(AttributeId attrId)
	{
		SetAttributeBar((int)attrId);
	}

	public void SetAttributeBar(int param)
	{
		// カードマネージャーが見つかってない
		if (cardMngr == null) {
			return;
		}

		//ワクのとこ
		string attrBarName = "cardattr" + param;
		// Atlas sprite names are cardattr plus the number, so 3 gives cardattr3. The lookup
		// returns null while the manager is not initialized.
		int[] useFrameRect = cardMngr.GetSpriteRect(attrBarName);
	
		SsPart ssPart1 = cardSprite.GetPart("Attr");
		if( ssPart1 != null )
		{
			// A missing atlas entry for this attribute hides the bar; a found one is applied and shown.
			if( useFrameRect == null ) {
				ssPart1.SetPartsFixedHide( true );
			}
			else{
				SpriteStudioAnimUtility.SetSSUVRect( ssPart1, useFrameRect[0], useFrameRect[1], useFrameRect[2], useFrameRect[3], true );
				ssPart1.SetPartsFixedHide( false );
			}

			cardSprite.UpdateAlways( true );
		}

		// Recorded even when the Attr part is missing.
		attr = param;
	}

	
	/// <summary>
	/// エフェクト追加
	/// </summary>
	/// <param name="attrId"></param>
	/// <param name="rarityId"></param>
	public void AddEffect( AttributeId attrId, RarityId rarityId )
	{
		AddEffect( (int)attrId, (int)rarityId );
	}
	
	public void AddEffect( int param, int rarity )
	{
		// カードマネージャーが見つかってない
		if (cardMngr == null) {
			return;
		}
		// DestroyImmediate removes the old effect before the new one is built in the same frame.
		if( goEffect != null ) { DestroyImmediate( goEffect ); }
		if( goEffectTransform != null ) { DestroyImmediate( goEffectTransform ); }

		// エフェクトのPrefabを取得
		GameObject prefab = cardMngr.GetCardEffect( ( AttributeId )param, ( RarityId )rarity );
		if( prefab == null ) {
			// Rarities below 4, or an empty effect slot, fall back to this resource prefab.
			prefab = Resources.Load( "Prefabs/EffectTest" ) as GameObject;
		}

		if( prefab != null ) {
			goEffect = GarbezaUIUtility.AddChild( gameObject, null );
			goEffect.name = "BundleCardEffect_" + name;
			// Detached to the scene root so the card's scale and position are not inherited;
			// UpdateEffectPos copies the position each frame instead.
			goEffect.transform.parent = null;
			goEffect.transform.localScale = Vector3.one;
			goEffectParts = GarbezaUIUtility.AddChild( goEffect, prefab );
			goEffectParts.transform.localPosition = new Vector3( 0.0f, 0.0f, 30.0f );
			
			// An empty child of the card at local z 30; its world z sets the effect's depth in
			// UpdateEffectPos.
			goEffectTransform = GarbezaUIUtility.AddChild( gameObject, null );
			goEffectTransform.name = "EffectTransform";
			goEffectTransform.transform.localPosition = new Vector3( 0.0f, 0.0f, 30.0f );
		}
		// Stored even when no prefab was found and nothing was created.
		effect = param;
		rarityId = rarity;
	}
	
	/// <summary>
	/// エフェクト削除
	/// </summary>
	public void RemoveEffect()
	{
		if( goEffect == null ) {
			return;
		}
		GarbezaUIUtility.SafeDestroy( goEffect );
		goEffect = null;
		
		// If goEffectTransform is already gone, effect and rarityId keep their values.
		if( goEffectTransform == null ) {
			return;
		}
		GarbezaUIUtility.SafeDestroy( goEffectTransform );
		goEffectTransform = null;
		effect = 0;
		rarityId = 0;
	}
	

	/// <summary>
	/// エフェクト表示の切替
	/// </summary>
	public void ShowEffect( bool show )
	{
		if( goEffect == null ) {
			return;
		}
		
		if( goEffect.activeSelf == show ) { return; }

		goEffect.SetActive( show );
	}
	
	/// <summary>
	/// カードの位置を更新
	/// </summary>
	private void UpdateEffectPos()
	{
		if( goEffect == null ) {
			return;	
		}
		
		if( !goEffect.activeSelf ) {
			return;
		}

		// The root's z is forced to 0, so depth comes only from goEffectParts below.
		goEffect.transform.position = new Vector3( transform.position.x, transform.position.y, 0.0f );

		if( goEffectParts == null ){
			return;
		}
		if( goEffectTransform == null ){
			return;
		}		
		// Follows the card's depth through goEffectTransform's world z.
		goEffectParts.transform.localPosition = new Vector3( 0.0f, 0.0f, goEffectTransform.transform.position.z );
		
	}
	
	public void SetParticleScale( float scaleParam )
	{
		if( goEffect == null ) { return; }
		
		// Adds the scaler on first use and reuses it afterwards.
		GarbezaParticleScaler particleScaler = goEffect.GetComponent<GarbezaParticleScaler>();
		if( particleScaler == null ) {
			particleScaler = goEffect.AddComponent<GarbezaParticleScaler>();
		}
		
		particleScaler.SetParticleScale( scaleParam );
	}



	// コールバック ///////////////////////////////////////////////////////////
	private void CallbackGetTexture( AssetBundleHandle handle )
	{
		// テクスチャの取得
		Texture2D texture = null;
		if( handle == null ) { return; }
		AssetBundle bundle = handle.AssetBundle;
		if( bundle == null ) { return; }
		
		// textureFileName is read when the callback runs, so a newer SetCardTextureBundle call
		// made before this load completes changes which asset is looked up.
		texture = bundle.Load( textureFileName ) as Texture2D;
		SetCardTexture( texture );
	}


}
