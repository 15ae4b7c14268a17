/*
 * Runs one player character in a multiplayer battle as a per-frame state machine. Each Update
 * reads the speed from the down-force controller, lets Stop end the turn once speed drops to 1 or
 * less, then switches on the status held in myStatus. Movement states advance the character along
 * its forward vector, stop it at bounce intersections, apply gravity-barrier, item, pierce,
 * thrust, friendly-fire and warp rules, and hand bounces to DoTurn or the special variants. A
 * countdown coroutine enforces the turn time limit: on expiry it sends a TimeOver touch record
 * over Bluetooth and forces the turn to end through TimeOutSkip and FinishTurn. Fire and FireMod
 * either start the StartShowTanka sequence or disable touch and launch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// マルチ用プレイヤー制御クラス
/// </summary>
public class MultiPlayerController : PlayerControllerBase
{
    /// <summary>
    /// Seconds elapsed in the current CountDown run. It is reset to 0 when the coroutine starts and
    /// incremented after each one-second wait.
    /// </summary>
    private int timeCount = 0;
    /// <summary>
    /// Holds the enumerator most recently started by StartCountDown or StartCountDownForSkip, so
    /// that StopCountDown can stop that same coroutine.
    /// </summary>
    private IEnumerator countDownRoutine;
    /// <summary>
    /// Number of seconds CountDown shows before timing out. Both start methods overwrite it before
    /// each run: 15 for a normal countdown, 3 for a skip.
    /// </summary>
    private int timeLimit = 15;

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Start()
    {
        //ステータスを新規作成
        myStatus = new MultiPlayerStatus();

        //変数及びリスト初期化
        InitVarbs();

        //ダメージ用変数初期化
        InitDamageEffect();

        //説明アニメ用変数初期化
        this.SetWordAnimation();

        //デフォルトは走り状態
        animPlayer.Play( AnimationNamePlayer.Run );
    }

    /// <summary>
    /// 毎更新処理
    /// </summary>
    void Update()
    {
        //ダウンフォースの変更を適応
        speed = downForceController.GetSpeed();

        //停止処理
        Stop();

        // Movement steps are scaled by GameConst.Delta rather than Unity's frame time. Only the
        // HitBack slide uses Time.deltaTime.
        double deltaTime = GameConst.Delta;
        // The status is read once per frame. A ChangeStatus inside a case therefore only picks a
        // different branch on the next Update.
        int status = myStatus.GetCurrentStatus();

        // ステータス処理
        switch( status )
        {
            // Begin is a one-frame state. It moves straight to StartRun, which does nothing, so
            // this crossfade is issued only once.
            case MultiPlayerState.Begin:
                //走り状態にする
                myStatus.ChangeStatus( MultiPlayerState.StartRun );
                // Crossfades over 0.1 s, quicker than the 0.3 s used by most other states.
                animPlayer.CrossFade( AnimationNamePlayer.Run, 0.1f );
                break;

            // Nothing is done here, so the character stays in StartRun until some other code
            // changes its status.
            case MultiPlayerState.StartRun:
                //生成時は特に何もしない
                break;

            // The Run crossfade is requested on every frame spent in Run.
            case MultiPlayerState.Run:
                //映像変更
                animPlayer.CrossFade( AnimationNamePlayer.Run, 0.1f );
                break;

            // The active circle is hidden on every frame spent waiting, not just on entry.
            case MultiPlayerState.WaitTurn:
                animPlayer.CrossFade( AnimationNamePlayer.Idle, 0.3f );
                this.HideActiveCircle();
                break;

            // Damage holds until the damage animation has finished playing, then hands over to
            // WaitTurn.
            case MultiPlayerState.Damage:
                if( !animPlayer.IsPlaying( AnimationNamePlayer.Damage ) )
                {
                    myStatus.ChangeStatus( MultiPlayerState.WaitTurn );
                }
                break;

            // Idle only keeps the idle animation; a transition out of it comes from outside this
            // switch.
            case MultiPlayerState.Idle:
                animPlayer.CrossFade( AnimationNamePlayer.Idle, 0.3f );
                break;

            // Pull is the only status in which Fire and FireMod will launch the character.
            case MultiPlayerState.Pull:
                animPlayer.CrossFade( AnimationNamePlayer.Pull, 0.3f );
                break;

            //スキル溜め回収の開始
            case MultiPlayerState.FriendlyFireReady:
                // One-frame transition into FriendlyFire. The down force starts now with
                // downForceSpanFrame, so later GetSpeed calls return the decaying speed.
                myStatus.ChangeStatus( MultiPlayerState.FriendlyFire );

                //タッチ中はダウンフォースはかからない
                downForceController.StartDownForce( downForceSpanFrame );
                break;

            //アイテム使用処理
            case MultiPlayerState.ItemUseReady:
                // ItemUseReady runs once because it immediately switches to ItemUse, which does
                // nothing. It plays the sound, records and uses the item, then waits
                // itemUseWaitFrame frames before resuming.
                BattleAudioManager.Play( BattleAudioManager.BattleSE.ItemUse );
                myStatus.ChangeStatus( MultiPlayerState.ItemUse );

                //取得アイテム辞書に格納
                ItemType itemType = bounce.GetTemporaryCapturedItemType();
                // Counts captured items per type. The first capture adds the key with 1; a second
                // capture of the same type raises it to 2.
                if( !capturedItemDict.ContainsKey( itemType ) )
                {
                    capturedItemDict.Add( itemType, 1 );
                }else
                {
                    capturedItemDict[itemType]++;
                }

                //アイテムを使用
                this.UseItem( bounce.GetTemporaryCapturedItem() );

                //ウェイト
                StartWaitFrame( itemUseWaitFrame, () =>
                {
                    // After the wait, the status is restored to tempItemUseState. The temporary
                    // item is cleared only then, so it stays readable while the wait runs.
                    myStatus.ChangeStatus( tempItemUseState );

                    bounce.ClearTemporaryCapturedItem();
                } );
                break;

            // Intentionally idle while the StartWaitFrame callback is pending.
            case MultiPlayerState.ItemUse:
                //何もしない
                break;

            // Move is the normal attack flight. The order of checks is: item capture (which
            // returns early), pierce or thrust damage, friendly fire, and finally the position
            // update with bounce or warp.
            case MultiPlayerState.Move:
                animPlayer.CrossFade( AnimationNamePlayer.Attack1, 0.3f );

                //自身の跳ね返りの移動する位置を計算
                Vector3d nextPosition = new Vector3d( base.transform.position ) + ( new Vector3d( base.transform.forward ) * speed * (double)deltaTime );
                //着弾位置を計算
                bool isIntersection = bounce.InStopPosition( new Vector3d( base.transform.position ), nextPosition, bounceBean );

                // The step is clamped to the intersection when InStopPosition reports a hit. For
                // example, speed 30 with a delta of 0.02 gives a 0.6-unit step, cut short at any
                // wall or enemy closer than that. The item sweep and warp check then use this
                // clamped point.
                Vector3 confirmNextPosision = isIntersection ? (Vector3)bounceBean.Intersection : (Vector3)nextPosition;

                //引力バリア範囲内に入っている場合
                bool isGravity = bounce.IsInGravityBarrier( new Vector3d( base.transform.position ), GetEnemyBeanList() );
                // The gravity effect is shown whenever the character is inside a barrier, whether
                // or not its abilities cancel the pull.
                if( isGravity )
                {
                    //引力バリア中のエフェクト表示
                    ShowGravityEffect();
                }

                // The redirect happens at most once per launch, because isSwitchedDownForceGravity
                // stays true until TimeOutSkip clears it. Nothing happens if isFireInGravity is
                // set. When an AbilityIds list exists, it is scanned for INVALID_GRAVITY_BARRIER;
                // the else branch below checks the single AbilityId only when the list is null.
                if( !isFireInGravity && !isSwitchedDownForceGravity && isGravity && myParameter.AbilityIds != null )
                {
                    bool isInvalidGravityBarrier = false;

                    //引力無効化アビリティ
                    foreach( int id in myParameter.AbilityIds )
                    {
                        if( id == (int)AbilityId.INVALID_GRAVITY_BARRIER )
                        {
                            isInvalidGravityBarrier = true;
                            break;
                        }
                    }
                    //引力無効化アビリティを所持している場合は引力バリアの恩恵を受けない
                    if( !isInvalidGravityBarrier )
                    {
                        //引力バリア範囲内に入った場合はランダムな方向へ飛ばす
                        SwitchDownForceGravity();
                        // The flag is set right after the switch so later frames inside the same
                        // barrier do not redirect again.
                        isSwitchedDownForceGravity = true;
                    }

                }else if( !isFireInGravity && !isSwitchedDownForceGravity && myParameter.AbilityId != (int)AbilityId.INVALID_GRAVITY_BARRIER && isGravity )
                {
                    //引力バリア範囲内に入った場合はランダムな方向へ飛ばす
                    SwitchDownForceGravity();
                    // Same once-per-launch guard as in the list branch, applied to the single
                    // AbilityId.
                    isSwitchedDownForceGravity = true;
                }


                //現在のキャラクターの位置からキャラクターが向いてる方向にどんどん伸ばしながら光を飛ばす
                Dictionary<string, GameObject> itemDict = bounce.GetCapturedItem( new Vector3d( base.transform.position ), new Vector3d( confirmNextPosision ), new Vector3d( base.transform.forward ), speed, deltaTime, ItemManager.GetInstance().GetCurrentItemList() );
                // When the sweep catches an item, it is saved, counted, used and cleared in the
                // same frame. The return then skips this frame's damage, friendly-fire and
                // position steps, so the character does not advance on a pickup frame.
                if( itemDict.Count > 0 )
                {
                    bounce.SaveTemporaryCapturedItem( itemDict );
                    BattleAudioManager.Play( BattleAudioManager.BattleSE.ItemUse );
                    // Re-setting Move keeps the flight going after the pickup, unlike
                    // ItemUseReady, which pauses.
                    myStatus.ChangeStatus( MultiPlayerState.Move );

                    //取得アイテム辞書に格納
                    itemType = bounce.GetTemporaryCapturedItemType();
                    if( !capturedItemDict.ContainsKey( itemType ) )
                    {
                        capturedItemDict.Add( itemType, 1 );
                    }else
                    {
                        capturedItemDict[itemType]++;
                    }

                    //アイテムを使用
                    this.UseItem( bounce.GetTemporaryCapturedItem() );
                    bounce.ClearTemporaryCapturedItem();
                    return;
                }

                //貫通属性持ちは貫通判定を常時やる
                if( myParameter.AdvanceType == AdvanceType.Pierce )
                {
                    //貫通判定処理をここに呼ぶ
                    List<EnemyBean> pierceEnemyBeanList = bounce.GetPierceHitEnemyList( new Vector3d( base.transform.position ), new Vector3d( base.transform.forward ), speed, deltaTime, bounceBean );

                    foreach( EnemyBean enemyBean in pierceEnemyBeanList )
                    {
                        //敵のHPを減らす
                        SendDamage( speed, myParameter.Attack, enemyBean.ModelName );
                    }
                }

                //突き属性持ちも貫通判定を常時やる
                if( myParameter.AdvanceType == AdvanceType.Thrust )
                {
                    // Thrust uses the same hit list as Pierce but calls SendThrustDamage with the
                    // forward direction, so the hit enemies are also pushed.
                    List<EnemyBean> thrustEnemyBeanList = bounce.GetPierceHitEnemyList( new Vector3d( base.transform.position ), new Vector3d( base.transform.forward ), speed, deltaTime, bounceBean );

                    foreach( EnemyBean enemyBean in thrustEnemyBeanList )
                    {
                        //敵のHPを減らして押し出す
                        SendThrustDamage( speed, myParameter.Attack, new Vector3d( base.transform.forward ), enemyBean.ModelName );
                    }
                }

                //誤射判定のみ判定行う
                Dictionary<string, PlayerBounceController.FriendFireBean> friendFireDict = bounce.GetFriendFireListMod( new Vector3d( base.transform.position ), new Vector3d( base.transform.forward ), speed, deltaTime, GetIdlePlayerList() );

                //誤射判定リストに存在する場合は誤射したことにする
                if( friendFireDict.Count > 0 )
                {
                    //跳ね返しモード処理
                    FriendFireMod( friendFireDict, MultiPlayerState.Move );
                }

                //減速探索処理
                if( isCessationAndHitstop )
                {
                    // The flag is cleared before SetPosition and DoTurn, so the stored hitstop
                    // position is consumed only once. A hitstop takes priority over a normal
                    // intersection, then warp, then the plain move.
                    isCessationAndHitstop = false;

                    //最後の座標を代入
                    SetPosition( cessationAndHitstopPosition );

                    //跳ね返り処理
                    DoTurn();

                }else if( isIntersection )
                {
                    //B2は着弾点を代入
                    SetPosition( bounceBean.Intersection );

                    //跳ね返り処理
                    DoTurn();

                }else if( WarpController.Instance.IsActive )
                {
                    //ワープポイントに接触しているか確認
                    WarpPoint touchedPoint = WarpController.Instance.GetTouchedPoint( confirmNextPosision );

                    //ワープから脱出アビリティ
                    bool isAntiWarp = false;
                    // When the AbilityIds list exists, only the list is checked; the single
                    // AbilityId is used only when the list is null. The anti-warp effect shows
                    // whenever the ability is held while warp is active, even if no point is
                    // touched.
                    if( myParameter.AbilityIds != null )
                    {
                        foreach( int id in myParameter.AbilityIds )
                        {
                            if( id == (int)AbilityId.ANTI_WARP )
                            {
                                isAntiWarp = true;

                                //ワープから脱出
                                ShowAntiWarpEffect();
                                break;
                            }
                        }
                    }else
                    {
                        if( myParameter.AbilityId == (int)AbilityId.ANTI_WARP )
                        {
                            isAntiWarp = true;

                            //ワープから脱出
                            ShowAntiWarpEffect();
                        }
                    }

                    // The warp is taken only when a point was touched and no anti-warp ability
                    // applies. Otherwise the character moves to the clamped position as usual.
                    if( touchedPoint != null && !isAntiWarp )
                    {
                        //通過した場合はワープさせる
                        Vector2 nextPosition2 = WarpController.Instance.GetNextPosition( touchedPoint.ID );
                        // Logs the warp source id and its 2D destination.
                        Debug.Log( "CurrentWarpPointId = " + touchedPoint.ID + " NextPosision = " + nextPosition2.ToString() );

                        //next
                        nextPosition = new Vector3d( nextPosition2.x, 0, nextPosition2.y );

                        //最後の座標を代入
                        SetPosition( nextPosition );

                        //跳ね返り処理
                        DoTurn();
                    }else
                    {
                        //最後の座標を代入
                        SetPosition( confirmNextPosision );
                    }

                }else
                {
                    //最後の座標を代入
                    SetPosition( confirmNextPosision );
                }

                // Both the warp and the non-warp paths end the frame here.
                break;
                
            // FriendlyFireMove moves like Move but skips items, damage and warp. A hit on an Enemy
            // or Stage target queues FriendlyFireTurnReady. Any other target only snaps the
            // character to the intersection and stays in this state, so the next frame continues
            // from there.
            case MultiPlayerState.FriendlyFireMove:
                //映像変更
                animPlayer.CrossFade( AnimationNamePlayer.Run, 0.3f );

                //自身の跳ね返りの移動する位置を計算
                nextPosition = new Vector3d( base.transform.position ) + ( new Vector3d( base.transform.forward ) * speed * (double)deltaTime );

                //着弾位置を計算
                isIntersection = bounce.InStopPosition( new Vector3d( base.transform.position ), nextPosition, bounceBean );

                //着弾地点があった場合
                if( isIntersection )
                {
                    // Only Enemy and Stage bounces cause a turn here.
                    if( bounceBean.BounceTarget == BounceTarget.Enemy || bounceBean.BounceTarget == BounceTarget.Stage )
                    {
                        myStatus.ChangeStatus( MultiPlayerState.FriendlyFireTurnReady );
                    }

                    //最後の座標を代入
                    SetPosition( bounceBean.Intersection );
                    // The break skips the normal SetPosition, so the character lands exactly on
                    // the intersection.
                    break;
                }

                //最後の座標を代入
                SetPosition( nextPosition );

                // With no intersection, the full unclamped step is applied.
                break;
                
            // FriendlyFire queues a turn on any intersection, whatever the bounce target.
            case MultiPlayerState.FriendlyFire:
                //映像変更
                animPlayer.CrossFade( AnimationNamePlayer.Run, 0.3f );

                //自身の跳ね返りの移動する位置を計算
                nextPosition = new Vector3d( base.transform.position ) + ( new Vector3d( base.transform.forward ) * speed * (double)deltaTime );

                //着弾位置を計算
                isIntersection = bounce.InStopPosition( new Vector3d( base.transform.position ), nextPosition, bounceBean );

                //着弾地点があった場合
                if( isIntersection )
                {
                    // The turn is processed on the next frame by FriendlyFireTurnReady.
                    myStatus.ChangeStatus( MultiPlayerState.FriendlyFireTurnReady );

                    //最後の座標を代入
                    SetPosition( bounceBean.Intersection );
                    // The character is snapped to the hit point before the turn is processed.
                    break;
                }

                //最後の座標を代入
                SetPosition( nextPosition );

                // With no hit, the full step is taken.
                break;
                
            // The character first faces Intersection plus Refraction, then the next reflection is
            // computed from the new forward vector. Swapping these two steps would compute the
            // reflection along the old heading.
            case MultiPlayerState.FriendlyFireTurnReady:
                //状態変更
                myStatus.ChangeStatus( MultiPlayerState.FriendlyFireMove );

                //跳ね返り処理
                transform.LookAt( (Vector3)( bounceBean.Intersection + bounceBean.Refraction ) );

                //反射ビームに当たった場合の跳ね返り先座標を計算
                bounceBean = bounce.GetReflection( new Vector3d( base.transform.position ), new Vector3d( base.transform.forward ), GetEnemyBeanList() );
                // The new bounceBean is used by the FriendlyFireMove step on the next frame.
                break;
                
            // Turn lasts a single frame and resumes Move.
            case MultiPlayerState.Turn:
                myStatus.ChangeStatus( MultiPlayerState.Move );
                break;
                
            // Attack lasts a single frame and hands over to FriendlyFireMove.
            case MultiPlayerState.Attack:
                myStatus.ChangeStatus( MultiPlayerState.FriendlyFireMove );
                break;
                
            // SpecialMove mirrors Move, with three differences: it plays the aura, it has no
            // thrust handling, and it routes bounces to DoSpecialTurn or DoSpecialAttack. The clip
            // is Attack1 when isLockSpecialSkill is set, otherwise Special.
            case MultiPlayerState.SpecialMove:
                if( this.isLockSpecialSkill )
                {
                    animPlayer.CrossFade( AnimationNamePlayer.Attack1, 0.3f );
                }else
                {
                    animPlayer.CrossFade( AnimationNamePlayer.Special, 0.3f );
                }

                //自身の跳ね返りの移動する位置を計算
                Vector3d nextSpecialPosition = new Vector3d( base.transform.position ) + ( new Vector3d( base.transform.forward ) * speed * (double)deltaTime );

                //着弾位置を計算
                Vector3 confirmNextSpecialPosition;
                // Same clamp as in Move: the intersection replaces the full step whenever a hit is
                // reported.
                bool isIntersectionS = bounce.InStopPosition( new Vector3d( base.transform.position ), nextSpecialPosition, bounceBean );

                confirmNextSpecialPosition = isIntersectionS ? (Vector3)bounceBean.Intersection : (Vector3)nextSpecialPosition;

                //引力バリア範囲内に入っている場合
                bool isGravityS = bounce.IsInGravityBarrier( new Vector3d( base.transform.position ), GetEnemyBeanList() );
                // The barrier effect is shown whenever the character is inside, regardless of
                // abilities.
                if( isGravityS )
                {
                    //引力バリア中のエフェクト表示
                    ShowGravityEffect();
                }

                // Same once-per-launch gravity redirect and ability check as in Move.
                if( !isFireInGravity && !isSwitchedDownForceGravity && isGravityS && myParameter.AbilityIds != null )
                {
                    bool isInvalidGravityBarrier = false;

                    //引力無効化アビリティ
                    foreach( int id in myParameter.AbilityIds )
                    {
                        if( id == (int)AbilityId.INVALID_GRAVITY_BARRIER )
                        {
                            isInvalidGravityBarrier = true;
                            break;
                        }
                    }
                    //引力無効化アビリティを所持している場合は引力バリアの恩恵を受けない
                    if( !isInvalidGravityBarrier )
                    {
                        //引力バリア範囲内に入った場合はランダムな方向へ飛ばす
                        SwitchDownForceGravity();
                        isSwitchedDownForceGravity = true;
                    }

                }else if( !isFireInGravity && !isSwitchedDownForceGravity && myParameter.AbilityId != (int)AbilityId.INVALID_GRAVITY_BARRIER && isGravityS )
                {
                    //引力バリア範囲内に入った場合はランダムな方向へ飛ばす
                    SwitchDownForceGravity();
                    isSwitchedDownForceGravity = true;
                }


                //現在のキャラクターの位置からキャラクターが向いてる方向にどんどん伸ばしながら光を飛ばす
                Dictionary<string, GameObject> itemDictS = bounce.GetCapturedItem( new Vector3d( base.transform.position ), new Vector3d( confirmNextSpecialPosition ), new Vector3d( base.transform.forward ), speed, deltaTime, ItemManager.GetInstance().GetCurrentItemList() );
                // An item pickup re-sets SpecialMove and returns, so the aura and the position are
                // not updated on that frame.
                if( itemDictS.Count > 0 )
                {
                    bounce.SaveTemporaryCapturedItem( itemDictS );
                    BattleAudioManager.Play( BattleAudioManager.BattleSE.ItemUse );
                    // Re-setting SpecialMove keeps the special flight going after the pickup.
                    myStatus.ChangeStatus( MultiPlayerState.SpecialMove );

                    //取得アイテム辞書に格納
                    itemType = bounce.GetTemporaryCapturedItemType();
                    // Same per-type count as in ItemUseReady.
                    if( !capturedItemDict.ContainsKey( itemType ) )
                    {
                        capturedItemDict.Add( itemType, 1 );
                    }else
                    {
                        capturedItemDict[itemType]++;
                    }

                    //アイテムを使用
                    this.UseItem( bounce.GetTemporaryCapturedItem() );
                    bounce.ClearTemporaryCapturedItem();
                    // The return skips the rest of this frame's SpecialMove handling.
                    return;
                }

                //貫通属性持ちは貫通判定を常時やる
                if( myParameter.AdvanceType == AdvanceType.Pierce )
                {
                    //貫通判定処理をここに呼ぶ
                    List<EnemyBean> pierceEnemyBeanList = bounce.GetPierceHitEnemyList( new Vector3d( base.transform.position ), new Vector3d( base.transform.forward ), speed, deltaTime, bounceBean );

                    // Pierce damage applies during a special flight too. Thrust has no counterpart
                    // in this state.
                    foreach( EnemyBean enemyBean in pierceEnemyBeanList )
                    {
                        //敵のHPを減らす
                        SendDamage( speed, myParameter.Attack, enemyBean.ModelName );
                    }
                }

                //誤射判定のみ判定行う
                friendFireDict = bounce.GetFriendFireListMod( new Vector3d( base.transform.position ), new Vector3d( base.transform.forward ), speed, deltaTime, GetIdlePlayerList() );

                //誤射判定リストに存在する場合は誤射したことにする
                if( friendFireDict.Count > 0 )
                {
                    //跳ね返しモード処理
                    FriendFireMod( friendFireDict, MultiPlayerState.SpecialMove );
                }


                //減速探索処理
                if( isCessationAndHitstop )
                {
                    // The flag is cleared before use. Note that the aura is placed at
                    // bounceBean.Intersection, while the character moves to
                    // cessationAndHitstopPosition. Only Stage and Enemy targets trigger a
                    // follow-up; any other target gets neither call.
                    isCessationAndHitstop = false;

                    //オーラを再生
                    auraController.ShowAura( (Vector3)bounceBean.Intersection, base.transform.forward );

                    //最後の座標を代入
                    SetPosition( cessationAndHitstopPosition );

                    //跳ね返り処理
                    if( bounceBean.BounceTarget == BounceTarget.Stage )
                    {
                        //特殊跳ね返り判定
                        DoSpecialTurn();

                    }else if( bounceBean.BounceTarget == BounceTarget.Enemy )
                    {
                        //特殊攻撃
                        DoSpecialAttack();
                    }


                }else if( isIntersectionS )
                {
                    //オーラを再生
                    auraController.ShowAura( (Vector3)bounceBean.Intersection, base.transform.forward );

                    //最後の座標を代入
                    SetPosition( bounceBean.Intersection );

                    //跳ね返り処理
                    if( bounceBean.BounceTarget == BounceTarget.Stage )
                    {
                        //特殊跳ね返り判定
                        DoSpecialTurn();

                    }else if( bounceBean.BounceTarget == BounceTarget.Enemy )
                    {
                        //特殊攻撃
                        DoSpecialAttack();
                    }

                }else if( WarpController.Instance.IsActive )
                {
                    //ワープポイントに接触しているか確認
                    WarpPoint touchedPoint = WarpController.Instance.GetTouchedPoint( confirmNextSpecialPosition );

                    //ワープから脱出アビリティ
                    bool isAntiWarp = false;
                    // The list takes precedence over the single AbilityId, as in Move.
                    if( myParameter.AbilityIds != null )
                    {
                        foreach( int id in myParameter.AbilityIds )
                        {
                            if( id == (int)AbilityId.ANTI_WARP )
                            {
                                isAntiWarp = true;

                                //ワープから脱出
                                ShowAntiWarpEffect();
                                break;
                            }
                        }
                    }else
                    {
                        if( myParameter.AbilityId == (int)AbilityId.ANTI_WARP )
                        {
                            isAntiWarp = true;

                            //ワープから脱出
                            ShowAntiWarpEffect();
                        }
                    }

                    // After a warp, DoSpecialTurn is always called, whatever the target, and the
                    // aura is placed at the destination after the move.
                    if( touchedPoint != null && !isAntiWarp )
                    {
                        //通過した場合はワープさせる
                        Vector2 nextPosition2 = WarpController.Instance.GetNextPosition( touchedPoint.ID );
                        Debug.Log( "CurrentWarpPointId = " + touchedPoint.ID + " NextPosision = " + nextPosition2.ToString() );

                        //next
                        nextSpecialPosition = new Vector3d( nextPosition2.x, 0, nextPosition2.y );

                        //最後の座標を代入
                        SetPosition( nextSpecialPosition );

                        //特殊跳ね返り判定
                        DoSpecialTurn();

                        //オーラを再生
                        auraController.ShowAura( (Vector3)nextSpecialPosition, base.transform.forward );

                    }else
                    {
                        //最後の座標を代入
                        SetPosition( confirmNextSpecialPosition );

                        //オーラを再生
                        auraController.ShowAura( confirmNextSpecialPosition, base.transform.forward );
                    }

                }else
                {
                    //最後の座標を代入
                    SetPosition( confirmNextSpecialPosition );

                    //オーラを再生
                    auraController.ShowAura( confirmNextSpecialPosition, base.transform.forward );
                }

                // Every path except the item return shows the aura at the character's final
                // position for this frame.
                break;

            //必殺追加移動状態
            case MultiPlayerState.SpecialAttackLock:

                //シェイク中
                if( this.isShakeEffect )
                {
                    //シェイク終了している場合
                    if( !animPlayer.IsPlaying( AnimationNamePlayer.Special ) )
                    {
                        // With the shake effect active, the character goes to
                        // SpecialAttackLockWait once the Special clip ends, and stays there until
                        // changed externally.
                        myStatus.ChangeStatus( MultiPlayerState.SpecialAttackLockWait );
                    }
                }else
                {
                    //通常攻撃終了している場合
                    if( !animPlayer.IsPlaying( AnimationNamePlayer.Special ) )
                    {
                        // Without the shake effect, the special flight resumes once the Special
                        // clip ends.
                        myStatus.ChangeStatus( MultiPlayerState.SpecialMove );
                    }
                }

                break;

            //必殺追加移動待機状態
            case MultiPlayerState.SpecialAttackLockWait:

                // SpecialAttackLockWait only holds the idle pose; its exit comes from outside this
                // switch.
                animPlayer.CrossFade( AnimationNamePlayer.Idle, 0.3f );
                break;
                
            // After the Win clip ends, WinIdle is crossfaded on every later frame.
            case MultiPlayerState.Win:
                //勝利アニメ
                if( !animPlayer.IsPlaying( AnimationNamePlayer.Win ) )
                {
                    animPlayer.CrossFade( AnimationNamePlayer.WinIdle, 0.3f );
                }
                break;

            // LoseReady is one-shot: it switches to Lose, which does nothing, so the LoseIdle
            // crossfade is requested once.
            case MultiPlayerState.LoseReady:
                //次の状態で敗北アニメ再生
                myStatus.ChangeStatus( MultiPlayerState.Lose );

                //敗北アニメ
                animPlayer.CrossFade( AnimationNamePlayer.LoseIdle, 0.3f );
                break;

            case MultiPlayerState.Lose:
                //何もしない
                break;
                
            // Menchi keeps requesting the Menchi clip every frame with a 0.1 s fade.
            case MultiPlayerState.Menchi:
                animPlayer.CrossFade( AnimationNamePlayer.Menchi, 0.1f );
                break;
                
            // The status is changed to HitBack before the coroutine starts, so the next frame does
            // not start ReversalHitBack a second time. That coroutine waits 2 s, applies
            // TankaFailedDamage, waits 0.5 s more, confirms HP, and then switches to Reversal.
            case MultiPlayerState.HitBackReady:
                //ここで待機
                myStatus.ChangeStatus( MultiPlayerState.HitBack );
                animPlayer.CrossFade( AnimationNamePlayer.Dead, 0.3f );
                // StartCoroutine runs ReversalHitBack alongside the Update loop.
                StartCoroutine( ReversalHitBack() );

                break;

            // The character slides backward only while the Dead clip is playing.
            case MultiPlayerState.HitBack:
                //倒れている間は後ろへ下がる
                if( this.animPlayer.IsPlaying( AnimationNamePlayer.Dead ) )
                {
                    // The y component is dropped so the slide stays horizontal. The rate is 3
                    // units per second of Time.deltaTime, for example 3 units over one second of
                    // the clip.
                    Vector3 lossPositionSpeed = new Vector3( this.transform.forward.x, 0, this.transform.forward.z );
                    this.transform.localPosition = this.transform.localPosition + ( -lossPositionSpeed * 3 ) * Time.deltaTime;
                }
                break;

            // Once the Reversal clip ends, the character returns to WaitTurn and the turn
            // controller is told either FinishEnemyAttack, if HpManager reports dead, or
            // DoTurnFromReversal.
            case MultiPlayerState.Reversal:
                if( !animPlayer.IsPlaying( AnimationNamePlayer.Reversal ) )
                {
                    myStatus.ChangeStatus( MultiPlayerState.WaitTurn );

                    //HP確定
                    if( HpManager.GetInstance().IsDead() )
                    {
                        //敵の攻撃を終了
                        Container.Turn.SendMessage( "FinishEnemyAttack" );
                    }else
                    {
                        // The message name is passed as a string, so it must match a method on the
                        // turn controller.
                        Container.Turn.SendMessage( "DoTurnFromReversal" );
                    }
                }
                break;
                
            //---------------------------------------------------
            //以下は呼ばれていないため
            //---------------------------------------------------
            case MultiPlayerState.WaitFrame:
                //プレイヤーは待機
                break;

            case MultiPlayerState.BondsAction:
                //何もしない
                break;
                
            //---------------------------------------------------
        }
        

    }

    /// <summary>
    /// リバースを跳ね返す初期化
    /// </summary>
    private IEnumerator ReversalHitBack()
    {
        //2秒待機
        yield return new WaitForSeconds( 2f );

        //ダメージ
        this.TankaFailedDamage( DamageManager.GetInstance().CalcTankaFailedDamage() );

        //0.5秒待機
        yield return new WaitForSeconds( 0.5f );

        //HP確定
        HpManager.GetInstance().SendMessage( "DecisionHp" );

        //リバース始動
        animPlayer.CrossFade( AnimationNamePlayer.Reversal, 0.1f );

        //止まるまで待機状態
        myStatus.ChangeStatus( MultiPlayerState.Reversal );
    }

    /// <summary>
    /// 必殺発射
    /// </summary>
    private void FireSpecial()
    {
        // Touch is disabled before FireSpecialProc runs, and ReadySpecialAttack is cleared only
        // afterwards.
        Container.TouchController.SendMessage( "DisableTouch" );

        this.FireSpecialProc();

        // Clears the flag that Fire and FireMod set when they take the StartShowTanka path.
        RunningManager.GetInstance().ReadySpecialAttack = false;
    }

    /// <summary>
    /// 停止処理
    /// </summary>
    private void Stop()
    {
        //停止できる状態で速度が1以下の場合は停止処理
        if( myStatus.IsEnabledStop() && speed <= 1 )
        {
            //処理実施
            StopProc();

            //連備移動されたのがマルチで行動したユーザの場合は継続処理を実施しない
            if( MultiTurnManager.GetInstance().GetAttackPlayer().name.Equals( gameObject.name ) )
            {
                //自身の行動を終了
                FinishTurn();

                // Stop is called every frame before the switch. When IsEnabledStop is true and
                // speed is 1 or less (for example 0.8 after down-force decay), StopProc runs. Only
                // the controller whose GameObject name matches the attacking player then finishes
                // the turn, and hides the aura if a special was fired.
                if( this.isFiredSpecial )
                {
                    this.auraController.HideAuraMod();
                }
            }
        }
    }

    /// <summary>
    /// 時間切れスキップ
    /// </summary>
    private void TimeOutSkip()
    {
        // Forces the time-out state. The status goes to WaitTurn first, so the next Update no
        // longer runs a movement branch.
        myStatus.ChangeStatus( MultiPlayerState.WaitTurn );

        bool isItemLock = false;

        //速度0に
        speed = 0;
        // Setting the controller speed to 0 means the next GetSpeed in Update also yields 0,
        // rather than the old speed coming back.
        downForceController.SetSpeed( speed );

        // Clears the per-shot reflection and friendly-fire records held by bounce.
        bounce.ClearTemporaryReflectionEnemyBean();
        bounce.ClearFriedFriendNameList();

        //貫通属性だけ初期化
        if( myParameter.AdvanceType == AdvanceType.Pierce )
        {
            // The enemy hit dictionary is reset only for Pierce characters.
            bounce.ClearEnemyHitDictionary();
        }

        //スクロールさせる
        RangeOut();

        //切り替えフラグてんなら切り替える
        if( switchAdvanceType )
        {
            // The pending AdvanceType is applied, and bounce is rebuilt from the updated
            // myParameter and logger.
            myParameter.AdvanceType = this.tempAdvanceType;
            bounce = new PlayerBounceController( myParameter, logger );
            switchAdvanceType = false;
        }

        // Down force is stopped after the speed has been zeroed.
        downForceController.StopDownForce();

        //引力バリア中の撃ちモード解除
        isFireInGravity = false;
        // Both gravity flags are reset so the next launch can be redirected once again.
        isSwitchedDownForceGravity = false;

        //アイテ取得効果の表示停止
        if( capturedItemDict.Count > 0 )
        {
            // HideEffects is called only when at least one item was captured.
            HideEffects();
        }

        //誘導の終了フラグがある場合は誘導演出表示
        if( !isItemLock && guideEndTurn > 0 )
        {
            // The guide ray is turned off once the current turn plus the player count plus 1
            // reaches guideEndTurn. For example, turn 5 with 3 players gives 9, which meets a
            // guideEndTurn of 8. guideEndTurn is then zeroed so the check does not repeat.
            if( (MultiTurnManager.GetInstance().GetCurrentTurn() + UserModelManager.GetInstance().GetPlayerModelList().Count + 1) >= guideEndTurn )
            {
                this.guide.SetRayActive( false );
                this.guideEndTurn = 0;
            }
        }

        if( !isItemLock )
        {
            // The bonds combo is reset when a turn times out.
            this.bonds.ResetCombo();
        }

        //自身の行動を終了
        FinishTurn();
    }

    /// <summary>
    /// カウントダウン開始
    /// </summary>
    private void StartCountDown()
    {
        // A normal turn gives 15 seconds.
        timeLimit = 15;

        //カウントダウンメソッド呼ぶ
        countDownRoutine = CountDown();
        // The handle is stored before starting, so StopCountDown can stop this routine.
        this.StartCoroutine( countDownRoutine );
    }

    /// <summary>
    /// カウントダウン開始
    /// </summary>
    private void StartCountDownForSkip()
    {
        // A skip countdown gives only 3 seconds.
        timeLimit = 3;

        //カウントダウンメソッド呼ぶ
        countDownRoutine = CountDown();
        this.StartCoroutine( countDownRoutine );
    }

    /// <summary>
    /// カウントダウン停止
    /// </summary>
    public void StopCountDown()
    {
        // Stops the stored routine and hides the counter.
        StopCoroutine( countDownRoutine );
        ScreenBattle.Instance.HideTimeCount();
    }

    /// <summary>
    /// カウントダウン
    /// </summary>
    /// <returns>The count down.</returns>
    private IEnumerator CountDown()
    {
        // With timeLimit 15, the loop shows 15, 14, down to 1 for one second each, about 15 s in
        // total. With 3 it shows 3, 2, 1.
        timeCount = 0;
        while( timeCount <= timeLimit - 1 )
        {
            // The counter is shown against the current attacking player.
            ScreenBattle.Instance.SetTimeCount( MultiTurnManager.GetInstance().GetAttackPlayer(), ( timeLimit - timeCount ).ToString() );

            yield return new WaitForSeconds( 1f );
            timeCount++;
        }

        ScreenBattle.Instance.HideTimeCount();

        //メンチ中の場合はメンチ強制解除
        MultiMenchiController menchi = (MultiMenchiController)Container.MenchiController;
        // An active Menchi is cancelled first, and an extra one-second wait follows.
        if( menchi.NowMenchi() )
        {
            menchi.CancelMenchi();
            yield return new WaitForSeconds( 1f );
        }

        //一定時間停止している場合は強制解除
        Container.TouchController.SendMessage( "StopCoroutineSendTouchData" );
        // Tells the touch controller to reset for the attacking player after stopping its
        // touch-sending coroutine.
        Container.TouchController.SendMessage( "TimeOutReset", MultiTurnManager.GetInstance().GetAttackPlayer() );

        // Waits one frame before building and sending the TimeOver record.
        yield return 0;

        int type;
        // A Bluetooth client tags the record Remote; any other peer tags it Local.
        if( Toolbox.BlueToothConnector.IsClient )
        {
            type = (int)MultiLocalRemote.Remote;
        }else
        {
            type = (int)MultiLocalRemote.Local;
        }

        //時間切れ処理は必ず送信する
        MultiplayBattlePlayerTouchData list = new MultiplayBattlePlayerTouchData( type, (int)MultiReleaseStatus.TimeOver, Vector3d.zero );
        // The TimeOver record is sent on both sides, through the server path or the client path.
        if( Toolbox.BlueToothConnector.IsServer )
        {
            //残されたタッチデータを送信する
            Toolbox.BlueToothStateManager.StartServerBattleSendTouch( list );
        }else
        {
            //残されたタッチデータを送信する
            Toolbox.BlueToothStateManager.StartClientBattleSendTouch( list );
        }

        //全キャラクター走り状態 を管理している弾道コントローラーの CharacterStop より呼ばれるのを待つ
        Container.Turn.SendMessage( "ChangeStateToWaitPlayerStop" );

        // Waits a frame after asking the turn controller to wait for all players to stop.
        yield return 0;

        //もし遅延で届いていてそれ以降に表示されるのはいや
        Container.TouchController.SendMessage( "ClearReleaseData" );

        // Waits a frame after clearing release data, so late-arriving release data is dropped
        // before the skip is applied.
        yield return 0;

        MultiTurnController ctrl = (MultiTurnController)Container.Turn;
        // The turn controller is marked as skipped by time-out before TimeOutSkip ends the turn
        // through FinishTurn.
        ctrl.SetTurnSkipTimeOut( true );

        //強制的に停止させる
        TimeOutSkip();
    }

    /// <summary>
    /// 自分のtern終了時
    /// </summary>
    private void FinishTurn()
    {
        // Logs that the character's own turn is ending.
        logger.Log( "自身のターンのためターン切り替え処理実施" );

        //アクティブ円削除
        HideActiveCircle();

        // WaitTurn is set before the turn controller is notified.
        myStatus.ChangeStatus( MultiPlayerState.WaitTurn );

        // Passes this GameObject so the turn controller knows which character finished.
        Container.Turn.SendMessage( "WaitAllCharacterStop", gameObject );
    }



    /// <summary>
    /// 停止中に発射
    /// </summary>
    private void Fire()
    {
        //引っ張り状態じゃないときは無効
        if( myStatus.GetCurrentStatus() != MultiPlayerState.Pull )
        {
            // Any status other than Pull ignores the fire request.
            return;
        }

        //短歌演出できる状態かの確認
        if( Container.MenchiController.isEnableKoukouSpecialAttack() )
        {
            //発光停止
            BattleAudioManager.Stop( BattleAudioManager.BattleSE.Tensile );

            // On the StartShowTanka path the character is not launched. It goes idle,
            // ReadySpecialAttack is set, and touch stays enabled.
            animPlayer.Play( AnimationNamePlayer.Idle );

            myStatus.ChangeStatus( MultiPlayerState.Idle );

            RunningManager.GetInstance().ReadySpecialAttack = true;

            // The message name must match a method on the Menchi controller.
            Container.MenchiController.SendMessage( "StartShowTanka" );
            return;
        }

        //タッチ操作無効化
        Container.TouchController.SendMessage( "DisableTouch" );

        //処理実施
        this.FireProc();
    }

    /// <summary>
    /// 停止中に発射
    /// </summary>
    private void FireMod( BounceBean bean )
    {
        //引っ張り状態じゃないときは無効
        if( myStatus.GetCurrentStatus() != MultiPlayerState.Pull )
        {
            // FireMod follows the same gate and StartShowTanka path as Fire, but launches through
            // FireProcMod with the given bean.
            return;
        }

        //短歌演出できる状態かの確認
        if( Container.MenchiController.isEnableKoukouSpecialAttack() )
        {
            //発光停止
            BattleAudioManager.Stop( BattleAudioManager.BattleSE.Tensile );

            animPlayer.Play( AnimationNamePlayer.Idle );

            myStatus.ChangeStatus( MultiPlayerState.Idle );

            RunningManager.GetInstance().ReadySpecialAttack = true;

            // Same StartShowTanka hand-off as in Fire.
            Container.MenchiController.SendMessage( "StartShowTanka" );
            return;
        }

        //タッチ操作無効化
        Container.TouchController.SendMessage( "DisableTouch" );

        //処理実施
        this.FireProcMod( bean );
    }

    /// <summary>
    /// ホスト設定(マルチ強制呼び出し用)
    /// </summary>
    /// <param name="isHost">If set to <c>true</c> is host.</param>
    public void SetIsHost( bool isHost )
    {
        //何もしない
    }

}
