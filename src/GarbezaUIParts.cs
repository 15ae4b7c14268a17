/*
 * Attaches to one UI element and classifies it as a sprite, button, label or SS animation from the
 * components found on the same GameObject. It can then give that element its own copy of its
 * material, with a render queue offset from the owning panel's starting queue. Awake detects the
 * type, puts back any stored original atlas and reads the panel's queue; Start detects the type
 * again and applies the special queue. Copied atlases are parked under one shared scene object,
 * and OnDestroy destroys the materials held in matDic and the atlas object kept in
 * goMultipleAtlas. Static helpers build child GameObjects preset as each kind of part.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("GARBEZA/UI Parts")]
public class GarbezaUIParts : MonoBehaviour
{
    /// <summary>
    /// This name is looked up with GameObject.Find, so every instance in the scene shares the first
    /// object found with it.
    /// </summary>
    const string strAtlasParent = "AtlasParent";    //アトラスの置き場オブジェクト

    public enum PartsType
    {
        None = 0,
        Sprite,		//普通のスプライト
        Button,		//ボタン
        Label,		//文字
        SsAnim,		//SSAnim
    };

    private UISprite spr;
    private GarbezaUIText label;
    private GarbezaUICommonButton btn;
    private SsSprite ssanim;
    private PartsType type = PartsType.None;

    public bool UseSpecialRenderQueue = false;
    /// <summary>
    /// Offset added to the panel's starting render queue. Through the SpecialRenderQueue setter it
    /// is kept within -1 to 200, but a value stored directly in the serialized field is used as it
    /// is.
    /// </summary>
    [SerializeField] private int specialRenderQueue = 0;

    //原画用
    private GameObject goMultipleAtlas;
    private GameObject goMultipleAtlasParent;
    /// <summary>
    /// The atlas the sprite used before a copy replaced it. Being serialized, it is carried into
    /// instantiated copies of the object and is put back by RestoreOriginalAtlas in Awake.
    /// </summary>
    [SerializeField] private UIAtlas orgAtlas;
    /// <summary>
    /// Copied materials keyed by the source material's name, so source materials that share a name
    /// share one copy.
    /// </summary>
    private Dictionary<string, Material> matDic = new Dictionary<string, Material>();

    /// <summary>
    /// The fallback 3000 stays in use when no panel with a UIPanel is found for this layer.
    /// </summary>
    private int targetRenderQueue = 3000;

    public UISprite Sprite { get { return spr; } }
    public GarbezaUIText Label { get { return label; } }
    public GarbezaUICommonButton Button { get { return btn; } }
    public SsSprite SsAnim { get { return ssanim; } }

    public PartsType Type
    {
        get { return type; }
        set { type = value; }
    }

    public int SpecialRenderQueue
    {
        get
        {
            return specialRenderQueue;
        }
        set
        {
            // Clamps to -1..200: setting -5 stores -1, 250 stores 200, and 50 stays 50.
            specialRenderQueue = (value < -1 ? -1 : (value > 200 ? 200 : value));
        }
    }

    public int targetRenderQ
    {
        get { return targetRenderQueue; }
    }
    //--------------------
    // システム関数群
    //--------------------
    // Use this for initialization
    void Awake()
    {
        // Classifies early so RestoreOriginalAtlas knows which sprite to reset. On objects built
        // by the Create helpers, the inner components may not exist yet, so the type can stay None
        // here.
        UpdatePartsParam();

        // Runs before any copy is made, so a stored orgAtlas replaces whatever atlas the sprite or
        // button sprite currently holds. It does nothing while orgAtlas is null.
        RestoreOriginalAtlas();

        //アトラスの置き場パネルを作る
        goMultipleAtlasParent = GameObject.Find(strAtlasParent);
        // Creates the shared holder only when none exists yet, so later instances reuse it.
        if (goMultipleAtlasParent == null)
        {
            goMultipleAtlasParent = new GameObject(strAtlasParent);
        }

        // Reads the panel for this layer now so targetRenderQ is valid before Start;
        // SetSpecialRenderQueue reads it again.
        GameObject goPanel = Toolbox.UIManager.GetPanel(gameObject.layer, false);
        if (goPanel != null)
        {
            UIPanel panel = goPanel.GetComponent<UIPanel>();
            if (panel != null) { targetRenderQueue = panel.startingRenderQueue; }
        }
    }

    void Start()
    {
        // This second pass picks up components added after Awake, since CreateSprite and
        // CreateButton add the UISprite after this component. A type that is already set is kept.
        UpdatePartsParam();

        // Must follow the classification above, because the material copying branches on type.
        SetSpecialRenderQueue();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Cleans up what SetSpecialRenderQueue created: materials are destroyed first, then the map is
    /// emptied, then the held atlas copy's GameObject is destroyed.
    /// </summary>
    void OnDestroy()
    {
        //生成したマテリアルは削除する
        foreach (KeyValuePair<string, Material> pair in matDic)
        {
            if (pair.Value != null)
            {
                Destroy(pair.Value);
            }
        }
        matDic.Clear();

        //生成したアトラスの削除
        if (goMultipleAtlas != null)
        {
            Destroy(goMultipleAtlas);
        }
    }

    //--------------------
    // 外部インターフェース関数群
    //--------------------

    public void SetSsAnim(SsSprite sprite)
    {
        // A reference set here is kept, because UpdatePartsParam only looks up components for
        // fields that are still null.
        ssanim = sprite;
    }

    // 内部コンポーネントを取得してタイプを決める
    public void UpdatePartsParam()
    {
        //コンポーネントを取得.
        if (spr == null)
        {
            // Each lookup runs only while its field is null, so references set earlier, such as by
            // SetSsAnim, are not overwritten.
            spr = gameObject.GetComponent<UISprite>();
        }
        if (label == null)
        {
            label = gameObject.GetComponent<GarbezaUIText>();
        }
        if (btn == null)
        {
            btn = gameObject.GetComponent<GarbezaUICommonButton>();
        }
        if (ssanim == null)
        {
            ssanim = gameObject.GetComponent<SsSprite>();
        }

        //タイプを決める
        if (type == PartsType.None)
        {
            // The priority is Button, then Sprite, then Label, then SsAnim. A button object also
            // carries a UISprite, so checking the button first keeps it from being typed as a
            // plain sprite. Once set, the type is not recomputed here.
            if (btn != null)
            {
                type = PartsType.Button;
            }
            else if (spr != null)
            {
                type = PartsType.Sprite;
            }
            else if (label != null)
            {
                type = PartsType.Label;
            }
            else if (ssanim != null)
            {
                type = PartsType.SsAnim;
            }
        }
    }

    //オリジナルのアトラスに戻す
    private void RestoreOriginalAtlas()
    {
        // Only Sprite and Button have atlases to restore; labels and SS animations are left as
        // they are.
        if (orgAtlas == null) { return; }

        switch (type)
        {
            case PartsType.Sprite:
                spr.atlas = orgAtlas;
                break;
            case PartsType.Button:
                UISprite btnSprite = btn.gameObject.GetComponent<UISprite>();
                if (btnSprite != null) { btnSprite.atlas = orgAtlas; }
                break;
        }
    }

    //ターゲットのマテリアルRenderQueueを取得
    private void GetTargetRenderQueue()
    {
        // Leaves targetRenderQueue unchanged when the layer has no panel or the panel object lacks
        // a UIPanel.
        GameObject goPanel = Toolbox.UIManager.GetPanel(gameObject.layer, false);
        if (goPanel != null)
        {
            UIPanel panel = goPanel.GetComponent<UIPanel>();
            if (panel != null) { targetRenderQueue = panel.startingRenderQueue; }
        }
    }

    //特殊なRenderQueueの割り当てとマテリアルの複数化
    private void SetSpecialRenderQueue()
    {
        // Starts from an empty map on every call.
        matDic.Clear();
        Material newMat;
        UIAtlas newAtlas;
        bool isSsAnimTemp = false;

        // SS animations outside the GUI layer get copied materials even when UseSpecialRenderQueue
        // is off; every other type needs the flag.
        if (type == PartsType.SsAnim &&
          !UseSpecialRenderQueue &&
          gameObject.layer != LayerMask.NameToLayer("GUI"))
        {
            isSsAnimTemp = true;
        }

        if (!UseSpecialRenderQueue &&
          !isSsAnimTemp) { return; }

        // Re-reads the panel's starting queue so the value used below is current at this call. For
        // example, a panel at 3000 with an offset of 10 gives copies with queue 3010.
        GetTargetRenderQueue();

        switch (type)
        {
            case PartsType.SsAnim:
                if (ssanim == null) { break; }

                // Makes one copy per distinct material name, each with queue targetRenderQueue +
                // specialRenderQueue.
                foreach (Material mat in ssanim._materials)
                {
                    if (mat == null) { continue; }
                    if (matDic.ContainsKey(mat.name)) { continue; }

                    newMat = new Material(mat);
                    newMat.renderQueue = targetRenderQueue + specialRenderQueue;
                    matDic.Add(mat.name, newMat);
                }

                // Starts at index 1, so part 0 keeps its material. Each other part takes the copy
                // whose name matches its current material, and parts with no match stay unchanged.
                for (int i = 1; i < ssanim.PartResList.Length; i++)
                {
                    SsPart part = ssanim.GetPart(i);
                    if (part != null)
                    {
                        if (part.GetMaterial() == null) { continue; }

                        Material mat;
                        matDic.TryGetValue(part.GetMaterial().name, out mat);
                        if (mat != null)
                        {
                            part.ChangeMaterial(mat);
                        }
                    }
                }
                break;

            case PartsType.Sprite:
                if (spr == null) { break; }
                if (spr.atlas == null) { break; }

                //オリジナルアトラスを格納しておく
                orgAtlas = spr.atlas;

                //リソースのインスタンスを生成する
                newAtlas = Instantiate(spr.atlas) as UIAtlas;
                // The original is remembered in orgAtlas before the copy is made. The copied atlas
                // object is parented under the shared holder and tracked for destruction in
                // OnDestroy.
                goMultipleAtlas = newAtlas.gameObject;
                newAtlas.transform.parent = goMultipleAtlasParent.transform;

                // Named after this GameObject plus "RenderQueue"; for example, "Title" gives
                // "TitleRenderQueue".
                newAtlas.name = name + "RenderQueue";

                // Reuses a copy from matDic when one exists for the atlas material's name;
                // otherwise it clones the atlas's sprite material.
                if (!matDic.ContainsKey(spr.atlas.spriteMaterial.name))
                {
                    newMat = new Material(spr.atlas.spriteMaterial);
                }
                else
                {
                    matDic.TryGetValue(spr.atlas.spriteMaterial.name, out newMat);
                }
                newMat.renderQueue = targetRenderQueue + specialRenderQueue;
                newAtlas.spriteMaterial = newMat;

                // Only this sprite switches to the copy; other widgets using the original atlas
                // keep the original material and queue.
                spr.atlas = newAtlas;
                break;

            case PartsType.Button:
                // Follows the same steps as the Sprite case, applied to the UISprite on the
                // button's GameObject.
                if (btn == null) { break; }
                UISprite btnSpr = btn.GetComponent<UISprite>();
                if (btnSpr == null) { break; }

                //オリジナルアトラスを格納しておく
                orgAtlas = btnSpr.atlas;

                //リソースのインスタンスを生成する
                newAtlas = Instantiate(btnSpr.atlas) as UIAtlas;
                goMultipleAtlas = newAtlas.gameObject;
                newAtlas.transform.parent = goMultipleAtlasParent.transform;

                newAtlas.name = name + "RenderQueue";

                if (!matDic.ContainsKey(btnSpr.atlas.spriteMaterial.name))
                {
                    newMat = new Material(btnSpr.atlas.spriteMaterial);
                }
                else
                {
                    matDic.TryGetValue(btnSpr.atlas.spriteMaterial.name, out newMat);
                }
                newMat.renderQueue = targetRenderQueue + specialRenderQueue;
                newAtlas.spriteMaterial = newMat;
                btnSpr.atlas = newAtlas;
                break;

            case PartsType.Label:
                if (label == null) { break; }

                // Labels get no atlas copy; the label's own material is replaced with a clone
                // carrying the offset queue.
                if (!matDic.ContainsKey(label.Label.material.name))
                {
                    newMat = new Material(label.Label.material);
                }
                else
                {
                    matDic.TryGetValue(label.Label.material.name, out newMat);
                }
                newMat.renderQueue = targetRenderQueue + specialRenderQueue;
                label.Label.material = newMat;
                break;
        }
    }

    //--------付随メソッド郡------------
    //実験用：リセット関数
    public void Reset()
    {
        // Records the current atlas as the one to restore for sprites and buttons, and resets
        // playback for SS animations through SsAnimStartUp(true). Unity also calls a public Reset
        // when the component is added or reset in the editor.
        switch (type)
        {
            case PartsType.Sprite:
                if (spr == null) { return; }
                orgAtlas = spr.atlas;
                break;
            case PartsType.Label:
                if (label == null) { return; }
                // Only a label whose SystemID is already empty has its text cleared; a label with
                // a SystemID is left alone.
                if (label.SystemID != string.Empty) { return; }
                label.SystemID = string.Empty;
                label.Text = string.Empty;
                break;
            case PartsType.Button:
                if (btn == null) { return; }
                UISprite btnSpr = btn.gameObject.GetComponent<UISprite>();
                if (btnSpr == null) { return; }
                orgAtlas = btnSpr.atlas;
                break;
            case PartsType.SsAnim:
                if (ssanim == null) { return; }
                SsAnimStartUp(true);
                break;
        }
    }

    //オリジナルアトラスの格納をしなおす.おまけを採用した時に必要(本番でも使うかも)
    public void UpdateAtlasState()
    {
        // Refreshes orgAtlas from the sprite's current atlas so RestoreOriginalAtlas puts back
        // that atlas. This is skipped when the special queue is off.
        if (UseSpecialRenderQueue == false) { return; }

        switch (type)
        {
            case PartsType.Sprite:
                if (spr == null) { return; }
                orgAtlas = spr.atlas;
                break;
            case PartsType.Button:
                if (btn == null) { return; }
                UISprite btnSpr = btn.gameObject.GetComponent<UISprite>();
                if (btnSpr == null) { return; }
                orgAtlas = btnSpr.atlas;
                break;
        }
    }

    //ssAnimをスタートさせつつ、アタッチされているメインのスプライトを消す.
    //引数にTrueを入れると消す、falseでは復活
    public void SsAnimStartUp(bool isEnable)
    {
        // Every guard returns silently, leaving the animation and renderer untouched.
        if (type != PartsType.SsAnim) { return; }
        if (ssanim == null) { return; }
        if (ssanim._animation == null) { return; }
        if (ssanim.renderer == null) { return; }

        //パーツのスタートとエンドをセット
        ssanim._startAnimeFrame = 0;
        // Rewinds to frame 0, with the range covering the whole animation and a single play.
        ssanim._endAnimeFrame = ssanim._animation.EndFrame;
        //パーツのフレーム位置を変更
        ssanim._animeFrame = 0;
        //再生ループ数を更新
        ssanim.PlayCount = 1;

        // The animation is paused at frame 0 rather than played. The renderer is then enabled when
        // isEnable is true and disabled when it is false.
        ssanim.Pause();

        //parts[0]のプレハブの表示を変える
        ssanim.renderer.enabled = isEnable;
    }

    //素材サイズ取得
    public Vector2 GetPartsSize()
    {
        // Returns width and height in widget units; both stay zero when the type is None or its
        // component is missing.
        Vector2 vecRet = Vector2.zero;
        switch (type)
        {
            case PartsType.Sprite:
                if (spr != null)
                {
                    vecRet.x = spr.width;
                    vecRet.y = spr.height;
                }
                break;
            case PartsType.Label:
                if (label != null)
                {
                    vecRet.x = label.Label.width;
                    vecRet.y = label.Label.height;
                }
                break;
            case PartsType.Button:
                if (btn != null)
                {
                    UISprite sprite = btn.gameObject.GetComponent<UISprite>();
                    if (sprite != null)
                    {
                        vecRet.x = sprite.width;
                        vecRet.y = sprite.height;
                    }
                }
                break;
            case PartsType.SsAnim:
                if (ssanim != null)
                {
                    ssanim.updateBoundingBox();
                    // The renderer's world-space bounds are divided by this transform's world
                    // scale to undo scaling; for example, bounds 200 wide at lossyScale 2 give
                    // 100.
                    vecRet.x = ssanim.renderer.bounds.size.x / transform.lossyScale.x;
                    vecRet.y = ssanim.renderer.bounds.size.y / transform.lossyScale.y;
                }
                break;
        }
        return vecRet;
    }

    //人物用に16Bitのテクスチャを使用する
    private void Set16bitTexture()
    {
        // Swaps the element's material for the one returned by Toolbox.UIManager.GetRGBA16Tex2D,
        // and leaves it unchanged when that returns null. Labels are skipped.
        Material newMat;
        UIAtlas newAtlas;

        switch (type)
        {
            case PartsType.SsAnim:
                if (ssanim == null) { break; }

                // As in SetSpecialRenderQueue, part 0 is skipped.
                for (int i = 1; i < ssanim.PartResList.Length; i++)
                {
                    SsPart part = ssanim.GetPart(i);
                    if (part != null)
                    {
                        if (part.GetMaterial() == null) { continue; }

                        newMat = Toolbox.UIManager.GetRGBA16Tex2D(part.GetMaterial());
                        if (newMat != null)
                        {
                            part.ChangeMaterial(newMat);
                        }
                    }
                }
                break;

            case PartsType.Sprite:
                if (spr == null) { break; }
                if (spr.atlas == null) { break; }
                if (spr.atlas.spriteMaterial == null) { break; }

                newMat = Toolbox.UIManager.GetRGBA16Tex2D(spr.atlas.spriteMaterial);
                if (newMat != null)
                {
                    //アトラスを生成する
                    Transform spTran = GarbezaUIUtility.FindChildRecursively(goMultipleAtlasParent.transform, name + "RGBA16");
                    // An atlas already named with this GameObject's name plus "RGBA16" under the
                    // shared holder is reused. Otherwise one is copied, tracked in goMultipleAtlas
                    // and given the new material.
                    if (spTran != null)
                    {
                        newAtlas = spTran.gameObject.GetComponent<UIAtlas>();
                    }
                    else
                    {
                        orgAtlas = spr.atlas;
                        newAtlas = Instantiate(spr.atlas) as UIAtlas;
                        goMultipleAtlas = newAtlas.gameObject;
                        newAtlas.transform.parent = goMultipleAtlasParent.transform;

                        newAtlas.name = name + "RGBA16";
                        newAtlas.spriteMaterial = newMat;
                    }
                    spr.atlas = newAtlas;
                }
                break;

            case PartsType.Button:
                if (btn == null) { break; }
                UISprite btnSpr = btn.GetComponent<UISprite>();
                if (btnSpr == null) { break; }

                // The button's sprite switches to the RGBA16 atlas only when a material comes
                // back.
                newMat = Toolbox.UIManager.GetRGBA16Tex2D(btnSpr.atlas.spriteMaterial);
                if (newMat != null)
                {
                    //アトラスを生成する
                    Transform spTran = GarbezaUIUtility.FindChildRecursively(goMultipleAtlasParent.transform, name + "RGBA16");
                    if (spTran != null)
                    {
                        newAtlas = spTran.gameObject.GetComponent<UIAtlas>();
                    }
                    else
                    {
                        orgAtlas = spr.atlas;
                        newAtlas = Instantiate(spr.atlas) as UIAtlas;
                        goMultipleAtlas = newAtlas.gameObject;
                        newAtlas.transform.parent = goMultipleAtlasParent.transform;

                        newAtlas.name = name + "RGBA16";
                        newAtlas.spriteMaterial = newMat;
                    }
                    btnSpr.atlas = newAtlas;
                }
                break;

            case PartsType.Label:
                break;
        }
    }

    //-----------------------------------------------------
    //  PartのGameObjectを作る
    //-----------------------------------------------------

    public static GameObject CreateScalerObject(GameObject parent)
    {
        // The scaler's Start scales the new child once, since isAutoScaling defaults to true.
        GameObject go = GarbezaUIUtility.AddChild(parent);
        go.name = "UIScaler";
        go.AddComponent<GarbezaUIScaler>();

        return go;
    }

    public static GameObject CreateSprite(GameObject parent)
    {
        GameObject go = GarbezaUIUtility.AddChild(parent);
        go.name = "UISprite";
        GarbezaUIParts parts = go.AddComponent<GarbezaUIParts>();
        // The type is set by hand because Awake ran during AddComponent, before the UISprite
        // existed, and found nothing to classify.
        parts.Type = PartsType.Sprite;
        UISprite sprit = go.AddComponent<UISprite>();
        sprit.type = UISprite.Type.Sliced;
        return go;
    }

    public static GameObject CreateButton(GameObject parent)
    {
        GameObject go = GarbezaUIUtility.AddChild(parent);
        go.name = "UIButton";
        GarbezaUIParts parts = go.AddComponent<GarbezaUIParts>();
        parts.Type = PartsType.Button;
        UISprite sprit = go.AddComponent<UISprite>();
        sprit.type = UISprite.Type.Sliced;
        // Keeps the BoxCollider added below sized to the sprite.
        sprit.autoResizeBoxCollider = true;
        go.AddComponent<GarbezaUICommonButton>();
        go.AddComponent<BoxCollider>();
        return go;
    }

    public static GameObject CreateLabel(GameObject parent)
    {
        GameObject go = GarbezaUIUtility.AddChild(parent);
        go.name = "UILabel";
        // The text component is added first, so this part's own Awake already finds it; the type
        // is still set explicitly.
        go.AddComponent<GarbezaUIText>();
        GarbezaUIParts parts = go.AddComponent<GarbezaUIParts>();
        parts.Type = PartsType.Label;
        return go;
    }

    public static GameObject CreateAnchorObject(GameObject parent)
    {
        GameObject goAnchor = null;
        // Returns null when the prefab cannot be loaded. Otherwise the copy and all its children
        // take the parent's layer.
        GameObject prefab = (GameObject)Resources.Load("Prefabs/UI_AnchorRoot");
        if (prefab != null)
        {
            goAnchor = GarbezaUIUtility.AddChild(parent, prefab);
            goAnchor.name = "AnchorRoot";

            if (parent != null)
            {
                GarbezaUIUtility.SetLayerRecursively(goAnchor, parent.layer);
            }
        }
        return goAnchor;
    }

    public static GameObject CreateSSAnim(GameObject parent)
    {
        GameObject go = GarbezaUIUtility.AddChild(parent);
        go.name = "SSSprite";
        GarbezaUIParts parts = go.AddComponent<GarbezaUIParts>();
        // No SsSprite is added here. One must be attached or passed to SetSsAnim before the SsAnim
        // branches do anything.
        parts.Type = PartsType.SsAnim;
        return go;
    }

    //ターゲットとなるラベルの親に、InputColliderを生成する.
    public static GameObject CreateInput(GameObject targetLabel)
    {
        // Returns null unless the target carries this component and a GarbezaUIText was found for
        // it.
        GarbezaUIParts parts = targetLabel.GetComponent<GarbezaUIParts>();
        if (parts == null) { return null; }

        if (parts.Label == null) { return null; }

        //インプットのオブジェクトを作る作る
        GameObject goInput = GarbezaUIUtility.AddChild(targetLabel.transform.parent.gameObject);
        // The new object takes the label's place under the same parent and the label moves beneath
        // it, so input, collider and fade act on the wrapper.
        goInput.name = "GarbezaInput";

        //位置を調整
        goInput.transform.localPosition = targetLabel.transform.localPosition;

        //ラベルを子オブジェクトにする
        targetLabel.transform.parent = goInput.transform;

        //パーツに付随させるオブジェクトを設定する.
        GarbezaUIInput uiInput = goInput.AddComponent<GarbezaUIInput>();
        uiInput.UiInput.label = parts.Label.Label;

        //コリジョンを入れる.
        BoxCollider collider = goInput.AddComponent<BoxCollider>();
        // The collider covers the label's width and height with zero depth.
        collider.size = new Vector3(parts.Label.Label.width, parts.label.Label.height);

        //ターゲットラベルのスライドを解除して、アルファ設定にする
        Toolbox.ScreenSlideManager.RemoveSlideObject(targetLabel);
        // The label is removed from screen sliding, and the wrapper fades instead.
        Toolbox.ScreenSlideManager.AddFadeParts(uiInput.gameObject);

        return goInput;
    }
}
