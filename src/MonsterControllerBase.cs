/*
 * Drives one battle monster: its setup, its bouncing movement, the damage it takes and gives, the
 * attack it picks each turn and the hit effects it shows. Movement passes through bounceBean and
 * speed: InitBounceBean or a thrust or friendly-fire hit asks MonsterBounceController for the next
 * reflection, DoTurn handles each bounce and asks for the one after, and speed falls until Stop
 * sets it to 0 and returns the monster to Idle. All state changes go through myStatus, which gates
 * the damage paths. myParameter must be set before InitVarbs, and InitDamageEffect must run before
 * SetWordAnimation and ShowDamageEffect. The many private methods not called here can be reached
 * from outside only by name, as with SendMessage, the way this class itself sends ForceDead.
 */
using System.Collections; 
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for the monster controllers; it reads myStatus but never assigns it, so a subclass must
/// provide it before any state-changing method runs.
/// </summary>
public abstract class MonsterControllerBase : MonoBehaviour {

    //-- Fields
    //アタックターゲットへの補助線
    protected LineRenderer line;

    //指定した座標から属性ダメージを与える範囲
    protected List<Vector3d> rangeList;

    //クラス補助
    protected MonsterData myParameter;
    protected MonsterStatus myStatus;
    protected AnimationPlayer animPlayer;
    /// <summary>
    /// Points at either the normal or the killer hit effect, and damageScaler at the matching
    /// scaler; ShowDamageEffect picks the pair on each hit.
    /// </summary>
    protected GameObject damageEffect;
    protected GameObject damageKillerEffect;
    protected GameObject damageNormalEffect;
    protected GarbezaParticleScaler damageScaler;
    protected GarbezaParticleScaler killerScaler;
    protected GarbezaParticleScaler normalScaler;
    protected GameObject word1Effect;
    protected GameObject word2Effect;
    protected GameObject word3Effect;
    protected GameObject wordEffect;
    /// <summary>
    /// Created on first need by ChangeStateToAngerReady, then kept and reparented on later calls.
    /// </summary>
    protected GameObject angerEffect;
    protected GameObject explosionEffect;
    
    //デバッグ用のフラグ
    protected bool drawHitRange = false;

    /// <summary>
    /// Computes reflections, out-of-range corrections and per-frame hit checks, and keeps the
    /// per-turn dictionary of targets already hit.
    /// </summary>
    protected MonsterBounceController bounce;

    /// <summary>
    /// The current leg of movement: what was hit (BounceTarget), the contact point (Intersection)
    /// and the outgoing vector (Refraction); replaced at each bounce, thrust hit or friendly-fire
    /// hit.
    /// </summary>
    protected BounceBean bounceBean;

    //移動関係
    protected double speed;

    /// <summary>
    /// Frame span passed to the down-force controller; the two times below are the delay and the
    /// step of the DownForce coroutine, in seconds.
    /// </summary>
    protected int downForceSpanFrame = 1;
    protected double downForceStartTime = 0.1d;
    protected double downForceSpan = 0.1d;

    //捕捉
    protected Logger logger;
    protected CharacterCircle characterCircle;
    protected ShakeController shakeController;
    protected DownForceController downForceController;
    /// <summary>
    /// Gate for both shake methods; when false, hits shake nothing.
    /// </summary>
    protected bool isAvailavleDamageShake = true;

    //--特殊行動用
    //アエリアルダメージ
    protected double aerialScale = 0.02d;
    protected double aerialSpan = 0.1d;
    /// <summary>
    /// The thrust direction, kept from ThrustDamage to ThrustMoveReady so the first thrust bounce
    /// can turn toward it.
    /// </summary>
    protected Vector3d tempThrustForward = Vector3d.zero;

    //ダメージ
    protected double x;
    protected double y;


    //-- Methods

    protected void InitVarbs() {
        animPlayer = new AnimationPlayer(MonsterModelManager.GetInstance().GetEnemyModelBean(gameObject.name));
        logger = new Logger(gameObject.name);
        bounce = new MonsterBounceController(myParameter, logger);
        shakeController = gameObject.AddComponent<ShakeController>();
        downForceController = gameObject.AddComponent<DownForceController>();
        characterCircle = gameObject.AddComponent<CharacterCircle>();
        characterCircle.Type = myParameter is BasicMinnowData ? CharacterCircle.CircleType.Player : CharacterCircle.CircleType.Enemy;
    }

    /// <summary>
    /// Builds the hit-spark and word effects, all inactive until a hit. The sparks are parented to
    /// the battle screen and placed in world coordinates, while the word effects are children of
    /// the monster and placed by local position in ShowDamageEffect.
    /// </summary>
    protected void InitDamageEffect() {

        damageNormalEffect = Toolbox.ObjectManager.CreateObject("e0300") as GameObject;
        normalScaler = damageNormalEffect.AddComponent<GarbezaParticleScaler>();
        damageNormalEffect.transform.parent = Container.ScreenBattle.transform;
        damageNormalEffect.SetActive(false);

        damageKillerEffect = Toolbox.ObjectManager.CreateObject("e0301") as GameObject;
        killerScaler = damageKillerEffect.AddComponent<GarbezaParticleScaler>();
        damageKillerEffect.transform.parent = Container.ScreenBattle.transform;
        damageKillerEffect.SetActive(false);

        word1Effect = Toolbox.ObjectManager.CreateObject("e0350") as GameObject;
        word1Effect.transform.parent = gameObject.transform;
        word1Effect.transform.rotation = Quaternion.identity;
        word1Effect.SetActive(false);

        word2Effect = Toolbox.ObjectManager.CreateObject("e0351") as GameObject;
        word2Effect.transform.parent = gameObject.transform;
        word2Effect.transform.rotation = Quaternion.identity;
        word2Effect.SetActive(false);

        word3Effect = Toolbox.ObjectManager.CreateObject("e0352") as GameObject;
        word3Effect.transform.parent = gameObject.transform;
        word3Effect.transform.rotation = Quaternion.identity;
        word3Effect.SetActive(false);
    }

    /// <summary>
    /// 0 until the first word effect is shown, then 1 to 3 for the one shown last, so the next hit
    /// can stop its hide timer and hide it at once.
    /// </summary>
    private int lastWordEffect = 0;

    private Animator animator1;
    private Animator animator2;
    private Animator animator3;


    /// <summary>
    /// Finds the named child inside each word effect, searching recursively, and reuses its
    /// Animator or adds one; ShowDamageEffect swaps controllers on these three animators.
    /// </summary>
    protected void SetWordAnimation() {
        //word1に貼り付ける
        var parts1 = GarbezaUIUtility.FindChildRecursively(word1Effect.transform, "KakimojiBase1_Bill");
        animator1 = parts1.gameObject.GetComponent<Animator>();
        if (animator1 == null) {
            animator1 = parts1.gameObject.AddComponent<Animator>();
        }

        //word2に貼り付ける
        var parts2 = GarbezaUIUtility.FindChildRecursively(word2Effect.transform, "KakimojiBase1_bill");
        animator2 = parts2.gameObject.GetComponent<Animator>();
        if (animator2 == null) {
            animator2 = parts2.gameObject.AddComponent<Animator>();
        }

        //word3に貼り付ける
        var parts3 = GarbezaUIUtility.FindChildRecursively(word3Effect.transform, "KakimojiBase3");
        animator3 = parts3.gameObject.GetComponent<Animator>();
        if (animator3 == null) {
            animator3 = parts3.gameObject.AddComponent<Animator>();
        }
    }

    /// <summary>
    /// Maps 1 to 4 to the four damage animation controllers; any other number falls back to the
    /// first. ShowDamageEffect only passes 1 to 4.
    /// </summary>
    private RuntimeAnimatorController GetAnimatorController(int no) {
        switch (no) {
            case 1:
                return Container.DamageAnimationController1;
            case 2:
                return Container.DamageAnimationController2;
            case 3:
                return Container.DamageAnimationController3;
            case 4:
                return Container.DamageAnimationController4;
            default:
                return Container.DamageAnimationController1;

        }
    }

    /// <summary>
    /// 反射してターゲットと次の反射ベクトルを算出する
    /// </summary>
    protected void DoTurn() {
        if (bounceBean.BounceTarget == BounceTarget.Enemy) {
            // The cast relies on a bean whose BounceTarget is Enemy being an EnemyBounceInfo.
            EnemyBounceInfo bean = (EnemyBounceInfo)bounceBean;
            SendDamage(speed, myParameter.EnemyAttackTurn.GetCurrentAttackPower(), bean.EnemyBean.ModelName);
        }

        if (bounceBean.BounceTarget == BounceTarget.Stage)
            BattleAudioManager.Play(BattleAudioManager.BattleSE.Bound);

        //現在のポジションから反射接触位置と反射ベクトルを足した位置
        transform.LookAt((Vector3)(bounceBean.Intersection + bounceBean.Refraction));

        //次の反射情報を取得
        bounceBean = bounce.GetReflection(new Vector3d(transform.position), new Vector3d(transform.forward), GetPlayerBeanList());

        //移動前に移動予定フレーム分の座標上の敵と味方をチェックしておく
        bounce.DevideFrameHitEnemyCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, bounceBean);
        bounce.DevideFrameHitFriendCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, GetIdleEnemyList());

        //1ターンの反射が終了したのでいったん同ターン中のプレイヤーとのヒット判定を破棄する
        bounce.ClearEnemyHitDictionary();
    }

    /// <summary>
    /// The list every reflection and range check measures against; GetShortestAttackTarget also
    /// indexes into it.
    /// </summary>
    protected List<EnemyBean> GetPlayerBeanList() {
        return UserModelManager.GetInstance().GetEnemyBeanList();
    }

    /// <summary>
    /// Collects the bodies of monsters whose controllers report Idle, for
    /// DevideFrameHitFriendCheck. The controller dictionary depends on the connection: Photon
    /// first, then Bluetooth, otherwise single play.
    /// </summary>
    protected List<GameObject> GetIdleEnemyList() {
        List<GameObject> list = new List<GameObject>();

        if (Toolbox.PhotonConnector.IsMultiplay) {//ネットワーク
            Dictionary<string, NetworkMultiMonsterController> dict = MonsterDataManager.GetInstance().GetNtMultiControllerDictionary();
            foreach (KeyValuePair<string, NetworkMultiMonsterController> kvp in dict) {
                NetworkMultiMonsterController controller = kvp.Value;
                if (!transform.name.Equals(myParameter.Name) && controller.GetMyState() == EnemyState.Idle) {
                    list.Add(MonsterModelManager.GetInstance().GetEnemyModelBean(kvp.Key).Body);
                }
            }
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay) {//マルチプレイ
            Dictionary<string, MultiMonsterController> dict = MonsterDataManager.GetInstance().GetMultiControllerDictionary();
            foreach (KeyValuePair<string, MultiMonsterController> kvp in dict) {
                MultiMonsterController controller = kvp.Value;
                if (!transform.name.Equals(myParameter.Name) && controller.GetMyState() == EnemyState.Idle) {
                    list.Add(MonsterModelManager.GetInstance().GetEnemyModelBean(kvp.Key).Body);
                }
            }
        }
        else {//シングル
            Dictionary<string, MonsterController> dict = MonsterDataManager.GetInstance().GetControllerDictionary();
            foreach (KeyValuePair<string, MonsterController> kvp in dict) {
                MonsterController controller = kvp.Value;
                if (!transform.name.Equals(myParameter.Name) && controller.GetMyState() == EnemyState.Idle) {
                    list.Add(MonsterModelManager.GetInstance().GetEnemyModelBean(kvp.Key).Body);
                }
            }
        }
        return list;
    }


    /// <summary>
    /// プレイヤーまでの距離をすべて測定して最も距離が短いプレイヤーに攻撃を向ける
    /// </summary>
    /// <returns>攻撃対象のオブジェクト</returns>
    protected GameObject GetShortestAttackTarget() {
        int index = 0;//ここで最短を指しているプレイヤーのモデル名を返せばOK
        List<EnemyBean> beanList = GetPlayerBeanList();
        List<Vector3d> playerPositions = new List<Vector3d>();
        foreach (EnemyBean bean in beanList) {
            playerPositions.Add(bean.Position);
        }
        PhysicsCalculator.GetInstance().GetShortestIntersection(new Vector3d(transform.position), playerPositions, ref index);
        CharacterModelBean characterBean = UserModelManager.GetInstance().GetCharacterModelBean(beanList[index].ModelName);
        return characterBean.Body;
    }

    /// <summary>
    /// ダメージシェイク
    /// </summary>
    protected void StartDamageShake() {
        if (isAvailavleDamageShake) {
            gameObject.SendMessage("StartShake");
        }
    }

    /// <summary>
    /// エアリアルのようなダメージエフェクト時のシェイク
    /// </summary>
    /// <param name="frame">フレーム数</param>
    protected void StartDamageLongShake(int frame) {
        if (isAvailavleDamageShake) {
            shakeController.SetLongShakeFrame(frame);
            gameObject.SendMessage("StartLongShake");
        }
    }

    /// <summary>
    /// 爆発攻撃
    /// </summary>
    protected IEnumerator SendExplosionDamage(string playerName) {
        yield return new WaitForSeconds(0.75f);
        SendDamage(speed, myParameter.EnemyAttackTurn.GetCurrentAttackPower(), playerName);
    }

    /// <summary>
    /// 爆発判定を行う
    /// </summary>
    protected void Explosion() {
        List<CharacterModelBean> playerList = UserModelManager.GetInstance().GetPlayerModelList();
        foreach (CharacterModelBean bean in playerList) {
            if (PhysicsCalculator.GetInstance().InHitCircle(new Vector3d(bean.Body.transform.position), new Vector3d(transform.position), GameConst.ExplosionRadius)) {
                StartCoroutine(SendExplosionDamage(bean.Body.name));
            }
        }

        // プレイヤーがダメージを受けている演出を待ってから
        // サークルを消さないと見た目がおかしくなるのでウエイトを置いておきます。
        StartCoroutine(HideCircleWithWait(0.4f));
    }

    /// <summary>
    /// Hides the target circle after the given number of seconds.
    /// </summary>
    private IEnumerator HideCircleWithWait(float sec) {
        yield return new WaitForSeconds(sec);
        HideCircle();
    }

    /// <summary>
    /// Creates the explosion effect only once; later calls do nothing.
    /// </summary>
    protected void InitExplosionEffect() {
        if (explosionEffect == null) {
            explosionEffect = Toolbox.ObjectManager.CreateObject("e0120") as GameObject;
            explosionEffect.transform.parent = gameObject.transform;

            //爆発の中心はモンスターだから
            explosionEffect.transform.localPosition = Vector3.zero;
            explosionEffect.transform.localRotation = Quaternion.identity;
            explosionEffect.SetActive(false);
        }
    }

    //スロー疾走
    protected void ThrustMoveReady() {
        //-- reflectionVector : スラスト移動開始前に保持している反射ベクトル
        Vector3d reflectionVector = tempThrustForward;
        transform.LookAt((Vector3)(bounceBean.Intersection + bounceBean.Refraction));

        //-- thrustVector : 反射後の進行方向
        Vector3d thrustVector = new Vector3d(transform.forward);
        transform.LookAt((Vector3)reflectionVector);

        //現在スラスト移動開始前に保持している反射ベクトルを上書き
        tempThrustForward = thrustVector;
        bounceBean = bounce.GetReflection(new Vector3d(transform.position), thrustVector, GetPlayerBeanList());
        if (speed >= 2) {
            speed = 2;
        }
        else {//ぶつかる度に速さを3割落とす
            speed = speed * 0.7f;
        }

        //スラストで吹っ切れて移動する状態に遷移
        myStatus.ChangeStatus(EnemyState.ThrustMove);
    }
    
    //スロー疾走
    protected IEnumerator ThrustMove() {
        yield return new WaitForSeconds(0.3f);
        ThrustMoveReady();
    }

    /// <summary>
    /// アラアルダメージを受けている状態に遷移する
    /// </summary>
    private void ChangeStateToAerialDamage() {
        if (myStatus.IsAvailableDamage()) {
            animPlayer.CrossFade(AnimationNameEnemy.Damage, 0.1f); //ダメージモーション
            myStatus.ChangeStatus(EnemyState.AerialDamageUp);//エアリアル攻撃を受けている状態に遷移
        }
    }

    /// <summary>
    /// 落下する瞬間に高速で小刻みに揺れる演出を作る
    /// </summary>
    /// <returns>The shake.</returns>
    protected IEnumerator AerialShake() {
        yield return new WaitForSeconds(0.2f);
        //フレームレートの関係上waitforsecondsで少しポジションずれ補正を作っておく
        transform.position = new Vector3(transform.position.x, 0f, transform.position.z);

        yield return new WaitForSeconds(0.5f);//落下エフェクト時間が終わるまで待つ
        myStatus.ChangeStatus(EnemyState.Idle);
        yield return new WaitForSeconds(0.3f);
        // The turn manager is chosen in the same order used throughout: Photon, then Bluetooth,
        // then single play.
        if (Toolbox.PhotonConnector.IsMultiplay) {
            NetworkMultiTurnManager.GetInstance().GetAttackPlayer().SendMessage("ChangeStateToSpecialMove");
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay) {
            MultiTurnManager.GetInstance().GetAttackPlayer().SendMessage("ChangeStateToSpecialMove");
        }
        else {
            TurnManager.GetInstance().GetAttackPlayer().SendMessage("ChangeStateToSpecialMove");
        }
    }

    /// <summary>
    /// 火炎瓶が投てきされたのを確認してから状態を戻す
    /// </summary>
    private void FinishThrowFireBottle() {
        StartCoroutine(CheckThrowState());
    }

    /// <summary>
    /// Polls every 0.1 s, so the switch to Move comes up to 0.1 s after ThrowWait is reached; until
    /// then it keeps polling.
    /// </summary>
    private IEnumerator CheckThrowState() {
        while (myStatus.GetCurrentStatus() != EnemyState.ThrowWait) {
            yield return new WaitForSeconds(0.1f);
        }
        myStatus.ChangeStatus(EnemyState.Move);
    }

    /// <summary>
    /// 攻撃する前にまずは停止
    /// </summary>
    private void StartMenchi() {
        myStatus.ChangeStatus(EnemyState.Menchi);
    }

    /// <summary>
    /// The anger effect is made once, reattached to this monster 0.2 above its origin, and left
    /// inactive.
    /// </summary>
    private void ChangeStateToAngerReady() {
        myStatus.ChangeStatus(EnemyState.AngerReady);

        if (angerEffect == null) {
            angerEffect = Toolbox.ObjectManager.CreateObject("e0050") as GameObject;
        }
        angerEffect.transform.parent = transform;

        //エフェクトの中心はモンスターのやや上
        angerEffect.transform.localPosition = new Vector3(0, 0.2f, 0);
        angerEffect.transform.localRotation = Quaternion.identity;
        angerEffect.SetActive(false);
    }

    /// <summary>
    /// After 2.7 s the turn is handed on only if the anger motion is still playing; otherwise
    /// nothing happens.
    /// </summary>
    protected IEnumerator TestWaitAnger() {
        yield return new WaitForSeconds(2.7f);
        if (animPlayer.IsPlaying(AnimationNameEnemy.Anger)) {//怒りモーション中
            myStatus.ChangeStatus(EnemyState.Idle);
            Container.Turn.SendMessage("ChangeStateToTurnWait");
        }
    }

    /// <summary>
    /// ボスの逃げ処理
    /// </summary>
    private void BossRunAway() {
        myStatus.ChangeStatus(EnemyState.Run);
        animPlayer.CrossFade(AnimationNameEnemy.Reversal, 0.1f);
    }


    /// <summary>
    /// 完全に停止したことにする
    /// </summary>
    protected void Stop() {
        //四捨五入が速度より先に来たら強制停止しなければならない
        if (myStatus.IsEnabledStop() && speed <= 1) {
            logger.Log("停止処理を実行");
            myStatus.ChangeStatus(EnemyState.Idle);
            speed = 0;
            downForceController.SetSpeed(speed);
            bounce.ClearTemporaryReflectionEnemyBean();
            if (myParameter.AdvanceType == AdvanceType.Pierce) {
                bounce.ClearEnemyHitDictionary();
            }
            downForceController.StopDownForce();
            //RangeOutメソッドにいたる場合でも必ず進入可能か確認する
            RangeOut();
        }
    }

    /// <summary>
    /// 指定できる領域を出ていないか確認する
    /// </summary>
    protected void RangeOut() {
        //RangeOutメソッドにいたる場合でも必ず進入可能か確認する
        Vector3d position = bounce.GetOutRangePosition(new Vector3d(transform.position), new Vector3d(transform.forward), GetPlayerBeanList());
        if (!position.Equals(Vector3d.zero)) {
            transform.position = (Vector3)position;
        }
    }

    /// <summary>
    /// キラーエフェクトを出すべき攻撃かどうかを返す
    /// </summary>
    /// <returns><c>true</c>, if effect was ised, <c>false</c> otherwise.</returns>
    private bool IsKillerEffect() {
        BasicCharacterData data;
        if (Toolbox.PhotonConnector.IsMultiplay) {
            data = NetworkMultiTurnManager.GetInstance().GetAttackPlayerData();
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay) {
            data = MultiTurnManager.GetInstance().GetAttackPlayerData();
        }
        else {
            data = TurnManager.GetInstance().GetAttackPlayerData();
        }

        // An attacker without an ability always gets the normal effect.
        if (data.Ability == null)
            return false;

        if (data.Ability.TargetAttach == Attach.none)
            return false;

        return (int)data.Ability.TargetAttach == myParameter.Attach;
    }

    /// <summary>
    /// ダメージを算出・設定する
    /// </summary>
    private void Damage(int damage) {
        //再生成直後か、エアリアル攻撃のように二重当たり防止中はダメージを受けない
        if (!myStatus.IsAvailableDamage()) {
            return;
        }

        // With this debug flag on and the left mouse button held, the damage becomes the current
        // HP, so HP drops to exactly 0 and IsDead holds.
        if (Toolbox.DebugManager.Programer["easy_kill"].flag && Input.GetMouseButton(0)) {
            damage = myParameter.CurrentHp;
        }


        //ダメージを与える
        myParameter.CurrentHp -= damage;
        //ダメージ演出
        ShowDamageEffect(IsKillerEffect());

        //HPゲージを更新
        EnemyHpGaugeManager.GetInstance().MinusHpGauge(gameObject.name, damage);
        //ダメージ数値表示
        EnemyDamageTextManager.GetInstance().ShowDamageText(gameObject.name, damage);

        ComboManager.GetInstance().Combo();

        BattleAudioManager.Play(BattleAudioManager.BattleSE.Hit);
        //ダメージによる自身の行動変化
        if (IsDead()) {
            BattleAudioManager.Play((myParameter is BossData) ? BattleAudioManager.BattleSE.BossKnockOut : BattleAudioManager.BattleSE.KnockOut);
            myStatus.ChangeStatus(EnemyState.DeadReady);

            if (myParameter is BossData) {
                if (StageManager.GetInstance().IsLastStage()) {
                    Dictionary<string, EnemyModelBean> dict = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
                    foreach (var d in dict) {
                        EnemyModelBean bean = d.Value;
                        if (!(bean.MonsterData is BossData) && !(bean.MonsterData is Shield)) {
                            bean.Body.SendMessage("ForceDead");
                        }
                    }
                }
            }
        }
        else {
            myStatus.ChangeStatus(EnemyState.DamageReady);
        }
    }

    /// <summary>
    /// エフェクトを出さずにダメージを算出・設定する
    /// </summary>
    private void DamageWithoutEffect(SendDamageBean damageBean) {
        //再生成直後か、エアリアル攻撃のように二重当たり防止中はダメージを受けない
        if (!myStatus.IsAvailableDamage()) {
            return;
        }

        //ダメージを与える
        myParameter.CurrentHp -= damageBean.Damage;
        //HPゲージを更新
        EnemyHpGaugeManager.GetInstance().MinusHpGauge(gameObject.name, damageBean.Damage);
        //ダメージ数値表示
        EnemyDamageTextManager.GetInstance().ShowDamageText(gameObject.name, damageBean.Damage);
        
        ComboManager.GetInstance().Combo();

        BattleAudioManager.Play(damageBean.PlaySE);
        //ダメージによる自身の行動変化
        if (IsDead()) {
            BattleAudioManager.Play((myParameter is BossData) ? BattleAudioManager.BattleSE.BossKnockOut : BattleAudioManager.BattleSE.KnockOut);
            myStatus.ChangeStatus(EnemyState.DeadReady);

            if (myParameter is BossData) {
                if (StageManager.GetInstance().IsLastStage()) {
                    Dictionary<string, EnemyModelBean> dict = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
                    foreach (var d in dict) {
                        EnemyModelBean bean = d.Value;
                        if (!(bean.MonsterData is BossData) && !(bean.MonsterData is Shield)) {
                            bean.Body.SendMessage("ForceDead");
                        }
                    }
                }
            }
        }
        else {
            myStatus.ChangeStatus(EnemyState.DamageReady);
        }
    }

    /// <summary>
    /// Like DamageWithoutEffect, but the sound is skipped when it is None and the monster shakes. A
    /// surviving monster keeps its current state, since only death changes it here.
    /// </summary>
    private void MountDamage(SendDamageBean damageBean) {
        //再生成直後か、エアリアル攻撃のように二重当たり防止中はダメージを受けない
        if (!myStatus.IsAvailableDamage()) {
            return;
        }

        //ダメージを与える
        myParameter.CurrentHp -= damageBean.Damage;
        //HPゲージを更新
        EnemyHpGaugeManager.GetInstance().MinusHpGauge(gameObject.name, damageBean.Damage);
        //ダメージ数値表示
        EnemyDamageTextManager.GetInstance().ShowDamageText(gameObject.name, damageBean.Damage);

        ComboManager.GetInstance().Combo();

        if (damageBean.PlaySE != BattleAudioManager.BattleSE.None) {
            BattleAudioManager.Play(damageBean.PlaySE);
        }
        StartDamageShake();
        //ダメージによる自身の行動変化
        if (IsDead()) {
            BattleAudioManager.Play((myParameter is BossData) ? BattleAudioManager.BattleSE.BossKnockOut : BattleAudioManager.BattleSE.KnockOut);
            myStatus.ChangeStatus(EnemyState.DeadReady);

            //ボスが倒される場合、他の敵は片っ端から倒してやろうねの会
            if (myParameter is BossData) {
                if (StageManager.GetInstance().IsLastStage()) {
                    Dictionary<string, EnemyModelBean> dict = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
                    foreach (var d in dict) {
                        EnemyModelBean bean = d.Value;
                        if (!(bean.MonsterData is BossData) && !(bean.MonsterData is Shield)) {
                            bean.Body.SendMessage("ForceDead");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// スラストからダメージを受ける
    /// </summary>
    /// <param name="thrustBean"></param>
    private void ThrustDamage(ThrustDamageBean thrustBean) {
        //再生成直後か、エアリアル攻撃のように二重当たり防止中はダメージを受けない
        if (!myStatus.IsAvailableDamage()) {
            return;
        }

        //スラストを受けられない状態ならスラストを発動しない
        if (!myStatus.IsAvailableThrust()) {
            return;
        }

        int damage = thrustBean.Damage;

        //ダメージを与える
        myParameter.CurrentHp -= damage;
        //HPゲージを更新
        EnemyHpGaugeManager.GetInstance().MinusHpGauge(gameObject.name, damage);
        //ダメージ数値表示
        EnemyDamageTextManager.GetInstance().ShowDamageText(gameObject.name, damage);

        ComboManager.GetInstance().Combo();

        //ダメージによる自身の行動変化
        if (IsDead()) {
            BattleAudioManager.Play((myParameter is BossData) ? BattleAudioManager.BattleSE.BossKnockOut : BattleAudioManager.BattleSE.KnockOut);
            myStatus.ChangeStatus(EnemyState.DeadReady);

            //ボスが倒される場合、他の敵は片っ端から倒してやろうねの会
            if (myParameter is BossData) {
                if (StageManager.GetInstance().IsLastStage()) {
                    Dictionary<string, EnemyModelBean> dict = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
                    foreach (var d in dict) {
                        EnemyModelBean bean = d.Value;
                        if (!(bean.MonsterData is BossData) && !(bean.MonsterData is Shield)) {
                            bean.Body.SendMessage("ForceDead");
                        }
                    }
                }
            }
        }
        else {
            BattleAudioManager.Play(BattleAudioManager.BattleSE.Hit);
            myStatus.ChangeStatus(EnemyState.ThrustReady);
            transform.LookAt((Vector3)(-thrustBean.Forward));
            tempThrustForward = thrustBean.Forward;
            bounceBean = bounce.GetReflection(new Vector3d(transform.position), thrustBean.Forward, GetPlayerBeanList());
            speed = 25d;
        }
    }

    /// <summary>
    /// DeadReady is set before HP changes. Subtracting int.MaxValue from any HP between 1 and
    /// int.MaxValue leaves it at 0 or below, so IsDead holds. It shows only the normal spark, with
    /// no sound, combo or damage text.
    /// </summary>
    private void ForceDead() {
        //再生成直後か、エアリアル攻撃のように二重当たり防止中はダメージを受けない
        if (!myStatus.IsAvailableDamage()) {
            return;
        }
        myStatus.ChangeStatus(EnemyState.DeadReady);

        //きっと死ぬさ
        myParameter.CurrentHp -= int.MaxValue;
        ShowDamageEffect(false);
        //HPゲージを更新
        EnemyHpGaugeManager.GetInstance().MinusHpGauge(gameObject.name, int.MaxValue);
    }

    /// <summary>
    /// ターゲットを攻撃する
    /// </summary>
    private void AttackOrder() {
        animPlayer.CrossFade(AnimationNameEnemy.Idle, 0.3f);
        bounce.ClearTemporaryReflectionEnemyBean();
        bounce.ClearEnemyHitDictionary();

        ShowCircle();

        EnemyModelBean modelBean = MonsterModelManager.GetInstance().GetEnemyModelBean(name);
        switch (modelBean.MonsterData.EnemyAttackTurn.GetCurrentAttackId()) {
            case EnemyAttackID.Attack:
            default:
                myStatus.ChangeStatus(EnemyState.Targeting);//ターゲッティング
                // The voice name uses two-digit padding, so VoiceType 3 plays BattleCh03_V_01; a
                // VoiceType of 0 or less plays nothing.
                if (myParameter.VoiceType > 0) {
                    // パネプロ用
                    Toolbox.AudioManager.PlayVoice("BattleCh" + string.Format("{0:d2}", myParameter.VoiceType) + "_V_01", false);
                }
                break;
            case EnemyAttackID.Explode:
                myStatus.ChangeStatus(EnemyState.ExplosionReady);//爆発準備に入る
                break;
            case EnemyAttackID.DamageWall:
                myStatus.ChangeStatus(EnemyState.ThrowStart);//火炎瓶投げる
                animPlayer.CrossFade(AnimationNameEnemy.Throw, 0.3f);//火炎瓶投げモーション
                StartCoroutine(ThrowFireBottle());
                break;
            case EnemyAttackID.WarpPoint:
                // Warp points already on the field are removed before the throw begins.
                if (WarpController.Instance.IsActive) {
                    WarpController.Instance.RemoveWarpPoints();
                }
                myStatus.ChangeStatus(EnemyState.ThrowStart);//火炎瓶投げる
                animPlayer.CrossFade(AnimationNameEnemy.Throw, 0.3f);//火炎瓶投げモーション
                StartCoroutine(ThrowWarpPoint());
                break;
        }
    }

    /// <summary>
    /// When Index is past the end of the direction list, the coroutine ends at once and nothing is
    /// thrown. A Random direction is drawn by the multiplayer manager, or locally in single play,
    /// where Random.Range(1, 5) on ints gives 1 to 4.
    /// </summary>
    private IEnumerator ThrowFireBottle() {//index番目から火炎瓶投げモーション開始
        if (myParameter.EnemyAttackTurn.Index < myParameter.EnemyAttackTurn.DamageWallDirectionList.Length) {
            int wallDirection = (int)myParameter.EnemyAttackTurn.DamageWallDirectionList[myParameter.EnemyAttackTurn.Index];
            if (Toolbox.PhotonConnector.IsMultiplay) {
                if (wallDirection == (int)DamageWallDir.Random) {
                    wallDirection = NetworkMultiPlayManager.GetInstance().GetDamageWallDirectionRandomValue();
                }
            }
            else if (Toolbox.BlueToothConnector.IsMultiplay) {
                if (wallDirection == (int)DamageWallDir.Random) {
                    wallDirection = MultiPlayManager.GetInstance().GetDamageWallDirectionRandomValue();
                }
            }
            else {//シングルプレイならここでランダムに決める
                if (wallDirection == (int)DamageWallDir.Random) {
                    wallDirection = Random.Range(1, 5);
                }
            }

            // Turns the direction number into the midpoint of one stage wall.
            Vector3d endPoint = GetDamageWallPoint(wallDirection);

            //火炎瓶を投げる方向は壁
            transform.LookAt((Vector3)endPoint);

            yield return new WaitForSeconds(0.5f); //火炎瓶投げ終わるまで待つ
            HideCircle();

            GameObject bottle = Toolbox.ObjectManager.CreateObject("Item14_01") as GameObject;
            bottle.transform.position = new Vector3(transform.position.x, 0.5f, transform.position.z);
            FireBottleController fire = bottle.AddComponent<FireBottleController>();
            // Waiting one frame gives the new component a frame, in which Unity runs its Start,
            // before the message arrives.
            yield return 0; //Startが通ることを祈る
            fire.SendMessage("ThrowFireBottle", new FireBottleController.DamageWallInfoBean(gameObject, endPoint, wallDirection, myParameter.EnemyAttackTurn.GetCurrentDamageWallTurn(), myParameter.EnemyAttackTurn.GetCurrentAttackPower()));
        }
    }

    /// <summary>
    /// Resolves a Random direction the same way as ThrowFireBottle. It then waits 1 s, spawns the
    /// WarpOrb resource at height 0.5 and, one frame later, sends it ThrowWarpOrb. Finally it
    /// replaces any warp points with new ones, returns to Idle and destroys the orb in that same
    /// frame.
    /// </summary>
    private IEnumerator ThrowWarpPoint() {
        Vector3d endPoint = Vector3d.zero;

        int wallDirection = (int)myParameter.EnemyAttackTurn.DamageWallDirectionList[myParameter.EnemyAttackTurn.Index];

        double posX = transform.position.x;
        double posZ = transform.position.z;

        if (Toolbox.PhotonConnector.IsMultiplay) {
            if (wallDirection == (int)DamageWallDir.Random) {
                wallDirection = NetworkMultiPlayManager.GetInstance().GetDamageWallDirectionRandomValue();
            }
        }
        else if (Toolbox.BlueToothConnector.IsMultiplay) {
            if (wallDirection == (int)DamageWallDir.Random) {
                wallDirection = MultiPlayManager.GetInstance().GetDamageWallDirectionRandomValue();
            }
        }
        else {//シングルプレイならここでランダムに決める
            if (wallDirection == (int)DamageWallDir.Random) {
                wallDirection = Random.Range(1, 5);
            }
        }

        transform.LookAt((Vector3)endPoint);

        Debug.Log((Vector3)endPoint);

        yield return new WaitForSeconds(1); //火炎瓶投げ終わるまで待つ
        HideCircle();

        Object orb = Resources.Load("WarpOrb");
        GameObject wOrb = (GameObject)Instantiate(orb);
        wOrb.transform.position = new Vector3(transform.position.x, 0.5f, transform.position.z);
        FireBottleController fire = wOrb.AddComponent<FireBottleController>();
        Debug.Log(">>> Warp Points to be set!");
        yield return 0; //Startが通ることを祈る
        fire.SendMessage("ThrowWarpOrb", new FireBottleController.DamageWallInfoBean(gameObject, endPoint, wallDirection, myParameter.EnemyAttackTurn.GetCurrentDamageWallTurn(), myParameter.EnemyAttackTurn.GetCurrentAttackPower()));

        if (WarpController.Instance.IsActive) {
            WarpController.Instance.RemoveWarpPoints();
        }

        WarpController.Instance.GenerateWarpPoints();
        ChangeStateToIdle();
        Destroy(wOrb);
    }

    /// <summary>
    /// 死んでいるか
    /// </summary>
    /// <returns><c>true</c>, if dead was ised, <c>false</c> otherwise.</returns>
    protected bool IsDead() {
        return myParameter.CurrentHp < 1;
    }

    /// <summary>
    /// ダメージ時の演出ポイントは頭の上からx,zそれぞれ最大プラスマイナスランダムで0.3ズレた場所
    /// </summary>
    protected void ShowDamageEffect(bool isKiller) {
        Vector3 damagePoint = new Vector3(transform.position.x, 0.5f, transform.position.z);
        Vector3 wordPoint = new Vector3(transform.position.x, 1.0f, transform.position.z);
        float scale = Random.Range(0.5f, 1.0f);
        Vector3 wordScale = new Vector3(scale, scale, scale);

        //Smash! とかExyplodeとかの文字ポジションXZランダム、余韻を残すYポジション
        float rx = Random.Range(-0.3f, 0.3f);
        // The word effect is a child of the monster, so this is a local offset: the same random
        // value is used for x and z, and height rises by half its size. For example, -0.2 gives
        // (-0.2, 1.1, -0.2).
        wordPoint = new Vector3(rx, wordPoint.y + Mathf.Abs(rx / 2), rx);

        //エフェクト発生位置XZランダム、余韻を残すYポジション
        float range = Random.Range(-0.3f, 0.3f);
        // A random value of 0.3 puts the spark at +0.3 in x and z and at height 0.65.
        Vector3 effectPoint = new Vector3(damagePoint.x + range, damagePoint.y + Mathf.Abs(range / 2), damagePoint.z + range);

        //0.4〜1.0倍のスケーリング
        float effectScale = Random.Range(0.4f, 1.0f);

        //スケールを文字エフェクトに渡す
        word1Effect.transform.localScale = wordScale;
        word2Effect.transform.localScale = wordScale;
        word3Effect.transform.localScale = wordScale;

        if (isKiller) {
            damageEffect = damageKillerEffect;
            damageScaler = killerScaler;
        }
        else {
            damageEffect = damageNormalEffect;
            damageScaler = normalScaler;
        }
        // Each effect has its own hide timer, so a hit of the other kind within 0.5 s neither
        // hides this one early nor leaves the other showing.
        string hideProc = isKiller ? "HideKillerEffectProc" : "HideDamageEffectProc";
        damageEffect.transform.position = effectPoint;

        //スケールをモンスターエフェクトに渡す
        damageScaler.SetParticleScale(effectScale);

        // Toggling an active effect off and on restarts its particles, and the old hide timer is
        // stopped so it cannot cut the new play short.
        if (!damageEffect.activeSelf) {
            damageEffect.SetActive(true);
            StartCoroutine(hideProc);
        }
        else {//既に再生中だったらいったん止めて最初から再生し直す
            StopCoroutine(hideProc);
            damageEffect.SetActive(false);
            damageEffect.SetActive(true);
            StartCoroutine(hideProc);
        }


        //1回目かどうか
        if (lastWordEffect > 0) {

            switch (lastWordEffect) {
                case 1:
                    StopCoroutine("HideWord1EffectProc");
                    word1Effect.SetActive(false);
                    break;
                case 2:
                    StopCoroutine("HideWord2EffectProc");
                    word2Effect.SetActive(false);
                    break;
                case 3:
                    StopCoroutine("HideWord3EffectProc");
                    word3Effect.SetActive(false);
                    break;
            }
        }

        // Integer Random.Range excludes the maximum, so no is 1 to 3 (which word object) and no2
        // is 1 to 4 (which controller and clip).
        int no = Random.Range(1, 4);
        //ダメージ/smash
        int no2 = Random.Range(1, 5);

        lastWordEffect = no;

        switch (no) {
            case 1:
                word1Effect.transform.localPosition = wordPoint;
                word1Effect.transform.rotation = Quaternion.identity;
                if (!word1Effect.activeSelf) {
                    word1Effect.SetActive(true);
                    // The clip name follows no2; for example, no2 = 2 plays m30_0002_000 with the
                    // second controller.
                    animator1.runtimeAnimatorController = GetAnimatorController(no2);
                    animator1.Play("m30_000" + no2 + "_000");
                    StartCoroutine("HideWord1EffectProc");
                }
                break;
            case 2:
                word2Effect.transform.localPosition = wordPoint;
                word2Effect.transform.rotation = Quaternion.identity;
                if (!word2Effect.activeSelf) {
                    word2Effect.SetActive(true);
                    animator2.runtimeAnimatorController = GetAnimatorController(no2);
                    animator2.Play("m30_000" + no2 + "_000");
                    StartCoroutine("HideWord2EffectProc");
                }
                break;
            case 3:
                word3Effect.transform.localPosition = wordPoint;
                word3Effect.transform.rotation = Quaternion.identity;
                if (!word3Effect.activeSelf) {
                    word3Effect.SetActive(true);
                    animator3.runtimeAnimatorController = GetAnimatorController(no2);
                    animator3.Play("m30_000" + no2 + "_000");
                    StartCoroutine("HideWord3EffectProc");
                }
                break;
        }
    }

    /// <summary>
    /// Normal sparks stay 0.5 s; the activeSelf check keeps an already hidden effect as it is.
    /// </summary>
    private IEnumerator HideDamageEffectProc() {
        yield return new WaitForSeconds(0.5f);
        if (damageNormalEffect.activeSelf) {
            damageNormalEffect.SetActive(false);
        }
    }

    private IEnumerator HideKillerEffectProc() {
        yield return new WaitForSeconds(0.5f);
        if (damageKillerEffect.activeSelf) {
            damageKillerEffect.SetActive(false);
        }
    }

    /// <summary>
    /// Word effects stay 1.0 s unless a newer hit hides them sooner.
    /// </summary>
    private IEnumerator HideWord1EffectProc() {
        yield return new WaitForSeconds(1.0f);
        if (word1Effect.activeSelf) {
            word1Effect.SetActive(false);
        }
    }

    private IEnumerator HideWord2EffectProc() {
        yield return new WaitForSeconds(1.0f);
        if (word2Effect.activeSelf) {
            word2Effect.SetActive(false);
        }
    }

    private IEnumerator HideWord3EffectProc() {
        yield return new WaitForSeconds(1.0f);
        if (word3Effect.activeSelf) {
            word3Effect.SetActive(false);
        }
    }

    /// <summary>
    /// ターゲットとなるプレイヤーを返す
    /// </summary>
    /// <returns>ターゲットとなるプレイヤー</returns>
    protected GameObject GetTargetPlayer() {
        return UserModelManager.GetInstance().GetRandomPlayer();
    }

    /// <summary>
    /// After the start delay, speed is multiplied by 0.9² = 0.81 every 0.1 s, so 10 becomes 8.1 and
    /// then 6.561. The loop keeps going while speed is above 0, which ends once Stop sets it to 0.
    /// </summary>
    protected IEnumerator DownForce() {
        yield return new WaitForSeconds((float)downForceStartTime);

        while (speed > 0) {
            speed = speed * Mathd.Pow(0.9d, 2d);
            yield return new WaitForSeconds((float)downForceSpan);
        }
    }

    /// <summary>
    /// モンスターの速さを返す
    /// </summary>
    /// <returns></returns>
    public double GetMySpeed() {
        return speed;
    }


    /// <summary>
    /// 最も近いプレイヤーの方を向き、攻撃移動を開始する
    /// </summary>
    /// <returns></returns>
    protected IEnumerator Targeting() {
        Vector3d oldForward = new Vector3d(transform.forward);

        logger.Log("name:" + gameObject.name + " oldForward:" + oldForward);

        GameObject target = GetShortestAttackTarget();
        transform.LookAt(target.transform);
        logger.Log("攻撃対象名:" + target.name);
        yield return new WaitForSeconds(0.5f);
        InitBounceBean(oldForward);
        myStatus.ChangeStatus(EnemyState.Move); //ターゲッティングの戻り先状態を指定
        speed = myParameter.Speed;
        downForceController.SetSpeed(speed);
        downForceController.StartMonsterDownForce(downForceSpanFrame);
        HideCircle();
    }

    /// <summary>
    /// RangeOut runs first so the reflection is computed from a position inside the stage. After
    /// the reflection and speed are set, the hits along the first frames are checked.
    /// </summary>
    protected void InitBounceBean(Vector3d fwd) {
        //RangeOutメソッドにいたる場合でも必ず進入可能か確認する
        RangeOut();
        bounceBean = bounce.GetReflection(new Vector3d(transform.position), new Vector3d(transform.forward), GetPlayerBeanList());
        speed = myParameter.Speed;

        //移動前に移動予定フレーム分の座標上の敵と味方をチェックしておく
        bounce.DevideFrameHitEnemyCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, bounceBean);
        bounce.DevideFrameHitFriendCheck(new Vector3d(transform.position), new Vector3d(transform.forward), speed, GameConst.Delta, GetIdleEnemyList());
    }

    /// <summary>
    /// 長押し終了から指定フレーム待ってから攻撃に変更
    /// </summary>
    protected void WaitFrame(int frame, System.Action func) {
        StartCoroutine(WaitFrameProc(frame, func));

        downForceController.Suspend(frame);
    }

    /// <summary>
    /// 指定フレーム待ってから処理を実行する
    /// 　リクエストされたフレームが大きい場合でも、最大30フレームまでしか待たない
    /// </summary>
    private IEnumerator WaitFrameProc(int frame, System.Action func) {
        int count = 0;
        int safety = 30;
        while (true) {
            if (count > safety)
                break;

            if (count >= frame)
                break;

            yield return 0; //1/30秒
            count++;
        }

        func();

    }

    /// <summary>
    /// 味方同士がぶつかったときの処理
    /// </summary>
    protected void SendFriendlyFire(Dictionary<string, GameObject> dict, Vector3d forward) {
        logger.Log("味方への衝突メッセージ送信");
        foreach (var d in dict) {
            Vector3d dir = PhysicsCalculator.GetInstance().GetFriendlyFireReflection(forward);
            d.Value.SendMessage("FriendlyFire", new FriendFireBean(gameObject, dir, 5d));
            logger.Log("  >> モデル名:" + d.Value.name + " 方向:" + dir);
        }
    }

    /// <summary>
    /// 味方から攻撃スピードを受ける
    /// </summary>
    private void FriendlyFire(FriendFireBean bean) {
        //-- ぶつかられた時に行く状態：通常の移動状態（ターゲティング状態で被弾すると、射程位置が固定してしまうことの対策）
        if (myStatus.GetCurrentStatus() != EnemyState.Idle) {
            return;
        }

        myStatus.ChangeStatus(EnemyState.FriendlyFireReady);
        transform.LookAt((Vector3)(new Vector3d(transform.position) + bean.Forward));
        bounceBean = bounce.GetReflection(new Vector3d(transform.position), bean.Forward, GetPlayerBeanList());
        speed = bean.Speed;
        //すぐに目標速度まで落とし込む
        downForceController.SetSpeed(speed);
    }

    /// <summary>
    /// ダメージ送信
    /// </summary>
    /// <param name="speed"></param>
    /// <param name="attack"></param>
    protected void SendDamage(double speed, int attack, string modelName) {

        CharacterModelBean characterBean = UserModelManager.GetInstance().GetCharacterModelBean(modelName);

        int attachId = (int)Attach.none;
        if (myParameter.Ability != null && myParameter.Ability.TargetAttach != Attach.none) {
            attachId = (int)myParameter.Ability.TargetAttach;
        }

        float shieldCoefficient = 1f;
        if (GlobalStatusManager.Instance.Contains(GlobalStatusType.Shield)) {
            shieldCoefficient -= GlobalStatusManager.Instance.GetCoefficient(GlobalStatusType.Shield) / 100f;
            if (shieldCoefficient < 0)
                shieldCoefficient = 0;
        }

        SendDamageBean damageBean = new SendDamageBean((int)(attack * shieldCoefficient), attachId);
        
        characterBean.Body.SendMessage("Damage", damageBean);
    }

    /// <summary>
    /// Shows or hides the target circle through the CharacterCircle added in InitVarbs.
    /// </summary>
    protected void ShowCircle() {
        characterCircle.ShowCircle();
    }

    protected void HideCircle() {
        characterCircle.HideCircle();
    }

    /// <summary>
    /// Needs at least four stage points. Left pairs corners 0 and 3, Right 1 and 2, Top 0 and 1 and
    /// Bottom 3 and 2, and each result is the midpoint of its pair. Any unlisted direction falls to
    /// Left.
    /// </summary>
    protected Vector3d GetDamageWallPoint(int direction) {
        List<Vector3d> points = StageRangeManager.GetInstance().GetStagePointList();
        switch (direction) {
            case (int)DamageWallDir.Left:
            default:
                return (points[0] + points[3]) / 2;
            case (int)DamageWallDir.Right:
                return (points[1] + points[2]) / 2;
            case (int)DamageWallDir.Top:
                return (points[0] + points[1]) / 2;
            case (int)DamageWallDir.Bottom:
                return (points[3] + points[2]) / 2;
        }
    }

//---------- 値受け
    /// <summary>
    /// パラメータを格納するもう一つの手段
    /// </summary>
    public void SetMonsterParamter(MonsterData data) {
        myParameter = data;
    }

    public MonsterData GetMonsterParamter() {
        return myParameter;
    }

    public void SetColorAnger() {
        //ignore...(einsatz is erased now.)
    }

    private void ChangeStateToIdle() {
        myStatus.ChangeStatus(EnemyState.Idle);//それ以外のアクションを起こしていない状態に戻す
    }

    private void ChangeStateToHitBackReady() {
        myStatus.ChangeStatus(EnemyState.HitBackReady);
    }

    /// <summary>
    /// The mount wait plays the Dead motion, and reversal plays the Reversal motion.
    /// </summary>
    private void ChangeStateToMountWait() {
        myStatus.ChangeStatus(EnemyState.MountWait);
        animPlayer.CrossFade(AnimationNameEnemy.Dead, 0.1f);
    }

    private void ChangeStateToMountReversal() {
        myStatus.ChangeStatus(EnemyState.Reversal);
        animPlayer.CrossFade(AnimationNameEnemy.Reversal, 0.1f);
    }

    /// <summary>
    /// 当たり判定の位置に四角形の線を描く
    /// </summary>
    protected void DebugDraw() {
        if (line == null) {
            line = gameObject.AddComponent<LineRenderer>();
            line.material.color = Color.yellow;
            line.SetWidth(0.05f, 0.05f);
            line.SetVertexCount(5);
        }

        rangeList = HitRangeManager.GetInstance().MakeSquarePointList(new Vector3d(transform.position));

        line.SetPosition(0, (Vector3)rangeList[0]);
        line.SetPosition(1, (Vector3)rangeList[1]);
        line.SetPosition(2, (Vector3)rangeList[2]);
        line.SetPosition(3, (Vector3)rangeList[3]);
        line.SetPosition(4, (Vector3)rangeList[0]);
    }

    /// <summary>
    /// Skipped when GravityRadius is 0. Points are placed every 0.1 rad at height 0 around the
    /// given position: 2π / 0.1 ≈ 62.8, so 63 vertices, and the loop from 0 to 6.2 sets 63 points.
    /// </summary>
    protected void DebugDrawCircle(Vector3d position) {
        if (myParameter.GravityRadius == 0) {
            return;
        }
        double range = 0.1f;
        double blocks = Mathd.PI * 2 / range;
        double radius = myParameter.GravityRadius;

        if (line == null) {
            line = gameObject.AddComponent<LineRenderer>();
            line.enabled = true;
            line.SetColors(Color.red, Color.blue);
            line.SetWidth(0.05f, 0.05f);
            line.SetVertexCount((int)Mathd.Ceil(blocks));
        }

        int index = 0;
        for (double i = 0; i < Mathd.PI * 2; i += 0.1f) {
            double x = position.x + radius * Mathd.Cos(i);
            double z = position.z + radius * Mathd.Sin(i);
            Vector3d posVct = new Vector3d(x, 0, z);
            line.SetPosition(index, (Vector3)posVct);
            index++;
        }
    }

//------ スラスト関連
    /// <summary>
    /// スラスト時のダメージを受けるときに使用するビーン
    /// </summary>
    public class ThrustDamageBean {
        private int damage;
        private Vector3d forward;

        public ThrustDamageBean(int damage, Vector3d forward) {
            this.damage = damage;
            this.forward = forward;
        }

        public int Damage { get { return damage; } set { this.damage = value; } }

        public Vector3d Forward { get { return forward; } set { this.forward = value; } }
    }
}
