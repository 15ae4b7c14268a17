/*
 * Decides how a moving player piece interacts with the stage, enemies, other players and items
 * during its flight. GetReflection picks the bounce according to parameter.AdvanceType. In pierce
 * modes the piece always reflects off the stage and carries every enemy crossing on its ray.
 * Otherwise it reflects off the nearest enemy inside the stage, or off the stage when there is
 * none. The per-frame hit methods test the current position and, when a flag set earlier by the
 * matching DevideFrame…/DivideFrame… check is true, also test sub-steps along this frame's travel.
 * Hit history is kept across calls until the caller resets it with the Clear… methods.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤーバウンスコントローラー
/// </summary>
public class PlayerBounceController : BasicBounceController
{

    /// <summary>
    /// Its AdvanceType is read by GetReflection, DevideFrameHitEnemyCheck and GetOutRangePosition.
    /// </summary>
    private BasicCharacterData parameter;       // キャラクターステータス
    /// <summary>
    /// In the three frame-split check methods delta is multiplied by this, so the travel measured
    /// is two frames' worth. For example, speed 10 and delta 0.02 with a unit forward gives 0.4.
    /// </summary>
    private double compCoeff = 2;               // 速度に乗ずる定数

    /// <summary>
    /// Names are only ever added with the value true, and they are removed only all at once by
    /// ClearEnemyHitDictionary. While a name is present, GetPierceHitEnemyList will not return that
    /// enemy again.
    /// </summary>
    private Dictionary<string, bool> enemyHitDictionary = new Dictionary<string, bool>();               // 敵のヘットフレームを管理するディクショナリ(key:敵MonsterID,value:true=誰かにヒット済み,false=フレーム開始はヒットしていない)
    /// <summary>
    /// Filled only through AddFiredFriendNameList and read only by GetFriendFireListMod, which
    /// skips these names.
    /// </summary>
    private List<string> firedFriendNameList = new List<string>();                                     // 人がヒット判定済みの格納
    /// <summary>
    /// These flags start false, so until the matching check method runs, only the current position
    /// is tested.
    /// </summary>
    private bool isDevideFrameHitEnemyCheck = false;                                                    // 敵のフレーム刻みヒット判定もするかどうかのフラグ
    private bool isDevideFrameHitFriendCheck = false;                                                   // 人のフレーム刻みヒット判定もするかどうかのフラグ
    private bool isDivideFrameHitItemCheck = false;                                                     // アイテムのフレーム刻みヒット判定もするかどうかのフラグ
    /// <summary>
    /// Null until the first enemy bounce in GetReflection. A stage bounce sets it back to null.
    /// </summary>
    private TemporaryReflectionEnemyBean tempEnemyBean;                                                 // 反射対象にした敵のMonsterIDを格納する
    /// <summary>
    /// Stays null until SaveTemporaryCapturedItem or ClearTemporaryCapturedItem is called.
    /// </summary>
    private Dictionary<string, GameObject> tempCapturedItemDictionary = null;                           // 取得したアイテムを一時保存しておく

    private Logger logger = null;                                                                       // ロガー

    /// <summary>
    /// 人ヒット情報クラス(Player,ヒット位置)
    /// </summary>
    public class FriendFireBean
    {

        /// <summary>
        /// Filled by GetFriendFireListMod with the player and the point where the hit was found:
        /// the current position or the sub-step position, cast from Vector3d to the float Vector3.
        /// </summary>
        private GameObject friend;          // Player
        private Vector3 hitPosition;        // 当たり判定確定位置


        public FriendFireBean(GameObject friend, Vector3 position)
        {
            this.friend = friend;
            this.hitPosition = position;
        }

        /// <summary>
        /// Player 変数アクセス
        /// </summary>
        public GameObject Friend
        {
            get { return friend; }
            set { this.friend = value; }
        }

        /// <summary>
        /// 位置 変数アクセス
        /// </summary>
        public Vector3 HitPosition
        {
            get { return hitPosition; }
            set { this.hitPosition = value; }
        }

    }

    /// <summary>
    /// 人ヒット位置情報クラス(FriendName,Position)
    /// </summary>
    public class FriendFirePositionBean
    {

        /// <summary>
        /// Same shape as FriendFireBean, but it identifies the player by name instead of holding
        /// the GameObject.
        /// </summary>
        private string name;    // Player
        private Vector3 position;   // 当たり判定確定位置


        public FriendFirePositionBean(string name, Vector3 position)
        {
            this.name = name;
            this.position = position;
        }

        /// <summary>
        /// Playerの名前 変数アクセス
        /// </summary>
        public string Name
        {
            get { return name; }
            set { this.name = value; }
        }

        /// <summary>
        /// Playerの位置 変数アクセス
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
            set { this.position = value; }
        }

    }


    /// <summary>
    /// Logger付きのコンストラクタ
    /// </summary>
    /// <param name="parameter">キャラクターの状態</param>
    /// <param name="logger">ロガー</param>
    public PlayerBounceController(BasicCharacterData parameter, Logger logger)
    {
        this.parameter = parameter;
        this.logger = logger;
    }

    /// <summary>
    ///  コンストラクタ
    /// </summary>
    /// <param name="parameter">キャラクターの状態</param>
    public PlayerBounceController(BasicCharacterData parameter)
    {
        this.parameter = parameter;
    }

    /// <summary>
    /// この関数から出るベクトルは進行ベクトル
    /// </summary>
    /// <param name="position"></param>
    /// <param name="forward"></param>
    /// <param name="enemyList"></param>
    /// <returns></returns>
    public TemporaryIntersectionBean GetShortestEnemyIntersection(Vector3d position, Vector3d forward, List<EnemyBean> enemyList)
    {
        // Casts one ray from position along forward and gathers each enemy's square crossings. It
        // drops the crossing that matches the last enemy bounce, then lets GetShortestIntersection
        // pick among the rest.
        Vector3d rayStartPosition = position;                                                                                               // レイ開始時の位置
        Vector3d rayEndPosition = PhysicsCalculator.GetInstance().GetRayEndPosition(position, forward);                                     // レイの終了時の位置
        // Both dictionaries are keyed by ModelName. Two intersecting enemies with the same
        // ModelName would make Add throw ArgumentException.
        Dictionary<string, List<IntersectionBean>> enemyIntersectionDictinary = new Dictionary<string, List<IntersectionBean>>();           // 敵との交差点情報を格納するディクショナリ
        Dictionary<string, EnemyBean> enemyBeanDictionary = new Dictionary<string, EnemyBean>();                                            // EnemyBeanの格納

        // 交差点情報の格納 eクラス=敵情報,IntersectionBean=交差した座標の情報
        foreach (EnemyBean e in enemyList)
        {

            // 敵の四辺形の判定点リスト
            List<IntersectionBean> li = PhysicsCalculator.GetInstance().GetEnemyIntersectionList(rayStartPosition, rayEndPosition, e.Position);
            // 範囲内に収まっていない場合
            if (li.Count == 0)
            {
                // An enemy the ray does not cross is left out of both dictionaries.
                continue;
            }
            else
            {
                enemyIntersectionDictinary.Add(e.ModelName, li);        // 交差点情報保存
                enemyBeanDictionary.Add(e.ModelName, e);                // 敵情報保存
            }
        }

        // TemporaryReflectionEnemyBeanと同じ進行方向に当たる組み合わせは無視する
        List<TemporaryIntersectionBean> tli = new List<TemporaryIntersectionBean>();
        foreach (KeyValuePair<string, List<IntersectionBean>> kvp in enemyIntersectionDictinary)
        {
            foreach (IntersectionBean ib in kvp.Value)
            {
                // A crossing is skipped only when both the enemy name and the face direction match
                // what SaveTemporaryReflectionEnemyBean stored, so the face last bounced from is
                // not chosen again. Other faces of the same enemy stay eligible.
                if (!IsSameRelflectionEnemy(kvp.Key, ib.Direction))
                {
                    tli.Add(new TemporaryIntersectionBean(enemyBeanDictionary[kvp.Key], ib));
                }
            }
        }

        return PhysicsCalculator.GetInstance().GetShortestIntersection(position, tli);       // １番距離が短い敵を返却(位置に変動はないので進行ベクトル計算OK)

    }




    /// <summary>
    /// 反射判定位置情報の取得(ステージor敵情報)
    /// </summary>
    /// <param name="position">現在位置</param>
    /// <param name="forward">進行ベクトル</param>
    /// <param name="enemyList">敵情報</param>
    public BounceBean GetReflection(Vector3d position, Vector3d forward, List<EnemyBean> enemyList)
    {
        BounceBean bounceBean = null;
        Vector3d reflectionVector = Vector3d.zero;

        // Every branch assigns bounceBean, so the result is never null.
        switch (parameter.AdvanceType)
        {
            // 貫通、貫通２の場合
            case AdvanceType.Pierce:
            case AdvanceType.Thrust:
                // In pierce modes enemies are not bounced off. All enemy crossings along the ray
                // travel in the PierceBounceInfo for GetPierceHitEnemyList, and the reflection
                // always comes from the stage. tempEnemyBean is not touched in this branch.
                List<TemporaryIntersectionBean> tli = GetEnemyIntersectionList(position, forward, enemyList);
                IntersectionBean stageIntersection = GetStageIntersection(position, forward);
                if (stageIntersection == null)
                {
                    // Fallback used when the stage ray finds no crossing, so Direction and
                    // Intersection can be read below.
                    stageIntersection = ModifyStageInersection(position, forward);
                }
                reflectionVector = PhysicsCalculator.GetInstance().GetReflectionVector(stageIntersection.Direction, forward);
                bounceBean = new PierceBounceInfo(stageIntersection.Direction, stageIntersection.Intersection, reflectionVector, BounceTarget.Stage, tli);

                break;
            // デフォルトは、反射
            case AdvanceType.Reflect:
            default:
                
                // 進行ベクトルから一番近い敵の座標情報取得(進行ベクトルは関係ないが便宜上引数に)
                TemporaryIntersectionBean eib = GetShortestEnemyIntersection(position, forward, enemyList);

                // 最短敵が範囲外だった場合はnull
                if (eib != null)
                {
                    List<Vector3d> v = StageRangeManager.GetInstance().GetStagePointList();
                    // An enemy crossing that lies outside the stage polygon is discarded, and the
                    // stage bounce below is used instead.
                    if (!PhysicsCalculator.GetInstance().InHitRange(v, eib.IntersectionBean.Intersection))
                    {
                        eib = null;
                    }
                }

                // 一番近い敵がnullの場合はステージとの反射処理＆一時保存敵情報をクリア(クリアしないと反射対象を誤る可能性があるので)
                if (eib == null)
                {
                    IntersectionBean stageIntersectionBean = GetStageIntersection(position, forward);
                    if (stageIntersectionBean == null)
                    {
                        stageIntersectionBean = ModifyStageInersection(position, forward);
                    }

                    reflectionVector = PhysicsCalculator.GetInstance().GetReflectionVector(stageIntersectionBean.Direction, forward);
                    // A stage bounce carries the face direction, while the enemy bounce below does
                    // not pass one.
                    bounceBean = new StageBounceInfo(stageIntersectionBean.Direction, stageIntersectionBean.Intersection, reflectionVector, BounceTarget.Stage);

                    // 保存してた反射対象の敵情報をクリア
                    ClearTemporaryReflectionEnemyBean();

                }
                // 一番近い敵が存在している場合は今度はそっちとの反射処理＆一時保存敵情報をクリア(クリアしないと反射対象を誤る可能性があるので)
                else
                {
                    reflectionVector = PhysicsCalculator.GetInstance().GetReflectionVector(eib.IntersectionBean.Direction, forward);
                    bounceBean = new EnemyBounceInfo(eib.IntersectionBean.Intersection, reflectionVector, BounceTarget.Enemy, eib.EnemyBean);

                    // 反射対象になった敵を一時保存しておく
                    SaveTemporaryReflectionEnemyBean(eib.EnemyBean.ModelName, eib.IntersectionBean.Direction);
                }

                break;
        }


        return bounceBean;
    }


    /// <summary>
    /// 貫通した敵のリストを取得する
    /// </summary>
    /// <param name="position"></param>
    /// <param name="forward"></param>
    /// <param name="speed"></param>
    /// <param name="delta"></param>
    /// <param name="bean"></param>
    /// <returns></returns>
    public List<EnemyBean> GetPierceHitEnemyList(Vector3d position, Vector3d forward, double speed, double delta, BounceBean bean)
    {
        List<EnemyBean> removeList = new List<EnemyBean>();
        // bean must be a PierceBounceBean at runtime, or this cast throws InvalidCastException.
        PierceBounceBean pb = (PierceBounceBean)bean;
        // logger is set only by the two-argument constructor; with the one-argument constructor
        // logging here and in ClearEnemyHitDictionary is skipped.
        logger?.Log("敵の当たり判定開始");

        // One enemy can appear in several entries, one per crossing. After the first hit its name
        // is in enemyHitDictionary, so later entries read pHit as true and add nothing.
        foreach (TemporaryIntersectionBean tib in pb.IntersectionBeanList)
        {

            EnemyBean h = tib.EnemyBean;
            logger?.Log("  >> 敵の名前:" + h.ModelName + " 敵の位置:" + h.Position);

            List<Vector3d> vd = HitRangeManager.GetInstance().MakeSquarePointList(h.Position);      // 敵の四辺形枠の当たり判定リスト

            // ヒットしているか確認
            bool pHit = false;
            // A missing name counts as not yet hit.
            if (enemyHitDictionary.ContainsKey(h.ModelName))
            {
                pHit = enemyHitDictionary[h.ModelName];
            }
            logger?.Log("  >> すでにヒット判定済み:" + pHit);

            // まだヒットしてなければ当たり判定開始、ヒットしていれば判定終了
            if (!pHit)
            {

                // 敵の四辺形枠内に侵入したら貫通させる対象にする
                if (PhysicsCalculator.GetInstance().InHitRange(vd, position))
                {
                    logger?.Log("  >> HIT判定!!");
                    enemyHitDictionary.Add(h.ModelName, true);

                    removeList.Add(h);
                }
            }

            logger?.Log("フレーム分割で当たり判定開始");

            // 敵のフレーム刻みヒット判定も行うフラグがTrue&&ヒットしていない場合
            if (!pHit && isDevideFrameHitEnemyCheck)
            {

                // If the first test just added the name, this guard skips the sub-steps and keeps
                // Add from throwing on a duplicate key.
                if (!enemyHitDictionary.ContainsKey(h.ModelName))
                {
                    Vector3d frameBasedPosition = position;
                    // The frame's travel is split evenly. With speed 10, delta 0.02 and a
                    // DividePerFrame of 4, each step is forward times 0.05. The steps test
                    // position plus 0.05, 0.10, 0.15 and 0.20 times forward, so the whole stretch
                    // ahead is covered.
                    Vector3d velocity = (forward * speed * delta) / GameConst.DividePerFrame;                               // フレーム分割して1フレーム分の速度を算出

                    for (int i = 0; i < GameConst.DividePerFrame; i++)
                    {
                        frameBasedPosition += velocity;         // 1フレーム分の速度を加算した位置

                        // 敵の四辺形枠内に侵入したら貫通させる対象にする
                        if (PhysicsCalculator.GetInstance().InHitRange(vd, frameBasedPosition))
                        {
                            logger?.Log("  >> フレーム分割でHIT!!");
                            enemyHitDictionary.Add(h.ModelName, true);

                            removeList.Add(h);

                            break;      // プレイヤー１秒フレームに対して、ボックス当たり判定は１回のみとする
                        }
                    }
                }
            }
            logger?.Log("フレーム分割で当たり判定終了");

        }

        logger?.Log("敵の当たり判定終了");

        return removeList;

    }


    /// <summary>
    ///  フレンドリファイヤの情報を初期化する(交差点にいるPlayerのListをクリア)
    /// </summary>
    public void ClearFriedFriendNameList()
    {
        // A fresh list is assigned, so every player can be hit again by GetFriendFireListMod.
        firedFriendNameList = new List<string>();
    }

    /// <summary>
    /// 敵貫通イベント用 ヒットした人の名前を格納
    /// 目的は、一度破裂が合った人に対して、複数回判定させないため。
    /// </summary>
    /// <param name="name"></param>
    public void AddFiredFriendNameList(string name)
    {
        // No duplicate check is made. Repeated names are harmless because the list is only read
        // with Contains.
        firedFriendNameList.Add(name);
    }

    /// <summary>
    /// 破裂させるPlayers(人)の取得(範囲みたいな感じ,半径2のプレイヤーであれば誰とでも当たり判定が起きる,位置情報は矢印元の位置)
    /// </summary>
    /// <param name="position"></param>
    /// <param name="forward"></param>
    /// <param name="speed"></param>
    /// <param name="delta"></param>
    /// <param name="players"></param>
    /// <returns></returns>
    public Dictionary<string, FriendFireBean> GetFriendFireListMod(Vector3d position, Vector3d forward, double speed, double delta, List<GameObject> players)
    {
        // Keyed by GameObject name. Two players with the same name both in range would make Add
        // throw ArgumentException.
        Dictionary<string, FriendFireBean> friendDictionary = new Dictionary<string, FriendFireBean>();

        foreach (GameObject p in players)
        {

            // 既にヒット判定済みなら次の人に行く(人の連鎖を防ぐ)
            if (firedFriendNameList.Contains(p.name))
            {
                continue;
            }

            // 通常ヒット範囲に人がいたら
            if (PhysicsCalculator.GetInstance().InHitCircle(position, new Vector3d(p.transform.position), GameConst.PlayerRadius))
            {
                // The recorded hit point is the current position, not the player's position.
                friendDictionary.Add(p.name, new FriendFireBean(p, (Vector3)position));
            }

            // フレーム分割ヒットチェック
            // フレーム分割ヒット判定もするフラグがTrue&&ヒットしているフレンドがいない場合
            if (isDevideFrameHitFriendCheck && !friendDictionary.ContainsKey(p.name))
            {

                // 1フレームの速度を速度を取得
                Vector3d frameBasedPosition = position;

                // フレーム分割して1フレーム分の速度を算出
                Vector3d velocity = (forward * speed * delta) / GameConst.DividePerFrame;


                // 等分した分の計算、プレイヤー半径ぶんの幅を敵を取得してなければ、ヒット判定チェック
                for (int i = 0; i < GameConst.DividePerFrame; i++)
                {
                    frameBasedPosition += velocity;     // 1フレーム分の速度を加算した位置

                    // 通常ヒット範囲に人がいたら
                    if (PhysicsCalculator.GetInstance().InHitCircle(frameBasedPosition, new Vector3d(p.transform.position), GameConst.PlayerRadius))
                    {
                        // The hit point recorded is the sub-step position where the circle test
                        // first passed.
                        friendDictionary.Add(p.name, new FriendFireBean(p, (Vector3)frameBasedPosition));
                        break;
                    }

                }

            }
        }


        return friendDictionary;
    }

    /// <summary>
    /// 破裂させるPlayers(人)の取得(範囲みたいな感じ,半径2のプレイヤーであれば誰とでも当たり判定が起きる,位置情報は矢印元の位置)
    /// </summary>
    /// <param name="position"></param>
    /// <param name="forward"></param>
    /// <param name="speed"></param>
    /// <param name="delta"></param>
    /// <param name="players"></param>
    /// <returns></returns>
    public Dictionary<string, GameObject> GetFriendFireList(Vector3d position, Vector3d forward, double speed, double delta, List<GameObject> players)
    {
        // Same two-stage circle test as GetFriendFireListMod, but without the firedFriendNameList
        // exclusion and returning only the GameObjects.
        Dictionary<string, GameObject> friendDictionary = new Dictionary<string, GameObject>();

        foreach (GameObject p in players)
        {

            // 通常ヒット範囲に人がいたら
            if (PhysicsCalculator.GetInstance().InHitCircle(position, new Vector3d(p.transform.position), GameConst.PlayerRadius))
            {
                friendDictionary.Add(p.name, p);
            }

            // フレーム分割ヒットチェック
            // フレーム分割ヒット判定もするフラグがTrue&&ヒットしているフレンドがいない場合
            if (isDevideFrameHitFriendCheck && !friendDictionary.ContainsKey(p.name))
            {

                // 1フレームの速度を速度を取得
                Vector3d frameBasedPosition = position;

                // フレーム分割して1フレーム分の速度を算出
                Vector3d velocity = (forward * speed * delta) / GameConst.DividePerFrame;


                // 等分した分の計算、プレイヤー半径ぶんの幅を敵を取得してなければ、ヒット判定チェック
                for (int i = 0; i < GameConst.DividePerFrame; i++)
                {
                    frameBasedPosition += velocity;     // 1フレーム分の速度を加算した位置

                    // 通常ヒット範囲に人がいたら
                    if (PhysicsCalculator.GetInstance().InHitCircle(frameBasedPosition, new Vector3d(p.transform.position), GameConst.PlayerRadius))
                    {
                        friendDictionary.Add(p.name, p);
                        break;
                    }

                }

            }
        }


        return friendDictionary;
    }

    /// <summary>
    /// アイテムの取得処理
    /// </summary>
    /// <param name="position"></param>
    /// <param name="stopPosition"></param>
    /// <param name="forward"></param>
    /// <param name="speed"></param>
    /// <param name="delta"></param>
    /// <param name="items"></param>
    /// <returns></returns>
    public Dictionary<string, GameObject> GetCapturedItem(Vector3d position, Vector3d stopPosition, Vector3d forward, double speed, double delta, List<GameObject> items)
    {
        // Items are keyed by name, so two items with the same name both in range make Add throw
        // ArgumentException.
        Dictionary<string, GameObject> itemDictionary = new Dictionary<string, GameObject>();

        foreach (GameObject i in items)
        {

            // 通常ヒット範囲にアイテムがあったら
            if (PhysicsCalculator.GetInstance().InHitCircle(position, new Vector3d(i.transform.position), GameConst.ItemRadius))
            {
                // First test: whether the current position lies within ItemRadius of the item.
                itemDictionary.Add(i.name, i);
            }

            // フレーム分割ヒットチェック
            // フレーム分割ヒット判定もするフラグがTrue&&ヒットしているアイテムがいない場合
            if (isDivideFrameHitItemCheck && !itemDictionary.ContainsKey(i.name))
            {

                // 1フレームの速度を速度を取得
                Vector3d frameBasedPosition = position;

                // フレーム分割して1フレーム分の速度を算出
                Vector3d velocity = (forward * speed * delta) / GameConst.DividePerFrame;


                // 等分した分の計算、アイテム半径ぶんの幅でヒット判定チェック
                for (int j = 0; j < GameConst.DividePerFrame; j++)
                {
                    frameBasedPosition += velocity;     // 1フレーム分の速度を加算した位置

                    // 停止位置(1フレーム進む前にPlayerが停止してしまうため)
                    double hitAfter = Vector3d.Distance(position, frameBasedPosition);
                    double stopAfter = Vector3d.Distance(position, stopPosition);

                    // 停止位置より先に進むと、ヒット判定距離が伸びてしまうため停止
                    if (hitAfter > stopAfter)
                    {
                        break;
                    }

                    // 通常ヒット範囲にアイテムがあったら
                    if (PhysicsCalculator.GetInstance().InHitCircle(frameBasedPosition, new Vector3d(i.transform.position), GameConst.ItemRadius))
                    {
                        itemDictionary.Add(i.name, i);
                        break;
                    }

                }

            }
        }


        return itemDictionary;
    }

    /// <summary>
    /// アイテムのフレーム刻みヒット判定をUPDATE中も行うかどうか
    /// </summary>
    /// <param name="position"></param>
    /// <param name="forward"></param>
    /// <param name="speed"></param>
    /// <param name="delta"></param>
    /// <param name="items"></param>
    public void DivideFrameHitItemCheck(Vector3d position, Vector3d forward, double speed, double delta, List<GameObject> items)
    {

        // Rayの終了位置情報取得
        Vector3d rayEndPosition = PhysicsCalculator.GetInstance().GetRayEndPosition(position, forward);

        // 進行方向上にアイテムが存在するかどうか
        bool isHit = base.IsRayCorssCircleTarget(position, rayEndPosition, items, GameConst.ItemRadius);

        // アイテムが存在しない場合はフラグをFALSE
        if (!isHit)
        {
            this.isDivideFrameHitItemCheck = false;
            return;
        }

        // 衝突座標とRayの座標との距離が二フレーム分変化以上したら
        Vector3d destPosition = position + (forward * speed * (delta * compCoeff));
        double distance = Vector3d.Distance(position, destPosition);
        double hit = GameConst.ItemRadius;
        this.isDivideFrameHitItemCheck = (distance > hit) ? true : false;

    }

    /// <summary>
    /// フレンドリファイヤのフレーム刻みヒット判定をUPDATE中も行うかどうか
    /// </summary>
    /// <param name="position"></param>
    /// <param name="forward"></param>
    /// <param name="speed"></param>
    /// <param name="delta"></param>
    /// <param name="players"></param>
    public void DevideFrameHitFriendCheck(Vector3d position, Vector3d forward, double speed, double delta, List<GameObject> players)
    {

        // Rayの終了位置情報取得
        Vector3d rayEndPosition = PhysicsCalculator.GetInstance().GetRayEndPosition(position, forward);

        // 進行方向上にフレンドが存在するかどうか
        bool isHit = base.IsRayCorssCircleTarget(position, rayEndPosition, players, GameConst.PlayerRadius);

        // フレンドが存在しない場合はフラグをFALSE
        if (!isHit)
        {
            this.isDevideFrameHitFriendCheck = false;
            return;
        }

        // 衝突座標とRayの座標との距離が二フレーム分変化以上したら
        Vector3d destPosition = position + (forward * speed * (delta * compCoeff));
        double distance = Vector3d.Distance(position, destPosition);
        double hit = GameConst.PlayerRadius;
        // At or below the radius, the current-position test alone is used.
        this.isDevideFrameHitFriendCheck = (distance > hit) ? true : false;

    }

    /// <summary>
    /// 敵貫通時のフレーム刻みヒット判定をUPDATE中も行うかどうか
    /// </summary>
    /// <param name="position"></param>
    /// <param name="forward"></param>
    /// <param name="speed"></param>
    /// <param name="delta"></param>
    /// <param name="bean"></param>
    /// <returns></returns>
    public void DevideFrameHitEnemyCheck(Vector3d position, Vector3d forward, double speed, double delta, BounceBean bean)
    {

        // 反射すなわち敵でチェックしていないの場合は
        if (parameter.AdvanceType == AdvanceType.Reflect)
        {
            this.isDevideFrameHitEnemyCheck = false;
            return;
        }

        // 貫通していない判定になっていなければFALSE(このif文に入るってことは演算ミスってること)
        PierceBounceBean pierceBean = (PierceBounceBean)bean;
        // With no enemy crossings recorded there is nothing for the sub-steps in
        // GetPierceHitEnemyList to find.
        if (pierceBean.IntersectionBeanList == null || pierceBean.IntersectionBeanList.Count == 0)
        {
            this.isDevideFrameHitEnemyCheck = false;
            return;
        }

        // 衝突座標とRayの座標との距離が二フレーム分変化以上したら
        Vector3d destPosition = position + (forward * speed * (delta * compCoeff));
        double distance = Vector3d.Distance(position, destPosition);
        List<Vector3d> l = HitRangeManager.GetInstance().MakeSquarePointList(position);
        // The threshold is the distance between the first two points MakeSquarePointList returns
        // for the current position, so that list must hold at least two points.
        double hit = Vector3d.Distance(l[0], l[1]);
        this.isDevideFrameHitEnemyCheck = (distance > hit) ? true : false;

    }

    /// <summary>
    /// 敵ヒットチェック済みディクショナリを初期化する
    /// </summary>
    public void ClearEnemyHitDictionary()
    {
        logger?.Log(">>> 敵ヒット管理ディクショナリをクリア!");
        // Once cleared, every enemy can again be returned by GetPierceHitEnemyList.
        this.enemyHitDictionary = new Dictionary<string, bool>();
    }

    /// <summary>
    /// 一時保存した反射対象になった敵情報をクリア
    /// </summary>
    public void ClearTemporaryReflectionEnemyBean()
    {
        // After this, IsSameRelflectionEnemy returns false for every crossing.
        this.tempEnemyBean = null;
    }

    /// <summary>
    /// 反射対象になった敵情報を一時保存する
    /// </summary>
    /// <param name="name"></param>
    /// <param name="direction"></param>
    public void SaveTemporaryReflectionEnemyBean(string name, IntersectionDirection direction)
    {
        tempEnemyBean = new TemporaryReflectionEnemyBean(name, direction);
    }

    /// <summary>
    /// 直近にあたった敵と同じかどうか
    /// </summary>
    /// <param name="name"></param>
    /// <param name="direction"></param>
    /// <returns></returns>
    private bool IsSameRelflectionEnemy(string name, IntersectionDirection direction)
    {

        // このソフトを起動してからずっと一時保存された反射敵情報がNULLの場合はFALSEを返す(事実上反射判定を行わせる)
        if (tempEnemyBean == null)
        {
            return false;
        }

        // Both the name and the face direction must match. The same enemy hit on a different face
        // is not filtered.
        return (tempEnemyBean.Name == name) && (tempEnemyBean.Direction == direction);
    }

    /// <summary>
    /// 一時取得アイテム情報を保存
    /// </summary>
    public void SaveTemporaryCapturedItem(Dictionary<string, GameObject> dict)
    {
        // Only the reference is stored, so later changes the caller makes to dict are seen by the
        // getters here.
        this.tempCapturedItemDictionary = dict;
    }

    /// <summary>
    /// 一時取得アイテム情報を削除
    /// </summary>
    public void ClearTemporaryCapturedItem()
    {
        // Sets an empty dictionary rather than null, so GetTemporaryCapturedItem returns a
        // non-null value after this call.
        this.tempCapturedItemDictionary = new Dictionary<string, GameObject>();
    }

    /// <summary>
    /// 一時取得アイテム情報取得
    /// </summary>
    public Dictionary<string, GameObject> GetTemporaryCapturedItem()
    {
        // Returns null if neither save nor clear has been called yet.
        return tempCapturedItemDictionary;
    }

    /// <summary>
    /// 取得アイテムが何か
    /// </summary>
    /// <returns></returns>
    public ItemType GetTemporaryCapturedItemType()
    {
        GameObject obj = null;
        // Only the first entry in enumeration order is used. An empty dictionary leaves obj null,
        // which is then passed on. A null field makes the foreach throw NullReferenceException.
        foreach (KeyValuePair<string, GameObject> kvp in tempCapturedItemDictionary)
        {
            obj = kvp.Value;
            break;
        }

        ItemModelBean bean = ItemManager.GetInstance().GetItemModelBean(obj);
        return bean.ItemData.ItemType;
    }


    /// <summary>
    /// 反射ステージ判定時に敵が重力バリアを貼っていたら
    /// </summary>
    /// <param name="position"></param>
    /// <param name="enemyList"></param>
    /// <returns></returns>
    public bool IsInGravityBarrier(Vector3d position, List<EnemyBean> enemyList)
    {

        // 敵リストを順に確認
        foreach (EnemyBean e in enemyList)
        {

            // 敵のモデルクラス取得
            EnemyModelBean em = MonsterModelManager.GetInstance().GetEnemyModelBean(e.ModelName);
            // nullチェック
            if (em == null)
            {
                continue;
            }

            // 重力バリアのサイズ取得
            double ar = em.MonsterData.GravityRadius;
            // 半径が０より大きい場合→要するに重力バリアを貼っていたら
            if (ar > 0)
            {
                // Returns at the first enemy whose gravity circle contains position. Later enemies
                // are not checked.
                if (PhysicsCalculator.GetInstance().InHitCircle(position, e.Position, ar))
                {
                    return true;
                }
            }

        }

        return false;

    }


    /// <summary>
    /// 障害物にヒットした場合の停止ポイントを取得する。
    /// </summary>
    /// <param name="position">現在位置</param>
    /// <param name="forward">進行ベクトル</param>
    /// <param name="enemyList">敵情報</param>
    public Vector3d GetOutRangePosition(Vector3d position, Vector3d forward, List<EnemyBean> enemyList)
    {
        // Passes this controller's AdvanceType to the base overload, so pierce and reflect modes
        // can get different stop points.
        return GetOutRangePosition(parameter.AdvanceType, position, forward, enemyList);
    }

    /// <summary>
    /// 飛んでる間に、ステージが切り替わった場合の停止位置を取得する。
    /// </summary>
    /// <param name="position"></param>
    /// <param name="enemyList"></param>
    /// <returns></returns>
    public Vector3d GetOutRangePositionForSwitchStage(Vector3d position, List<EnemyBean> enemyList)
    {
        // Forwards straight to the base class, adding no state of its own.
        return base.GetOutRangePositionForSwitchStage(position, enemyList);
    }

}
