/*
 * Drives one enemy model in a multiplayer battle as a state machine: each frame Update refreshes
 * speed from downForceController, reads myStatus and runs a single case. Movement cases step along
 * a direction by speed × delta and, when bounce.InStopPosition reports that the step reaches
 * bounceBean's stop point, snap to bounceBean.Intersection and change state. Bounces replace
 * bounceBean through bounce.GetReflection. Death runs COMMIT_DEAD then DEAD, which waits for the
 * Dead clip, reports the kill, spawns rewards and destroys the object. The private entry points at
 * the end only change HP or the state, and Update does the resulting work on later frames.
 */
using UnityEngine;

/// <summary>
/// Multi monster controller.
/// </summary>
public class MultiMonsterController : MonsterControllerBase
{
    /// <summary>
    /// myStatus is created here, so GetMyState reports UNKNOWN until Start has run.
    /// </summary>
    private void Start()
    {
        myStatus = new MultiMonsterStatus();
        InitVarbs();
        InitDamageEffect();
        SetWordAnimation();
        this.animPlayer.Play(AnimationNameEnemy.Idle);
    }

    private void OnDestroy()
    {
    }

    private void Update()
    {
        // Speed is re-read every frame, so a slowdown started by StartMonsterDownForce takes
        // effect on each movement step.
        this.speed = this.downForceController.GetSpeed();
        this.Stop();
        var nowState = myStatus.GetCurrentStatus();
        // delta scales every per-frame displacement below.
        var delta = GameConst.Delta;
        switch (nowState)
        {
            case MONSTER_STATUS.BEGIN:
                myStatus.ChangeStatus(MONSTER_STATUS.IDLE);
                HideCircle();
                break;

            case MONSTER_STATUS.IDLE:
                AnimationNameEnemy animName = AnimationNameEnemy.Idle;
                //このコードで、Animation.Blendingをしていることと同義
                this.animPlayer.CrossFade(animName, 0.3f);
                break;

            // Switching to DAMAGE_WAIT first makes this case run once per hit. Stopping a Damage
            // clip that is still playing lets a second hit replay it from the start.
            case MONSTER_STATUS.DAMAGE:
                myStatus.ChangeStatus(MONSTER_STATUS.DAMAGE_WAIT);
                if (this.animPlayer.IsPlaying(AnimationNameEnemy.Damage))
                {
                    this.animPlayer.Stop(AnimationNameEnemy.Damage);
                }
                this.animPlayer.CrossFade(AnimationNameEnemy.Damage, 0.1f);
                StartDamageShake();
                break;

            case MONSTER_STATUS.DAMAGE_WAIT:
                if (!this.animPlayer.IsPlaying(AnimationNameEnemy.Damage))
                {
                    myStatus.ChangeStatus(MONSTER_STATUS.IDLE);
                }
                break;

            // BOUND deals this enemy's attack to the enemy named in bounceBean, which must be an
            // EnemyBounceInfo for the cast. DEMON only plays the bound sound. Both then switch to
            // ATTACK, face the point one refraction vector past the intersection, and compute the
            // next bounce against the players.
            case MONSTER_STATUS.BOUND:
            case MONSTER_STATUS.DEMON:
                if (myStatus.GetCurrentStatus() == MONSTER_STATUS.BOUND)
                {
                    var enemyBounceInfo = (EnemyBounceInfo)bounceBean;
                    this.SendDamage(this.speed, this.myParameter.Attack, enemyBounceInfo.EnemyBean.ModelName);
                }
                if (myStatus.GetCurrentStatus() == MONSTER_STATUS.DEMON)
                {
                    BattleAudioManager.Play(BattleAudioManager.BattleSE.Bound);
                }
                myStatus.ChangeStatus(MONSTER_STATUS.ATTACK);
                this.gameObject.transform.LookAt((Vector3)(bounceBean.Intersection + bounceBean.Refraction));
                this.bounceBean = this.bounce.GetReflection(new Vector3d(base.transform.position), new Vector3d(base.transform.forward), GetPlayerBeanList());
                //一コマ分の減少値を取得し、自分の線分がコマ分の減少値に、当たっているか
                this.bounce.DevideFrameHitEnemyCheck(new Vector3d(this.gameObject.transform.position), new Vector3d(this.gameObject.transform.forward), speed, GameConst.Delta, bounceBean);
                this.bounce.DevideFrameHitFriendCheck(new Vector3d(this.gameObject.transform.position), new Vector3d(this.gameObject.transform.forward), speed, GameConst.Delta, GetIdleEnemyList());
                // The per-frame enemy hit record is cleared after both frame-divided checks have
                // used it.
                this.bounce.ClearEnemyHitDictionary();
                break;

            case MONSTER_STATUS.BOUND_WAIT:
                myStatus.ChangeStatus(MONSTER_STATUS.IDLE);
                break;

            case MONSTER_STATUS.COMMIT_DEAD:
                myStatus.ChangeStatus(MONSTER_STATUS.DEAD);
                this.animPlayer.CrossFade(AnimationNameEnemy.Dead, 0.1f);
                break;

            // Nothing happens until the Dead clip has finished.
            case MONSTER_STATUS.DEAD:
                if (!this.animPlayer.IsPlaying(AnimationNameEnemy.Dead))
                {
                    // ForceDead skips reporting to the multiplayer managers; gauge cleanup,
                    // rewards and destruction still follow.
                    if (!this.myParameter.ForceDead)
                    {
                        // Instantiated copies carry a "(Clone)" suffix, which is removed to get
                        // the model name; the gauge number stays -1 unless the data is
                        // BasicMinnowData.
                        var modelName = this.gameObject.name.Replace("(Clone)", string.Empty);
                        var gaugeNo = -1;
                        if (this.myParameter is BasicMinnowData)
                        {
                            gaugeNo = EnemyHpGaugeManager.GetInstance().GetGaugeNo(modelName);
                        }
                        MultiPlayManager.GetInstance().AddDeadEnemy(modelName, base.transform.position, base.transform.eulerAngles, gaugeNo);
                        MultiTurnManager.GetInstance().RemoveEnemy(this.gameObject.name);
                    }
                    EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(this.gameObject.name, false);
                    Destroy(this.damageEffect);
                    EnemyDamageTextManager.GetInstance().HideDamageText(this.gameObject.name);
                    EnemyTurnTextManager.GetInstance().HideEnemyTurnText(this.gameObject.name);
                    if (this.myParameter is BossData || this.myParameter is MiddleBossData)
                    {
                        if (ScreenBattle.Instance)
                        {
                            ScreenBattle.Instance.BreakBossHpGauge();
                        }
                        ShieldManager.GetInstance().Clear();
                    }
                    // A boss on a stage other than the last rests here and returns early, skipping
                    // rewards, model removal and Destroy, so it stays in the scene.
                    if (this.myParameter is BossData && !StageManager.GetInstance().IsLastStage())
                    {
                        myStatus.ChangeStatus(MONSTER_STATUS.REST);
                        return;
                    }
                    else if (this.myParameter is BossData && StageManager.GetInstance().IsLastStage())
                    {
                        if (!this.myParameter.ForceRevived)
                        {
                            var questId = Mirabex.Data.UserStatus.SelectQuestId;
                            QuestParamUnit param = Mirabex.Data.Static.QuestParam.getQuestParam(questId);
                            Toolbox.ItemRewardManager.InitializeBossReward(transform, param.SpreadMoney, Mirabex.Data.SelectQuestInfo.SpreadDropItemList, MonsterDataManager.GetInstance().GetMapEnemyInfo(this.gameObject.name));
                        }
                        if (this.angerEffect != null)
                        {
                            Destroy(this.angerEffect);
                        }
                    }
                    // Non-boss enemies get the minnow reward unless ForceRevived is set;
                    // last-stage bosses take the boss reward branch above.
                    if (!(this.myParameter is BossData) && !this.myParameter.ForceRevived)
                    {
                        Toolbox.ItemRewardManager.InitializeMinnowReward(transform, MonsterDataManager.GetInstance().GetMapEnemyInfo(this.gameObject.name));
                    }
                    this.characterCircle.HideAllCircle();
                    // The model is removed and the remaining enemies are repositioned before this
                    // object is destroyed.
                    MonsterModelManager.GetInstance().RemoveEnemyModelBean(this.gameObject.name);
                    MonsterModelManager.GetInstance().UpdateAllEnemyPosition();
                    Destroy(this.gameObject);
                }
                break;

            case MONSTER_STATUS.REST:
                break;

            case MONSTER_STATUS.TEST_WAIT_COMMIT_DEAD:
                break;

            // Once the Reversal clip ends, the boss faces a point 1.5 units toward -Z and starts
            // running; BOSS_WAIT does the movement.
            case MONSTER_STATUS.BOSS_RUN:
                if (!this.animPlayer.IsPlaying(AnimationNameEnemy.Reversal))
                {
                    myStatus.ChangeStatus(MONSTER_STATUS.BOSS_WAIT);
                    var moveTargetPosition = new Vector3d(this.transform.position) + Vector3d.back * 1.5;
                    this.gameObject.transform.LookAt((Vector3)moveTargetPosition);
                    this.animPlayer.CrossFade(AnimationNameEnemy.Run, 0.1f);
                }
                break;

            case MONSTER_STATUS.BOSS_RUN_WAIT:
                if (!this.animPlayer.IsPlaying(AnimationNameEnemy.Reversal))
                {
                    myStatus.ChangeStatus(MONSTER_STATUS.IDLE);
                }
                break;

            // Moves forward at eight times runSpeed each frame and, after crossing z = -5.2,
            // removes itself, tells the turn object the boss run has finished and is destroyed.
            case MONSTER_STATUS.BOSS_WAIT:
                this.gameObject.transform.position += (Vector3)(new Vector3d(this.gameObject.transform.forward) * (GameConst.runSpeed * 8.0) * delta);
                if (this.gameObject.transform.position.z < -5.2f)
                {
                    MonsterModelManager.GetInstance().RemoveEnemyModelBean(this.gameObject.name);
                    Container.Turn.SendMessage("FinishBossRun");
                    Destroy(this.gameObject);
                }
                break;

            // TARGETING is an idle hold; the 15-frame callback in TargetingWithFrame later sets
            // ATTACK.
            case MONSTER_STATUS.TARGETING_WITH_FRAME:
                myStatus.ChangeStatus(MONSTER_STATUS.TARGETING);
                TargetingWithFrame();
                break;

            case MONSTER_STATUS.TARGETING:
                break;

            case MONSTER_STATUS.ATTACK:
                this.animPlayer.CrossFade(AnimationNameEnemy.Attack4, 0.3f);
                // A piercing attacker damages every enemy on this frame's path, not only the
                // bounce target.
                if (this.myParameter.AdvanceType == AdvanceType.Pierce)
                {
                    //敵のHitcheckInfoのリストを作ります
                    var pierceList = this.bounce.GetPierceHitEnemyList(new Vector3d(this.transform.position), new Vector3d(this.transform.forward), speed, GameConst.Delta, this.bounceBean);
                    foreach (var pb in pierceList)
                    {
                        this.SendDamage(this.speed, this.myParameter.Attack, pb.ModelName);
                    }
                }
                var frienFireBeanList = this.bounce.GetFriendFireList(new Vector3d(this.transform.position), new Vector3d(this.transform.forward), speed, GameConst.Delta, GetIdleEnemyList());
                if (frienFireBeanList.Count > 0)
                {
                    this.SendFriendlyFire(frienFireBeanList, new Vector3d(this.transform.forward));
                }
                //今の位置(ベクトル)に、フォワードベクトル＊スピード＊frameをし、1コマ分のベクトル
                var originThrustPosition1 = new Vector3d(this.transform.position) + new Vector3d(this.transform.forward) * speed * delta;//移動
                // If this step reaches the stop point, the monster is snapped to the intersection
                // and DoTurn runs. The return skips the assignment of the unclamped step position
                // below.
                var thrustInStopFlag = this.bounce.InStopPosition(new Vector3d(this.transform.position), originThrustPosition1, this.bounceBean);
                if (thrustInStopFlag)
                {
                    //次の位置がStopEnemyPositionに外に行けば、StopEnemyPositionの停止位置を、自分は今の位置にする
                    //進む途中で止まったら
                    this.transform.position = (Vector3)this.bounceBean.Intersection;
                    this.DoTurn();
                    return;
                }
                this.transform.position = (Vector3)originThrustPosition1;
                break;

            // Enters THRUST once and starts the slowdown over downForceSpanFrame frames.
            case MONSTER_STATUS.COMMIT_THRUST:
                myStatus.ChangeStatus(MONSTER_STATUS.THRUST);
                this.downForceController.StartMonsterDownForce(this.downForceSpanFrame);
                break;

            case MONSTER_STATUS.THRUST:               
                this.animPlayer.CrossFade(AnimationNameEnemy.Run, 0.3f);
                //今の位置(ベクトル)に、フォワードベクトル＊スピード＊frameをし、1コマ分のベクトル
                var originThrustPosition = new Vector3d(this.transform.position) + new Vector3d(this.transform.forward) * speed * delta;//移動
                var thrustInBounceFlag = this.bounce.InStopPosition(new Vector3d(this.transform.position), originThrustPosition, this.bounceBean);
                if (thrustInBounceFlag)
                {
                    //次の位置がStopEnemyPositionに外に行けば、StopEnemyPositionの停止位置を、自分は今の位置にする
                    myStatus.ChangeStatus(MONSTER_STATUS.THRUST_WAIT);
                    this.transform.position = (Vector3)this.bounceBean.Intersection;
                    return;
                }

                this.transform.position = (Vector3)originThrustPosition;
                break;

            // The turn faces along the refraction from the hit point, and the next bounce is then
            // computed from the new facing.
            case MONSTER_STATUS.THRUST_WAIT:
                //跳弾
                this.myStatus.ChangeStatus(MONSTER_STATUS.TURN);
                this.gameObject.transform.LookAt((Vector3)(this.bounceBean.Intersection + this.bounceBean.Refraction));
                this.bounceBean = this.bounce.GetReflection(new Vector3d(base.transform.position), new Vector3d(base.transform.forward), GetPlayerBeanList());
                break;

            case MONSTER_STATUS.TURN:
                this.animPlayer.CrossFade(AnimationNameEnemy.Run, 0.3f);
                var originTurnPosition = new Vector3d(this.transform.position) + new Vector3d(this.transform.forward) * speed * delta;//移動
                var turnInBounceFlag = this.bounce.InStopPosition(new Vector3d(this.transform.position), originTurnPosition, bounceBean);
                // For Enemy or Stage targets the monster bounces again through THRUST_WAIT. For
                // any other target the state stays TURN and the position is only snapped to the
                // intersection.
                if (turnInBounceFlag)
                {
                    //次の位置がStopEnemyPositionに外に行けば、StopEnemyPositionの停止位置を、自分は今の位置にする
                    if (this.bounceBean.BounceTarget == BounceTarget.Enemy || this.bounceBean.BounceTarget == BounceTarget.Stage)
                    {
                        this.myStatus.ChangeStatus(MONSTER_STATUS.THRUST_WAIT);
                    }
                    this.transform.position = (Vector3)this.bounceBean.Intersection;
                    return;
                }
                this.transform.position = (Vector3)originTurnPosition;
                break;

            case MONSTER_STATUS.THRUST_COUNTER:
                this.myStatus.ChangeStatus(MONSTER_STATUS.THRUST_COUNTER_WAIT);
                if (this.animPlayer.IsPlaying(AnimationNameEnemy.Damage))
                {
                    this.animPlayer.Stop(AnimationNameEnemy.Damage);
                }
                this.animPlayer.CrossFade(AnimationNameEnemy.Damage, 0.1f);
                this.downForceController.StartMonsterDownForce(this.downForceSpanFrame);
                break;

            // Movement here follows tempThrustForward rather than the current facing, so the
            // monster can slide in a saved direction while turned another way.
            case MONSTER_STATUS.THRUST_COUNTER_WAIT:
                //震えながら、カウンターで進む、という場所
                var originCounterPosition = new Vector3d(this.transform.position) + this.tempThrustForward * speed * delta;//移動
                var counterInBounceFlag = this.bounce.InStopPosition(new Vector3d(this.transform.position), originCounterPosition, bounceBean);
                if (counterInBounceFlag)
                {
                    //次の位置がStopEnemyPositionに外に行けば、StopEnemyPositionの停止位置を、自分は今の位置にする
                    this.myStatus.ChangeStatus(MONSTER_STATUS.THRUST_COUNTER_END);
                    this.transform.position = (Vector3)this.bounceBean.Intersection;
                    return;
                }
                this.transform.position = (Vector3)originCounterPosition;
                break;

            // A stage hit starts the rebound coroutine; any other target prepares another counter
            // leg and returns to THRUST_COUNTER_WAIT.
            case MONSTER_STATUS.THRUST_COUNTER_END:
                if (this.bounceBean.BounceTarget == BounceTarget.Stage)
                {
                    this.myStatus.ChangeStatus(MONSTER_STATUS.THRUST_REBOUND_RUN);
                    base.StartCoroutine(ThrustMove());
                }
                else
                {
                    this.myStatus.ChangeStatus(MONSTER_STATUS.THRUST_COUNTER_WAIT);
                    ThrustMoveReady();
                }
                break;

            // The phase x advances by 2π·delta/aerialSpan and wraps at about 2π, and only world y
            // is set, to sin(x)·aerialScale. For example, with delta/aerialSpan = 0.1, x grows by
            // about 0.628 per frame, giving one up-and-down cycle every 10 frames between
            // +aerialScale and -aerialScale. x and y are shared with BUNBUN_LAND.
            case MONSTER_STATUS.THRUST_REBOUND_RUN:
                x += delta * 3.141593 * 2 / aerialSpan;
                x = x % 6.283186;
                y = Mathd.Sin(x) * aerialScale;
                this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, (float)y, this.gameObject.transform.position.z);
                break;

            case MONSTER_STATUS.THRUST_REBOUND_RUN_END:
                break;

            // angerEffect must already be assigned, because it is activated without a null check.
            case MONSTER_STATUS.BEHAVIOR_ANGER:
                myStatus.ChangeStatus(MONSTER_STATUS.ANGER_WAIT);
                this.animPlayer.CrossFade(AnimationNameEnemy.Anger, 0.3f);
                this.angerEffect.SetActive(true);
                base.StartCoroutine(TestWaitAnger());
                break;

            case MONSTER_STATUS.ANGER_WAIT:
                if (!this.animPlayer.IsPlaying(AnimationNameEnemy.Anger))
                {
                    myStatus.ChangeStatus(MONSTER_STATUS.IDLE);
                    Container.Turn.SendMessage("ChangeStateToTurnWait");
                }
                break;

            case MONSTER_STATUS.COMMIT_BEHAVIOR_DEAD:
                myStatus.ChangeStatus(MONSTER_STATUS.BEHAVIOR_DEAD);
                this.animPlayer.CrossFade(AnimationNameEnemy.Dead, 0.1f);
                break;

            // While the Dead clip plays, the model slides backward along its forward flattened to
            // XZ, 3 units per unit of delta.
            case MONSTER_STATUS.BEHAVIOR_DEAD:
                if (this.animPlayer.IsPlaying(AnimationNameEnemy.Dead))
                {
                    var backMoveForvard = new Vector3(this.transform.forward.x, 0, this.transform.forward.z);
                    this.gameObject.transform.localPosition = this.gameObject.transform.localPosition + (-backMoveForvard) * 3f * (float)delta;
                }
                break;

            // Rises by 0.2 × 130 = 26 × delta per frame without clamping. If delta were 1/60, y
            // would go 0.43, 0.87, 1.30 and switch to falling on the third frame. The fall uses 30
            // × delta and ends at y ≤ 0 with a landing shake.
            case MONSTER_STATUS.BUNBUN_UP:
                var originCircleUp = new Vector3d(this.transform.position);
                originCircleUp.y += 0.2 * delta * 130;
                this.transform.position = (Vector3)originCircleUp;
                if (originCircleUp.y >= 1)
                {
                    myStatus.ChangeStatus(MONSTER_STATUS.BUNBUN_DOWN);
                }
                break;

            case MONSTER_STATUS.BUNBUN_DOWN:
                var originCircleDown = new Vector3d(this.transform.position);
                originCircleDown.y -= 0.2 * delta * 150;
                this.transform.position = (Vector3)originCircleDown;
                if (originCircleDown.y <= 0)
                {
                    myStatus.ChangeStatus(MONSTER_STATUS.BUNBUN_LAND);
                    StartCoroutine(AerialShake());
                }
                break;

            case MONSTER_STATUS.BUNBUN_LAND:
                x += delta * 3.141593 * 2 / aerialSpan;
                x = x % 6.283186;
                y = Mathd.Sin(x) * aerialScale;
                this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, (float)y, this.gameObject.transform.position.z);
                break;

            // The explosion effect must be initialised before it is activated, and Explosion runs
            // in the same frame as the clip starts.
            case MONSTER_STATUS.COMMIT_EXPLOSION:
                myStatus.ChangeStatus(MONSTER_STATUS.EXPLOSION);
                this.animPlayer.CrossFade(AnimationNameEnemy.Explosion, 0.3f);
                InitExplosionEffect();
                this.explosionEffect.SetActive(true);
                BattleAudioManager.Play(BattleAudioManager.BattleSE.Explosion);
                Explosion();
                break;

            case MONSTER_STATUS.EXPLOSION:
                if (!this.animPlayer.IsPlaying(AnimationNameEnemy.Explosion))
                {
                    myStatus.ChangeStatus(MONSTER_STATUS.IDLE);
                    this.explosionEffect.SetActive(false);
                }
                break;

            case MONSTER_STATUS.MENCHI:
                this.animPlayer.CrossFade(AnimationNameEnemy.Menchi, 0.1f);
                break;

            case MONSTER_STATUS.THROW:
                if (!this.animPlayer.IsPlaying(AnimationNameEnemy.Throw))
                {
                    myStatus.ChangeStatus(MONSTER_STATUS.DEAD_WAIT);
                }
                break;

            case MONSTER_STATUS.DEAD_WAIT:
                //死んだ後のアイドル、連続死亡時は、このIDLEを飛ばす
                this.animPlayer.CrossFade(AnimationNameEnemy.Idle, 0.7f);
                break;

            // Moves on as soon as the Dead clip is playing rather than when it stops.
            case MONSTER_STATUS.OHENRO:
                if (this.animPlayer.IsPlaying(AnimationNameEnemy.Dead))
                {
                    myStatus.ChangeStatus(MONSTER_STATUS.OHENRO_DEAD_WAIT);
                }
                break;

            case MONSTER_STATUS.OHENRO_DEAD_WAIT:
                break;

            case MONSTER_STATUS.OHENRO_DEAD_SEND:
                if (!this.animPlayer.IsPlaying(AnimationNameEnemy.Throw))
                {
                    myStatus.ChangeStatus(MONSTER_STATUS.DEAD_WAIT);
                }
                break;

            case MONSTER_STATUS.OHENRO_DEAD_WAIT_IDLE:
                this.animPlayer.CrossFade(AnimationNameEnemy.Idle, 0.7f);
                break;
        }
    }

    private void CommitDead()
    {
        myStatus.ChangeStatus(MONSTER_STATUS.COMMIT_DEAD);
    }

    /// <summary>
    /// Sets HP directly to leftHp rather than adding to it, and returns to IDLE from whatever state
    /// the monster is in.
    /// </summary>
    private void Revive(int leftHp)
    {
        this.myParameter.CurrentHp = leftHp;
        myStatus.ChangeStatus(MONSTER_STATUS.IDLE);
    }

    /// <summary>
    /// Does nothing when damage is not currently accepted. Subtracting int.MaxValue drives any HP
    /// from 0 to int.MaxValue negative without wrapping (100 becomes -2147483547).
    /// TEST_WAIT_COMMIT_DEAD has no work in Update, so the monster waits there until another call
    /// changes its state.
    /// </summary>
    private void ForceWaitCommitDead()
    {
        if (!myStatus.IsAvailableDamage())
        {
            return;
        }
        myStatus.ChangeStatus(MONSTER_STATUS.TEST_WAIT_COMMIT_DEAD);
        this.myParameter.CurrentHp -= int.MaxValue;
        ShowDamageEffect(false);
        EnemyHpGaugeManager.GetInstance().MinusHpGauge(this.gameObject.name, int.MaxValue);
    }

    /// <summary>
    /// The forward is captured before LookAt so InitBounceBean receives the pre-turn direction.
    /// Speed is reset to the parameter value and pushed into downForceController before the
    /// slowdown starts, because Update reads it back from there every frame.
    /// </summary>
    private void TargetingNoWait()
    {
        var oldForward = new Vector3d(this.gameObject.transform.forward);
        logger.Log("name:" + this.gameObject.name + " oldForward:" + oldForward);
        var target = GetShortestAttackTarget();
        this.gameObject.transform.LookAt(target.transform);
        logger.Log("攻撃対象名:" + target.name);
        InitBounceBean(oldForward);
        myStatus.ChangeStatus(MONSTER_STATUS.ATTACK);
        speed = myParameter.Speed;
        this.downForceController.SetSpeed(speed);
        this.downForceController.StartMonsterDownForce(this.downForceSpanFrame);
        HideCircle();
    }

    /// <summary>
    /// Turns toward the target immediately but defers the bounce setup and the switch to ATTACK by
    /// 15 frames; meanwhile Update holds in TARGETING.
    /// </summary>
    private void TargetingWithFrame()
    {
        var oldForward = new Vector3d(this.gameObject.transform.forward);
        var target = GetShortestAttackTarget();
        this.gameObject.transform.LookAt(target.transform);
        WaitFrame(15, () =>
        {
            InitBounceBean(oldForward);
            myStatus.ChangeStatus(MONSTER_STATUS.ATTACK);
            speed = myParameter.Speed;
            this.downForceController.SetSpeed(speed);
            this.downForceController.StartMonsterDownForce(this.downForceSpanFrame);
            HideCircle();
        });
    }

    public int GetMyState()
    {
        if (myStatus == null)
        {
            return MONSTER_STATUS.UNKNOWN;
        }
        return myStatus.GetCurrentStatus();
    }

    /// <summary>
    /// Applies damage received for death sync. When this kills a boss on the last stage, every
    /// other enemy in the model dictionary is sent ForceDead, and entries whose data is BossData,
    /// including this one, are skipped. Otherwise the DAMAGE state plays the hit reaction on the
    /// next frame.
    /// </summary>
    private void FroceDamageForSyncDead(int damage)
    {
        if (!myStatus.IsAvailableDamage())
        {
            return;
        }
        this.myParameter.CurrentHp -= damage;
        EnemyHpGaugeManager.GetInstance().MinusHpGauge(this.gameObject.name, damage);
        EnemyDamageTextManager.GetInstance().HideDamageText(this.gameObject.name);
        BattleAudioManager.Play(BattleAudioManager.BattleSE.Hit);

        if (IsDead())
        {
            BattleAudioManager.Play(myParameter is BossData ? BattleAudioManager.BattleSE.BossKnockOut : BattleAudioManager.BattleSE.KnockOut);
            myStatus.ChangeStatus(MONSTER_STATUS.COMMIT_DEAD);

            //ボス最終ステージ時の挙動
            if (this.myParameter is BossData && StageManager.GetInstance().IsLastStage())
            {
                //モデルディクショナリー持ってきて
                var modelDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
                foreach (var key in modelDictionary)
                {
                    EnemyModelBean emb = key.Value;
                    if (emb.MonsterData is BossData)
                    {
                        continue;
                    }
                    //ボス以外を死亡させる
                    emb.Body.SendMessage("ForceDead");
                }
            }
        }
        else
        {
            //ダメージを受けた時の処理を走らせる
            myStatus.ChangeStatus(MONSTER_STATUS.DAMAGE);
        }
    }
}
