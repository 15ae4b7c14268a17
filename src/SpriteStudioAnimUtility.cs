/*
 * Static helpers around SsSprite. They create sprite objects from Resources, either from a prefab
 * or as a bare object given an SsAnimation. They swap textures and tint colours by building copied
 * materials and pushing them into parts with ChangeMaterial, and they set UV rectangles from atlas
 * sprite names. Texture and colour changes follow the same pattern: build replacement materials
 * keyed by shader name or material name, then walk the parts from index 1 of PartResList and swap
 * those whose material matches a key. Materials made by SetSSAnimColor stay in the sprite's
 * mChangeMaterialList until they are released through DestroyMaterialList.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SpriteStudioAnim制御情報
/// </summary>
public class SpriteStudioAnimUtility {

    //--------------------------------------------------
    /// <summary>
    /// SpriteStudioAnimの生成
    /// 
    /// 生成時の名前は任意に決めることができて、
    /// 親がNULLなら1.0スケールCANVAS出の左下が原点
    /// </summary>
    //--------------------------------------------------
    public static SsSprite CreateSSAnimObject(string name, string animDataPath, GameObject parent = null) {
        // A missing resource gives null, so callers must check the result; the name is used only
        // for the new object.
        GameObject animPrefab = (GameObject)Resources.Load(animDataPath);
        if (animPrefab == null) {
            return null;
        }

        // GetComponent gives null when the created object has no SsSprite.
        GameObject obj = GarbezaUIUtility.CreateGameObject(name, parent, animPrefab);
        return obj.GetComponent<SsSprite>();
    }

    //--------------------------------------------------
    /// <summary>
    /// SpriteStudioAnim__ランタイムにデータを送る__の生成
    /// 
    /// 生成時の名前は任意に決めることができて、
    /// 親がNULLなら1.0スケールCANVAS出の左下が原点
    /// </summary>
    //--------------------------------------------------
    public static SsSprite CreateSSAnimObject2(string name, string animDataPath, GameObject parent = null) {
        // The as-cast gives null when the asset is missing or is not an SsAnimation, and that null
        // is still assigned to Animation below.
        var data  = Resources.Load(animDataPath,typeof(SsAnimation)) as SsAnimation;
        GameObject obj = null;
        SsSprite ss    = null;
        // The object is created without a prefab, so the SsSprite is added here rather than found.
        obj = GarbezaUIUtility.CreateGameObject(name, parent, (GameObject)null);
        if( obj != null){
            ss = obj.AddComponent<SsSprite>();
            ss.Animation = data;
        }
        return ss;
    }

    //--------------------------------------------------
    /// <summary>
    /// SpriteStudioAnimの生成で１回で消えるやつ
    /// 
    /// 生成時の名前は任意に決めることができて、
    /// 親がNULLなら1.0スケールCANVAS出の左下が原点
    /// </summary>
    //--------------------------------------------------
    public static bool CreateSSAnimObjectOnce(string name, string animDataPath, GameObject parent = null) {
        // 必要があれば追加できるように作った。
        SsSprite obj = CreateSSAnimObject(name, animDataPath, parent);
        // Unity's bool conversion on an Object counts a null or destroyed sprite as false.
        if(obj){
            // Set to play once and destroy itself at the end, so the object removes itself after
            // one run and the caller gets no reference to it.
            obj.PlayCount        = 1;
            obj.DestroyAtEnd     = true;
            obj.Play();
        }else{
            // 効果アニメはやっても無理だし、良いかも知れない
            return false;
        }
        return true;
    }

    #region テクスチャ関連

    //--------------------------------------------------
    // オブジェクトにテクスチャを設定する、
    // 設定時に名前を指定すればそのテクスチャのみ変更する。
    //--------------------------------------------------
    public static bool SetSSAnimTexture2D(SsSprite spriteObject, Texture2D tex, string orgTextureName = "" ) {
        if (spriteObject == null) {
            return false;
        }
        if (tex == null) {
            return false;
        }

        // Replacement materials keyed by shader name, so at most one copy is made per shader; for
        // example, two source materials sharing a shader yield one copy, taken from the first.
        Dictionary<string, Material> reLoadMat = new Dictionary<string, Material>();
        reLoadMat.Clear();

        foreach (var refrenceMat in spriteObject._materials) {
            if (refrenceMat != null){
                // Without a filter, each shader gets a copy; with a filter, only materials whose
                // current texture name equals orgTextureName do.
                if(orgTextureName == string.Empty){
                    if (!reLoadMat.ContainsKey(refrenceMat.shader.name)) {
                        Material newMat = new Material(refrenceMat);
                        newMat.mainTexture = tex;
                        reLoadMat.Add(refrenceMat.shader.name, newMat);
                    }
                }else if (!reLoadMat.ContainsKey(refrenceMat.shader.name) && refrenceMat.mainTexture.name.Equals(orgTextureName)) {
                    Material newMat = new Material(refrenceMat);
                    newMat.mainTexture = tex;
                    reLoadMat.Add(refrenceMat.shader.name, newMat);
                }
            }
        }
        // Starts at 1, so index 0 of PartResList is skipped, as the colour helper also does.
        for (int i = 1; i < spriteObject.PartResList.Length; ++i) {

            SsPart sspart = spriteObject.GetPart(i);
            
            if (sspart) {
                Material mat = sspart.GetMaterial();
                if( mat == null ){
                    continue;
                }
                // With a filter, parts showing a different texture are skipped; parts with no
                // texture still pass on to the lookup.
                if( (orgTextureName.Length > 0) && (mat.mainTexture != null) && (orgTextureName.CompareTo(mat.mainTexture.name) != 0) ){
                    continue;
                }
                Material srcMat = null;
                // The lookup uses the part's current shader name, so a part is changed only when a
                // copy for that shader was built above.
                reLoadMat.TryGetValue(mat.shader.name, out srcMat);

                if (srcMat != null) {
                    sspart.ChangeMaterial(srcMat);
                    // The image size is set to the new texture's size and the UVs are worked out
                    // again, so the part maps onto the new texture.
                    sspart.SetImageSize(tex.width, tex.height);
                    sspart._res.CalcUVs(0, 0, 0, 0, false, 0, 0);
                }
            }
        }
        return true;
    }


    //--------------------------------------------------
    /// <summary>
    /// スプライトスタジオアニメオブジェクトにテクスチャを設定する
    /// </summary>
    //--------------------------------------------------
    public static bool SetSSAnimTexture( SsSprite spriteObject, string atlasName, string orgTextureName = "" ) {
        return false;
    }


    //--------------------------------------------------
    /// <summary>
    /// スプライトスタジオアニメパーツにテクスチャを設定する
    /// Texture2Dを渡してください
    /// </summary>
    //--------------------------------------------------
    public static Material SetSSAnimPartTexture(SsPart sspart, Texture2D texData ){
        if (sspart == null) {
            return null;
        }
        if (texData == null) {
            return null;
        }
        // Needs the part's manager, which holds the per-sprite material cache.
        if (sspart._mgr == null) {
            return null;
        }
        if (sspart._mgr.mChangeMaterialList == null) {
            // The cache is created on first use.
            sspart._mgr.mChangeMaterialList = new Dictionary<string, Material>();
        }
        Material newMat;
        // The copy is made from the part's own material and kept per shader and texture, so
        // parts sharing both reuse one material and other parts keep their own texture.
        Material srcMat = sspart.GetMaterial();
        if (srcMat == null) {
            // Falls back to the manager renderer's material when the part has none; Unity's
            // renderer.material gives that renderer its own instance.
            srcMat = sspart._mgr.renderer.material;
        }
        // The key joins the shader name and the texture's instance id; for example, shader S with
        // a texture of instance id 1234 gives S_1234.
        string matKey = srcMat.shader.name + "_" + texData.GetInstanceID();
        // A cached material that has since been destroyed compares equal to null in Unity, so it
        // is built again and overwrites the entry.
        if (!sspart._mgr.mChangeMaterialList.TryGetValue(matKey, out newMat) || newMat == null) {
            newMat = new Material(srcMat);
            newMat.mainTexture = texData;
            sspart._mgr.mChangeMaterialList[matKey] = newMat;
        }
        sspart.ChangeMaterial(newMat);
        // Size and UVs are updated after the material is applied.
        sspart.SetImageSize(texData.width, texData.height);
        sspart._res.CalcUVs(0, 0, 0, 0, false, 0, 0);
        return newMat;
    }

    //--------------------------------------------------
    /// <summary>
    /// スプライトスタジオアニメパーツにテクスチャを設定する
    /// Texture2Dを渡してください
    /// </summary>
    //--------------------------------------------------
    public static Material SetSSAnimPartTexture(SsPart sspart, string atlasName){
        return null;
    }

    //--------------------------------------------------
    /// <summary>
    /// texDataで設定したTexture2Dの削除を行います。
    /// </summary>
    //--------------------------------------------------
    public static bool RemoveSSAnimTexture(SsPart sspart){
        if (sspart == null) {
            return false;
        }
        Material mat= sspart.GetMaterial();
        if(mat != null){
            // Only the texture is unloaded and the part keeps its material; true is returned for
            // any non-null part, even one without a material.
            Resources.UnloadAsset(mat.mainTexture);
        }
        return true;
    }
    
    #endregion

    #region カラー関連
    //--------------------------------------------------
    /// <summary>
    /// 特定のパーツに特定のカラーを設定する
    /// 全体のカラーを変更するときはstrPartsをnullにしてください
    /// 戻り値のmaterial配列は任意なら保持しておいてください
    /// </summary>
    //--------------------------------------------------
    public static Dictionary<string, Material> SetSSAnimColor(SsSprite spriteObject, Color targetCol, string[] strParts = null ) {
        if (spriteObject == null) {
            return null;
        }
        // 設定しなおしはChangeMaterialListを初期化して行う。
        spriteObject.DestroyMaterialList();

        Material  refrenceMat;
        Material  newMat;
        // One shader type is used for every tinted copy: colour blend Non, alpha blend Mix and
        // material colour blend Mul.
        SsShaderType shaderType = SsShaderManager.EnumToType (SsColorBlendOperation.Non,
                                                             SsAlphaBlendOperation.Mix,
                                                             SsMaterialColorBlendOperation.Mul);
        // 色を付け加えるMaterialは24bitColor
        foreach (Material mat in spriteObject._materials) {
            if (mat == null) {
                continue;
            }
            // Skipping names already present keeps the Add below from throwing when two materials
            // share a name; the first material's copy is used for both.
            if (spriteObject.mChangeMaterialList.Count != 0) {
                spriteObject.mChangeMaterialList.TryGetValue(mat.name, out refrenceMat);
                if (refrenceMat != null) {
                    continue;
                }
            }

            newMat = new Material(mat);
            // Matarialに色（アルファ）を加算する時のShaderを取得
            newMat.shader = SsShaderManager.Get (shaderType, false);

            // 現在はInGame内でアルファブレンドをさせる関係でカラーを1/2している
            Color inColor;
            // RGB is halved and alpha kept; for example, white (1, 1, 1, 1) becomes (0.5, 0.5,
            // 0.5, 1).
            inColor.r = targetCol.r / 2;
            inColor.g = targetCol.g / 2;
            inColor.b = targetCol.b / 2;
            inColor.a = targetCol.a;
            // すべてのパーツに同じ色を設定する
            newMat.color = inColor;
            // 混合された新規マテリアルを追加する。
            spriteObject.mChangeMaterialList.Add(mat.name, newMat);
        }
        // パーツのロードと変更
        for (int i = 1; i < spriteObject.PartResList.Length; ++i) {
            SsPart sspart = spriteObject.GetPart(i);
            if (sspart) {
                if (sspart.GetMaterial() == null) {
                    continue;
                }
                // With a name list, only the listed parts change; with null, every part that has a
                // material does.
                if (strParts != null) {
                    bool isChange = false;
                    foreach (string partsName in strParts) {
                        if (partsName.CompareTo(sspart._res.Name) == 0) {
                            isChange = true;
                        }
                    }
                    if (!isChange) {
                        continue;
                    }
                }
                // Parts whose material name has no entry in the list keep their current material.
                spriteObject.mChangeMaterialList.TryGetValue(sspart.GetMaterial().name, out newMat);
                if (newMat != null) {
                    sspart.ChangeMaterial(newMat);
                }
            }
        }
        spriteObject.UpdateAlways(true);

        // Returns the sprite's own dictionary, not a copy; SsSpritePlayerBase hands it to
        // DestroyMaterialList before the next colour change.
        return spriteObject.mChangeMaterialList;
    }
    
    //--------------------------------------------------
    /// <summary>
    /// SetSSAnimColorで生成されるリストの破棄を行います
    /// </summary>
    //--------------------------------------------------
    public static void DestroyMaterialList(Dictionary<string, Material> materialList){
        if (materialList == null) {
            return;
        }
        // SetSSAnimColorで生成したマテリアルを削除する
        foreach (Material mat in materialList.Values) {
            if (mat != null) {
                // Unity's Destroy takes effect at the end of the frame. The Clear below then
                // empties the caller's dictionary too, and for a list returned by SetSSAnimColor
                // that is the sprite's mChangeMaterialList.
                UnityEngine.Object.Destroy(mat);
            }
        }
        materialList.Clear();
    }

    #endregion

    #region UVとサイズのManupilate


    //--------------------------------------------------
    /// <summary>
    /// Texture/Atlasからパーツに必要な切り抜き部分のみ取り出す
    /// もともとはAtlasを２つの状態で利用していたのを１つに統合する意味で作成したもの。
    /// Atlasからpartのサイズ変更（切り抜き・指定切り抜こうサイズ変更）
    /// </summary>
    //--------------------------------------------------
    public static void SetSSUVRect( SsPart part, int iX, int iY, int iW, int iH, bool autoUpdate = true ){
        if (part == null) {
            return;
        }
        // Null-guarded forward to SetUVDirectly, with autoUpdate passed on as it is.
        part.SetUVDirectly(iX, iY, iW, iH, autoUpdate);
    }

    //--------------------------------------------------
    /// <summary>
    /// 
    /// 取り扱うテクスチャ（主にテクスチャアトラス）から
    /// 必要部分のみ切り出し、anim側に登録を行う。
    /// </summary>
    //--------------------------------------------------
    public static bool SetSSUVRect( SsPart part, string spriteName, bool autoUpdate = true ){
        
        if ( part == null ){
            return false;
        }

        if(part._material == null ){
            return false;
        }

        if(part._material.mainTexture == null){
            return false;
        }

        bool ret = false;
        UnityEngine.Rect rect;
        // The atlas is chosen by the name of the part's current main texture.
        ret = Toolbox.UIManager.GetAtlasSpriteRect(part._material.mainTexture.name, spriteName, out rect );
        // On a hit, the Rect's float fields are cut down to ints; on a miss, the UV rect is set to
        // all zeros and false is returned.
        if(ret){
            // UIAtlas.Spriteと合わせる型へ変換（アトラスの場合はTextureのサイズそのまま）
            SetSSUVRect( part, (int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height,  autoUpdate );
            
        }else{
            // 見つからないよ...
            SetSSUVRect( part, 0, 0, 0, 0,  autoUpdate );
        }
        return ret;     
    }
    
    //--------------------------------------------------
    /// <summary>
    /// SetSSPartsUVRectの位置（pivot）下記を変更する版
    /// 
    /// __NOTICE__
    /// __現在未対応__
    /// </summary>
    //--------------------------------------------------
    public static bool SetSSPartOffsetXY( SsPart part, string spriteName, int offsetX, int offsetY ){

        return false;
     }
    
    public static bool SetSSPartSize( SsPart part, string spriteName, int orgW, int orgH ){
        return false;
    }

    //--------------------------------------------------
    /// <summary>
    /// ssAnimのサイズ変更をする
    /// 形の変化に応じて倍率を指定する
    /// </summary>
    //--------------------------------------------------
    public static bool SetSSPartSize( SsPart part, Rect newRect, int orgW, int orgH ){
        return false;
    }

    #endregion


    public static void ChangeTexture(SsSprite ssSprite, Texture2D texture){
        // Every image file of the animation gets the same texture and its size; null entries are
        // skipped.
        foreach(SsImageFile file in ssSprite.Animation.ImageList){
            if(file == null){
                continue;
            }
            // 名前と
            string name_key = Path.GetFileNameWithoutExtension(file.path);
            // name_key comes from the file path without its extension, read before the swap; it is
            // the filter for SetSSAnimTexture2D, so only materials currently showing a texture of
            // that name are swapped.
            file.texture = texture;
            file.width   = texture.width;
            file.height  = texture.height;

            // マテリアルの変更を行う
            SetSSAnimTexture2D(ssSprite,texture, name_key);
        }
    }
}
