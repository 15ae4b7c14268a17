/*
 * Keeps the battle stage's pickup items: it builds item definitions from the item parameter table,
 * picks free slots on the four edges of the stage rectangle, spawns and names item objects, grows
 * them into the next item id, mirrors a host's item state in multiplayer, and applies an item's
 * effect when a player takes it. Live items sit in currentItemDictionary keyed by their GameObject
 * name, and each locally spawned item keeps the slot index it occupies so UseItem can free that
 * slot again. Init, run from Start, must come before spawning because it fills the item
 * definitions and the slot arrays; Clear destroys every item and resets names and slots. Effect
 * objects are created on first use, cloned per player or per attacker, and afterwards only
 * switched on and off.
 */
using System.Collections;
using System.Collections.Generic;
using static Toolbox;
using UnityEngine;
using static Mirabex.Data;

public class ItemManager : MonoBehaviour {

    //
    // メンバー変数
    //
    private int itemSpawnCount;
    /// <summary>
    /// Created in Start after Init, so SpawnItem, which logs through it, can only run once Start
    /// has run.
    /// </summary>
    private Logger logger;

    /// <summary>
    /// Source effect objects, created once by the Init*Effect methods; on first display each one
    /// also becomes the last entry of its list, next to its clones.
    /// </summary>
    private GameObject healEffect;
    private GameObject speedEffect;
    private GameObject shieldEffect;
    private GameObject attackEffect;

    /// <summary>
    /// One definition per row of the item parameter table, in table order; DrawItemLot tries them
    /// in this order, so earlier rows are drawn first.
    /// </summary>
    private List<BasicItemData>   basicItemList = new List<BasicItemData>();
    /**
     * 登録アイテムリスト<key:アイテムオブジェクト名,value:ItemModelBean>
     **/

    private Dictionary<string, ItemModelBean> currentItemDictionary
        = new Dictionary<string, ItemModelBean>();

    /// <summary>
    /// healEffectList and the all* lists hold one effect per player, attached to each player's
    /// body; speedEffectList and attackEffectList hold two effects that follow the current
    /// attacker.
    /// </summary>
    private List<GameObject> healEffectList   = new List<GameObject>();
    private List<GameObject> speedEffectList  = new List<GameObject>();
    private List<GameObject> allSpeedEffectList = new List<GameObject>();
    private List<GameObject> shieldEffectList = new List<GameObject>();
    private List<GameObject> allShieldEffectList = new List<GameObject>();
    private List<GameObject> attackEffectList = new List<GameObject>();
    private List<GameObject> allAttackEffectList = new List<GameObject>();

    /**
     * ブロックの判定
     * スポーンするのは、プレイヤーのスタート位置から、ゴール地点(北)を見た時の
     * 四角形の四辺とする。Y軸は地面のオリジンに固定とする
     **/

    private int verticalBlockNum   = 8;
    /// <summary>
    /// Number of slots along the left and right edges (verticalBlockNum) and along the top and
    /// bottom edges (horizontalBlockNum); with 8 and 5 the stage has 26 slots.
    /// </summary>
    private int horizontalBlockNum = 5;
    /// <summary>
    /// Slot arrays, one per edge of the stage rectangle; InitItemBlock rebuilds all of them and
    /// GetItemBlock maps a single 0-based slot index onto them.
    /// </summary>
    private ItemBlockInfo[] upBlock;
    private ItemBlockInfo[] leftBlock;
    private ItemBlockInfo[] rightBlock;
    private ItemBlockInfo[] bottomBlock;
    /// <summary>
    /// Stays 0 until InitItemBlock runs; GetBlankItemBlock draws indexes below this value.
    /// </summary>
    private int totalBlockNum = 0;

    /// <summary>
    /// One spawn slot: its fixed world position on the stage edge and whether an item occupies it.
    /// </summary>
    public class ItemBlockInfo
    {

        /**
         * 空き状況
         * true : 空き
         * false: 使用中
         **/
        private bool isBlank ;
        public bool IsBlank {
            get { return isBlank;}
            set { isBlank = value;}
        }

        /**
         * ブロックの位置
         **/
        private Vector3d position;

        public Vector3d Position {
            get{ return position;}
            set{ position = value;}
        }

        /// <summary>
        /// Leaves IsBlank false, so a slot built this way counts as occupied until it is set to
        /// blank.
        /// </summary>
        public ItemBlockInfo(Vector3d position)
        {
            this.position = position;
        }

        /// <summary>
        /// InitItemBlock uses this form with true so every slot starts free.
        /// </summary>
        public ItemBlockInfo( bool isBlank, Vector3d position )
        {
            this.isBlank   = isBlank;
            this.position  = position;
        }

        public ItemBlockInfo()
        {
        }
    }

    /// <summary>
    /// Splits each edge of the stage rectangle into equal segments and places one free slot at the
    /// centre of each segment, with Y fixed at 0. Calling it again discards all occupancy, which is
    /// why Clear calls it after destroying the items.
    /// </summary>
    public void InitItemBlock() {

        upBlock     = new ItemBlockInfo[horizontalBlockNum];
        bottomBlock = new ItemBlockInfo[horizontalBlockNum];
        leftBlock   = new ItemBlockInfo[verticalBlockNum];
        rightBlock  = new ItemBlockInfo[verticalBlockNum];

        // The code reads the stage corners as list[0] for the top-left x and z, list[1] for the
        // bottom edge and list[3] for the right edge.
        List<Vector3d> list = StageRangeManager.GetInstance().GetStagePointList();
        double horizontalInterval = StageRangeManager.GetInstance().HorizontalLine / horizontalBlockNum;
        double verticalInterval = StageRangeManager.GetInstance().VerticalLine / verticalBlockNum;

        double leftTopX     = list[0].x;
        double leftBottomX  = list[1].x;

        // Each step moves one interval along X and then backs off half an interval to reach the
        // segment centre; with a left x of 0, a HorizontalLine of 10 and 5 slots, the interval is
        // 2 and the centres are 1, 3, 5, 7 and 9.
        for(int i = 0; i < horizontalBlockNum; i++){
            leftTopX     += horizontalInterval;
            leftBottomX  += horizontalInterval;
            upBlock[i]     = new ItemBlockInfo(true,new Vector3d(leftTopX  - horizontalInterval / 2, 0, list[0].z));
            bottomBlock[i] = new ItemBlockInfo(true,new Vector3d(leftBottomX - (horizontalInterval / 2), 0, list[1].z));
        }

        double rightTopZ     = list[0].z;
        double rightBottomZ  = list[3].z;

        // Same scheme along Z, walking from the top z downwards; with a top z of 16, a
        // VerticalLine of 16 and 8 slots, the interval is 2 and the centres are 15, 13 and so on
        // down to 1.
        for (int j = 0; j < verticalBlockNum; j++)
        {
            rightTopZ    -= verticalInterval;
            rightBottomZ -= verticalInterval;
            leftBlock[j]  = new ItemBlockInfo(true, new Vector3d(list[0].x, 0, rightTopZ + (verticalInterval / 2) ));
            rightBlock[j] = new ItemBlockInfo(true, new Vector3d(list[3].x, 0, rightBottomZ + (verticalInterval / 2)));

        }

        totalBlockNum = verticalBlockNum * 2 + horizontalBlockNum * 2;

    }

    /// <summary>
    /// Maps a slot index onto the edge arrays: 0 to 7 go to leftBlock, 8 to 12 to bottomBlock, 13
    /// to 20 to rightBlock, and anything from 21 up to upBlock. For example, index 15 lands in
    /// rightBlock[2] and index 23 in upBlock[2].
    /// </summary>
    private ItemBlockInfo GetItemBlock(int index) {

        int    leftStart   = 0;
        int    leftEnd     = verticalBlockNum - 1;
        int    upStart     = leftEnd + 1;
        int    upEnd       = upStart + horizontalBlockNum - 1;

        int    rightStart  = upEnd + 1;
        int    rightEnd    = rightStart + verticalBlockNum - 1;

        int    bottomStart = rightEnd + 1;

        if( leftStart <= index && index <= leftEnd )
        {
            // 符号表＆左側
            return leftBlock[index];
        }
        else if( upStart <= index && index <= upEnd)
        {
            // 符号表＆下側
            int newIndex = index - (leftEnd + 1);
            return bottomBlock[newIndex];
        }
        else if( rightStart <= index && index <= rightEnd )
        {
            // 符号表＆右側
            int newIndex = index - (upEnd + 1);
            return rightBlock[newIndex];
        }
        else
        {
            // Index 21 becomes upBlock[0]; an index above 25 or below 0 has no matching array
            // element.
            int newIndex = index - (rightEnd + 1);
            return upBlock[newIndex];

        }
        

    }

    /// <summary>
    /// Used by UseItem to mark a picked-up item's slot as free again, through the same index
    /// mapping as GetItemBlock.
    /// </summary>
    private void SetItemBlankFlag(int index,bool flag) {
        ItemBlockInfo info = GetItemBlock(index);
        info.IsBlank = flag;
    }

    /**
     * 空きのあるブロックを取得するが
     * 永久ループを断ち切る為のループ数上限を100回にしている
     **/
    private int GetBlankItemBlock() {

        // The loop runs from 0 through loopMax inclusive, so up to 101 random draws are made
        // before it gives up.
        int loopMax = 100;

        int  result = -1;

        for (int i = 0; i <= loopMax; i++)
        {

            // Random.Range with int bounds excludes the upper bound, so the draw is a slot index
            // from 0 to totalBlockNum - 1.
            int rand  = UnityEngine.Random.Range(0,totalBlockNum);

            ItemBlockInfo info = GetItemBlock(rand);

            if (info.IsBlank)
            {
                result = rand;
                break;
            }

        }

        // A result of -1 means no free slot was hit within the draws; MakeItemOnStage then places
        // nothing.
        return result;

    }

    /// <summary>
    /// Set by the first ItemManager to run Awake; GetInstance returns it.
    /// </summary>
    private static ItemManager instance = null;

    //
    // MonoBehaviourのメソッド
    //
    private void Awake() {

        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Only this component is destroyed, not its GameObject, so a second ItemManager leaves
            // the first as the instance.
            Destroy(this);
        }

    }

    private void Start() {
        Init();
        logger = new Logger("ItemManager");
    }

    /// <summary>
    /// ItemManagerのインスタンスを返却する
    /// </summary>
    public static ItemManager GetInstance() {
        return instance;
    }

    //
    // アイテムの処理に必要な変数を取得する 主にバトルシーンの初期化時にコールされる
    //
    public void Init() {
        // Rebuilds the item definitions and makes every slot free again, but leaves items already
        // in currentItemDictionary untouched; Clear also removes those items.
        basicItemList = CreateItemData();
        InitItemBlock();
    }

    /// <summary>
    /// ブースト中エフェクトの表示
    /// </summary>
    private void ShowStatusUpEffectAll(List<GameObject> allEffectList,GameObject effectPrefab) {

        // On the first call the effects are sized to the player count at that moment, and later
        // calls reuse them without attaching them again.
        List<CharacterModelBean> playerList = UserModelManager.GetInstance().GetPlayerModelList();


        // Builds Count - 1 clones and then adds the source prefab itself, giving one effect per
        // player; with 4 players that is 3 clones plus the prefab.
        if(allEffectList.Count == 0) {
            for (int i = 0; i < playerList.Count-1; i++) {
                GameObject effect = Instantiate(effectPrefab) as GameObject;
                effect.SetActive(false);
                allEffectList.Add(effect);
            }

            allEffectList.Add(effectPrefab);

            for (int i = 0; i < playerList.Count; i++) {
                CharacterModelBean bean = playerList[i];

                GameObject effect = allEffectList[i];

                // Each effect becomes a child of its player's body at local origin, so it moves
                // with that player.
                effect.transform.parent = bean.Body.transform;
                effect.transform.localPosition = new Vector3(0, 0, 0);
                effect.transform.localRotation = Quaternion.identity;
            }
        }


        // Turns on only the inactive effects, so ones already showing are not restarted.
        foreach (GameObject go in allEffectList)
        {
            if (go.activeSelf) continue;
            go.SetActive (true);
        }

    }

    /// <summary>
    /// ブースト中エフェクトの非表示
    /// </summary>
    public void HideStatusUpEffectAll(List<GameObject> list)
    {
        // Only deactivates the effects; they stay attached to their players for the next Show
        // call.
        foreach (GameObject go in list)
        {
            if (go.activeSelf)
            {
                go.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 攻撃力増加エフェクトの表示
    /// </summary>
    private void ShowAttackUpEffectAll() {

        // Creates the source effect on first use, since ShowStatusUpEffectAll clones it and needs
        // it to exist.
        InitAttackUpEffect();

        ShowStatusUpEffectAll(allAttackEffectList, attackEffect);
    }

    /// <summary>
    /// 攻撃力増加エフェクトの非表示
    /// </summary>
    public void HideAttackUpEffectAll() {
        HideStatusUpEffectAll(allAttackEffectList);
    }

    /// <summary>
    /// スピード上昇エフェクトの表示
    /// </summary>
    private void ShowSpeedUpEffectAll() {

        InitSpeedUpEffect();

        ShowStatusUpEffectAll(allSpeedEffectList,speedEffect);

    }

    /// <summary>
    /// シールドエフェクトの表示
    /// </summary>
    private void ShowShieldEffectAll()
    {
        InitShieldEffect();

        ShowStatusUpEffectAll(allShieldEffectList, shieldEffect);
    }

    /// <summary>
    /// スピード上昇エフェクトの非表示
    /// </summary>
    public void HideSpeedUpEffectAll()
    {
        HideStatusUpEffectAll(allSpeedEffectList);
    }


    public void HideShieldEffectAll()
    {
        HideStatusUpEffectAll(allShieldEffectList);
    }



    /// <summary>
    /// ヒールアイテム用エフェクト初期化
    /// </summary>
    private void InitHealEffect() {
        // Creates the heal effect once and keeps it hidden until ShowHealEffect positions and
        // shows it.
        if( healEffect == null ) {
            healEffect = Toolbox.ObjectManager.CreateObject("e0330") as GameObject;
            healEffect.SetActive(false);
        }
    }

    /// <summary>
    /// ヒールアイテム用エフェクトの表示
    /// </summary>
    private void ShowHealEffect() {

        InitHealEffect();

        List<CharacterModelBean> playerList = UserModelManager.GetInstance().GetPlayerModelList();


        // As in ShowStatusUpEffectAll, Count - 1 clones plus the source object give one heal
        // effect per player, built on the first call only.
        if(healEffectList.Count == 0) {
            for (int i = 0; i < playerList.Count-1; i++) {
                GameObject effect = Instantiate(healEffect) as GameObject;
                effect.SetActive(false);
                healEffectList.Add(effect);
            }

            healEffectList.Add(healEffect);

            // エフェクトオブジェクトをオブジェクトにくっつけておく
            for (int i = 0; i < playerList.Count; i++) {
                CharacterModelBean bean = playerList[i];

                GameObject effect = healEffectList[i];

                effect.transform.parent = bean.Body.transform;
                effect.transform.localPosition = new Vector3(0, 0, 0);
                effect.transform.localRotation = Quaternion.identity;
            }
        }

        // Cancels any pending hide so that a second heal within 3.5 seconds gets a full new
        // display period; StopCoroutine by name matches the coroutine started by name below.
        StopCoroutine("HideHealEffect");
        // Each effect is switched off and then on again, so one that is already showing is toggled
        // rather than left as it was.
        foreach (GameObject go in healEffectList) {
            if (go.activeSelf) {
                go.SetActive(false);
            }
            go.SetActive(true);
        }
        StartCoroutine("HideHealEffect");


    }

    private IEnumerator HideHealEffect() {


        // The heal effect stays visible for 3.5 seconds after the latest ShowHealEffect call
        // before every copy is hidden.
        yield return new WaitForSeconds (3.5f);

        foreach (GameObject go in healEffectList) {
            go.SetActive(false);
        }

    }




    /// <summary>
    /// スピード上昇時用エフェクト初期化
    /// </summary>
    private void InitSpeedUpEffect() {

        if(speedEffect == null) {

            speedEffect = Toolbox.ObjectManager.CreateObject("e0331") as GameObject;
            speedEffect.SetActive(false);
        }
    }

    /// <summary>
    /// シールド用エフェクト初期化
    /// </summary>
    private void InitShieldEffect()
    {
        if (shieldEffect == null)
        {
            // The shield is built from a scaled container with the barrier particle prefab as a
            // child, so the particle's own offset and scale apply inside the flattened parent.
            shieldEffect = Toolbox.ObjectManager.CreateObject("e0410") as GameObject;
            shieldEffect.transform.localScale = new Vector3(0.4f, 0.125f, 0.4f);

            GameObject particle = Instantiate(Resources.Load("Prefabs/Effect/EffectPrefabs/barrier"), new Vector3(0,0,0), Quaternion.identity) as GameObject;
            particle.transform.parent = shieldEffect.transform;
            particle.transform.localPosition = new Vector3(0, 4, 0);
            particle.transform.localScale = new Vector3(4, 9, 4);

            shieldEffect.SetActive(false);
        }
    }

    /// <summary>
    /// スピード上昇時用エフェクトの表示
    /// </summary>
    private void ShowSpeedUpEffect()
    {

        // Two copies follow the attacker, set one behind the other along the attacker's local Z.
        int MAX_EFFECT_PLAYER = 2;

        InitSpeedUpEffect();
        // 二つ出す
        // スピードエフェクトは今攻撃しているプレイヤーにだけつける
        if(speedEffectList.Count == 0)
        {
            for (int i = 0; i < MAX_EFFECT_PLAYER - 1; i++)
            {
                GameObject effect = Instantiate(speedEffect) as GameObject;
                effect.SetActive(false);
                speedEffectList.Add(effect);
            }

            speedEffectList.Add(speedEffect);
        }

        GameObject attackPlayer;

        // The attacker comes from the online turn manager when Photon multiplay is on, from the
        // Bluetooth one when that is on, and otherwise from the local turn manager.
        if (Toolbox.PhotonConnector.IsMultiplay)
        {
            attackPlayer = NetworkMultiTurnManager.GetInstance().GetAttackPlayer();
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay)
        {
            attackPlayer = MultiTurnManager.GetInstance().GetAttackPlayer();
        }
        else
        {
            attackPlayer = TurnManager.GetInstance().GetAttackPlayer();
        }

        // Each call moves both copies onto the current attacker, at local offsets z 0 and z -0.25
        // and a height of 0.2.
        for (int i = 0; i < MAX_EFFECT_PLAYER; i++)
        {
            GameObject effect = speedEffectList[i];

            effect.transform.parent = attackPlayer.transform;
            effect.transform.localPosition = new Vector3(0, 0.2f, -0.25f * i);
            effect.transform.localRotation = Quaternion.identity;

        }

        foreach ( GameObject go in speedEffectList ) {
            if (go.activeSelf) continue;
            go.SetActive (true);
        }
    }

    /// <summary>
    /// スピード上昇時用エフェクトを隠す
    /// </summary>
    public void HideSpeedUpEffect() {
        // Only hides the copies; ShowSpeedUpEffect moves them to the new attacker the next time it
        // runs.
        foreach ( GameObject go in speedEffectList ) {
            if (go.activeSelf) {
                go.SetActive(false);
            }
        }
    }

    /// <summary>
    /// シールドエフェクトを隠す
    /// </summary>
    public void HideShieldEffect()
    {
        foreach (GameObject go in shieldEffectList)
        {
            if (go.activeSelf)
            {
                go.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 攻撃力増加時用エフェクトの初期化
    /// </summary>
    private void InitAttackUpEffect() {
        if( attackEffect == null ) {
            attackEffect = Toolbox.ObjectManager.CreateObject("e0332") as GameObject;
            attackEffect.SetActive(false);
        }
    }

    /// <summary>
    /// 攻撃力増加時用エフェクトの表示
    /// </summary>
    private void ShowAttackUpEffect() {

        // Same two-copy scheme as ShowSpeedUpEffect, used for the attack boost effect.
        int MAX_EFFECT_PLAYER = 2;

        InitAttackUpEffect ();
        // 二つ出す
        // 攻撃力増加エフェクトは今攻撃しているプレイヤーにだけつける
        if(attackEffectList.Count == 0) {
            for (int i = 0; i < MAX_EFFECT_PLAYER - 1; i++) {
                GameObject effect = Instantiate(attackEffect) as GameObject;
                effect.SetActive(false);
                attackEffectList.Add(effect);
            }

            attackEffectList.Add(attackEffect);
        }

        GameObject attackPlayer;

        // Same connector priority as in ShowSpeedUpEffect: Photon first, then Bluetooth, then
        // local play.
        if (Toolbox.PhotonConnector.IsMultiplay) {
            attackPlayer = NetworkMultiTurnManager.GetInstance().GetAttackPlayer();
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay) {
            attackPlayer = MultiTurnManager.GetInstance().GetAttackPlayer();
        } else {
            attackPlayer = TurnManager.GetInstance().GetAttackPlayer();
        }

        // Both copies are moved onto the current attacker at z offsets 0 and -0.25 each time this
        // runs.
        for (int i = 0; i < MAX_EFFECT_PLAYER; i++) {
            GameObject effect = attackEffectList [i];

            effect.transform.parent = attackPlayer.transform;
            effect.transform.localPosition = new Vector3(0,0.2f,-0.25f * i);
            effect.transform.localRotation = Quaternion.identity;

        }

        foreach (GameObject go in attackEffectList) {
            if (go.activeSelf) continue;
            go.SetActive (true);
        }
    }

    /// <summary>
    /// 攻撃力増加時用エフェクトを隠す
    /// </summary>
    public void HideAttackUpEffect() {

        foreach (GameObject go in attackEffectList) {
            if (go.activeSelf) {
                go.SetActive(false);
            }
        }

    }

    /// <summary>
    /// 現在の登録アイテムを取得する
    /// </summary>
    public Dictionary<string,ItemModelBean> GetCurrentItemDictionary()
    {
        // Returns the live dictionary itself, so changes a caller makes affect the items this
        // manager tracks.
        return this.currentItemDictionary;
    }

    /// <summary>
    /// 全アイテムのItemData情報を作成する
    /// </summary>
    private List<BasicItemData> CreateItemData() {

        // One definition is created for every table row, and its concrete class is chosen by the
        // row's Id through GetItemInstance.
        ItemParamUnit[] items = Static.ItemParam.DataList;
        List<BasicItemData> list = new List<BasicItemData>();

        foreach (ItemParamUnit unit in items) {
            BasicItemData data = GetItemInstance (unit.Id);
            data.SetParameter (unit);
            list.Add (data);
        }

        return list;
    }

    /// <summary>
    /// IDから指定したアイテムのItemData情報を作成する
    /// </summary>
    private BasicItemData CreateItemData(int id) {

        // Used for growth and host sync, where an item is built from a single id.
        ItemParamUnit[] items = Static.ItemParam.DataList;

        foreach (ItemParamUnit unit in items) {

            if (unit.Id == id) {
                BasicItemData data = GetItemInstance (id);
                data.SetParameter (unit);
                return data;
            }

        }

        // 見つからなかった時はbasicItemを返す
        BasicItemData basicData = GetItemInstance (1);

        foreach (ItemParamUnit unit in items) {

            if (unit.Id == 1) {
                basicData.SetParameter (unit);
            }

        }

        return basicData;
    }

    /// <summary>
    /// アイテムIDからアイテムのインスタンスを返す
    /// </summary>
    private BasicItemData GetItemInstance(int id) {

        // Ids 2 to 8 each get their own class, while id 1 and any other id fall through to
        // ItemSpeedUp.
        switch (id) {
        case 2:
            return new ItemHpUpSmall ();
        case 3:
            return new ItemHpUpLarge ();
        case 4:
            return new ItemAttackUp ();
        case 5:
            return new ItemGuideSmall ();
        case 6:
            return new ItemGuideLarge ();
        case 7:
            return new ItemTimeReductionSmall ();
        case 8:
            return new ItemTimeReductionLarge ();
        default:
            return new ItemSpeedUp ();
        }
    }

    /// <summary>
    /// アイテムを成長させる
    /// </summary>
    public void GrowUpItem() {

        // Items to grow are collected first and replaced afterwards, because adding or removing
        // entries while enumerating a Dictionary throws.
        Dictionary<string, int> idDictionary = new Dictionary<string, int>();

        foreach(KeyValuePair<string, ItemModelBean> entry in this.currentItemDictionary)
        {
            entry.Value.ItemData.SpendTurn++;
            // An item with GrowUpTurn 0 or less never grows; with GrowUpTurn 3 it grows during the
            // third call after it was spawned.
            if(entry.Value.ItemData.GrowUpTurn > 0 && entry.Value.ItemData.SpendTurn >= entry.Value.ItemData.GrowUpTurn ) {
                idDictionary.Add(entry.Key, entry.Value.ItemData.Id);
            }
        }

        foreach(KeyValuePair<string, int> entry in idDictionary) {

            ItemModelBean bean = currentItemDictionary[entry.Key];

            // Growth means the next id, so an id 2 item becomes id 3 (ItemHpUpSmall to
            // ItemHpUpLarge in GetItemInstance).
            BasicItemData growUpData = CreateItemData(entry.Value + 1);

            GameObject item = this.InstantiateItem(growUpData.ModelName, bean.Position);
            // The grown item keeps the old position and slot index, is marked new, and gets a
            // fresh object name that becomes its new dictionary key.
            ItemModelBean newBean = new ItemModelBean(growUpData, item, bean.Position, bean.Index, true);
            currentItemDictionary.Remove(entry.Key);
            GameObject.Destroy(bean.Item);
            currentItemDictionary.Add(item.name, newBean);

        }

    }

    /// <summary>
    /// ホストデータからステージに描画するための情報に再構成する
    /// </summary>
    private ItemModelBean MakeItemModelBeanFromHostData(MultiplayItemData itemData, bool isNew) {

        // Rebuilds a host item locally; the host's type field is used as the item id.
        BasicItemData basicItemData = this.CreateItemData (itemData.Type);

        Vector3d pos = new Vector3d (itemData.X, itemData.Y, itemData.Z);

        GameObject item = this.InstantiateItem (basicItemData.ModelName, pos);
        // The host's name replaces the generated one so that the local dictionary key matches the
        // host's key on later syncs.
        item.name = itemData.Name;

        // Host-driven items are given slot index 0 instead of a slot chosen by GetBlankItemBlock.
        return new ItemModelBean (basicItemData, item, pos, 0, isNew);

    }

    /// <summary>
    /// ホストデータをステージに反映する
    /// </summary>
    public void SetHostItemOnStage(MultiplayBattleSyncData<MultiplayCharacterData, MultiplayItemData> dict) {

        Dictionary<string, MultiplayItemData> itemDict = dict.BattleItem;

        bool createdItem = false;

        // 消すキーのリスト
        List<string> removeKeyList = new List<string>();

        // アイテム情報の更新
        foreach (KeyValuePair<string, MultiplayItemData> entry in itemDict) {

            MultiplayItemData itemData = entry.Value;

            // Entries not flagged new are either moved, when their X or Z differs from the local
            // copy (Y is ignored), or created if the key is unknown locally.
            if (!entry.Value.IsNew) {
                // ない場合は作成する
                if (currentItemDictionary.ContainsKey (entry.Key)) {
                    ItemModelBean currentItemBean = currentItemDictionary [entry.Key];

                    // アイテム位置が変更された場合、Y座標は見ない
                    Vector3d newPos = new Vector3d (itemData.X, 0, itemData.Z);
                    Vector3d currentPos = new Vector3d (currentItemBean.Position.x, 0, currentItemBean.Position.z);
                    if (!currentPos.Equals (newPos)) {
                        // ステージ上のアイテムポジションを入れ替え
                        currentItemDictionary [entry.Key].Position = newPos;
                        currentItemDictionary [entry.Key].Item.transform.position = (Vector3)newPos;
                    }

                } else {
                    // 新規アイテム追加
                    ItemModelBean itemModelBean = this.MakeItemModelBeanFromHostData (itemData, false);
                    // ディクショナリにアイテムのモデルを追加
                    this.currentItemDictionary.Add (itemModelBean.Item.name, itemModelBean);
                    createdItem = true;
                }
            } else {
                // 成長したアイテムの場合は今のアイテムと同じ場所かを探して、成長前の同じ場所にあったアイテムを削除するキーのリストに追加する
                foreach (KeyValuePair<string, ItemModelBean> currentItemEntry in this.currentItemDictionary) {
                    Vector3d newPos = new Vector3d (itemData.X, 0, itemData.Z);
                    Vector3d modelPos = new Vector3d (currentItemEntry.Value.Position.x, 0, currentItemEntry.Value.Position.z);

                    if (modelPos.Equals (newPos) && currentItemEntry.Value.ItemData.Id != itemData.Type) {
                        removeKeyList.Add (currentItemEntry.Key);
                    }
                }
            }
        }

        // position情報がなかったものは消す
        // removeKeyListがあれば先に追加しているから二重に消さない様にする
        foreach (KeyValuePair<string, ItemModelBean> entry in currentItemDictionary) {

            // Every local item the host no longer lists is also queued, with a check so the same
            // key is not added twice.
            if (!itemDict.ContainsKey (entry.Key) && !removeKeyList.Contains (entry.Key)) {
                removeKeyList.Add (entry.Key);
            }
        }

        foreach (string removeKey in removeKeyList) {
            // Skips keys already gone so that a queued key is never looked up or destroyed twice.
            if (!currentItemDictionary.ContainsKey (removeKey)) continue;
            ItemModelBean bean = currentItemDictionary [removeKey];
            Destroy (bean.Item);
            currentItemDictionary.Remove (removeKey);
        }

        // New host entries are created only after the removals, so the item they replace at the
        // same spot is already gone.
        foreach (KeyValuePair<string, MultiplayItemData> entry in itemDict) {

            MultiplayItemData itemData = entry.Value;

            if (entry.Value.IsNew && !currentItemDictionary.ContainsKey (entry.Key)) {

                ItemModelBean itemModelBean = this.MakeItemModelBeanFromHostData (itemData, false);
                // ディクショナリにアイテムのモデルを追加
                this.currentItemDictionary.Add (itemModelBean.Item.name, itemModelBean);

                createdItem = true;
            }

        }

        if(createdItem)
            BattleAudioManager.Play(BattleAudioManager.BattleSE.ItemSpawn);

    }

    /// <summary>
    /// ステージ上のアイテム情報を初期化する
    /// </summary>
    public void Clear() {
        // Destroys every item object, replaces the dictionary, restarts object numbering at 0 and
        // makes every slot free again; effect objects are not touched.
        foreach (KeyValuePair<string, ItemModelBean> entry in currentItemDictionary) {
            GameObject.Destroy (entry.Value.Item);
        }
        this.currentItemDictionary = new Dictionary<string, ItemModelBean> ();
        this.itemSpawnCount = 0;
        InitItemBlock();
    }



    /// <summary>
    ///  指定したターンで、かつ確率に当たれば、アイテムを発生させる
    /// </summary>
    public bool IsHitSpawnItem(int currentTurn, int spawnTurn, int hitRate)
    {

        // Spawning is only considered on turns that are a multiple of spawnTurn; with spawnTurn 3,
        // turns 3, 6 and 9 qualify.
        if (currentTurn % spawnTurn != 0)
        {
            return false;
        }

        // The int draw is 1 to 99, so a hitRate of 99 or more always passes and a hitRate of 0
        // never does; a hitRate of 30 passes on draws 1 to 30.
        int rand = UnityEngine.Random.Range(1, 100);

        if (rand > hitRate)
            return false;

        return true;
    }

    /// <summary>
    /// 新規フラグをFalseにする
    /// </summary>
    private void SetAllNewFlag() {

        // Clears IsNew on every current item so that only the items from this spawn carry the
        // flag.
        foreach ( KeyValuePair<string, ItemModelBean> entry in this.currentItemDictionary ) {
            if( entry.Value.IsNew ) {
                entry.Value.IsNew = false;
            }
        }
    }


    /// <summary>
    /// アイテムを抽選して、ステージ上のアイテム情報に追加する
    /// </summary>
    public bool SpawnItem() {

        // 今の出現物の新規フラグをすべて折る
        SetAllNewFlag();

        // Items are first collected here and added to currentItemDictionary only after DrawItemLot
        // returns.
        Dictionary<string, ItemModelBean> beanDictionary = new Dictionary<string, ItemModelBean>();
        int spawnNum = 0;
        int rand = UnityEngine.Random.Range (1, 100);
        logger.Log( "  >> 発生アイテム数抽選開始" );
        // spawnNum ends as one more than the last index whose threshold is at least the draw; with
        // thresholds 100, 40 and 10 and a draw of 25, indexes 0 and 1 match, giving 2.
        for (int i = 0; i < GameConst.SpawnItemNum.Length; i++) {
            if (rand <= GameConst.SpawnItemNum [i]) {
                spawnNum = i + 1;
            }
        }

        // Ensures at least one draw is attempted even when no threshold matched.
        if (spawnNum == 0) spawnNum = 1;

        logger.Log("  >> 発生アイテム数:" + spawnNum);

        beanDictionary = this.DrawItemLot (spawnNum);

        if (beanDictionary.Count > 0) {
            foreach (KeyValuePair<string, ItemModelBean> entry in beanDictionary) {
                logger.Log("  >> 発生アイテム名:" + entry.Value.ItemData.ModelName + " 発生位置:" + entry.Value.Position );
                this.currentItemDictionary.Add (entry.Key, entry.Value);
            }
        }

        // True only if at least one item was actually placed; draws that failed or found no free
        // slot add nothing.
        return beanDictionary.Count > 0;
    }

    /// <summary>
    /// 発生数分、抽選を行い、辞書形式で返却する
    /// </summary>
    private Dictionary<string, ItemModelBean> DrawItemLot(int spawnNum) {

        // Runs one lot per requested item; in each lot the definitions are tried in table order
        // with a fresh 1 to 99 draw each.
        Dictionary<string, ItemModelBean> dictionary = new Dictionary<string, ItemModelBean> ();
        for (int i = 0; i < spawnNum; i++) {

            foreach (BasicItemData data in basicItemList) {
                int rand = UnityEngine.Random.Range (1, 100);
                // 出現率になったらステージ上に設置する
                if ((currentItemDictionary.Count < GameConst.MaxItemNum) && (rand <= data.AppearRate)) {
                    ItemModelBean ret = MakeItemOnStage (data);
                    if (ret != null) {
                        dictionary.Add (ret.Item.name, ret);
                    }
                    // 出現したら他のアイテムは抽選しない
                    break;
                }
            }
        }

        return dictionary;
    }

    /// <summary>
    /// アイテムをステージ上に配置する
    /// </summary>
    private ItemModelBean MakeItemOnStage(BasicItemData data) {

        // Picks a random free slot; when none is found within its draws, null is returned and no
        // object is created.
        int blankBlock = GetBlankItemBlock();

        // ブロック配置不能
        if (blankBlock < 0)
            return null;

        ItemBlockInfo blockInfo = GetItemBlock(blankBlock);
        // The slot is marked occupied before the object is made, and the slot index goes into the
        // bean so UseItem can free it later.
        blockInfo.IsBlank = false;

        GameObject item = this.InstantiateItem (data.ModelName,blockInfo.Position);

        return new ItemModelBean (data, item, blockInfo.Position,blankBlock,true);

    }



    private GameObject InstantiateItem(string modelName,Vector3d position) {

        // Creates the model, parents it to the battle screen and names it with a running counter,
        // so names stay distinct until Clear resets the counter; for example, three spawns of one
        // model give suffixes _0, _1 and _2.
        GameObject item = (GameObject)Toolbox.ObjectManager.CreateObject (modelName);
        item.transform.parent = Container.ScreenBattle.transform;
        item.name = modelName + "_" + this.itemSpawnCount;

        item.transform.position = (Vector3)position;
        // Every item is rotated 30 degrees about Y and given an ObjectFloating component.
        item.transform.localRotation = Quaternion.Euler(0, 30, 0);

        item.AddComponent<ObjectFloating>();

        itemSpawnCount++;

        return item;

    }

    private Vector3d CheckOverlapItem(int rnd,Vector3d newPosition) {

        return newPosition;

    }

    private List<Vector3d> GetCurrentItemPosition(){
        List<Vector3d> poslist = new List<Vector3d>();

        foreach( KeyValuePair<string,ItemModelBean> entry in this.currentItemDictionary ) {
            poslist.Add(entry.Value.Position);
        }

        return poslist;

    }

    /// <summary>
    /// Returns the item objects in the dictionary's enumeration order; the list is a new list each
    /// time.
    /// </summary>
    public List<GameObject> GetCurrentItemList()
    {
        List<GameObject> list = new List<GameObject>();

        foreach( KeyValuePair<string,ItemModelBean> entry in this.currentItemDictionary ) {
            list.Add(entry.Value.Item);
        }

        return list;
    }

    /// <summary>
    /// アイテムオブジェクトを指定して、アイテムを使用する
    /// </summary>
    public void UseItem(GameObject item,ref double speed,DownForceController ctrl,ref int attack,GameObject player) {
        ItemModelBean bean = currentItemDictionary[item.name];

        this.UseItem(bean,ref speed,ctrl,ref attack,player);

        currentItemDictionary.Remove (item.name);

        Destroy (item);

        // Uses the index saved when the item was placed, so the same slot can be chosen by a later
        // spawn.
        SetItemBlankFlag(bean.Index, true);
    }

    /// <summary>
    /// 攻撃力増加時用エフェクトを全プレイヤーに表示する
    /// </summary>
    public void UseAttackUpEffect() {

        ShowAttackUpEffectAll();
    }

    /// <summary>
    /// スピード上昇時用エフェクトを全プレイヤーに表示する
    /// </summary>
    public void UseSpeedUpEffect() {
        ShowSpeedUpEffectAll();
    }

    /// <summary>
    /// シールド状態時エフェクトを全プレイヤーに表示する
    /// </summary>
    public void UseShieldEffect()
    {
        ShowShieldEffectAll();
    }

    /// <summary>
    /// Like the indexer it wraps, this throws when the object's name is not a current item key.
    /// </summary>
    public ItemModelBean GetItemModelBean(GameObject item) {
        return currentItemDictionary[item.name];
    }

    /// <summary>
    /// Applies one item by its ItemType; speed and attack come back to the caller through ref,
    /// while HP, turns and guides change through other managers.
    /// </summary>
    private void UseItem(ItemModelBean bean,ref double speed,DownForceController ctrl,ref int attack,GameObject player) {

        switch (bean.ItemData.ItemType) {

        case ItemType.SpeedUp:
            ShowSpeedUpEffect ();
            // Speed boosts add to the current speed, and the new total is passed to the controller
            // at once.
            speed = (speed + bean.ItemData.Value);
            ctrl.SetSpeed (speed);
            break;
        case ItemType.HpUp:
            ShowHealEffect ();
            if (bean.ItemData.Id == 2) {
                
                CharacterModelBean charaBean = UserModelManager.GetInstance ().GetCharacterModelBean (player.name);

            } else {
                float recoveryValue = HpManager.GetInstance ().GetMaxHp() * 0.7f;
            }
            // Heals by the item's Value, truncated to an int and sent to HpManager through
            // SendMessage to PlusHp.
            HpManager.GetInstance ().SendMessage ("PlusHp", (int)bean.ItemData.Value);
            break;
        case ItemType.AttackUp:
            ShowAttackUpEffect ();
            // Attack boosts multiply, then truncate to int; an attack of 100 with a Value of 1.5
            // becomes 150.
            float newValue = (float)(attack * bean.ItemData.Value);
            attack = (int)newValue;
            break;
        case ItemType.TimeReduction:
            // The item's Value, truncated to int, is added to the Turn counter; a Turn of 5 with a
            // Value of 2 becomes 7.
            int value = (int)bean.ItemData.Value;
            // 0 は自分へ発動
            if (bean.ItemData.ItemEffectiveRange == ItemEffectiveRange.Own) {
                BasicCharacterData data = null;
                if (Toolbox.PhotonConnector.IsMultiplay) {
                    data = NetworkMultiTurnManager.GetInstance ().GetAttackPlayerData ();
                } else if (Toolbox.BlueToothConnector.IsMultiplay) {
                    data = MultiTurnManager.GetInstance ().GetAttackPlayerData ();
                } else {
                    data = TurnManager.GetInstance ().GetAttackPlayerData ();
                }
                data.Turn = data.Turn + value;
            } else  {
                List<CharacterModelBean> list = UserModelManager.GetInstance ().GetPlayerModelList ();
                foreach (CharacterModelBean info in list) {
                    BasicCharacterData data = info.CharacterData;
                    data.Turn = data.Turn + value;
                }
            }
            // After the turn change, the matching turn manager shows the special turn, unlights
            // the attacker's icon and hides the gauge.
            if (Toolbox.PhotonConnector.IsMultiplay) {
                NetworkMultiTurnManager.GetInstance ().ShowSpecialTurn ();
                NetworkMultiTurnManager.GetInstance ().LightAttackPlayerIcon(false);
                NetworkMultiTurnManager.GetInstance ().ShowKiaiGauge (false);			
            } else if (Toolbox.BlueToothConnector.IsMultiplay) {
                MultiTurnManager.GetInstance ().ShowSpecialTurn ();
                MultiTurnManager.GetInstance ().LightAttackPlayerIcon(false);
                MultiTurnManager.GetInstance ().ShowKiaiGauge (false);
            } else {
                TurnManager.GetInstance ().ShowSpecialTurn ();
                TurnManager.GetInstance ().LightAttackPlayerIcon(false);
                TurnManager.GetInstance ().ShowKiaiGauge (false);
            }
            break;

        case ItemType.ShowRay:
        {
            // The guide lasts until turn num, which is player count times GuideAvailableNum plus
            // the current turn; with 4 players, a GuideAvailableNum of 2 and turn 10, num is 18.
            int num = UserModelManager.GetInstance ().GetPlayerModelList ().Count * GameConst.GuideAvailableNum;

            int attackPlayerIndex = 0;

            // Online and Bluetooth play read the current player index, while local play reads the
            // attack player index.
            if (Toolbox.PhotonConnector.IsMultiplay) {
                attackPlayerIndex = NetworkMultiTurnManager.GetInstance ().GetCurrentPlayerIndex();
                num += NetworkMultiTurnManager.GetInstance ().GetCurrentTurn ();
            } else if (Toolbox.BlueToothConnector.IsMultiplay) {
                attackPlayerIndex = MultiTurnManager.GetInstance ().GetCurrentPlayerIndex();
                num += MultiTurnManager.GetInstance ().GetCurrentTurn ();
            } else {
                attackPlayerIndex = TurnManager.GetInstance ().GetAttackPlayerIndex();
                num += TurnManager.GetInstance ().GetCurrentTurn ();
            }
            //0は自分
            if (bean.ItemData.ItemEffectiveRange == ItemEffectiveRange.Own) {

                // For an Own item, only the player who took the item gets the guide turn and has
                // its ray switched on.
                player.SendMessage ("SetGuideTurn", num);
                CharacterGuide guide = player.GetComponent<CharacterGuide> ();
                guide.SetRayActive(true);

            } else {

                // Every other player gets an offset from 1 to 3 in seat order after the attacker,
                // and the attacker gets 4. The switch writes indexes 0 to 3, so this branch needs
                // at least four players.
                int[] numArray = new int[UserModelManager.GetInstance ().GetPlayerModelList ().Count];
                numArray [attackPlayerIndex] = 4;
                switch (attackPlayerIndex) {
                case 0:
                    numArray [1] = 1;
                    numArray [2] = 2;
                    numArray [3] = 3;
                    break;
                case 1:
                    numArray [0] = 3;
                    numArray [2] = 1;
                    numArray [3] = 2;
                    break;
                case 2:
                    numArray [3] = 1;
                    numArray [0] = 2;
                    numArray [1] = 3;
                    break;
                case 3:
                    numArray [0] = 1;
                    numArray [1] = 2;
                    numArray [2] = 3;
                    break;
                }

                List<CharacterModelBean> list = UserModelManager.GetInstance ().GetPlayerModelList ();

                // With num 18 and attacker index 1, player 2 gets 19, player 3 gets 20, player 0
                // gets 21 and player 1 gets 22.
                for (int i = 0; i < list.Count; i++) {
                    int itemTurn = num + numArray [i];
                    CharacterModelBean bean_s = list [i];
                    bean_s.Body.SendMessage ("SetGuideTurn", itemTurn);
                    CharacterGuide guide = bean_s.Body.GetComponent<CharacterGuide> ();
                    guide.SetRayActive(true);
                }
            }


        }



            break;
        }

    }


}
