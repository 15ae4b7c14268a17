/*
 * Runs the menchi phase of a multiplayer battle as a small state machine kept in menchiStatus,
 * which Start creates and Update advances by one step per frame. MenchiStart, MenchiButton and
 * MenchiStartOther move the state into Start or cancel it back to Idle. Update then moves Start on
 * to TapTarget, and it also handles Menchi, End and Cancel. StartShowTanka hides the other models,
 * moves the attacking player into a fixed pose and passes control to the tanka controller;
 * SetMainPosition later restores the pose that SetMenchiPosition saved, so that pair must run in
 * that order. Other components are reached through Container objects and SendMessage method names,
 * and the beam state is mirrored to the other device over Bluetooth.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiMenchiController : MenchiControllerBase
{
    private MenchiStatus menchiStatus;
    private Touch touch;
    private Vector2d touchPosition;
    private Vector3d vec3Position;
    private GameObject target;
    private Vector3 end;
    private GUIStyle style;
    private Vector3d playerTempPosition;
    private Vector3d playerTempForward;
    private Vector3d enemyTempPosition;
    private Vector3d enemyTempForward;
    private Dictionary<string, Vector3> tempForwardDict;
    /// <summary>
    /// Half-widths are taken from these unscaled sizes after multiplying by the UI scaler, so they
    /// track screen scaling.
    /// </summary>
    private float rangeWidth = 450;
    private float rangeHeight = 100;
    private Transform uiRoot;
    private Transform battleMain;
    private Transform scaler;
    private Transform partsRoot;
    /// <summary>
    /// While false, CanTapTankaStart accepts every tap; End and Cancel reset it.
    /// </summary>
    private bool isShowTankaStart = false;
    private bool enableKoukouSpecialAttack = false;

    public override void setEnableKoukouSpecialAttack(bool flag)
    {
        this.enableKoukouSpecialAttack = flag;
    }

    public override bool isEnableKoukouSpecialAttack()
    {
        return this.enableKoukouSpecialAttack;
    }

    /// <summary>
    /// Registers this instance as Container.MenchiController. BattleTankaStart must exist under
    /// UI_Root, and UIScaler and PartsRoot must exist under it, because the later lookups
    /// dereference each result.
    /// </summary>
    private void Start()
    {
        menchiStatus = new MenchiStatus();
        uiRoot = GameObject.Find("UI_Root").transform;
        battleMain = GarbezaUIUtility.FindChildRecursively(uiRoot, "BattleTankaStart");
        scaler = GarbezaUIUtility.FindChildRecursively(battleMain.transform, "UIScaler");
        partsRoot = GarbezaUIUtility.FindChildRecursively(battleMain.transform, "PartsRoot");
        Container.MenchiController = this;
        this.setEnableKoukouSpecialAttack(false);
    }

    /// <summary>
    /// Each frame performs at most one transition. Begin, Start and Menchi hand off to another
    /// state immediately, while Idle, TapTarget and any unlisted state such as Wait do nothing
    /// until an outside call changes the state.
    /// </summary>
    private void Update()
    {
        var nowState = menchiStatus.GetCurrentStatus();
        switch (nowState)
        {
            case MenchiState.Begin:
                menchiStatus.ChangeStatus(MenchiState.Idle);
                break;

            case MenchiState.Idle:
                break;

            case MenchiState.Start:
                menchiStatus.ChangeStatus(MenchiState.TapTarget);
                Container.Turn.SendMessage("ChangeStateToWaitMenchiTarget");
                break;

            case MenchiState.TapTarget:
                break;

            case MenchiState.Menchi:
                menchiStatus.ChangeStatus(MenchiState.Start);
                if (ScreenBattle.Instance)
                {
                    ScreenBattle.Instance.ShowTankaStart();
                }
                break;

            case MenchiState.End:
                // HpUp runs before the state returns to Idle, so a heal skill is applied exactly
                // once per End.
                HpUp();
                menchiStatus.ChangeStatus(MenchiState.Idle);
                EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(true);
                EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(true);
                MultiPlayManager.GetInstance().SetPlayerNumber(true);
                Container.TouchController.SendMessage("EnableTouch");
                if (TankaManager.GetInstance().IsSuccessTanka())
                {
                    // The special attack fires half a second later through the coroutine, after
                    // touch and UI have been re-enabled.
                    StartCoroutine(FireSpecialWait(0.5f));
                }
                isShowTankaStart = false;
                if (ScreenBattle.Instance)
                {
                    ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable(true);
                }
                // Clearing target means the next beam start sends an empty target name.
                target = null;
                break;

            case MenchiState.Cancel:
                BattleAudioManager.Stop(BattleAudioManager.BattleSE.MenchiBeam);
                menchiStatus.ChangeStatus(MenchiState.Idle);
                Container.TouchController.SendMessage("EnableTouch");
                isShowTankaStart = false;
                target = null;
                break;

            default:
                // なにもしない、iOS実機で空のケースはビルド通らないので入れておく
                break;
        }
    }

    /// <summary>
    /// Returns false only for a tap inside a box whose width is centred on the screen centre and
    /// whose height is centred on PartsRoot's local y. For example, with a scaler of 1 the box
    /// spans ±225 horizontally and partsRoot.y ±50 vertically. A tap 200 px right of centre at
    /// partsRoot.y + 30 is blocked, and one at partsRoot.y + 60 is allowed.
    /// </summary>
    private bool CanTapTankaStart(Vector2d touchPosition)
    {
        if (!isShowTankaStart)
        {
            return true;
        }

        var width = scaler.localScale.x * rangeWidth;
        var height = scaler.localScale.y * rangeHeight;
        var rangeX = width / 2;
        var rangeY = height / 2;

        var mainCamera = CameraManager.GetInstance().GetCamera(CameraType.Main);

        // The touch is first projected into the main camera's world space and then back to screen
        // pixels, so it can be compared with UI offsets measured from the screen centre.
        var beforePosition = CameraManager.GetInstance().ConvertVector2ToVector3(CameraType.Main, touchPosition, Vector3d.zero);
        var screenPosition = new Vector3d(mainCamera.camera.WorldToScreenPoint((Vector3)beforePosition));

        var tapPosition = new Vector3d(screenPosition.x - GarbezaUIResolution.screenCenter.x, screenPosition.y - GarbezaUIResolution.screenCenter.y, 0);

        if (tapPosition.x >= -rangeX && tapPosition.x <= rangeX)
        {
            if (tapPosition.y >= partsRoot.localPosition.y - rangeY && tapPosition.y <= partsRoot.localPosition.y + rangeY)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Rebuilds the dictionary on every call and stores each enemy body's forward vector with its y
    /// set to zero, keyed by the enemy dictionary's keys. Those keys are unique, so Add cannot hit
    /// a duplicate.
    /// </summary>
    private void SaveOldForward()
    {
        tempForwardDict = new Dictionary<string, Vector3>();
        var enemyModelDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
        foreach (var key in enemyModelDictionary)
        {
            EnemyModelBean emb = key.Value;
            tempForwardDict.Add(key.Key, new Vector3(emb.Body.transform.forward.x, 0, emb.Body.transform.forward.z));
        }
    }

    /// <summary>
    /// LockFlag is inherited from the base class; while it is set, MenchiStart ignores every
    /// request.
    /// </summary>
    public override void EnableMenchiStart()
    {
        LockFlag = false;
    }

    public override void DisableMenchiStart()
    {
        LockFlag = true;
    }

    /// <summary>
    /// True only after Update has advanced Start to TapTarget, which happens one frame after a
    /// start.
    /// </summary>
    public bool NowMenchi()
    {
        return menchiStatus.GetCurrentStatus() == MenchiState.TapTarget;
    }

    /// <summary>
    /// Always takes the cancel branch, whatever the current state.
    /// </summary>
    public void CancelMenchi()
    {
        MenchiButton(true);
    }

    /// <summary>
    /// The no argument is 1-based: with current character index 0, only no = 1 passes. The special
    /// gauge check passes when SpecialTurn has been reached, for example SpecialTurn 5 and Turn 5
    /// give 0. The call acts as a toggle: it cancels when already in TapTarget and starts
    /// otherwise.
    /// </summary>
    public override void MenchiStart(int no)
    {
        if (LockFlag)
        {
            return;
        }

        if (MultiTurnManager.GetInstance().IsMyTurn() && MultiTurnManager.GetInstance().GetCurrentCharacterIndex() + 1 == no)
        {
            var data = MultiTurnManager.GetInstance().GetAttackPlayerData();
            if (data.SpecialTurn - data.Turn <= 0)
            {
                MenchiButton(menchiStatus.GetCurrentStatus() == MenchiState.TapTarget);
            }
        }
    }

    /// <summary>
    /// The cancel branch resets to Idle, hides the beam, returns the turn to touch sync (in either
    /// multiplayer mode) or to idle, and broadcasts status 2. The start branch sets Start, which
    /// Update turns into TapTarget on the next frame, and broadcasts status 0 with the current
    /// target's name.
    /// </summary>
    public void MenchiButton(bool cancel)
    {
        if (cancel)
        {
            BattleAudioManager.Stop(BattleAudioManager.BattleSE.MenchiBeam);
            menchiStatus.ChangeStatus(MenchiState.Idle);
            Container.MenchiDrawer.SendMessage("HideMenchi");
            if (Toolbox.PhotonConnector.IsMultiplay)
            {
                Container.Turn.SendMessage("ChangeStateToSyncTouchData");
            }
            else if (Toolbox.BlueToothConnector.IsMultiplay)
            {
                Container.Turn.SendMessage("ChangeStateToSyncTouchData");
            }
            else
            {
                Container.Turn.SendMessage("ChangeSateToIdle");
            }
            Container.TouchController.SendMessage("EnableTouch");
            Container.BattleMapColor.OnEnd();
            this.setEnableKoukouSpecialAttack(false);
            if (ScreenBattle.Instance)
            {
                ScreenBattle.Instance.HideTankaStart();
            }
            SendMenchiBeam(new MultiplayMenchiBeamData(2, "1", 0));  // 「2」は超音波ビーム解除
            target = null;
        }
        else
        {
            BattleAudioManager.Play(BattleAudioManager.BattleSE.MenchiReady);
            menchiStatus.ChangeStatus(MenchiState.Start);
            if (!MultiTurnManager.GetInstance().IsMyTurn())
            {
                // When it is not this device's turn, the attacking player may still be in a pull,
                // so that pull is cancelled before the beam starts.
                CancelPullState();
            }
            Container.BattleMapColor.OnStart();
            SendMenchiBeam(new MultiplayMenchiBeamData(0, target == null ? string.Empty : target.name, 0));  // 「0」は超音波ビーム開始
            // Touch-data sending is stopped while the beam is up; the cancel branch restores touch
            // and the turn state.
            Container.TouchController.SendMessage("StopCoroutineSendTouchData");
            this.setEnableKoukouSpecialAttack(true);
        }
    }

    /// <summary>
    /// Looks up the attacking player's multiplayer controller by GameObject name and asks the touch
    /// controller to cancel only a Pull state.
    /// </summary>
    private void CancelPullState()
    {
        var player = MultiTurnManager.GetInstance().GetAttackPlayer();
        var multiController = UserDataManager.GetInstance().GetMultiController(player.name);
        if (multiController.GetMyState() == MultiPlayerState.Pull)
        {
            Container.TouchController.SendMessage("CancelPull", player);
        }
    }

    /// <summary>
    /// Applies beam data received from the other device and ignores the call on the local player's
    /// side. A repeated start arriving while already in TapTarget is dropped, so only status 2 can
    /// end a beam in progress.
    /// </summary>
    public void MenchiStartOther()
    {
        if (Toolbox.BlueToothStateManager.IsPlayerMe)
        {
            return;
        }

        if (menchiStatus.GetCurrentStatus() == MenchiState.TapTarget && Toolbox.BlueToothStateManager.MultiplayMenchiBeamData.Status != 2)
        {
            return;
        }

        // Status 2 cancels and any other status starts; because SendMenchiBeam also returns early
        // when not IsPlayerMe, applying remote data never echoes it back.
        MenchiButton(Toolbox.BlueToothStateManager.MultiplayMenchiBeamData.Status == 2);
    }

    /// <summary>
    /// Only the local player broadcasts, through the server or client path depending on this
    /// device's Bluetooth role.
    /// </summary>
    private void SendMenchiBeam(MultiplayMenchiBeamData data)
    {
        if (!Toolbox.BlueToothStateManager.IsPlayerMe)
        {
            return;
        }
        if (Toolbox.BlueToothConnector.IsServer)
        {
            Toolbox.BlueToothStateManager.StartServerMenchiBeam(data);
        }
        else
        {
            Toolbox.BlueToothStateManager.StartClientMenchiBeam(data);
        }
    }

    /// <summary>
    /// Only records End; Update carries out the end work on the next frame.
    /// </summary>
    public override void MenchiEnd()
    {
        menchiStatus.ChangeStatus(MenchiState.End);
    }

    /// <summary>
    /// Waits sec seconds of scaled time and then sends FireSpecial to whichever player is the
    /// attack player at that moment.
    /// </summary>
    private IEnumerator FireSpecialWait(float sec)
    {
        yield return new WaitForSeconds(sec);
        MultiTurnManager.GetInstance().GetAttackPlayer().SendMessage("FireSpecial");
    }

    /// <summary>
    /// Reactivates every player model except the attacker and every enemy model, except the head of
    /// ZakoKemono-type enemies, which stays hidden. It then puts the attacker back at the position
    /// and forward saved by SetMenchiPosition and switches to the main camera.
    /// </summary>
    protected override void SetMainPosition()
    {
        var playerModelBean = UserModelManager.GetInstance().GetPlayerModelList();
        var enemyModelDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();

        var player = MultiTurnManager.GetInstance().GetAttackPlayer();

        foreach (CharacterModelBean pmb in playerModelBean)
        {
            if (pmb.Body.name.Equals(player.name))
            {
                continue;
            }
            pmb.Body.SetActive(true);
            pmb.Head.SetActive(true);
        }
        foreach (var key in enemyModelDictionary)
        {
            EnemyModelBean emb = key.Value;
            emb.Body.SetActive(true);
            emb.Head.SetActive(true);
            if (emb.MonsterData.BodyType == EnemyParam.DesignBody_ZakoKemono)
            {
                emb.Head.SetActive(false);
            }
        }

        player.transform.position = (Vector3)playerTempPosition;
        player.transform.forward = (Vector3)playerTempForward;

        CameraManager.GetInstance().SwitchCamera(CameraType.Main);
    }

    /// <summary>
    /// Hides every model except the attacker and saves its position and forward for
    /// SetMainPosition. It then places the attacker at (0, 0, 1/1.75 ≈ 0.571) facing (0, 0,
    /// -0.571), so it looks down -Z through the origin.
    /// </summary>
    protected override void SetMenchiPosition()
    {
        var playerModelBean = UserModelManager.GetInstance().GetPlayerModelList();
        var enemyModelDictionary = MonsterModelManager.GetInstance().GetEnemyModelDictionary();
        var player = MultiTurnManager.GetInstance().GetAttackPlayer();

        foreach (CharacterModelBean pmb in playerModelBean)
        {
            if (pmb.Body.name.Equals(player.name))
            {
                continue;
            }
            pmb.Body.SetActive(false);
            pmb.Head.SetActive(false);
        }
        foreach (var key in enemyModelDictionary)
        {
            EnemyModelBean emb = key.Value;
            emb.Body.SetActive(false);
            emb.Head.SetActive(false);
        }

        playerTempPosition = new Vector3d(player.transform.position);
        playerTempForward = new Vector3d(player.transform.forward);

        player.transform.position = Vector3.forward / 1.75f;
        var lookatPosition = Vector3.back / 1.75f;
        player.transform.LookAt(lookatPosition);
    }

    /// <summary>
    /// Only heal skills restore HP. An unset SkillHp (≤ 0) is rolled once as an integer from 30 to
    /// 100 and stored on the data; the integer Random.Range upper bound is exclusive, hence the +
    /// 1. The amount is the percentage of max HP rounded up: max 250 at 37% gives 92.5, which
    /// becomes 93.
    /// </summary>
    public void HpUp()
    {
        //回復します
        var data = MultiTurnManager.GetInstance().GetAttackPlayerData();
        if (data.SkillType == SkillType.Heal)
        {
            if (data.SkillHp <= 0)
            {
                data.SkillHp = Random.Range(30, 100 + 1);
            }

            var hp = Mathf.CeilToInt(HpManager.GetInstance().GetMaxHp() * data.SkillHp * 0.01f);
            HpManager.GetInstance().SendMessage("PlusHp", hp);
        }
    }

    public override void StartShowTanka()
    {
        StartCoroutine(StartShowTankaWait());
    }

    /// <summary>
    /// Everything runs in the frame StartCoroutine is called, since the only yield is the final
    /// break. Setting Wait parks Update, which has no case for it, until MenchiEnd sets End.
    /// SetMenchiPosition must run before the special camera is built around the repositioned
    /// player. target may be null when handed to the tanka controller.
    /// </summary>
    private IEnumerator StartShowTankaWait()
    {
        if (ScreenBattle.Instance)
        {
            ScreenBattle.Instance.ChangeMainMenuMenuButtonEnable(false);
        }

        menchiStatus.ChangeStatus(MenchiState.Wait);

        this.SetMenchiPosition();
        var player = MultiTurnManager.GetInstance().GetAttackPlayer();
        var cameraBean = new SpecialCameraBean(player, true);
        CameraManager.GetInstance().SetSpecialCamera(cameraBean);
        EnemyHpGaugeManager.GetInstance().SwitchShowEnemyHpGauge(false);
        EnemyTurnTextManager.GetInstance().SwitchShowEnemyTurnText(false);
        MultiPlayManager.GetInstance().SetPlayerNumber(false);

        Container.TankaController.SendMessage("ChangeStateToTankaShow", new MenchiDrawerBean(player, target));
        yield break;
    }
}
