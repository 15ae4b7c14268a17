/*
 * Drives the battle screen's overlay UI: the turn gauge, the player, enemy and boss HP gauges,
 * floating text fields and the hand cursor, each found by name in PartsRootDictionary. Turn and HP
 * values become sprite animation frame ranges for a meter to play between. For player and enemy
 * meters, frame 1 is full and 101 is empty. For the boss, 41 is full and 141 is empty. Each gauge
 * gets a back meter clone, made once by its Clone method and reused, which the Change methods
 * drive when isFront is false. Text fields and markers follow a world object through a
 * UIObjectPosSetter whose target is taken only when empty and is cleared by the matching Hide
 * method.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/*==========================================================*/
//戦闘画面スクリーン
/*==========================================================*/
//--------------------------------------------------------------------
/// <summary>
/// 戦闘画面コントローラー.
/// </summary>
//--------------------------------------------------------------------
public partial class ScreenBattle : ScreenControllerBase
{
    /// <summary>
    /// タンカゲージの進行度変更
    /// </summary>
    /// <param name="maxTurn">マックスのターン</param>
    /// <param name="startTurn">初めのターン</param>
    /// <param name="endTurn">現在のターン</param>
    public void ChangeTankaGauge(int maxTurn, int startTurn, int endTurn)
    {
        // Gauge percent per turn, as a float. With maxTurn 5 each turn is 20 frames, so after the
        // +1 below, startTurn 2 maps to frame 41 and endTurn 3 to frame 61.
        float turnConvertValue	= (100f / maxTurn);

        float startFrame	= 0;
        float endFrame		= 0;
       int loop				= 1;

        // The +1 puts turn 0 on frame 1 rather than 0. When endTurn equals maxTurn, the end frame
        // is 101.
        startFrame	= (startTurn * turnConvertValue) + 1;
        endFrame	= (endTurn * turnConvertValue) + 1;

        //---------------------------------------------------------
        // タンカゲージの表示設定
        //---------------------------------------------------------
        string partsName = PrefabName.BattleSpmeter.ToString( );
        GarbezaUIParts parts = PartsRootDictionary[partsName].GetUIParts( "Spmeter" );
        // The range bounds are truncated to int while _animeFrame keeps the fraction. With maxTurn
        // 3 and startTurn 1, the range starts at 34 and the play head at about 34.33.
        parts.SsAnim._startAnimeFrame	= (int)startFrame;
        parts.SsAnim._endAnimeFrame		= (int)endFrame;
        parts.SsAnim._animeFrame		= startFrame;
        parts.SsAnim.PlayCount			= loop;
        // Cleared on every call, so a callback left from an earlier full gauge does not fire when
        // the gauge is replayed below the maximum.
        parts.SsAnim.AnimationFinished	= null;

        //! 最大ターンまで行っていたらループ登録
        if( maxTurn <= endTurn ){
            parts.SsAnim.AnimationFinished = TankaGaugeMax;
        }
        parts.SsAnim.Play( );
    }



    //--------------------------------------------------------------------
    /// <summary>
    /// タンカゲージ終了時のTankaGaugeLoopに変更するセット関数.
    /// </summary>
    /// <param name="sprite">Sprite.</param>
    //--------------------------------------------------------------------
    public void TankaGaugeMax( SsSprite sprite )
    {
        // Fixed frames 102 to 120 come straight after the fill's last frame of 101. They play
        // before control passes to TankaGaugeMaxLoop.
        int start	= 102;
        int end		= 120;
        int loop	= 1;

        string partsName = PrefabName.BattleSpmeter.ToString( );
        // Looks the sprite up again by prefab and part name instead of using the sprite argument,
        // whereas TankaGaugeMaxLoop drives the sprite it is passed.
        GarbezaUIParts parts = PartsRootDictionary[partsName].GetUIParts( "Spmeter" );
        parts.SsAnim._startAnimeFrame	= start;
        parts.SsAnim._endAnimeFrame		= end;
        parts.SsAnim._animeFrame		= start;
        parts.SsAnim.PlayCount			= loop;
        parts.SsAnim.AnimationFinished	= TankaGaugeMaxLoop;
        parts.SsAnim.Play( );
    }

    //--------------------------------------------------------------------
    /// <summary>
    /// タンカゲージ最大ターン時の点滅.
    /// </summary>
    /// <param name="sprite">Sprite.</param>
    //--------------------------------------------------------------------
    public void TankaGaugeMaxLoop( SsSprite sprite )
    {
        // Frames 121 to 240 are already whole numbers, so the CeilToInt calls below leave them
        // unchanged.
        float startFrame	= 121;
        float endFrame		= 240;
       // PlayCount is 0 here, unlike the 1 used by the two earlier stages. The finish callback is
       // also cleared, so this is the last stage of the chain.
       int loop				= 0;

        sprite._startAnimeFrame		= Mathf.CeilToInt( startFrame );
        sprite._endAnimeFrame		= Mathf.CeilToInt( endFrame );
        sprite._animeFrame			= startFrame;
        sprite.AnimationFinished	= null;
        sprite.PlayCount			= loop;
        sprite.Play( );
    }

    /// <summary>
    /// 敵のダメージ設定.
    /// </summary>
    /// <param name="obj">Object transform.</param>
    /// <param name="PrefabNumber">Prefab Number.</param>
    /// <param name="damageNum">Damage number.</param>
    public void SetEnemyDamage(GameObject obj, int PrefabNumber, int damageNum)
    {
        // Damage slots use PrefabNumber directly, while the turn and combo slots add an offset.
        // PrefabNumber 2 selects the root named after PrefabName.BattleTextField followed by _2.
        string partsName = PrefabName.BattleTextField + "_" + PrefabNumber;
        // An unknown slot makes the whole call a no-op.
        if( PartsRootDictionary.ContainsKey( partsName ) ){
            string key = "Text" + TextField.EnemyDamage;

            UIObjectPosSetter posSetter = PartsRootDictionary[partsName].GetPosSetter( );
            // The target is taken only when empty, so a second damage display before
            // HideEnemyDamage keeps following the first object.
            if( posSetter.targetObj == null ){
                posSetter.targetObj = obj;
            }
            // Narrows the root to the child named by key. The root itself is switched on a frame
            // later by the coroutine below.
            PartsRootDictionary[partsName].SetActiveOnlySpecifiedObject( key );

            // The child is found by the same key on each call. Its MirabexTextCounter is optional
            // here, and without one no count is started.
            Transform t = GarbezaUIUtility.FindChildRecursively(PartsRootDictionary[partsName].transform, key);
            GameObject textObj = t.gameObject;
            MirabexTextCounter counter = textObj.GetComponent<MirabexTextCounter>();
            if (counter != null)
            {
                // Counts up from 0 to damageNum. IsFinishedEnemyDamageCount polls this same
                // counter.
                counter.StartCounter(0, damageNum);
            }

            // Activation is deferred to the coroutine instead of done inline, so the root turns on
            // one frame after this setup.
            StartCoroutine( ShowEnemyDamageTextProc( PartsRootDictionary[partsName] ) );
        }
    }

    private IEnumerator ShowEnemyDamageTextProc( MirabexUIPartsRootManager manager )
    {
        // Yielding 0 waits one frame in Unity before the root is activated.
        yield return 0;
        manager.SetActive( true );
    }

    /// <summary>
    /// Lets callers poll, for the same PrefabNumber, until the damage count started by
    /// SetEnemyDamage has finished.
    /// </summary>
    public bool IsFinishedEnemyDamageCount(int PrefabNumber)
    {
        string partsName = PrefabName.BattleTextField + "_" + PrefabNumber;
        if( PartsRootDictionary.ContainsKey( partsName ) ){
            string key = "Text" + TextField.EnemyDamage;
            Transform t = GarbezaUIUtility.FindChildRecursively(PartsRootDictionary[partsName].transform, key);
            GameObject textObj = t.gameObject;
            MirabexTextCounter counter = textObj.GetComponent<MirabexTextCounter>();
            // If the EnemyDamage text has no MirabexTextCounter this throws. A missing prefab
            // counts as finished.
            return counter.IsFinishedCount( );
        }

        return true;
    }

    /// <summary>
    /// 表示している敵ダメージテキストを非表示
    /// </summary>
    /// <param name="PrefabNumber"></param>
    public void HideEnemyDamage(int PrefabNumber)
    {
        string partsName = PrefabName.BattleTextField + "_" + PrefabNumber;
        if( PartsRootDictionary.ContainsKey( partsName ) ){
            string key = "Text" + TextField.EnemyDamage;
            Transform t = GarbezaUIUtility.FindChildRecursively(PartsRootDictionary[partsName].transform, key);
            GameObject textObj = t.gameObject;
            MirabexTextCounter counter = textObj.GetComponent<MirabexTextCounter>();
            // ForceWait is called on the counter before the field is hidden.
            counter.ForceWait( );
        }

        // Runs even when the slot is missing, in which case HideTextField does nothing.
        HideTextField( PrefabNumber );
    }


    /// <summary>
    /// 敵ターン表示
    /// </summary>
    /// <param name="obj">Object transform.</param>
    /// <param name="PrefabNumber">Prefab Number.</param>
    /// <param name="turnNum">Turn number.</param>
    public void SetEnemyTurn(GameObject obj, int PrefabNumber, int turnNum)
    {
        string setText = turnNum.ToString();

        // Turn slots are offset by ENEMY_NUM from the damage slot with the same PrefabNumber.
        // HideEnemyTurn applies the same offset, so callers pass the unshifted number to both.
        PrefabNumber = PrefabNumber + ENEMY_NUM;

        SetTextField(obj, PrefabNumber, setText, TextField.EnemyTurn);
    }

    /// <summary>
    /// 敵ターン非表示
    /// </summary>
    /// <param name="PrefabNumber"></param>
    public void HideEnemyTurn(int PrefabNumber)
    {
        PrefabNumber = PrefabNumber + ENEMY_NUM;

        HideTextField(PrefabNumber);
    }

    /// <summary>
    /// 友情コンボ表示
    /// </summary>
    /// <param name="obj">Object transform.</param>
    /// <param name="PrefabNumber">Prefab Number.</param>
    /// <param name="playerNum">Player number.</param>
    public void SetFriendshipCombo(GameObject obj, int PrefabNumber, int playerNum)
    {
        string setText = playerNum.ToString();

        // Combo slots are offset by 21, and HideFriendshipCombo adds the same 21, so callers pass
        // the unshifted number.
        PrefabNumber = PrefabNumber + 21;

        // Takes the single-action path, which positions the field through singleActionTargetObj
        // rather than targetObj.
        SetTextFieldSingleAction( obj, PrefabNumber, setText, TextField.FriendshipCombo );
    }

    /// <summary>
    /// 友情コンボに表示するテキストを文字列で指定
    /// アクションを一度だけ行うプレハブに使用
    /// </summary>
    /// <param name="PrefabNumber"></param>
    /// <param name="text"></param>
    public void SetFriendshipCombo( GameObject obj, int PrefabNumber, string text)
    {
        PrefabNumber = PrefabNumber + 21;

        SetTextFieldSingleAction(obj, PrefabNumber, text, TextField.FriendshipCombo);
    }

    /// <summary>
    /// 友情コンボ非表示
    /// </summary>
    /// <param name="PrefabNumber">Prefab Number.</param>
    public void HideFriendshipCombo(int PrefabNumber)
    {
        PrefabNumber = PrefabNumber + 21;
        HideTextFieldSingleAction(PrefabNumber);
    }

    /// <summary>
    /// 制限時間表示
    /// </summary>
    /// <param name="text">数字.</param>
    public void SetTimeCount(GameObject obj, string text )
    {
        // Fixed slot 21, the same number HideTimeCount uses.
        int PrefabNumber = 21;

        SetTextField(obj, PrefabNumber, text, TextField.TimeCount);
    }

    /// <summary>
    /// 制限時間非表示
    /// </summary>
    public void HideTimeCount()
    {
        int PrefabNumber = 21;  //! プレハブ名から数値を出している

        HideTextField(PrefabNumber);
    }

    /// <summary>
    /// 敵のFrame進行先変更
    /// </summary>
    /// <param name="state">If set to <c>true</c> Can reverse enemy frame.</param>
    public void SetEnemyTurnReverse( bool state )
    {
        // Read by SetTextField whenever an EnemyTurn text is shown. It stays in effect until set
        // again.
        isEnemyTurnReverse = state;
    }

    /// <summary>
    /// Sets the text field.
    /// </summary>
    /// <param name="obj">Object transform.</param>
    /// <param name="PrefabNumber">Prefab Number.</param>
    /// <param name="setText">Set text.</param>
    /// <param name="fieldTypeEnum">Field type.</param>
    public void SetTextField(GameObject obj, int PrefabNumber, string setText, TextField fieldTypeEnum)
    {
        // A null target returns before any lookup, so nothing is shown. The single-action variant
        // has no such check.
        if( obj == null ){
            return;
        }
        string partsName	= PrefabName.BattleTextField + "_" + PrefabNumber;
        string textParts	= "";

        if( PartsRootDictionary.ContainsKey( partsName ) ){
            PartsRootDictionary[partsName].SetActive( true );
            textParts = "Text" + fieldTypeEnum;

            // The child name is "Text" plus the enum name; for example, TextField.EnemyTurn
            // targets TextEnemyTurn.
            PartsRootDictionary[partsName].SetChildText( textParts, setText );

            //! TextFieldの中にあるテキストの場合はscaleをゼロにして表示して、
            //! Spriteが動き始めたら大きくしていく処理が入ったスクリプトをアクティブにする
            if( isEnemyTurnReverse && fieldTypeEnum.ToString().Equals("EnemyTurn") ){
                // GetComponentInChildren enables the first ScallingComponent it finds under the
                // root.
                PartsRootDictionary[partsName].GetComponentInChildren<ScallingComponent>().enabled = true;
            }

            UIObjectPosSetter posSetter = PartsRootDictionary[partsName].GetPosSetter( );
            // The first caller wins: the target stays until HideTextField clears it, so a later
            // call with another object only changes the text.
            if( posSetter.targetObj == null ){
                posSetter.targetObj = obj;
            }
            // Runs after the text is set and the target is chosen, leaving the named child as the
            // one shown under the active root.
            PartsRootDictionary[partsName].SetActiveOnlySpecifiedObject( textParts );
        }
    }


    /// <summary>
    /// アクションを一度だけ行うプレハブ用にテキストを設定する
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="PrefabNumber"></param>
    /// <param name="setText"></param>
    /// <param name="fieldTypeEnum"></param>
    public void SetTextFieldSingleAction(GameObject obj, int PrefabNumber, string setText, TextField fieldTypeEnum)
    {
        string partsName	= PrefabName.BattleTextField + "_" + PrefabNumber;
        string textParts	= "";

        if( PartsRootDictionary.ContainsKey( partsName ) ){
            PartsRootDictionary[partsName].SetActive( true );
            textParts = "Text" + fieldTypeEnum;

            PartsRootDictionary[partsName].SetChildText( textParts, setText );

            UIObjectPosSetter posSetter = PartsRootDictionary[partsName].GetPosSetter( );
            // Uses its own target field, separate from the targetObj that SetTextField and
            // HideTextField manage.
            if( posSetter.singleActionTargetObj == null ){
                posSetter.singleActionTargetObj = obj;
            }
            // Called on every set, even when the target was already stored, so each call
            // repositions the field.
            posSetter.SetPositionSingleAction( );

            PartsRootDictionary[partsName].SetActiveOnlySpecifiedObject( textParts );
        }
    }

    /// <summary>
    /// Hides the text field.
    /// </summary>
    /// <param name="PrefabNumber">Prefab number.</param>
    public void HideTextField(int PrefabNumber)
    {
        string partsName = PrefabName.BattleTextField + "_" + PrefabNumber;
        if( PartsRootDictionary.ContainsKey( partsName ) ){
            UIObjectPosSetter posSetter = PartsRootDictionary[partsName].GetPosSetter( );
            // Clearing the target is what lets the next SetTextField on this slot accept a new
            // object.
            if( posSetter.targetObj != null ){
                posSetter.targetObj = null;
            }

            PartsRootDictionary[partsName].SetActive( false );
        }
    }

    /// <summary>
    /// アクションを一度だけ行うプレハブのテキストを非表示
    /// </summary>
    /// <param name="PrefabNumber"></param>
    public void HideTextFieldSingleAction( int PrefabNumber)
    {
        string partsName = PrefabName.BattleTextField + "_" + PrefabNumber;
        if( PartsRootDictionary.ContainsKey( partsName ) ){
            UIObjectPosSetter posSetter = PartsRootDictionary[partsName].GetPosSetter( );
            // Clearing this field lets the next SetTextFieldSingleAction on the slot take a new
            // object.
            if( posSetter.singleActionTargetObj != null ){
                posSetter.singleActionTargetObj = null;
            }

            PartsRootDictionary[partsName].SetActive( false );
        }
    }

    /// <summary>
    /// プレイヤーHPテキストの更新
    /// </summary>
    /// <param name="maxHp">Max hp.</param>
    /// <param name="currentHp">Current hp.</param>
    public void SetPlayerHpText(float maxHp, float currentHp)
    {
        string partsName = PrefabName.BattleHp_RGBA16.ToString();
        string textName = "TextHp";
        // Produces text such as "150 / 200". Fractional HP shows its decimals, for example "150.5
        // / 200".
        string setText = currentHp + " / " + maxHp.ToString();

        PartsRootDictionary[partsName].SetChildText(textName, setText);
    }

    /// <summary>
    /// プレイヤーHPゲージの初期化
    /// </summary>
    public void SetPlayerHpGauge()
    {
        // The clone must exist before ChangePlayerHpGauge runs with isFront false, because that
        // call drives the meterClone key.
        ClonePlayerHpGauge( );
        ShowPrefab(PrefabName.BattleHp_RGBA16, 0);

    }

    /// <summary>
    /// プレイヤーHPゲージのクローン化処理
    /// </summary>
    public void ClonePlayerHpGauge( )
    {
        string partsName = PrefabName.BattleHp_RGBA16.ToString();
        GarbezaUIParts metarParts = PartsRootDictionary[partsName].GetUIParts("meter");
        string key = "meterClone";

        // The key guard means repeated calls reuse one clone, but each call still resets its
        // sprite and frame range below.
        if( !PartsRootDictionary[partsName].ContainsUIPartsKey( key ) ){
            // AddChild copies the meter under the meter's own parent, making the copy a sibling.
            // The copy is shifted by +1 on local z only.
            GameObject meterClone = GarbezaUIUtility.AddChild( metarParts.transform.parent.gameObject, metarParts.gameObject );
            meterClone.name = key;
            meterClone.transform.localPosition	= new Vector3( metarParts.transform.localPosition.x, metarParts.transform.localPosition.y, metarParts.transform.localPosition.z + 1 );
            GarbezaUIParts	cloneUIParts			= meterClone.GetComponent<GarbezaUIParts>( );
            PartsRootDictionary[partsName].SetUIParts( 	meterClone.name,
                                                        cloneUIParts );
        }

        GarbezaUIParts meterCloneParts = PartsRootDictionary[partsName].GetUIParts( key );
        SsPart ssPart = meterCloneParts.SsAnim.GetPart( "meter" );
        // The player clone always takes the Red name from ChooseBossGaugeColorSprite.
        SpriteStudioAnimUtility.SetSSUVRect( ssPart, ChooseBossGaugeColorSprite(GaugeColor.Red), true );
        // A range of 0 to 0 holds the clone on its first frame until ChangePlayerHpGauge gives it
        // a real range.
        PartsRootDictionary[partsName].SetSpriteAnimationFrameRange( key, 0, 0 );
    }

    /// <summary>
    /// プレイヤーHPを増減させる
    /// </summary>
    /// <param name="maxHp">Max hp.</param>
    /// <param name="startHp">Start hp.</param>
    /// <param name="endHp">End hp.</param>

    public void ChangePlayerHpGauge(float maxHp, float startHp, float endHp, bool isFront = true, bool isDamage = true)
    {
        string partsName  = PrefabName.BattleHp_RGBA16.ToString();
        // Float division, since maxHp is a float: maxHp 200 gives 0.5 frames per HP point.
        float hpConvertValue = (100 / maxHp);
        float startFrame = 0;
        float endFrame = 0;
        const int MIN_FRAME = 1;
        string key = "meter";
        bool isReachedEndHp = false;

        // isFront false drives the back meter, meterClone, created by ClonePlayerHpGauge.
        if( !isFront ){
            key += "Clone";
        }

        // For healing, the two values are swapped so the range still runs from the lower frame to
        // the higher one, and true is passed to PlaySpriteAnimation below where damage passes
        // false. Healing from 90 to 150 of 200 gives the same 26 to 56 range as damage from 150 to
        // 90.
        if( !isDamage ){
            float tmp = startHp;
            startHp = endHp;
            endHp = tmp;
            isReachedEndHp = true;
        }

        // The frame rises as HP falls: full HP is frame 1 and zero HP is frame 101. With maxHp
        // 200, startHp 150 gives 50 × 0.5 + 1 = 26, and endHp 90 gives 110 × 0.5 + 1 = 56.
        startFrame = ((maxHp - startHp) * hpConvertValue) + MIN_FRAME;
        endFrame = ((maxHp - endHp) * hpConvertValue) + MIN_FRAME;

        // A frame above 100 with HP still left is floored, so a living gauge never rounds up to
        // 101. With maxHp 1000 and 5 HP the frame is 100.5, which becomes 100. Every other value
        // is rounded up, so 25.2 becomes 26.
        if(100 < startFrame && 0 < startHp){
            startFrame = Mathf.Floor(startFrame);
        }
        else{
            startFrame = Mathf.Ceil(startFrame);
        }

        if(100 < endFrame && 0 < endHp){
            endFrame = Mathf.Floor(endFrame);
        }
        else{
            endFrame = Mathf.Ceil(endFrame);
        }

        // Only the end frame is clamped, so zero HP ends on frame 100 instead of 101. The start
        // frame is left as computed.
        endFrame = Mathf.Clamp(endFrame, 0, 100);

        PartsRootDictionary[partsName].SetSpriteAnimationFrameRange(key, startFrame, endFrame);
        // Player meters play at speed 2, while enemy meters use ENEMY_GAUGE_SPEED.
        PartsRootDictionary[partsName].SetSpriteAnimationSpeed( key, 2f );
        PartsRootDictionary[partsName].PlaySpriteAnimation( key, isReachedEndHp );
    }

    /// <summary>
    /// 敵HPゲージの初期化
    /// </summary>
    /// <param name="obj">Object transform.</param>
    /// <param name="PrefabNumber">Prefab Number.</param>
    public void SetEnemyHpGauge(GameObject obj, int PrefabNumber, Attribute enemyAttribute = Attribute.Fire)
    {
        string partsName  = PrefabName.BattleEnemy_RGBA16+"_"+PrefabNumber;

        // Cloning first ensures meterClone exists before the root is shown and before
        // ChangeEnemyHpGauge can drive it.
        CloneEnemyHpGauge(PrefabNumber);

        //! ターゲットがいなかったら始めにターゲットを決める。
        UIObjectPosSetter posSetter = PartsRootDictionary[partsName].GetPosSetter( );
        // The offset and target are set together only when the root has no target. The (0, -25, 0)
        // offset therefore comes with the first target, which stays until ClearEnemyHpGauge clears
        // it.
        if( posSetter.targetObj == null ){
            posSetter.offset	= new Vector3( 0, -25, 0 );
            posSetter.targetObj = obj;
        }

        //! 敵の属性のIconを選択して変更
        GarbezaUIParts parts = PartsRootDictionary[partsName].GetUIParts("icon");
        // The icon changes only when the part and its UISprite exist. With the default argument it
        // shows the Fire attribute sprite.
        if (parts != null)
        {
            UISprite sprite = parts.Sprite;
            if (sprite != null)
            {
                string spriteName = ChooseAttributeSprite(enemyAttribute);
                sprite.spriteName = spriteName;
            }
        }

        PartsRootDictionary[partsName].SetActive(true);
        // Plays every sprite under the root, not one key.
        PartsRootDictionary[partsName].PlaySpritesAnimation(false);
    }

    public void CloneEnemyHpGauge ( int PrefabNumber )
    {
        string partsName  = PrefabName.BattleEnemy_RGBA16+"_"+PrefabNumber;
        GarbezaUIParts metarParts = PartsRootDictionary[partsName].GetUIParts("meter");
        string key = "meterClone";

        if( !PartsRootDictionary[partsName].ContainsUIPartsKey( key ) ){
            GameObject meterClone = GarbezaUIUtility.AddChild( metarParts.transform.parent.gameObject, metarParts.gameObject );
            meterClone.name = key;
            meterClone.transform.localPosition	= new Vector3( metarParts.transform.localPosition.x, metarParts.transform.localPosition.y, metarParts.transform.localPosition.z + 1 );
            // Unlike the player clone, the enemy clone copies the original's localScale
            // explicitly.
            meterClone.transform.localScale		= metarParts.transform.localScale;
            GarbezaUIParts	cloneUIParts			= meterClone.GetComponent<GarbezaUIParts>( );
            PartsRootDictionary[partsName].SetUIParts( 	meterClone.name,
                                                        cloneUIParts );

        }

        GarbezaUIParts meterCloneParts = PartsRootDictionary[partsName].GetUIParts( key );
        SsPart ssPart = meterCloneParts.SsAnim.GetPart( "meter" );
        // The enemy clone's sprite is a fixed name, not one chosen through
        // ChooseBossGaugeColorSprite.
        SpriteStudioAnimUtility.SetSSUVRect( ssPart, "enemy_mater_02", true );
        PartsRootDictionary[partsName].SetSpriteAnimationFrameRange( key, 0, 0 );
    }

    /// <summary>
    /// 敵HPゲージのHP変動時処理
    /// </summary>
    /// <param name="maxHp">Max hp.</param>
    /// <param name="startHp">Start hp.</param>
    /// <param name="endHp">End hp.</param>
    /// <param name="PrefabNumber">Prefab Number.</param>
    public void ChangeEnemyHpGauge(float maxHp, float startHp, float endHp, int PrefabNumber, bool isFront = true)
    {
        string partsName = PrefabName.BattleEnemy_RGBA16 + "_" + PrefabNumber;

        float hpConvertValue = (100 / maxHp);
        float MIN_FRAME = 1;
        // Same mapping as the player gauge. With maxHp 300 and endHp 100, the end frame is 200 / 3
        // + 1 ≈ 67.67, which rounds up to 68.
        float startFrame = ((maxHp - startHp) * hpConvertValue) + MIN_FRAME;
        float endFrame = ((maxHp - endHp) * hpConvertValue) + MIN_FRAME;

        bool hasReachedEndHp = false;

        if( 100 < startFrame && 0 < startHp ){
            startFrame = Mathf.Floor(startFrame);
        }
        else{
            startFrame = Mathf.Ceil(startFrame);
        }

        if( 100 < endFrame && 0 < endHp ){
            endFrame = Mathf.Floor(endFrame);
        }
        else{
            endFrame = Mathf.Ceil(endFrame);
            // Only the back meter at 0 HP or less sets the flag. A front meter at 0 still goes
            // through the ordinary frame-range call.
            if( !isFront && endHp <= 0 ){
                hasReachedEndHp = true;
            }
        }

        string key = "meter";
        if( !isFront ){
            key += "Clone";
        }


        if( PartsRootDictionary[ partsName ] == null ){
            return;
        }

        //! フレームが0になると再生が出来ないフレームが1から開始しているので
        endFrame = Mathf.Clamp(endFrame, 0, 100);

		//! 敵HPゲージが0になったにdestroy処理を呼び出す
        if( !hasReachedEndHp ){
            // The four-argument overload is used only when the back meter has emptied; every other
            // change uses the three-argument form.
            PartsRootDictionary[partsName].SetSpriteAnimationFrameRange(key, startFrame, endFrame );
        }
        else{
            PartsRootDictionary[partsName].SetSpriteAnimationFrameRange(key, startFrame, endFrame, hasReachedEndHp );
        }

        // Enemy meters take their speed from ENEMY_GAUGE_SPEED, while the player and boss meters
        // use 2.
        PartsRootDictionary[partsName].SetSpriteAnimationSpeed( key, ENEMY_GAUGE_SPEED );
        PartsRootDictionary[partsName].PlaySpriteAnimation( key, false);
    }


    /// <summary>
    /// 倒すか何かして敵HPゲージを使わなくする処理
    /// </summary>
    /// <param name="PrefabNumber">Prefab Number.</param>
    public void ClearEnemyHpGauge(int PrefabNumber)
    {
        string partsName = PrefabName.BattleEnemy_RGBA16+"_"+PrefabNumber;

        // Clearing the target lets the next SetEnemyHpGauge retarget this slot and apply its
        // offset again.
        UIObjectPosSetter posSetter = PartsRootDictionary[partsName].GetPosSetter( );
        if( posSetter.targetObj != null ){
            posSetter.targetObj = null;
        }
        // Finish callbacks on all sprites are removed. Every sprite's range then goes back to the
        // start and end frames stored for this prefab in PartsRootInitInfo. The root is not
        // deactivated here.
        PartsRootDictionary[partsName].ClearSpritesFinishCallBack( );

        PartsRootDictionary[partsName].SetSpritesAnimationFrameRange(PartsRootInitInfo[PrefabName.BattleEnemy_RGBA16]["startFrame"], PartsRootInitInfo[PrefabName.BattleEnemy_RGBA16]["endFrame"]);
    }


    /// <summary>
    /// Builds a sprite name from a fixed prefix plus a suffix per color. An unlisted color,
    /// including GaugeColor.None, returns the prefix alone.
    /// </summary>
    public string ChooseBossGaugeColorSprite( GaugeColor color )
    {
        string spriteName = "boss_mater_";

        switch( color ){
        case GaugeColor.Red:
            spriteName += "01";
            break;
        case GaugeColor.Yellow:
            spriteName += "02";
            break;
        case GaugeColor.Green:
            spriteName += "03";
            break;
        case GaugeColor.Blue:
            spriteName += "4";
            break;
        case GaugeColor.Purple:
            spriteName += "05";
            break;
        default:
            break;
        }

        return spriteName;
    }

    /// <summary>
    /// Same pattern as the color chooser: a fixed prefix plus a suffix per boss, or the bare prefix
    /// for any unlisted value.
    /// </summary>
    public string ChooseBossNameSprite( BossName bossName )
    {
        string spriteName = "boss_name_";

        switch( bossName ){
        case BossName.Bantyou:
            spriteName += "01";
            break;
        case BossName.Kyouteki:
            spriteName += "02";
            break;
        case BossName.UraBantyou:
            spriteName += "03";
            break;
        default:
            break;
        }

        return spriteName;
    }

    /// <summary>
    /// Prefix plus a suffix per attribute, or the bare prefix for an unlisted one. SetEnemyHpGauge
    /// and ShowBossHpGauge use it for their attribute icons.
    /// </summary>
    public string ChooseAttributeSprite( Attribute attribute )
    {
        string spriteName = "common_color_";
        switch( attribute ){

        case Attribute.Fire:
            spriteName += "01";
            break;
        case Attribute.Water:
            spriteName += "02";
            break;
        case Attribute.Wood:
            spriteName += "03";
            break;
        case Attribute.Dark:
            spriteName += "04";
            break;
        case Attribute.Light:
            spriteName += "05";
            break;
        default:
            break;
        }

        return spriteName;
    }

    /// <summary>
    /// ボスHPゲージのクローン化処理
    /// </summary>
    public void CloneBossHpGauge( GaugeColor frontColor, GaugeColor underColor )
    {
        string partsName = PrefabName.BattleBossMeter_RGBA16.ToString();
        GarbezaUIParts metarParts = PartsRootDictionary[partsName].GetUIParts("Meter");
        // MeterClone1 is created once and reused. It always takes the Red sprite, sits 1 unit from
        // Meter on local z, and is the meter ChangeBossHpGauge drives when isFront is false.
        string key = "MeterClone1";

        if( !PartsRootDictionary[partsName].ContainsUIPartsKey( key ) ){
            GameObject boosMeterClone1 = GarbezaUIUtility.AddChild( metarParts.transform.parent.gameObject, metarParts.gameObject );
            boosMeterClone1.name = key;
            boosMeterClone1.transform.localPosition		= new Vector3( metarParts.transform.localPosition.x, metarParts.transform.localPosition.y, metarParts.transform.localPosition.z + 1 );
            GarbezaUIParts	cloneUIParts					= boosMeterClone1.GetComponent<GarbezaUIParts>( );
            PartsRootDictionary[partsName].SetUIParts( 	boosMeterClone1.name,
                                                        cloneUIParts );
        }

        GarbezaUIParts bossMeterCloneParts = PartsRootDictionary[partsName].GetUIParts( key );
        SsPart ssPart = bossMeterCloneParts.SsAnim.GetPart( "boss_meter" );
        SpriteStudioAnimUtility.SetSSUVRect( ssPart, ChooseBossGaugeColorSprite(GaugeColor.Red), true );
        // Both clones are given the range 0 to 34.
        PartsRootDictionary[partsName].SetSpriteAnimationFrameRange( key, 0, 34 );

        string key2 = "MeterClone2";
        // A second clone at +1.5 z shows underColor. Passing GaugeColor.None destroys a second
        // clone left from an earlier call.
        if( underColor != GaugeColor.None ){
            if( !PartsRootDictionary[partsName].ContainsUIPartsKey( key2 ) ){
                GameObject boosMeterClone2 = GarbezaUIUtility.AddChild( metarParts.transform.parent.gameObject, metarParts.gameObject );
                boosMeterClone2.name = key2;
                boosMeterClone2.transform.localPosition		= new Vector3( metarParts.transform.localPosition.x, metarParts.transform.localPosition.y, metarParts.transform.localPosition.z + 1.5f );
                GarbezaUIParts	cloneUIParts2					= boosMeterClone2.GetComponent<GarbezaUIParts>( );
                PartsRootDictionary[partsName].SetUIParts( 	boosMeterClone2.name,
                                                        cloneUIParts2 );
            }

            GarbezaUIParts bossMeterClone2Parts = PartsRootDictionary[partsName].GetUIParts( key2 );
            SsPart ssPart2 = bossMeterClone2Parts.SsAnim.GetPart( "boss_meter" );
            SpriteStudioAnimUtility.SetSSUVRect( ssPart2, ChooseBossGaugeColorSprite(underColor), true );
            PartsRootDictionary[partsName].SetSpriteAnimationFrameRange( key2, 0, 34 );
        }
        else if( PartsRootDictionary[partsName].ContainsUIPartsKey( key2 ) ){
            PartsRootDictionary[partsName].DestroyUIPartsObject( key2 );
        }

        // The front meter is recolored last, with frontColor.
        GarbezaUIParts bossMeterParts = PartsRootDictionary[partsName].GetUIParts( "Meter" );
        SsPart ssBossMeter = bossMeterParts.SsAnim.GetPart( "boss_meter" );
        SpriteStudioAnimUtility.SetSSUVRect( ssBossMeter, ChooseBossGaugeColorSprite(frontColor), true );
    }

    /// <summary>
    /// ボスHPゲージの初期化
    /// </summary>
    public void ShowBossHpGauge ( GaugeColor frontColor, GaugeColor underColor = GaugeColor.None)
    {
        // CloneBossHpGauge runs before the ContainsKey check below.
        CloneBossHpGauge( frontColor, underColor);

        string partsName = PrefabName.BattleBossMeter_RGBA16.ToString();
        if ( PartsRootDictionary.ContainsKey (partsName) ) {
            GarbezaUIParts attributeIconParts = PartsRootDictionary[partsName].GetUIParts("AttributeIcon");
            if (attributeIconParts != null)
            {
                UISprite sprite = attributeIconParts.Sprite;
                if (sprite != null)
                {
                    // bossAttribute and bossName are class fields, so the gauge shows whatever
                    // values were last assigned before this call.
                    string spriteName = ChooseAttributeSprite(bossAttribute);
                    sprite.spriteName = spriteName;
                }
            }
            // The icon is hidden while the intro animation plays, and
            // ShowBossHpGaugeAnimationFinished shows it again.
            attributeIconParts.gameObject.SetActive(false);

            GarbezaUIParts frameParts = PartsRootDictionary[partsName].GetUIParts("Frame");
            SsPart ssBossNameParts = frameParts.SsAnim.GetPart( "boss_name" );
            string bossNameSpriteName = ChooseBossNameSprite(bossName);
            SpriteStudioAnimUtility.SetSSUVRect( ssBossNameParts, bossNameSpriteName, true );

            SsPart ssBossColorDummyParts = frameParts.SsAnim.GetPart( "boss_color_dummy" );
            string colorDummySpriteName = ChooseAttributeSprite(bossAttribute);
            SpriteStudioAnimUtility.SetSSUVRect( ssBossColorDummyParts, colorDummySpriteName, true );
            //! 初期設定のフレーム範囲に戻して表示
            PartsRootDictionary[partsName].SetSpritesAnimationFrameRange(PartsRootInitInfo[PrefabName.BattleBossMeter_RGBA16]["startFrame"], PartsRootInitInfo[PrefabName.BattleBossMeter_RGBA16]["endFrame"], false);

            // Registered on all sprites of the root. BreakBossHpGaugeFinishCallBack later sets
            // this callback back to null.
            PartsRootDictionary[partsName].SetSpritesAnimationFinishCallBack(ShowBossHpGaugeAnimationFinished);


            PartsRootDictionary[partsName].SetActive(true);
            PartsRootDictionary[partsName].PlaySpritesAnimation(false);
        }
    }


    /// <summary>
    /// Finish callback for the boss gauge intro. It finds the icon again by name.
    /// </summary>
    public void ShowBossHpGaugeAnimationFinished(SsSprite sprite)
    {
        string partsName = PrefabName.BattleBossMeter_RGBA16.ToString();
        if ( PartsRootDictionary.ContainsKey (partsName) ) {
            GarbezaUIParts attributeIconParts = PartsRootDictionary[partsName].GetUIParts("AttributeIcon");
            if (attributeIconParts != null)
            {
                attributeIconParts.gameObject.SetActive(true);
            }
        }
    }



    //--------------------------------------------------------------------
    /// <summary>
    /// ボスHPの変化処理.
    /// </summary>
    /// <param name="maxHp">Max hp.</param>
    /// <param name="startHp">Start hp.</param>
    /// <param name="endHp">End hp.</param>
    //--------------------------------------------------------------------
    public void ChangeBossHpGauge(float maxHp, float startHp, float endHp, bool isFront = true)
    {
        // Boss frames are offset by 41, so full HP is frame 41 and zero HP is frame 141 before
        // clamping. With maxHp 300 and endHp 100, the end frame is 200 / 3 + 41 ≈ 107.67.
        const float MIN_FRAME = 41;
        const float MIN_ANIM_FRAME = 41;
        const float MAX_ANIM_FRAME = 140;
        float hpConvertValue = (100 / maxHp);
        float startFrame = ((maxHp - startHp) * hpConvertValue) + MIN_FRAME;
        float endFrame = ((maxHp - endHp) * hpConvertValue) + MIN_FRAME;

        // The floor rule uses the same threshold of 100 as the other gauges, which here covers
        // frames 101 to 141. So 107.67 with HP left becomes 107, while 250 HP of 300 gives 57.67,
        // rounded up to 58.
        if( 100 < startFrame && 0 < startHp ){
            startFrame = Mathf.Floor(startFrame);
        }
        else{
            startFrame = Mathf.Ceil(startFrame);
        }

        if( 100 < endFrame && 0 < endHp ){
            endFrame = Mathf.Floor(endFrame);
        }
        else{
            endFrame = Mathf.Ceil(endFrame);
        }

        string partsName = PrefabName.BattleBossMeter_RGBA16.ToString();
        string key = "Meter";

        // isFront false drives MeterClone1. This method never moves MeterClone2.
        if( !isFront ){
            key += "Clone1";
        }

        if ( PartsRootDictionary.ContainsKey (partsName) ) {
            // Only the end frame is clamped to 41 to 140, so zero HP ends on 140. When the root is
            // absent, both the clamp and the animation are skipped.
            endFrame = Mathf.Clamp(endFrame, MIN_ANIM_FRAME, MAX_ANIM_FRAME);
            PartsRootDictionary[partsName].SetSpriteAnimationFrameRange(key, startFrame, endFrame);
            PartsRootDictionary[partsName].SetSpriteAnimationSpeed( key, 2f );
            PartsRootDictionary[partsName].PlaySpriteAnimation( key, false );
        }
    }

    /// <summary>
    /// ボスHPゲージを壊すためのアニメーション.
    /// </summary>
    public void BreakBossHpGauge( )
    {
        //! 壊す演出のリソースとそのアニメーション
        string partsName = PrefabName.BattleBossMeter_RGBA16.ToString();

        if ( PartsRootDictionary.ContainsKey (partsName) ) {
            string key	= "BG";
            // The BG part plays frames 139 to 234 for the break, and its finish hands over to
            // BreakBossHpGaugeFinishCallBack.
            PartsRootDictionary[partsName].SetSpriteAnimationFrameRange( key, 139, 234);
            PartsRootDictionary[partsName].SetSpriteAnimationFinishCallBack( key, BreakBossHpGaugeFinishCallBack );
            PartsRootDictionary[partsName].PlaySpriteAnimation( key, false );
        }
    }

    //--------------------------------------------------------------------
    /// <summary>
    /// ボスHPゲージを壊すアニメーションが終了したあとの処理.
    /// </summary>
    /// <param name="sprite">Sprite.</param>
    //--------------------------------------------------------------------
    public void BreakBossHpGaugeFinishCallBack( SsSprite sprite )
    {
        string partsName = PrefabName.BattleBossMeter_RGBA16.ToString();
        if( PartsRootDictionary.ContainsKey( partsName ) ){
            // Deactivates the whole meter root before clearing the all-sprites finish callback
            // that ShowBossHpGauge registered.
            PartsRootDictionary[partsName].SetActive( false );
            //! 終了したらFinishCallBackは削除する
            PartsRootDictionary[partsName].SetSpritesAnimationFinishCallBack( null );
        }
    }

    /// <summary>
    /// プレイヤーナンバーの表示処理
    /// </summary>
    /// <param name="obj">Object transform.</param>
    /// <param name="playerNumber">Player number.</param>
    /// <param name="prefabNumber">Prefab number.</param>
    public void SetPlayerNumberOnCharacter(GameObject obj, int playerNumber, int prefabNumber)
    {
        string partsName = PrefabName.BattlePlayerNumber + "_" + prefabNumber;

        if ( PartsRootDictionary.ContainsKey (partsName) ) {
            //! 初めにターゲットを登録する
            UIObjectPosSetter posSetter = PartsRootDictionary[partsName].GetPosSetter( );
            // The first target stays until HidePlayerNumberOnCharacter clears it.
            if( posSetter.targetObj == null ){
                posSetter.targetObj = obj;
            }

            UISprite playerSprite = PartsRootDictionary[partsName].GetUIParts("PlayerNum").GetComponent<UISprite>();
            // The sprite name is "player_" plus the number, so playerNumber 3 selects player_3.
            playerSprite.spriteName = "player_" + playerNumber;
            PartsRootDictionary[partsName].SetActive( true );
        }
    }

    /// <summary>
    /// プレイヤーナンバーを非表示
    /// </summary>
    /// <param name="obj">Object transform.</param>
    /// <param name="prefabNumber">Prefab number.</param>
    public void HidePlayerNumberOnCharacter(GameObject obj, int prefabNumber)
    {
        string partsName = PrefabName.BattlePlayerNumber + "_" + prefabNumber;
        if ( PartsRootDictionary.ContainsKey (partsName) ) {
            UIObjectPosSetter posSetter = PartsRootDictionary[partsName].GetPosSetter( );
            if( posSetter.targetObj != null ){
                posSetter.targetObj = null;
            }

            PartsRootDictionary[partsName].SetActive( false );
        }
    }

    /// <summary>
    /// メンチボタンカードに合わせて、メンチボタンのターゲットカーソルの位置を合わせる
    /// </summary>
    /// <param name="playerIndex"></param>
    public void SetMenchiButtonHandCursor(int playerIndex)
    {
        string partsName = PrefabName.BattleHandCursor.ToString();
        if ( PartsRootDictionary.ContainsKey (partsName) ) {
            string key = "CardIcon";

            // Card icons are numbered from 1, so playerIndex 0 reads the root named after
            // PrefabName.BattleCardIcon followed by _1.
            string cardIconPartsName    = PrefabName.BattleCardIcon + "_" + (playerIndex+1);

            GarbezaUIParts cardParts		= PartsRootDictionary[cardIconPartsName].GetUIParts( key );
            //! アイコンの位置、親を代入して、同じ設定にして、少し位置修正（ボタンを押して邪魔になるので）
            //! カーソルを出す設定。子供のBattleHandCursorを用いている
            string handCursorPartsName      = "BattleHandCursor";
            Transform handTransform			= PartsRootDictionary[partsName].GetUIParts( handCursorPartsName ).transform;
            // Reparents the cursor part under the card icon's parent and places it at (0, 80, -71)
            // there. It stays under that parent until another Set method moves it.
            handTransform.transform.parent	= cardParts.transform.parent;
            handTransform.transform.localPosition	= new Vector3(0, 80, -71);

            //! アニメーションの設定を再代入しなおす処理
            PartsRootDictionary[partsName].SetSpriteAnimationFrameRange( handCursorPartsName, 0, 60 );
            // The 0 to 60 range and loop number 0 are applied again on each call, before the root
            // is shown and played.
            PartsRootDictionary[partsName].SetSpriteAnimationLoopNum(handCursorPartsName, 0);

            PartsRootDictionary[partsName].SetActive(true);

            PartsRootDictionary[partsName].PlaySpriteAnimation( handCursorPartsName, false );
        }
    }

    /// <summary>
    /// メンチボタンのターゲット位置カーソルをターゲット設定を行う
    /// </summary>
    public void SetMenchiTargetHandCursor()
    {
        // NOTE: 参照してるプレハブが BattleHandCursor もう一つ BattleTargetCursor があるから間違えないように
        string partsName = PrefabName.BattleHandCursor.ToString();
        if ( PartsRootDictionary.ContainsKey (partsName) ) {

            //! バトル開始直後にメンチ開始できて、敵がいないときの処理（いないと例外が出るので）
            //! WaveCountが変わるたびにSetMenchiTargetHandCursor が呼ばれて EnemyBeanListが初期化されるので、
            //! 非同期ロード対応ができておらず切り替わりの時NullReferenceが出ていた
            List<EnemyBean> enemyList = MonsterModelManager.GetInstance().GetEnemyBeanList();
            // Returning here leaves the cursor exactly as it was.
            if (enemyList.Count <= 0) {
                return;
            }

            // Only the first enemy in the list is targeted.
            EnemyModelBean modelObj = MonsterModelManager.GetInstance().GetEnemyModelBean( enemyList[0].ModelName );
            GameObject currentCamera = CameraManager.GetInstance().GetCamera(CameraType.Main);
            // Converts the body's world position to screen pixels, then subtracts the screen
            // center, so a body at the center yields (0, 0).
            Vector3 screenPos = currentCamera.GetComponent<Camera>().WorldToScreenPoint(modelObj.Body.transform.position);
            Vector3 cameraAdjust = new	Vector3(screenPos.x - GarbezaUIResolution.screenCenter.x,
                                                screenPos.y - GarbezaUIResolution.screenCenter.y,
                                                0
                                                );
            //! ターゲットカーソルの位置を調整
            Vector3 addVec		= new	Vector3( 0, 150, 0);
            // Adds 150 on y. A body 40 pixels right of center ends at local position (40, 150,
            // -71).
            Vector3 addSumVec	= new	Vector3( cameraAdjust.x + addVec.x, cameraAdjust.y + addVec.y, cameraAdjust.z + addVec.z);

            // UI_Root is found by name on every call, and BattleMain is searched for recursively
            // below it. The center-relative offset becomes the cursor's localPosition under
            // BattleMain.
            Transform parentBattleMain = GameObject.Find("UI_Root").transform;
            Transform parentTransform	= GarbezaUIUtility.FindChildRecursively( parentBattleMain, "BattleMain" );
            Transform handTransform		= PartsRootDictionary[partsName].GetUIParts( "BattleHandCursor" ).transform;
            //! BattleMainの下にターゲットを持ってくる
            handTransform.transform.parent = parentTransform;

            handTransform.localPosition	= new	Vector3(addSumVec.x,
                                                        addSumVec.y,
                                                        -71);

            string handCursorPartsName		= "BattleHandCursor";
            //! アニメーションの設定を再代入しなおす処理
            PartsRootDictionary[partsName].SetSpriteAnimationFrameRange( handCursorPartsName, 0, 60 );
            PartsRootDictionary[partsName].SetSpriteAnimationLoopNum(handCursorPartsName, 0);

            PartsRootDictionary[partsName].SetActive(true);

            PartsRootDictionary[partsName].PlaySpriteAnimation( handCursorPartsName, false );
        }
    }

    /// <summary>
    /// メンチボタンターゲット位置を非表示
    /// </summary>
    /// <param name="hideChildCursor">If set to <c>true</c> hide child cursor.</param>
    public void HideMenchiHandCursor(bool hideChildCursor = false)
    {
        // Both Set methods reparent the cursor part away from its root, so whatever HidePrefab
        // does to the root's hierarchy no longer reaches it. With hideChildCursor, the part is
        // deactivated directly.
        if (hideChildCursor) {
            string cardIconKey = "BattleHandCursor";

            string partsName		= PrefabName.BattleHandCursor.ToString();
            Transform handTransform	= PartsRootDictionary[partsName].GetUIParts( cardIconKey ).transform;
            handTransform.gameObject.SetActive(false);
        }

        HidePrefab( PrefabName.BattleHandCursor, 0 );
    }
}
