/*
 * Renders one sprite as a four-vertex quad mesh built at runtime and in edit mode. Init creates a
 * one-submesh mesh, loads the atlas JSON into a new sprite list, resolves the stored sprite name
 * to its atlas rectangle and assigns the material. Setters for size and name, and
 * MakePixelPerfect, mark the quad dirty through _vertChanged. Each Update, UpdateMain rebuilds
 * positions, UVs and colors only when that flag is set and copies them into the mesh. Without a
 * material the quad shrinks to nothing and turns fully transparent.
 */
using UnityEngine;

/// <summary>
/// UIパーツ:スプライト
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class GarbezaUISprite : MonoBehaviour {

	/// <summary>
	/// Init sets this to one, so the arrays hold four vertices and there is one submesh and one
	/// material slot.
	/// </summary>
	private int _partsNum;								//パーツ数
	private MeshFilter _meshFilter;
	private MeshRenderer _meshRenderer;
	internal Material[] _materials;
	internal Mesh _mesh;
	internal Vector3[] _vertices;
	internal Vector2[] _uvs;
	internal Color[] _colors;
	/// <summary>
	/// Dirty flag read by UpdateMain; a change that does not set it leaves the mesh showing the old
	/// quad.
	/// </summary>
	internal bool _vertChanged;

	[SerializeField] private Material spriteMaterial;	//使用するマテリアル(テクスチャ)
	[SerializeField] private TextAsset spriteAtlasJson;	//スプライトアトラスのJSON
	[SerializeField] private string spriteName;			//スプライト名(英字名)
	/// <summary>
	/// Atlas rectangle of the current sprite in pixels; while it is null the whole texture is
	/// mapped onto the quad.
	/// </summary>
	[SerializeField] private GarbezaUISpriteParts spriteRect;
	[SerializeField] private GarbezaUISpriteList spriteList;

	[SerializeField] private int spriteWidth = 100;		//表示サイズ横
	[SerializeField] private int spriteHeight = 100;	//表示サイズ縦

	//スプライトサイズ
	public Vector2 SpriteSize{
		get{ return new Vector2((float)spriteWidth,(float)spriteHeight); }
		set{
			// Components are truncated to int, so a width of 99.9 becomes 99.
			spriteWidth = (int)value.x;
			spriteHeight = (int)value.y;
			_vertChanged = true;
		}
	}

	//ピクセルパーフェクト
	public void MakePixelPerfect() {
		// Copies the atlas rectangle's pixel size to the display size; with no sprite resolved it
		// does nothing.
		if(spriteRect == null) return;
		spriteWidth = (int)spriteRect.outer.width;
		spriteHeight = (int)spriteRect.outer.height;
		_vertChanged = true;
	}

	//スプライトマテリアル
	public Material SpriteMaterial{ get{ return spriteMaterial; } }
	//スプライトアトラスのJSON
	public TextAsset SpriteAtlasJson{ get{ return spriteAtlasJson; } }
	
	//スプライト名
	//※スプライトアトラスが設定されていない場合は意味がない
	public string SpriteName{
		get{ return spriteName; }
		set{
			// The rectangle is cleared before any check, so an unknown name or a missing list
			// leaves spriteRect null while spriteName and the dirty flag stay unchanged.
			spriteRect = null;
			if(spriteList == null) return;
			if(!spriteList.IsSpriteParts(value)) return;
			spriteList.GetSpriteParts(value, out spriteRect);
			spriteName = value;
			_vertChanged = true;
		}
	}
	
	//スプライトリスト
	public bool IsSpriteList{
		get{
			if(spriteList == null) return false;
			return spriteList.partsDic.Count > 0 ? true : false;
		}
	}
	
	//スプライト名リストを取得する
	//※スプライトアトラスが設定されていない場合は意味がない
	public string[] GetSpriteList() {
		if(spriteList == null) return null;
		return spriteList.GetSpriteList();
	}
	public GarbezaUISpriteParts GetSpriteRect(string name) {
		if(spriteList == null) return null;
		GarbezaUISpriteParts result;
		spriteList.GetSpriteParts(name, out result);
		return result;
	}

	//UVパーツ座標取得
	public Rect GetUVRect(GarbezaUISpriteParts parts) {
		if(spriteList == null) return new Rect();
		// Converts pixels to 0..1 texture coordinates, then flips vertically: in a 256-high
		// texture, a rect at y 0 with height 64 gives yMin 0 and yMax 0.25, which become 0.75 and
		// 1.
		Rect tempRect = new Rect(parts.outer.xMin / spriteList.textureWidth, parts.outer.yMin / spriteList.textureHeight,
								 parts.outer.width / spriteList.textureWidth, parts.outer.height / spriteList.textureHeight);
		Rect result = tempRect;
		result.yMin = 1 - tempRect.yMax;
		result.yMax = 1 - tempRect.yMin;
		return result;
	}
	
	//テクスチャサイズ取得
	public Vector2 GetTextureSize() {
		if(spriteList == null) return Vector2.zero;
		return new Vector2(spriteList.textureWidth, spriteList.textureHeight);
	}

	//マテリアルが持つテクスチャ
	public Texture2D GetTexture() {
		if(spriteMaterial == null) return null;
		return spriteMaterial.mainTexture as Texture2D;
	}
	
	//初期化
	void Awake() {
		// Init runs here so the mesh, arrays and sprite list exist before Update or the public
		// setters use them.
		Init();
	}
	
	//1フレーム目更新前処理
	void Start() {
	}
	
	//毎フレーム処理
	void Update() {
		// UpdateMain returns at once unless the quad is dirty, so calling it every frame costs
		// only a flag check.
		UpdateMain();
	}
	
	//削除時処理
	void OnDestroy() {
		//後片付け
		DestroyImmediate(_mesh);
	}

	//初期化
	void Init() {
		//Meshコンポーネント
		SetupMeshComponent();

		//マテリアル
		_partsNum = 1;
		// A new list is built on every Init, so atlas data comes only from spriteAtlasJson and any
		// serialized list contents are replaced.
		spriteList = new GarbezaUISpriteList();
		if(spriteAtlasJson != null) {
			SetSpriteAtlas(spriteAtlasJson);
			if(spriteName != null && spriteName.Length > 0) {
				// Going through the setter looks the stored name up in the atlas just loaded and
				// fills spriteRect.
				SpriteName = spriteName;
			}
		}
		// A null spriteMaterial leaves the slot empty, and SetPartsVertices then hides the quad.
		_materials = new Material[_partsNum];
		if(spriteMaterial != null) {
			_materials[0] = spriteMaterial;
		}

		int partsVertexNum = _partsNum * 4;
		_vertices = new Vector3[partsVertexNum];
		_uvs = new Vector2[partsVertexNum];
		_colors = new Color[partsVertexNum];

		//メッシュ
		_mesh = new Mesh();
		_mesh.vertices = _vertices;
		_mesh.subMeshCount = _partsNum;

		_meshRenderer.sharedMaterials = _materials;

		//UV情報
		_mesh.vertices = _vertices;
		_mesh.uv = _uvs;
		_mesh.colors = _colors;

		//メッシュ情報の更新
		_mesh.RecalculateNormals();
		_mesh.RecalculateBounds();

		//メッシュ登録
		_meshFilter.sharedMesh = _mesh;
		_meshFilter.sharedMesh.name = "GarbezaUISpriteMesh";
		
		//更新報を呼び出して描画
		_vertChanged = true;
		// Marking dirty and calling UpdateMain shapes the quad now rather than on the first
		// Update.
		UpdateMain();
	}
	
	//マテリアルをセットする
	public void SetMaterial(Material newMat) {
		spriteMaterial = newMat;
		// Needs Init to have run, since _materials and _meshRenderer are set up there.
		_materials[0] = newMat;
		_meshRenderer.sharedMaterials = _materials;
	}
	
	//スプライトアトラスをセットする
	public void SetSpriteAtlas(TextAsset newText) {
		spriteAtlasJson = newText;
		// Imports into the list Init created, so it must not be called before Init.
		spriteList.Import(spriteAtlasJson, null);
	}

	//Rendererのセットアップ
	void SetupMeshComponent() {
		// Components are looked up once and cached; RequireComponent makes sure both exist on the
		// object.
		if(!_meshFilter) {
			_meshFilter = GetComponent<MeshFilter>();
		}
		if(!_meshRenderer) {
			_meshRenderer = GetComponent<MeshRenderer>();
		}
		_meshRenderer.castShadows = false;
		_meshRenderer.receiveShadows = false;
	}
	
	//描画情報の変更をチェック&対応
	public void UpdateMain() {
		// Assigning the arrays again is what pushes the edited values into the mesh.
		if (_vertChanged) {
			
			//画像サイズでUV領域の更新
			SetPartsVertices("test", 0, Vector3.zero, true);
			
			//UV情報
			_mesh.vertices = _vertices;
			_mesh.uv = _uvs;
			_mesh.colors = _colors;
			
			// Cleared after the rebuild because SetPartsVertices sets the flag itself.
			_vertChanged = false;
		}
	}
	
	//パーツの描画情報を更新する
	void SetPartsVertices(string strName, int partsID, Vector3 anchor, bool show) {
		// Each part owns four consecutive vertices, so part 0 uses indices 0 to 3.
		int startVertexIdx = partsID * 4;
		Rect rec;
		float alpha = 1.0f;
		if(!show) {
			alpha = 0;
		}

		//サイズ
		int spriteW = spriteWidth;
		int spriteH = spriteHeight;

		//マトリクス
		Matrix4x4 matrix = Matrix4x4.identity;

		//マテリアルがなければ、表示しない
		if(spriteMaterial == null) {
			alpha = 0.0f;
			// Without a material the quad collapses to a point as well as becoming transparent.
			spriteW = spriteH = 0;
		}

		//チェック
		if (_vertices != null) {
			
			// Integer halving truncates: width 101 gives a half width of 50, so the quad ends up
			// 100 units wide.
			spriteW = spriteW / 2;
			spriteH = spriteH / 2;
			// Corners run top-left, top-right, bottom-right, bottom-left; the UV and triangle
			// orders below depend on this order.
			_vertices[startVertexIdx + 0] = matrix.MultiplyPoint3x4(new Vector3(-spriteW, spriteH, 0) );
			_vertices[startVertexIdx + 0] += anchor;
			
			_vertices[startVertexIdx + 1] = matrix.MultiplyPoint3x4(new Vector3(spriteW, spriteH, 0) );
			_vertices[startVertexIdx + 1] += anchor;
			
			_vertices[startVertexIdx + 2] = matrix.MultiplyPoint3x4(new Vector3(spriteW, -spriteH, 0) );
			_vertices[startVertexIdx + 2] += anchor;
			
			_vertices[startVertexIdx + 3] = matrix.MultiplyPoint3x4(new Vector3(-spriteW, -spriteH, 0) );
			_vertices[startVertexIdx + 3] += anchor;

			_vertChanged = true;
		}

		//UVの座標
		if (_uvs != null) {
			//UV座標
			if(spriteRect != null) {
				rec = GetUVRect(spriteRect);
				// UVs follow the same corner order; after the flip in GetUVRect, yMax is the top
				// edge of the sprite.
				_uvs[startVertexIdx + 0] = new Vector2(rec.xMin, rec.yMax);
				_uvs[startVertexIdx + 1] = new Vector2(rec.xMax, rec.yMax);
				_uvs[startVertexIdx + 2] = new Vector2(rec.xMax, rec.yMin);
				_uvs[startVertexIdx + 3] = new Vector2(rec.xMin, rec.yMin);
			}else{
				// With no atlas rectangle the full texture is mapped.
				_uvs[startVertexIdx + 0] = new Vector2(0.0f, 1.0f);
				_uvs[startVertexIdx + 1] = new Vector2(1.0f, 1.0f);
				_uvs[startVertexIdx + 2] = new Vector2(1.0f, 0.0f);
				_uvs[startVertexIdx + 3] = new Vector2(0.0f, 0.0f);
			}
		}

		//UVの色
		if (_colors != null) {
			//頂点色(アルファは常に変更する)
			_colors[startVertexIdx + 0] = new Color(1, 1, 1, alpha);
			_colors[startVertexIdx + 1] = new Color(1, 1, 1, alpha);
			_colors[startVertexIdx + 2] = new Color(1, 1, 1, alpha);
			_colors[startVertexIdx + 3] = new Color(1, 1, 1, alpha);
		}
		
		//三角ポリゴンの配列
		int[] tri	  = new int[]{
			startVertexIdx + 0, startVertexIdx + 1, startVertexIdx + 2,
			startVertexIdx + 2, startVertexIdx + 3, startVertexIdx + 0
		};
		// Triangles 0-1-2 and 2-3-0 run clockwise as seen by a camera looking along +Z, which
		// Unity treats as the front face, and they fill submesh partsID.
		_mesh.SetTriangles(tri, partsID);
		
		//法線/境界ボックス
		_mesh.RecalculateNormals();
		_mesh.RecalculateBounds();
	}
}
