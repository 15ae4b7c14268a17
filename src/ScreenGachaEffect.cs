/*
 * Runs the gacha pull animation screen. FuncInitialize creates the two UI prefabs and collects the
 * scene's PartsRoot managers into PartsRootDictionary. It hides the global menu, and after a black
 * fade-in it builds the effect object, the character model and the card objects. A swipe at an
 * angle between 240 and 300 degrees plays the pattern and card animations once and sets funcState,
 * which FuncExec calls each frame: an optional decision-effect delay, then the second character
 * animation, then a wait until every card animation stops before moving to the result screen.
 * DestroyUIPrefabInstance is registered with the global menu and with that screen change to
 * release what was created.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// GachaEffect用コントローラ
/// ----------
/// SCREEN_NAME = "ScreenGachaEffect";
/// </summary>
public class ScreenGachaEffect : ScreenControllerBase {

    /// <summary>
    /// 画面名
    /// </summary>
    private const string SCREEN_NAME = "ScreenGachaEffect";

    /// <summary>
    /// 処理内容
    /// </summary>
    private System.Action funcState;

    /// <summary>
    /// SuperRareのタイマ
    /// </summary>
    private float timerSuperRareEffect = 0;

    //ガチャエフェクトオブジェクト
    GameObject gachaObject;

    /// <summary>
    /// PrefabをattachしているGameObject毎に、MirabexUIPartsRootManagerコンポーネントを取得しDictionaryに保存
    /// ----------
    /// (key) ScreenChallengeMain_PartsRoot_UI,
    /// (value) MirabexUIPartsRootManagerコンポーネント
    /// </summary>
    private Dictionary<string, MirabexUIPartsRootManager> PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();

    //TimeUP後のプレハブ情報を保持しているDictionary
    private Dictionary<PrefabName, Dictionary<string, float>> PartsRootInitInfo =
        new Dictionary<PrefabName, Dictionary<string, float>>();

    /// <summary>
    /// どの画面に何をinstantiateするか判別するenum
    /// </summary>
    public enum AttachedPrefabName {
      HomeBg,
    };

    /// <summary>
    /// どの画面に何をinstantiateするか判別するenum
    /// </summary>
    public enum PrefabName {
        /// <summary>
        /// Members are turned into strings with ToString() and used both as the prefab name to
        /// instantiate and as the PartsRootDictionary key, so renaming a member changes both.
        /// </summary>
        GachaDecision,
        GachaPull,
    }

    /// <summary>
    /// Dictionaryに格納しているプレハブの初期化情報
    /// </summary>
    public void SetPrefabInitParams() {
        //GachaDecision
        PartsRootInitInfo.Add(PrefabName.GachaDecision, new Dictionary<string, float>(){
                                                                                  { "loop", 1f},
                                                                                  { "isClear", 1f},
                                                                                  { "startFrame", -1f},
                                                                                  { "endFrame", -1f},
                                                                                  { "depth", 1f},
                                                                                  });
        //GachaPull
        PartsRootInitInfo.Add(PrefabName.GachaPull, new Dictionary<string, float>(){
                                                                                  { "loop", 0f},
                                                                                  { "isClear", 0f},
                                                                                  { "startFrame", -1f},
                                                                                  { "endFrame", -1f},
                                                                                  { "depth", 1f},
                                                                                  });
    }

    //ガチャ演出
    string[] patterns = {"Normal","Normal10","Premium","Premium10"};

    /// <summary>
    /// Body and head names are paired by index: index 0 plays when the character is built and index
    /// 1 plays in StateGachaEnd; each name is both the asset loaded and the clip name registered on
    /// the Animation.
    /// </summary>
    string[] bodyNameArray = {"m02_0700_000","m02_0700_001"};
    string[] headNameArray = {"m03_0001_000","m03_0700_001"};

    /// <summary>
    /// These stay null until the fade-in callback in SetCharacterCreate has run.
    /// </summary>
    GameObject gachaChara;
    GameObject gachaCharaBody;
    GameObject gachaCharaHead;
    CharacterModelBean gachaCharaBean;

    /// <summary>
    /// The "Single" or "Tenth" child of gachaObject, kept hidden until CheckCardAnimation shows it.
    /// </summary>
    GameObject cardObjcts;
    /// <summary>
    /// Loaded the first time a card qualifies and reused for every later card.
    /// </summary>
    Texture goldTex = null;
    /// <summary>
    /// Filled by StateGachaEnd and polled each frame by StateGachaWait.
    /// </summary>
    Animation[] animationDatas;
    /// <summary>
    /// 画面コントローラの初期化
    /// </summary>
    public override bool FuncInitialize() {

        //SlideInは不要
        m_isAutoSlideIn = false;

        // 画面自動遷移無効
        Toolbox.ScreenSlideManager.IsStartingInit = false;

        // Both calls must run before SetCharacterCreate, which looks up the GachaDecision and
        // GachaPull entries in PartsRootDictionary.
        CreateUIPrefabInstance();
        SetScreenAttachedPrefabsPartsRoot();

        //メニュー表示
        SetGlobalMenuDelegate();

        // The character is built in a fade callback, so this returns true before any effect object
        // exists.
        SetCharacterCreate();

        return true;
    }

    /// <summary>
    /// プレハブをインスタンス化する。
    /// </summary>
    public void CreateUIPrefabInstance() {
        // SetPrefabInitParams uses Add, so calling this a second time throws on duplicate keys
        // unless DestroyUIPrefabInstance has replaced PartsRootInitInfo first.
        SetPrefabInitParams();

        PrefabName[] names = PartsRootInitInfo.Keys.ToArray();
        foreach (var key in names){
            var prefabName = key.ToString();
            // Each prefab gets its loop/isClear/frame/depth values, and the shared dictionary is
            // passed along with them.
            MirabexUIUtility.CreateUIPrefabInstance(prefabName, PartsRootInitInfo[key],
                                                    PartsRootDictionary);
        }
    }

    /// <summary>
    /// 画面更新処理
    /// </summary>
    public override bool FuncExec() {

        // funcState is null before the swipe and after StateGachaWait hands off, so no per-frame
        // work runs then.
        if (funcState != null) {
            funcState();
        }

        return true;
    }

    /// <summary>
    /// インスタンス化したUIを解放する
    /// </summary>
    public void DestroyUIPrefabInstance() {
        // Each manager's UI is destroyed, then both dictionaries are replaced with empty ones so a
        // later SetPrefabInitParams can Add its keys again.
        foreach (var pair in this.PartsRootDictionary) {
            pair.Value.DestroyUIObject();
        }
        this.PartsRootDictionary = new Dictionary<string, MirabexUIPartsRootManager>();
        this.PartsRootInitInfo = new Dictionary<PrefabName, Dictionary<string, float>>();
        Object.DestroyObject(gachaObject);
    }

    /// <summary>
    /// PrefabをattachしているGameObject毎に、MirabexUIPartsRootManagerコンポーネントを取得しDictionaryに保存
    /// </summary>
    public void SetScreenAttachedPrefabsPartsRoot() {
        // Looks for the object named "ScreenGachaEffect_screen"; if it, its config or any
        // PartsRoot child is missing, that entry is skipped without error.
        var screenRoot = GameObject.Find(SCREEN_NAME + "_screen");
        if (screenRoot != null) {
            var garbezaConfig = screenRoot.GetComponent<GarbezaSceneConfig>();
            if (garbezaConfig != null) {
                foreach (var pair in garbezaConfig.objLists) {
                    var partsRoot = GarbezaUIUtility.FindChildRecursively(pair.Value.transform, "PartsRoot");
                    if (partsRoot != null) {
                        var script = partsRoot.GetComponent<MirabexUIPartsRootManager>();
                        if (script != null) {
                            script.StartUpInit(true);
                            // Add throws if the scene's key matches a key already stored, such as
                            // a prefab name added by CreateUIPrefabInstance.
                            this.PartsRootDictionary.Add(pair.Key, script);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// GlobalMenuFactoryにイベントハンドラ(Delegate)をセットさせる。
    /// </summary>
    public void SetGlobalMenuDelegate() {

        //GlobalMenuFactoryクラスを取得
        GlobalMenuFactory globalMenu = GlobalMenuFactory.instance;
        // ButtonTappedDelegate is assigned, not added to, so any handler set earlier is replaced.
        if (globalMenu != null) {
            /* GlobalMenu表示時 or showMenu()時にコールされるDelegateに代入 */
            //プレハブの解放処理
            globalMenu.ButtonTappedDelegate = this.DestroyUIPrefabInstance;
            globalMenu.HideGlobalMenu();
        }
    }

    /// <summary>
    /// Maps the gacha type and result count to a patterns index: type 0 with one result gives 0
    /// ("Normal"), type 0 with several gives 1 ("Normal10"), type 1 gives 2, type 2 gives 3, and
    /// any other type falls back to 0.
    /// </summary>
    private int GetRank(){
        var state = Mirabex.Data.UserStatus.GachaType;
        if (state == 0) {
            var results = Mirabex.Data.GachaInfo.GachaResultList;
            if(results.Length > 1) {
                return 1;
            } else {
                return 0;
            }
        } else if (state == 1) {
            return 2;
        } else if (state == 2) {
            return 3;
        }

        return 0;
    }

    /// <summary>
    /// エフェクトのPrefab情報を一度隠す
    /// </summary>
    public void SetCharacterCreate() {

        {
            // The decision effect starts hidden and is shown only by StateSuperRareEffect, while
            // the pull prompt is shown until the swipe hides it.
            var prefabName = PrefabName.GachaDecision.ToString();
            if (this.PartsRootDictionary.ContainsKey(prefabName)) {
                this.PartsRootDictionary[prefabName].SetActive(false);
            }
        }
        {
            var prefabName = PrefabName.GachaPull.ToString();
            if (this.PartsRootDictionary.ContainsKey(prefabName)) {
                this.PartsRootDictionary[prefabName].SetActive(true);
            }
        }

        // The callback runs when the 0.3-second linear fade finishes, so everything built below
        // exists only from then on.
        Toolbox.UIManager.FadeIn(0.3f, Color.black, "FadeGUI", () =>{
            int rank = GetRank();
            gachaObject = Toolbox.ObjectManager.CreateObject("GachaEffect") as GameObject;
            gachaObject.transform.parent = Toolbox.UIManager.GetPanel("FrontGUI", false).transform;
            var map = Toolbox.ObjectManager.MapLoad("f101_1");
            map.transform.parent = gachaObject.transform;
            // The layer change walks the whole tree, so the map parented just above is also moved
            // to the FrontGUI layer.
            ChangeGameObjectLayer(gachaObject,"FrontGUI");

            //パターン呼び出し
            ObjectPatterner patten = gachaObject.GetComponent<ObjectPatterner>();
            // Only the pattern for this rank is enabled; OnSwipeScreen later looks up the same
            // pattern by recomputing the rank.
            patten.ObjectEnable(patterns[rank]);
            var yankee = new Yankee();
            var chara = new Character();
            chara.CharaId = 5;
            yankee.SetParameter(chara);

            OnPattern gachachara = patten.GetPattern(patterns[rank]);

            // Ranks 0 and 1 use the "NormalChara" object and ranks 2 and 3 use "PremiumChara".
            if(rank == 0 || rank == 1 ){
                gachaChara = GetObject(gachachara.Object,"NormalChara");
            }else{
                gachaChara = GetObject(gachachara.Object,"PremiumChara");
            }

            gachaCharaBody = gachaChara.transform.FindChild("BodySP05").gameObject;
            gachaCharaHead = gachaChara.transform.FindChild("HeadSP05").gameObject;

            //頭を体に乗せる(head設定をすると動作する。2アニメを指定しておく)
            var headBone = gachaCharaBody.transform.FindChild("reference/root/spine/head");
            // Parenting the head to the body's head bone with a zero local offset makes it follow
            // that bone while the body animates.
            gachaCharaHead.transform.parent = headBone;
            gachaCharaHead.transform.localPosition = Vector3.zero;

            gachaCharaBody.tag = TagManager.GetInstance().GetTagName(Tag.Player);

            // The bean pairs the model with a Yankee whose Character has CharaId 5.
            gachaCharaBean = new CharacterModelBean(yankee,gachaCharaBody, gachaCharaHead);


            //AnimationClip登録用(GachaCharaBean内にセットできなかった)
            Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();

            // Both parts need an Animation component before AddClip below; existing components are
            // reused.
            if (gachaCharaBean.Body.GetComponent<Animation>() == null){
                gachaCharaBean.Body.AddComponent<Animation>();
            }
            if (gachaCharaBean.Head.GetComponent<Animation>() == null){
                gachaCharaBean.Head.AddComponent<Animation>();
            }

            //アニメーションをセットしておく
            for(int i = 0; i < 2; i++){
                // Each name is loaded once through the local clips cache, and a clip that fails to
                // load is skipped rather than registered.
                var bodyAnimName = bodyNameArray[i];
                var headAnimName = headNameArray[i];

                //AnimationClipが登録されていなかったら、事前に登録しておく
                if (!clips.ContainsKey(bodyAnimName)){
                    clips.Add(bodyAnimName, Toolbox.ObjectManager.CreateObject(bodyAnimName) as AnimationClip);
                }
                var bodyAnim = clips[bodyAnimName];
                if (bodyAnim != null){
                    gachaCharaBean.Body.animation.AddClip(bodyAnim, bodyAnimName);
                }
                //登録されていなかったら事前登録
                if (!clips.ContainsKey(headAnimName)){
                    clips.Add(headAnimName, Toolbox.ObjectManager.CreateObject(headAnimName) as AnimationClip);
                }
                var headAnim = clips[headAnimName];
                if (headAnim != null){
                    gachaCharaBean.Head.animation.AddClip(headAnim, headAnimName);
                }
            }
            //ガチャ板が現れる演出
            gachaCharaBean.Body.animation.Play(bodyNameArray[0]);
            // The swipe handler is subscribed only after gachaObject, gachaChara and cardObjcts
            // are set, so OnSwipeScreen can rely on them.
            gachaCharaBean.Head.animation.Play(headNameArray[0]);

            // カード取得時の演出プレイ
            string gachaResultName = (Mirabex.Data.GachaInfo.GachaResultList.Length > 1)? "Tenth":"Single";
            // "Tenth" is chosen whenever there is more than one result, whatever the gacha type
            // is.
            cardObjcts = gachaObject.transform.FindChild(gachaResultName).gameObject;
            cardObjcts.SetActive(false);

            //ドラッグ検知
            Gesture.onSwipeE += OnSwipeScreen;
        }, method: UITweener.Method.Linear);

    }
    //ドラッグ開始時
    private void OnSwipeScreen(SwipeInfo sw){
        // The angle must lie strictly between 240 and 300; for example 270 passes, while 240 or
        // 300 does nothing and leaves the handler subscribed.
        if(240f < sw.angle && sw.angle < 300f){
            int rank = GetRank();
            //オブジェクトを動かす
            ObjectPatterner patten = gachaObject.GetComponent<ObjectPatterner>();
            OnPattern pattern = patten.GetPattern(patterns[rank]);
            // Every Animation under each object of the active pattern plays its default clip.
            for(int i = 0; i <pattern.Object.Length;i ++)
            {
                Animation[] animations = pattern.Object[i].GetComponentsInChildren<Animation>();
                foreach(Animation anim in animations)
                {
                    anim.Play();
                }
            }

            //タップ時のSEを鳴らす
            MenuAudioManager.Play(Mirabex.Data.GachaInfo.GachaResultList.Length > 1?MenuAudioManager.MenuSE.Gacha10:MenuAudioManager.MenuSE.Gacha);
            //カードの再生
            CheckCardAnimation(Mirabex.Data.GachaInfo.GachaResultList);

            //ダブルタップの2回目が発動しないよう、ここでイベントをキャンセル
            {
                var prefabName = PrefabName.GachaPull.ToString();
                if (this.PartsRootDictionary.ContainsKey(prefabName)) {
                    this.PartsRootDictionary[prefabName].SetActive(false);
                }
            }

            // Unsubscribing here makes the handler act only once per screen.
            Gesture.onSwipeE -= OnSwipeScreen;

            // IsSuperRare needs a rarity strictly above Rp, while CheckCardAnimation gives the
            // gold texture from Rp up, so an Rp card is gold but takes the StateMenchiBeamTimming
            // path.
            if (IsSuperRare()) {
                funcState = StateSuperRareEffect;
            } else {
                funcState = StateMenchiBeamTimming;
            }
        }
    }

    /// <summary>
    /// Results are matched by position to children named "Item15_00", "Item15_01" and so on; for
    /// example the third result uses "Item15_02", and a missing child is skipped.
    /// </summary>
    private void CheckCardAnimation(GachaResult[] results) {
        cardObjcts.SetActive(true);
        int cardCount = 0;
        foreach (var result in results) {
            //対象データの取得と再生
            Transform target = cardObjcts.transform.FindChild("Item15_" + cardCount.ToString("00"));
            if (target != null && result.GetCharacter.getCharacterParam().RarityId >= RarityId.Rp) {
                if (goldTex == null) {
                    goldTex = Toolbox.ObjectManager.CreateObject("i15_02") as Texture;
                }
                target.gameObject.renderer.material.mainTexture = goldTex;
            }
            if (target != null) {
                Animation anim = target.GetComponent<Animation>();
                if (anim != null) {
                    anim.Play();
                }
            }
            cardCount++;
        }
        // For multi results the unused slots up to "Item15_09" are hidden; with 7 results, slots
        // 07 to 09 are turned off.
        if (results.Length > 1) {
            for(int k = cardCount; k < 10; k++){
                var obj = cardObjcts.transform.FindChild("Item15_" + k.ToString("00")).gameObject;
                obj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 排出された景品にゴールドより上のレアリティが含まれるか
    /// </summary>
    /// <returns>trueならゴールドより上のレアリティが含まれる</returns>
    private bool IsSuperRare() {
        // Returns at the first result above Rp; an empty list gives false.
        var results = Mirabex.Data.GachaInfo.GachaResultList;
        foreach (var result in results) {
            if (result.GetCharacter.getCharacterParam().RarityId > RarityId.Rp) {
                return true;
            }
        }

        return false;
    }

    //ゴールドが出た演出
    void StateSuperRareEffect(){
        // The timer adds each frame's delta; once it passes 0.33 seconds the decision effect is
        // shown, the timer is reset, and the end state takes over.
        timerSuperRareEffect += Time.deltaTime;
        if (timerSuperRareEffect > 0.33f) {
            this.PartsRootDictionary[PrefabName.GachaDecision.ToString()].SetActive(true);
            timerSuperRareEffect = 0;

            funcState = StateGachaEnd;
        }
    }

    //メンチビーム後の演出
    void StateMenchiBeamTimming(){
        // Same 0.33-second delay as StateSuperRareEffect, but without showing the decision effect.
        timerSuperRareEffect += Time.deltaTime;
        if (timerSuperRareEffect > 0.33f) {
            timerSuperRareEffect = 0;
            funcState = StateGachaEnd;
        }
    }

    /// <summary>
    /// ガチャ結果画面へ移行
    /// </summary>
    void StateGachaEnd(){
        // The timer was reset by the previous state, so this waits just over one second before
        // playing the index-1 animations.
        timerSuperRareEffect += Time.deltaTime;
        if(timerSuperRareEffect > 1.0f){
            gachaCharaBean.Body.animation.Play(bodyNameArray[1]);
            gachaCharaBean.Head.animation.Play(headNameArray[1]);

            //カード演出のアニメーションを回収
            animationDatas = cardObjcts.GetComponentsInChildren<Animation>();
            funcState = StateGachaWait;
        }
    }
    /// <summary>
    /// Returns early while any card animation is playing; an empty array passes at once.
    /// </summary>
    void StateGachaWait(){
        foreach(Animation anims in animationDatas)
        {
            if(anims.isPlaying)
            {
                return;
            }
        }
        //結果画面へ移行
        Toolbox.UIManager.SetNextScreen("ScreenGachaResult", null, this.DestroyUIPrefabInstance, true, false);
        // Clearing funcState makes the change to the result screen run once.
        funcState = null;
    }

    /// <summary>
    /// Attaches an "e0409" effect to the character of the given pattern index: 2 and 3 use the
    /// "PremiumChara" body, and 0, 1 and any other value use "NormalChara".
    /// </summary>
    void CreateMenchiBeam(int lank){
        //パターン呼び出し
        ObjectPatterner patten = gachaObject.GetComponent<ObjectPatterner>();
        // This local array shadows the field of the same name and holds the same four names.
        string[] patterns = {"Normal","Normal10","Premium","Premium10"};
        OnPattern pattern = patten.GetPattern(patterns[lank]);

        GameObject obj, effect;
        switch (lank)
        {
            case 0:
            case 1:
            default:
                    obj = GetObject(pattern.Object,"NormalChara");
                    obj = obj.transform.FindChild("Body02A/reference").gameObject;
                    effect = Toolbox.ObjectManager.CreateObject("e0409", obj.transform.position, obj.transform.rotation) as GameObject;
                    effect.transform.parent = obj.transform;

                    break;
            case 2:
            case 3:
                obj = GetObject(pattern.Object,"PremiumChara");
                obj = obj.transform.FindChild("BodySP02/reference/").gameObject;
                effect = Toolbox.ObjectManager.CreateObject("e0409", obj.transform.position, obj.transform.rotation) as GameObject;
                effect.transform.parent = obj.transform;
                    break;
        }
        // The effect and all its children are moved to the FrontGUI layer.
        ChangeGameObjectLayer(effect, LayerMask.NameToLayer("FrontGUI"));
    }

    /// <summary>
    /// 対象のオブジェクトを1階の子から取得
    /// </summary>
    /// <returns>The object.</returns>
    /// <param name="objs">Objects.</param>
    /// <param name="search">対象の名前.</param>
    private GameObject GetObject(GameObject[] objs,string search){
        // Only the given array is searched by exact name, not their children; the first match wins
        // and null is returned when none matches.
        foreach(GameObject obj in objs)
        {
            if(obj.name.Equals(search))
            {
                return obj;
            }
        }
        return null;
    }

    /// <summary>
    /// オブジェクトのレイヤー情報を変更する場合の呼び出し
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="layerName">レイヤー情報.</param>
    private void ChangeGameObjectLayer(GameObject obj,string layerName)
    {
        ChangeGameObjectLayer(obj, LayerMask.NameToLayer(layerName));
    }

    /// <summary>
    /// オブジェクトのレイヤー情報を変更する場合の呼び出し(GameObject)
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="layerNum"></param>
    private void ChangeGameObjectLayer(GameObject obj,int layerNum)
    {
        // A null object is ignored, so callers may pass a failed lookup or creation.
        if(obj == null)
        {
            return;
        }
        obj.layer = layerNum;
        // Recurses depth-first, so every descendant, not only direct children, gets the new layer.
        for(int i = 0; i < obj.transform.childCount;i++)
        {
            obj.transform.GetChild(i).gameObject.layer = layerNum;
            ChangeGameObjectLayer(obj.transform.GetChild(i).gameObject,layerNum);
        }
    }

}
