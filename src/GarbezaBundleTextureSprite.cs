/*
 * Shows a texture loaded from an asset bundle through an NGUI sprite, giving each instance its own
 * atlas and material copy whose main texture is swapped. InitBundleTextureParts builds the atlas
 * and hides the object. SetTexture asks the shared GarbezaAssetBundleLoader for the bundle;
 * CallbackGetTexture then pulls the texture out, passes it to UpdateTexture and shows the object
 * again. When the texture changes, the previous bundle's reference is released, and once its count
 * reaches zero the old texture and atlas are discarded and rebuilt. OnDestroy releases the current
 * bundle the same way.
 */
using UnityEngine;

public class GarbezaBundleTextureSprite : MonoBehaviour
{
	private GarbezaAssetBundleLoader bundleMngr;
	private GarbezaUIParts spTex;
	public UISprite uisprite;
	private UIAtlas atlasObj;
	
	/// <summary>
	/// A per-instance copy of the Resources material, so setting its texture does not change other
	/// sprites.
	/// </summary>
	private Material matObj;

	private string bundleFileName = string.Empty;
	/// <summary>
	/// The bundle used before the latest SetTexture call; UpdateTexture releases it when the
	/// texture changes.
	/// </summary>
	private string prevbundleFileName = string.Empty;

	private string textureFileName = string.Empty;
	private string prevtextureFileName = string.Empty;

	void Awake()
	{
		Init ();
	}
	
	void OnDestroy()
	{
		// Only a bundle that this sprite loaded itself (SetTexture) is released here.
		if (bundleMngr != null && bundleFileName != string.Empty && matObj != null && matObj.mainTexture != null)
		{
			CallbackDestroyed();
		}
		// マテリアルの破棄はDestroyからだと参照が残っててデストロイされないことがあるので
		// ここで実施
		if (matObj != null)
		{
			Destroy( matObj);
		}
	}

	//----------------------------------------
	// Function
	//----------------------------------------
	public bool Init()
	{
		if (bundleMngr != null)
		{
			return true;
		}

		// This is the same lookup as GarbezaAssetBundleLoader.GetBundleLoader: the loader lives on
		// the GameSystem object and is added there if absent.
		GameObject goObj = GameObject.Find ("GameSystem");
		
		if (goObj != null)
		{
			bundleMngr = goObj.GetComponent<GarbezaAssetBundleLoader>();
			if (bundleMngr == null)
			{
				bundleMngr = goObj.AddComponent<GarbezaAssetBundleLoader>();
			}
		}
		
		return (bundleMngr != null) ? true : false;
	}

//作るときに、テクスチャ名とサイズ、位置、アンカー等を渡して作り出し
	public static GarbezaBundleTextureSprite CreateBundleTextureParts(string newPartsName, Vector3 position, Vector3 scale, GameObject parent,  System.Action callback = null)
	{
		GameObject newObj = GarbezaUIParts.CreateSprite(parent);
		newObj.name = newPartsName;
		newObj.transform.localPosition = position;
		newObj.transform.localScale = scale;

		return newObj.AddComponent<GarbezaBundleTextureSprite> ();
	}

	public void InitBundleTextureParts(System.Action callback = null)
	{
		spTex = GetComponent<GarbezaUIParts>();
		
		SetNewAtlas (gameObject);

		gameObject.SetActive (false);

		// The field is static, so every instance shares one callback and the last call here
		// replaces it for all of them.
		SetTextureCallback = callback;
	}

	//-----
	//ここでアトラステクスチャを作ってテクスチャ登録してる
	void SetNewAtlas(GameObject goSprite)
	{
		// ロードするときのハンドルをデストロイする。ロードによるUnityのバグに対するワークアラウンド
		if(matObj != null)
		{
			// Destroys the previous material copy before a new one is made, so rebuilding does not
			// leave it behind.
			Destroy( matObj);
		}
		GameObject atlasPrefab = (GameObject)Resources.Load("CutSceneChara/CutSceneCharaAtlas");

		//Materialは作成する
		Material mat = (Material)Resources.Load("CutSceneChara/CutSceneMaterial");
		
		GameObject newAtlas = GarbezaUIUtility.AddChild(goSprite, atlasPrefab);
		
		atlasObj = newAtlas.GetComponent<UIAtlas>();
		
		matObj = new Material(mat);

		atlasObj.spriteMaterial = matObj;
		
		// Needs spTex already set, which InitBundleTextureParts does before calling this.
		uisprite = spTex.GetComponent<UISprite>();
		uisprite.atlas = atlasObj;
		uisprite.spriteName = "chara";
	}

	//-------------------------------------
	// アトラススプライトの色指定
	//-------------------------------------

	public void SetColor(Color col)
	{
		if (uisprite == null)
		{
			uisprite = spTex.GetComponent<UISprite>();
			if (uisprite == null)
			{
				return;
			}
		}
		
		uisprite.color = col;
	}

	//--------------------------------------------------
	// テクスチャの切り替え （ハイブリッドテクスチャ用・．bytesを自動付加してアセットバンドルロード）
	//--------------------------------------------------
	public bool SetTexture(string bundleName, string textureName="")
	{
		if (bundleMngr == null)
		{
			return false;
		}

		prevbundleFileName = bundleFileName;
		bundleFileName = bundleName;

		prevtextureFileName = textureFileName;
		// An empty textureName means the asset shares its bundle's name; for example,
		// SetTexture("chara_002") loads asset chara_002 from bundle chara_002.
		textureFileName = (textureName != string.Empty) ? textureName : bundleName;

		// Repeating the previous pair returns false and starts no load, so no extra reference is
		// taken.
		if (textureFileName == prevtextureFileName &&
			bundleFileName  == prevbundleFileName)
		{
			return false;
		}

		bundleMngr.LoadBundleObject (bundleName, CallbackGetTexture);
		
		return true;
	}

	//------------------------------------------------------
	// 表示の切り替え (パーツスプライトを"gameObject"としている)
	//   ○Textureの表示切り替えはこれ
	//------------------------------------------------------
	public void UpdateTexture(Texture2D tex)
	{
		//使う場面が増えれば呼ばれた時に作ればよい
		Texture2D newTex = tex; 
		// A null texture, such as one whose name is absent from the bundle, falls back to a test
		// texture from Resources.
		if (tex == null)
		{
			const string testTexResouce = "CutSceneChara/chara_001";
			newTex = (Texture2D) Resources.Load(testTexResouce);
		}
		if (newTex == null)
		{
			return;
		}
		
		if (bundleMngr == null)
		{
			return;
		}

		if (matObj == null)
		{
			return;
		}

		if (spTex == null)
		{
			return;
		}

		if (spTex.Sprite == null)
		{
			spTex.UpdatePartsParam ();
		}

		// Only a different texture that is already set triggers the release; the first texture
		// just fills the empty material.
		if (matObj.mainTexture != null && matObj.mainTexture != newTex)
		{
			spTex.gameObject.SetActive(false);
			bool isUnload = bundleMngr.RemoveBundleData(prevbundleFileName);
			
			// True only when that was the last reference; otherwise the old atlas is kept and only
			// its texture is replaced below.
			if (isUnload == true)
			{
				Resources.UnloadAsset(matObj.mainTexture);
				GarbezaUIUtility.SafeDestroy(atlasObj.gameObject);
				
				//色々なリソースの参照が外れないので、作り直す
				SetNewAtlas(spTex.gameObject);
			}
		}

		// After a rebuild this writes to the new atlas's material.
		atlasObj.spriteMaterial.mainTexture = newTex;

		// The atlas sprite "chara" is resized to the texture so the widget takes the texture's
		// width and height.
		UISpriteData SpriteData = spTex.Sprite.atlas.GetSprite("chara");
		SpriteData.width = newTex.width;
		SpriteData.height = newTex.height;

		spTex.Sprite.SetDimensions(SpriteData.width, SpriteData.height);
	}

	//--------
	// コールバック
	// アセットバンドルからロードした画像のセットを行う
	private void CallbackGetTexture(AssetBundleHandle handle)
	{
		Texture2D texObj = null;
		
		if (handle == null)
		{
			return;
		}
		AssetBundle assetBundle = handle.AssetBundle;
		
		if (assetBundle == null)
		{
			return;
		}
		
		// アセットバンドルから画像を取り出し
		texObj = assetBundle.Load(textureFileName) as Texture2D;
		
		// テクスチャを当ててアプリでもっているTexture2Dを切り替え
		UpdateTexture(texObj);
		if (spTex != null)
		{
			spTex.gameObject.SetActive(true);
		}
		// This is the static callback, so it is the one from the most recent
		// InitBundleTextureParts on any instance.
		if (SetTextureCallback != null)
		{
			SetTextureCallback();
		}
	}
	
	
	public static System.Action SetTextureCallback = null;
	
	//--------
	// 破棄されるときは本当にテクスチャを破棄する
	private void CallbackDestroyed()
	{
		// The material is destroyed even when other references keep the bundle loaded; only the
		// texture and atlas wait for the last release.
		if (matObj != null && atlasObj != null)
		{
			// マテリアルのメインテクスチャ削除で完全削除
			bool isUnload = bundleMngr.RemoveBundleData(bundleFileName);
			
			if (isUnload == true)
			{
				Resources.UnloadAsset(matObj.mainTexture);
				GarbezaUIUtility.SafeDestroy(atlasObj.gameObject);
			}
			// マテリアルの破棄はデストロイメソッド中で参照残っててデストロイされないことがあるので
			// ここで実施
			Destroy(matObj);
		}
	}
}
