/*
 * Runs one player piece as a per-frame state machine. Each Update reads the speed from
 * downForceController, lets Stop end the turn once the piece has slowed down, and then switches on
 * the state in myStatus. The states ending in Ready run once and hand over to a looping state. The
 * moving states (Move, SpecialMove and the FriendlyFire states) step the piece along its forward
 * direction and clip the step against bounce and bounceBean. They also check gravity barriers,
 * captured items, enemy hits, friendly fire and warp points. Fire starts a shot from Pull. The
 * ReversalHitBack coroutine and the methods it calls resolve a failed hit through HpManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shares its working state with the base class through fields such as myStatus, bounce,
/// bounceBean, downForceController and animPlayer. Every branch below reads or writes these fields,
/// so a state change in one method decides what the next Update does.
/// </summary>
public class PlayerController : PlayerControllerBase
{
    // Use this for initialization
    void Start()
    {
        // A fresh status object is created before InitVarbs and the effect setup, so everything
        // later in Start and every Update has a status to read.
        this.myStatus = new SinglePlayerStatus();
        this.InitVarbs();
        this.InitDamageEffect();
        SetWordAnimation();
        // The first clip depends only on the interruption flag: Idle when InterruptionManager
        // reports an interruption, Run otherwise.
        if (InterruptionManager.GetInstance().IsInterrupted())
        {
            this.animPlayer.Play(AnimationNamePlayer.Idle);
        }
        else
        {
            this.animPlayer.Play(AnimationNamePlayer.Run);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Speed is refreshed before Stop, so the stop test and all movement in this frame use the
        // same value.
        speed = downForceController.GetSpeed();
        // Stop runs before the switch. When it finishes this player's turn it sets WaitTurn, and
        // the switch below acts on that new state in the same frame.
        Stop();

        // Every moving state advances by forward * speed * num. For example, speed 10 with a step
        // of 0.02 gives a move of 0.2 units this frame.
        double num = GameConst.Delta;
        switch (myStatus.GetCurrentStatus())
        {
            // Begin lasts one frame. It moves to StartRun and starts the run blend, and StartRun
            // itself does nothing per frame.
            case SinglePlayerState.Begin:
                this.myStatus.ChangeStatus(SinglePlayerState.StartRun);
                //ダッシュアニメーション
                this.animPlayer.CrossFade(AnimationNamePlayer.Run, 0.1f);
                break;
            case SinglePlayerState.StartRun:
                break;
            case SinglePlayerState.Run:
                this.animPlayer.CrossFade(AnimationNamePlayer.Run, 0.1f);
                break;
            // WaitTurn issues the Idle crossfade and hides the active circle again on every frame
            // it is active.
            case SinglePlayerState.WaitTurn:
                this.animPlayer.CrossFade(AnimationNamePlayer.Idle, 0.3f);
                HideActiveCircle();
                break;
            // Damage holds until the Damage clip stops playing and then drops to WaitTurn.
            case SinglePlayerState.Damage:
                if (!this.animPlayer.IsPlaying(AnimationNamePlayer.Damage))
                {
                    this.myStatus.ChangeStatus(SinglePlayerState.WaitTurn);
                }
                break;
            case SinglePlayerState.Idle:
                this.animPlayer.CrossFade(AnimationNamePlayer.Idle, 0.3f);
                break;
            case SinglePlayerState.Pull:
                this.animPlayer.CrossFade(AnimationNamePlayer.Pull, 0.3f);
                break;
            // The status moves on to FriendlyFire before the down force starts, so StartDownForce
            // runs only on the single frame spent in FriendlyFireReady.
            case SinglePlayerState.FriendlyFireReady:
                this.myStatus.ChangeStatus(SinglePlayerState.FriendlyFire);
                this.downForceController.StartDownForce(this.downForceSpanFrame);
                break;
            // Uses the item held in bounce's temporary slot. It counts the item in
            // capturedItemDict (a new key starts at 1, an existing one is incremented), uses it,
            // and clears the slot. The next state is whatever tempItemUseState holds.
            case SinglePlayerState.ItemUseReady:
                BattleAudioManager.Play(BattleAudioManager.BattleSE.ItemUse);
                this.myStatus.ChangeStatus(this.tempItemUseState);
                // The type has to be read here because ClearTemporaryCapturedItem at the end of
                // this case empties the slot.
                ItemType temporaryCapturedItemType = this.bounce.GetTemporaryCapturedItemType();
                if (!(this.capturedItemDict.ContainsKey(temporaryCapturedItemType)))
                {
                    this.capturedItemDict.Add(temporaryCapturedItemType, 1);
                }
                else
                {
                    this.capturedItemDict[temporaryCapturedItemType]++;
                }
                this.UseItem(bounce.GetTemporaryCapturedItem());
                this.bounce.ClearTemporaryCapturedItem();
                break;
            case SinglePlayerState.ItemUse:
                break;
            case SinglePlayerState.Move:
                //ダッシュアニメーション
                this.animPlayer.CrossFade(AnimationNamePlayer.Attack1, 0.1f);
                // vectorTmp is the candidate position one full step ahead, computed in Vector3d
                // before any collision clipping.
                Vector3d vectorTmp = new Vector3d(this.transform.position) + (new Vector3d(this.transform.forward) * this.speed * num);
                // InStopPosition tests the path from the current position to vectorTmp and fills
                // bounceBean. When it returns true, the move is clipped to bounceBean.Intersection
                // instead of the full step.
                bool isInvasivePosition = this.bounce.InStopPosition(new Vector3d(this.transform.position), vectorTmp, this.bounceBean);
                Vector3 move = isInvasivePosition ? (Vector3)this.bounceBean.Intersection : (Vector3)vectorTmp;
                // The gravity barrier test uses the position before this frame's move, with the
                // enemies' bean list.
                bool isInGravity = this.bounce.IsInGravityBarrier(new Vector3d(this.transform.position), GetEnemyBeanList());
                if (isInGravity)
                {
                    this.ShowGravityEffect();
                }
                // The gravity down force is switched at most once per shot, because
                // isSwitchedDownForceGravity latches it, and never when the shot was fired inside
                // gravity. With an AbilityIds list, any gravity-disable id in it blocks the
                // switch. When that list is null, the single AbilityId is checked in the else-if
                // below.
                if (!isFireInGravity && !isSwitchedDownForceGravity && isInGravity && this.myParameter.AbilityIds != null)
                {
                    var isExistGarvityDisableAbility = false;
                    foreach (int abilityId in this.myParameter.AbilityIds)
                    {
                        if (abilityId == AbilityManager.CONST_ABILITY_GRAVITY_DISABLE)
                        {
                            isExistGarvityDisableAbility = true;
                            break;
                        }
                    }
                    if (!isExistGarvityDisableAbility)
                    {
                        this.SwitchDownForceGravity();
                        isSwitchedDownForceGravity = true;
                    }
                }
                else if (!isFireInGravity && !isSwitchedDownForceGravity && this.myParameter.AbilityId != AbilityManager.CONST_ABILITY_GRAVITY_DISABLE && isInGravity)
                {
                    this.SwitchDownForceGravity();
                    isSwitchedDownForceGravity = true;
                }
                // Item capture is tested along the clipped move, so an item beyond a wall's
                // intersection point is not reached this frame.
                var capturedItemList = this.bounce.GetCapturedItem(new Vector3d(this.transform.position), new Vector3d(move), new Vector3d(this.transform.forward), this.speed, num, ItemManager.GetInstance().GetCurrentItemList());
                // A capture ends the frame with return. The position is not updated, and damage,
                // friendly fire and wall handling wait for the next frame. The item is counted and
                // used the same way as in ItemUseReady.
                if (capturedItemList.Count > 0)
                {
                    bounce.SaveTemporaryCapturedItem(capturedItemList);
                    BattleAudioManager.Play(BattleAudioManager.BattleSE.ItemUse);
                    this.myStatus.ChangeStatus(SinglePlayerState.Move);
                    ItemType capturedItemType = this.bounce.GetTemporaryCapturedItemType();
                    if (!(this.capturedItemDict.ContainsKey(capturedItemType)))
                    {
                        this.capturedItemDict.Add(capturedItemType, 1);
                    }
                    else
                    {
                        this.capturedItemDict[capturedItemType]++;
                    }
                    this.UseItem(bounce.GetTemporaryCapturedItem());
                    this.bounce.ClearTemporaryCapturedItem();
                    return;
                }

                // Pierce deals SendDamage to every enemy in the returned list. HitSpeedDown is
                // called once per frame in this mode even when the list is empty.
                if (myParameter.AdvanceType == AdvanceType.Pierce)
                {
                    var enemyList = this.bounce.GetPierceHitEnemyList(new Vector3d(this.transform.position), new Vector3d(this.transform.forward), speed, num, bounceBean);
                    foreach (var enemy in enemyList)
                    {
                        this.SendDamage(this.speed, this.myParameter.Attack, enemy.ModelName, false);
                    }
                    this.HitSpeedDown();
                }

                // Thrust uses the same hit list but SendThrustDamage, which also takes the forward
                // direction. Both checks are separate ifs, and one AdvanceType value can match
                // only one of them.
                if (myParameter.AdvanceType == AdvanceType.Thrust)
                {
                    var enemyList = this.bounce.GetPierceHitEnemyList(new Vector3d(this.transform.position), new Vector3d(this.transform.forward), speed, num, bounceBean);
                    foreach (var enemy in enemyList)
                    {
                        this.SendThrustDamage(this.speed, this.myParameter.Attack, new Vector3d(this.transform.forward), enemy.ModelName);
                    }
                    this.HitSpeedDown();
                }

                // Friendly fire is tested against the idle players only, along the same forward
                // step.
                var friendFireList = this.bounce.GetFriendFireListMod(new Vector3d(this.transform.position), new Vector3d(this.transform.forward), speed, num, GetIdlePlayerList());
                // The tutorial branch fires only while StepKizuna is false, so it runs once per
                // tutorial quest. It hit-stops into WaitTutorial, stops the down force and
                // returns. Its callback later restarts the down force and puts the piece back into
                // Move.
                if (TutorialManager.GetInstance().IsTutorialQuest() && friendFireList.Count > 0 && !TutorialManager.GetInstance().StepKizuna)
                {
                    // When this step also hit a wall, the clipped position is stored. The next
                    // Move frame then snaps to it and turns through the isCessationAndHitstop
                    // branch below, without recomputing the collision.
                    if (!isCessationAndHitstop && isInvasivePosition)
                    {
                        isCessationAndHitstop = true;
                        cessationAndHitstopPosition = move;
                    }
                    this.FriendFireHitStop(friendFireList, SinglePlayerState.WaitTutorial);

                    TutorialManager.GetInstance().StepKizuna = true;
                    downForceController.StopDownForce();
                    TutorialManager.GetInstance().ShowTutorialStory(991, () => 
                    {
                        downForceController.StartDownForce(downForceSpanFrame);
                        myStatus.ChangeStatus(SinglePlayerState.Move);
                    });
                    return;
                }
                else if(friendFireList.Count > 0)
                {
                    // Outside the tutorial branch, friendly fire is passed to FriendFireMod with
                    // Move as the state to use.
                    FriendFireMod(friendFireList, SinglePlayerState.Move);
                }

                //キズナアイテムにヒット中カットイン射程完了したら後で止める
                if (isCessationAndHitstop)
                {
                    isCessationAndHitstop = false;
                    this.SetPosition(cessationAndHitstopPosition);
                    this.DoTurn();
                }
                //通常壁に当たったので後で止める
                else if (isInvasivePosition)
                {
                    this.SetPosition(this.bounceBean.Intersection);
                    this.DoTurn();
                }
                //ワープポイントキャプチャー
                else if (WarpController.Instance.IsActive)
                {
                    var touchedPoint = WarpController.Instance.GetTouchedPoint(move);
                    var isWork = false;
                    // isWork ends up true when a warp-disable ability is present, checked in the
                    // AbilityIds list when it exists and otherwise in AbilityId. The anti-warp
                    // effect is shown whenever that ability matches, even if no warp point was
                    // touched.
                    if (this.myParameter.AbilityIds != null)
                    {
                        foreach (int cofe in this.myParameter.AbilityIds)
                        {
                            Debug.Log("abilityid:" + cofe);
                            //ワープ無効化アビリティ
                            if (cofe == AbilityManager.CONST_ABILITY_WARP_DISABLE)
                            {
                                ShowAntiWarpEffect();
                                isWork = true;
                                break;
                            }
                        }                        
                    }
                    else if(this.myParameter.AbilityId == AbilityManager.CONST_ABILITY_WARP_DISABLE)
                    {
                        isWork = true;
                        ShowAntiWarpEffect();
                    }

                    if (touchedPoint != null && !isWork)
                    {      
                        var nextPosition = WarpController.Instance.GetNextPosition(touchedPoint.ID);

                        Debug.Log("CurrentWarpPointId = " + touchedPoint.ID + " NextPosision = " + nextPosition.ToString());

                        // The 2D next position maps its x to world x and its y to world z, with
                        // height 0.
                        vectorTmp = new Vector3d(nextPosition.x, 0, nextPosition.y);

                        this.SetPosition(vectorTmp);

                        // After a warp the piece turns just as it does after a wall hit.
                        this.DoTurn();
                    }else
                    {
                        this.SetPosition(move);
                    }
                }
                //そのまま
                else
                {
                    this.SetPosition(move);
                }
                break;
            // Movement after a friendly-fire bounce. Only an Enemy or Stage intersection triggers
            // another turn. Any other target only clips the position and keeps the piece in this
            // state.
            case SinglePlayerState.FriendlyFireMove:
                //ダッシュアニメーション
                this.animPlayer.CrossFade(AnimationNamePlayer.Run, 0.1f);
                vectorTmp = new Vector3d(this.transform.position) + (new Vector3d(this.transform.forward) * this.speed * num);
                bool isInvasivePosition4 = this.bounce.InStopPosition(new Vector3d(this.transform.position), vectorTmp, this.bounceBean);
                if (isInvasivePosition4)
                {
                    if (this.bounceBean.BounceTarget == BounceTarget.Enemy || this.bounceBean.BounceTarget == BounceTarget.Stage)
                    {
                        this.myStatus.ChangeStatus(SinglePlayerState.FriendlyFireTurnReady);
                    }
                    this.SetPosition(this.bounceBean.Intersection);
                }
                else
                {
                    this.SetPosition(vectorTmp);
                }
                break;
            // In FriendlyFire any stop position, whatever its target, leads to
            // FriendlyFireTurnReady.
            case SinglePlayerState.FriendlyFire:
                //ダッシュアニメーション
                this.animPlayer.CrossFade(AnimationNamePlayer.Run, 0.1f);
                vectorTmp = new Vector3d(this.transform.position) + (new Vector3d(this.transform.forward) * this.speed * num);
                bool isInvasivePosition3 = this.bounce.InStopPosition(new Vector3d(this.transform.position), vectorTmp, this.bounceBean);
                if (isInvasivePosition3)
                {
                    this.myStatus.ChangeStatus(SinglePlayerState.FriendlyFireTurnReady);
                    this.SetPosition(this.bounceBean.Intersection);
                }
                else
                {
                    this.SetPosition(vectorTmp);
                }
                break;
            // This is a one-frame turn. LookAt must run before GetReflection, because
            // GetReflection reads the new transform.forward to fill bounceBean for the next leg of
            // the path.
            case SinglePlayerState.FriendlyFireTurnReady:
                this.myStatus.ChangeStatus(SinglePlayerState.FriendlyFireMove);
                transform.LookAt((Vector3)(this.bounceBean.Intersection + this.bounceBean.Refraction));
                this.bounceBean = this.bounce.GetReflection(new Vector3d(this.transform.position), new Vector3d(this.transform.forward), GetEnemyBeanList());
                break;

            // Chooses the down force once at the start of the special move. The gravity version is
            // used only when the shot was fired inside gravity and no gravity-disable ability is
            // found, in the AbilityIds list when present and otherwise in AbilityId.
            case SinglePlayerState.SpecialMoveReady:
                this.myStatus.ChangeStatus(SinglePlayerState.SpecialMove);
                if (this.isFireInGravity)
                {
                    this.ShowGravityEffect();
                    if (this.myParameter.AbilityIds != null)
                    {
                        var isExistGarvityDisableAbility = false;
                        foreach (int abilityId in this.myParameter.AbilityIds)
                        {
                            if (abilityId == AbilityManager.CONST_ABILITY_GRAVITY_DISABLE)
                            {
                                isExistGarvityDisableAbility = true;
                                break;
                            }
                        }
                        if (!isExistGarvityDisableAbility)
                        {
                            this.downForceController.StartGravityDownForce(this.downForceSpanFrame);
                        }
                        else
                        {
                            this.downForceController.StartDownForce(this.downForceSpanFrame);
                        }
                    }
                    else if (this.myParameter.AbilityId != AbilityManager.CONST_ABILITY_GRAVITY_DISABLE)
                    {
                        this.downForceController.StartGravityDownForce(this.downForceSpanFrame);
                    }
                    else
                    {
                        this.downForceController.StartDownForce(this.downForceSpanFrame);
                    }
                }
                else
                {
                    this.downForceController.StartDownForce(this.downForceSpanFrame);
                }
                break;
            // Works like Move with some differences. There is no Thrust branch, no HitSpeedDown
            // and no tutorial branch. Wall hits show an aura and then call DoSpecialTurn for Stage
            // or DoSpecialAttack for Enemy.
            case SinglePlayerState.SpecialMove:
                // isLockSpecialSkill swaps the Special clip for Attack1 while the piece keeps
                // moving.
                if (this.isLockSpecialSkill)
                {
                    this.animPlayer.CrossFade(AnimationNamePlayer.Attack1, 0.1f);
                }else
                {
                    this.animPlayer.CrossFade(AnimationNamePlayer.Special, 0.1f);
                }
                vectorTmp = new Vector3d(this.transform.position) + (new Vector3d(this.transform.forward) * this.speed * num);
                bool isInvasivePosition2 = this.bounce.InStopPosition(new Vector3d(this.transform.position), vectorTmp, this.bounceBean);
                Vector3 move2 = isInvasivePosition2 ? (Vector3)this.bounceBean.Intersection : (Vector3)vectorTmp;
                bool isInGravity2 = this.bounce.IsInGravityBarrier(new Vector3d(this.transform.position), GetEnemyBeanList());
                if (isInGravity2)
                {
                    ShowGravityEffect();
                }
                if (!isFireInGravity && !isSwitchedDownForceGravity && isInGravity2 && this.myParameter.AbilityIds != null)
                {
                    var isExistGarvityDisableAbility = false;
                    Debug.Log("here2");
                    foreach (int abilityId in this.myParameter.AbilityIds)
                    {
                        if (abilityId == AbilityManager.CONST_ABILITY_GRAVITY_DISABLE)
                        {
                            isExistGarvityDisableAbility = true;
                            break;
                        }
                    }
                    if (!isExistGarvityDisableAbility)
                    {
                        this.SwitchDownForceGravity();
                        isSwitchedDownForceGravity = true;
                    }
                }
                else if (!isFireInGravity && !isSwitchedDownForceGravity && this.myParameter.AbilityId != AbilityManager.CONST_ABILITY_GRAVITY_DISABLE && isInGravity2)
                {
                    SwitchDownForceGravity();
                    isSwitchedDownForceGravity = true;
                }
                // A captured item during the special move also returns early and leaves the state
                // at SpecialMove.
                var capturedItemList2 = this.bounce.GetCapturedItem(new Vector3d(this.transform.position), new Vector3d(move2), new Vector3d(this.transform.forward), this.speed, num, ItemManager.GetInstance().GetCurrentItemList());
                if (capturedItemList2.Count > 0)
                {
                    bounce.SaveTemporaryCapturedItem(capturedItemList2);
                    BattleAudioManager.Play(BattleAudioManager.BattleSE.ItemUse);
                    this.myStatus.ChangeStatus(SinglePlayerState.SpecialMove);
                    ItemType capturedItemType2 = this.bounce.GetTemporaryCapturedItemType();
                    if (!(this.capturedItemDict.ContainsKey(capturedItemType2)))
                    {
                        this.capturedItemDict.Add(capturedItemType2, 1);
                    }
                    else
                    {
                        this.capturedItemDict[capturedItemType2]++;
                    }
                    this.UseItem(bounce.GetTemporaryCapturedItem());
                    this.bounce.ClearTemporaryCapturedItem();
                    return;
                }

                if (myParameter.AdvanceType == AdvanceType.Pierce)
                {
                    var enemyList = this.bounce.GetPierceHitEnemyList(new Vector3d(this.transform.position), new Vector3d(this.transform.forward), speed, num, bounceBean);
                    foreach (var enemy in enemyList)
                    {
                        this.SendDamage(this.speed, this.myParameter.Attack, enemy.ModelName, false);
                    }
                }

                var friendFireList2 = this.bounce.GetFriendFireListMod(new Vector3d(this.transform.position), new Vector3d(this.transform.forward), speed, num, GetIdlePlayerList());
                if (friendFireList2.Count > 0)
                {
                    this.FriendFireMod(friendFireList2, SinglePlayerState.SpecialMove);
                }

                //キズナアイテムにヒット中カットイン射程完了したら後で止める
                if (isCessationAndHitstop)
                {
                    isCessationAndHitstop = false;
                    // The aura is placed at bounceBean.Intersection, while the piece itself is set
                    // to the position stored earlier in cessationAndHitstopPosition.
                    this.auraController.ShowAura((Vector3)this.bounceBean.Intersection, this.transform.forward);
                    this.SetPosition(cessationAndHitstopPosition);
                    // For any bounce target other than Stage or Enemy, the position is set but
                    // neither a turn nor an attack happens.
                    if (this.bounceBean.BounceTarget == BounceTarget.Stage)
                    {
                        this.DoSpecialTurn();
                    }
                    else if (this.bounceBean.BounceTarget == BounceTarget.Enemy)
                    {
                        this.DoSpecialAttack();
                    }
                }
                //通常壁に当たったので後で止める
                else if (isInvasivePosition2)
                {
                    this.auraController.ShowAura((Vector3)this.bounceBean.Intersection, this.transform.forward);
                    this.SetPosition(this.bounceBean.Intersection);
                    if (this.bounceBean.BounceTarget == BounceTarget.Stage)
                    {
                        this.DoSpecialTurn();
                    }
                    else if (this.bounceBean.BounceTarget == BounceTarget.Enemy)
                    {
                        this.DoSpecialAttack();
                    }
                }
                //ワープポイントキャプチャー
                else if (WarpController.Instance.IsActive)
                {
                    var touchedPoint = WarpController.Instance.GetTouchedPoint(move2);
                    var isWork = false;

                    if (this.myParameter.AbilityIds != null)
                    {
                        foreach (int cofe in this.myParameter.AbilityIds)
                        {
                            //ワープ無効化アビリティ
                            if (cofe == AbilityManager.CONST_ABILITY_WARP_DISABLE)
                            {
                                isWork = true;
                                ShowAntiWarpEffect();
                                break;
                            }
                        }
                    }
                    else if(this.myParameter.AbilityId == AbilityManager.CONST_ABILITY_WARP_DISABLE)
                    {
                        ShowAntiWarpEffect();
                        isWork = true;
                    }

                    if (touchedPoint != null && !isWork)
                    {
                        var nextPosition = WarpController.Instance.GetNextPosition(touchedPoint.ID);

                        Debug.Log("CurrentWarpPointId = " + touchedPoint.ID + " NextPosision = " + nextPosition.ToString());

                        vectorTmp = new Vector3d(nextPosition.x, 0, nextPosition.y);

                        this.SetPosition(vectorTmp);

                        // DoSpecialTurn runs before the aura is shown, so the aura uses the
                        // forward direction after the turn.
                        this.DoSpecialTurn();
                        this.auraController.ShowAura((Vector3)vectorTmp, this.transform.forward);

                    }else
                    {
                        this.SetPosition(move2);
                        this.auraController.ShowAura(move2, this.transform.forward);
                    }
                }
                else
                {
                    this.SetPosition(move2);
                    this.auraController.ShowAura(move2, this.transform.forward);
                }

                break;

            // Waits for the Special clip to finish. Then isShakeEffect chooses between
            // SpecialAttackLockWait, which idles until changed from outside, and returning to
            // SpecialMove.
            case SinglePlayerState.SpecialAttackLock:
                if (isShakeEffect)
                {
                    if (!this.animPlayer.IsPlaying(AnimationNamePlayer.Special))
                    {
                        this.myStatus.ChangeStatus(SinglePlayerState.SpecialAttackLockWait);
                    }
                }
                else
                {
                    if (!this.animPlayer.IsPlaying(AnimationNamePlayer.Special))
                    {
                        this.myStatus.ChangeStatus(SinglePlayerState.SpecialMove);
                    }
                }
                break;
            case SinglePlayerState.SpecialAttackLockWait:
                this.animPlayer.CrossFade(AnimationNamePlayer.Idle, 0.1f);
                break;

            // Win lets the Win clip play out and then crossfades into WinIdle on every later
            // frame.
            case SinglePlayerState.Win:
                if (!this.animPlayer.IsPlaying(AnimationNamePlayer.Win))
                {
                    this.animPlayer.CrossFade(AnimationNamePlayer.WinIdle, 0.3f);
                }
                break;
            // One frame only: it moves to Lose, which does nothing per frame, and starts LoseIdle.
            case SinglePlayerState.LoseReady:
                this.myStatus.ChangeStatus(SinglePlayerState.Lose);
                this.animPlayer.CrossFade(AnimationNamePlayer.LoseIdle, 0.3f);
                break;
            case SinglePlayerState.Lose:
                break;
            case SinglePlayerState.Menchi:
                this.animPlayer.CrossFade(AnimationNamePlayer.Menchi, 0.1f);
                break;

            // Changing to HitBack first ensures the ReversalHitBack coroutine starts once, not on
            // every frame.
            case SinglePlayerState.HitBackReady:
                this.myStatus.ChangeStatus(SinglePlayerState.HitBack);
                this.animPlayer.CrossFade(AnimationNamePlayer.Dead, 0.3f);
                this.StartCoroutine(this.ReversalHitBack());
                break;
            // While the Dead clip plays, the piece backs off along forward with y set to zero, at
            // 3 units per step unit. For example, a step of 0.02 moves it back 0.06 units per
            // frame.
            case SinglePlayerState.HitBack:
                if (this.animPlayer.IsPlaying(AnimationNamePlayer.Dead))
                {
                    Vector3 retreat = new Vector3(this.transform.forward.x, 0, this.transform.forward.z);
                    transform.localPosition -= retreat * 3.0f * (float)num;
                }
                break;
            // When the Reversal clip ends, the piece waits for its turn and tells Container.Turn
            // to handle the turn through DoTurnFromReversal.
            case SinglePlayerState.Reversal:
                if (!this.animPlayer.IsPlaying(AnimationNamePlayer.Reversal))
                {
                    this.myStatus.ChangeStatus(SinglePlayerState.WaitTurn);
                    Container.Turn.SendMessage("DoTurnFromReversal");
                }
                break;

            // These states do nothing per frame. The piece stays in them until some other code
            // changes myStatus.
            case SinglePlayerState.WaitFrame:
                break;

            case SinglePlayerState.WaitTutorial:
                break;

            case SinglePlayerState.BondsAction:
                break;
        }
    }

    /// <summary>
    /// ダメージ失敗の時の戻る処理コルーチン
    /// </summary>
    IEnumerator ReversalHitBack()
    {
        // The coroutine takes 2.5 seconds in total. The damage from DamageManager is applied 2
        // seconds after it starts, and the HP check runs 0.5 seconds after that.
        yield return new WaitForSeconds(2);
        this.TankaFailedDamage(DamageManager.GetInstance().CalcTankaFailedDamage());
        yield return new WaitForSeconds(0.5f);
        this.CheckFailedDamageAnnihilation();
    }

    /// <summary>
    /// Asks HpManager to run DecisionHp before reading IsDead, so the check sees the damage just
    /// applied. Death reports annihilation with the FailedTanka cause. Otherwise the piece plays
    /// Reversal, which Update later turns into WaitTurn.
    /// </summary>
    private void CheckFailedDamageAnnihilation()
    {
        HpManager.GetInstance().SendMessage("DecisionHp");
        if (HpManager.GetInstance().IsDead())
        {
            Container.Turn.SendMessage("Annihilation", ContinueManager.AnnihilationCause.FailedTanka);
        }
        else
        {
            this.animPlayer.CrossFade(AnimationNamePlayer.Reversal, 0.3f);
            this.myStatus.ChangeStatus(SinglePlayerState.Reversal);
        }
    }

    /// <summary>
    /// Makes the same Reversal transition as the surviving branch of CheckFailedDamageAnnihilation,
    /// without any HP check.
    /// </summary>
    private void ReviveFromFailedTanka()
    {
        this.animPlayer.CrossFade(AnimationNamePlayer.Reversal, 0.3f);
        this.myStatus.ChangeStatus(SinglePlayerState.Reversal);
    }
    /// <summary>
    /// 必殺技カットイン発動
    /// </summary>
    private void FireSpecial()
    {
        // ReadySpecialAttack is cleared after FireSpecialProc. Fire sets this flag when it hands
        // the shot over to the special attack.
        FireSpecialProc();
        RunningManager.GetInstance().ReadySpecialAttack = false;
    }
    private void Stop()
    {
        // The turn ends only when the status allows stopping and speed is at most 1. For example,
        // 0.8 stops the piece and 1.2 does not.
        if (this.myStatus.IsEnabledStop() && this.speed <= 1)
        {
            StopProc();

            // StopProc runs for any stopped piece, but turn switching runs only when it is this
            // piece's turn. The aura is hidden only if a special was fired.
            if (TurnManager.GetInstance().IsMyTurn(this.gameObject.name))
            {
                this.FinishTurn();
                if (isFiredSpecial)
                {
                    auraController.HideAuraMod();
                }
            }
        }
    }

    private void FinishTurn()
    {

        logger.Log("自身のターンのためターン切り替え処理実施");
        
        // The active circle is hidden and the state set to WaitTurn before Container.Turn is told
        // the turn is spent, so the turn handler sees this piece already waiting.
        HideActiveCircle();

        this.myStatus.ChangeStatus(SinglePlayerState.WaitTurn);

        Container.Turn.SendMessage("SpendPlayerTurn");
    }

    private void Fire()
    {
        // A shot can start only from Pull during this piece's own turn. Any other call does
        // nothing.
        if (myStatus.GetCurrentStatus() != SinglePlayerState.Pull || !TurnManager.GetInstance().IsMyTurn(this.gameObject.name))
        {
            return;
        }
        // When the special attack is available, the pull is cancelled instead of fired. The
        // Tensile sound stops, the piece idles, ReadySpecialAttack is set and the tanka display
        // starts, which leaves the firing to FireSpecial.
        if(Container.MenchiController.isEnableKoukouSpecialAttack())
        {
            BattleAudioManager.Stop(BattleAudioManager.BattleSE.Tensile);
            this.animPlayer.Play(AnimationNamePlayer.Idle);
            this.myStatus.ChangeStatus(SinglePlayerState.Idle);
            RunningManager.GetInstance().ReadySpecialAttack = true;
            Container.MenchiController.SendMessage("StartShowTanka");
        }else
        {
            // For a normal shot, RangeOut runs before FireProc.
            this.RangeOut();
            this.FireProc();
        }
    }
}
