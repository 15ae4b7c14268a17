/*
 * Battle-scene state for networked multiplayer: Enter builds the battle screen under this object,
 * and Exit clears the battle audio manager. Init registers this object in the shared Container and
 * prepares stage and player data. It instantiates the camera, drawer, maker, manager, pad and
 * network controller prefabs as children. It also creates inactive effect objects, but only for
 * Container slots that are still null, so entering the state again reuses them. Finally it marks
 * the session as multiplayer, starts the BGM, and resets battle audio, drop items, player numbers
 * and the clear camera.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
///  バトルシーン（通信対戦）
/// </summary>
public class StateBattleNtMultiMain : GarbezaStateBase
{
    /// <summary>
    /// プレハブパス（サンドボックス）
    /// </summary>
    private string prefabPath1 = "Prefabs/Screen/BattleMain/";

    /// <summary>
    /// 通信プレハブパス
    /// </summary>
    private string prefabPath2 = "Prefabs/Screen/MultiBattleMain/";

    public StateBattleNtMultiMain()
    {
    }

    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {

    }

    public override void Enter(string before)
    {
        // Init builds everything in this one call, and Exec has no work to do for this state.
        Init();
    }

    public override void Exec()
    {
    }

    public override void Exit(string next)
    {
        // Only battle audio is cleared here; the children and Container entries created by Init
        // are left in place.
        BattleAudioManager.Instance.Clear();
    }

    private void StateInitialize()
    {
        
    }

    private void StateNext()
    {
      
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Init()
    {
        // This is set first because later steps parent effects under Container.ScreenBattle, which
        // must already point at this object.
        Container.ScreenBattle = gameObject;

        //--- ステージ情報作成
        DataConverter.GetInstance().MakeStageInfo();

        //--- プレイヤーの情報をヤンキー（ステータス等のみ）に格納
        DataConverter.GetInstance().SetMultiPlayerYankeeInfo();

        //===
        // カメラ
        //===
        var prefab1 = Resources.Load(prefabPath1 + "BattleCamera");
        var prefab2 = Resources.Load(prefabPath1 + "BattleDrawer");
        var prefab3 = Resources.Load(prefabPath1 + "BattleMaker");
        var prefab4 = Resources.Load(prefabPath1 + "BattleManager");
        // All prefabs load from the sandbox battle path except this network controller, which
        // comes from the multiplayer path.
        var prefab5 = Resources.Load(prefabPath2 + "NetworkMultiBattleController");
		var prefab6 = Resources.Load(prefabPath1 + "BattlePad");

        //===
        // オブジェクト
        //===
        GameObject obj1 = Instantiate(prefab1) as GameObject;
        // Each prefab must exist under Resources, because a failed load leaves a null that
        // Instantiate rejects, which stops Init before the rest of the setup.
        GameObject obj2 = Instantiate(prefab2) as GameObject;
        GameObject obj3 = Instantiate(prefab3) as GameObject;
        GameObject obj4 = Instantiate(prefab4) as GameObject;
        GameObject obj5 = Instantiate(prefab5) as GameObject;
		GameObject obj6 = Instantiate(prefab6) as GameObject;

        // Parenting all six under this state object groups them with the battle screen.
        obj1.transform.parent = gameObject.transform;
        obj2.transform.parent = gameObject.transform;
        obj3.transform.parent = gameObject.transform;
		obj4.transform.parent = gameObject.transform;
        obj5.transform.parent = gameObject.transform;
		obj6.transform.parent = gameObject.transform;

        //===
        // 本体のライン用
        //===
        if (Container.MainAuraEffectList == null)
        {
            // The null check builds this pool only once, and later entries into the state reuse
            // the five stored objects.
            Container.MainAuraEffectList = new List<GameObject>();
            //--- 本体のライン用(Lv5以下)
            GameObject obj_e302_1 = Toolbox.ObjectManager.CreateObject("e0200") as GameObject;
            GameObject obj_e302_2 = Toolbox.ObjectManager.CreateObject("e0202") as GameObject;
            GameObject obj_e302_3 = Toolbox.ObjectManager.CreateObject("e0204") as GameObject;
            GameObject obj_e302_4 = Toolbox.ObjectManager.CreateObject("e0206") as GameObject;
            GameObject obj_e302_5 = Toolbox.ObjectManager.CreateObject("e0208") as GameObject;

            obj_e302_1.transform.parent = gameObject.transform;
            obj_e302_2.transform.parent = gameObject.transform;
            obj_e302_3.transform.parent = gameObject.transform;
            obj_e302_4.transform.parent = gameObject.transform;
            obj_e302_5.transform.parent = gameObject.transform;

            // They start inactive and appear only when other code enables them.
            obj_e302_1.SetActive(false);
            obj_e302_2.SetActive(false);
            obj_e302_3.SetActive(false);
            obj_e302_4.SetActive(false);
            obj_e302_5.SetActive(false);

            // The order is e0200, e0202, e0204, e0206, e0208, so index k holds the effect whose id
            // is e020 followed by 2k.
            Container.MainAuraEffectList.Add(obj_e302_1);
            Container.MainAuraEffectList.Add(obj_e302_2);
            Container.MainAuraEffectList.Add(obj_e302_3);
            Container.MainAuraEffectList.Add(obj_e302_4);
            Container.MainAuraEffectList.Add(obj_e302_5);
        }

        //===
        // サブ機体のライン用
        //===
        if (Container.SubAuraEffectList == null)
        {
            // subNum is both the number of effect ids and the number of copies of each, so 5 × 5 =
            // 25 objects are created.
            int subNum = 5;

            Container.SubAuraEffectList = new List<List<GameObject>>();
            // The scaler list is only built together with the effect list, so both keep the same 5
            // × 5 shape.
            Container.SubAuraScalerList = new List<List<GarbezaParticleScaler>>();
            for (int j = 0; j < subNum; ++j)
            {
                List<GameObject> effectList = new List<GameObject>();
                List<GarbezaParticleScaler> scaleList = new List<GarbezaParticleScaler>();
                // The id depends only on j: "e020" + (j * 2) gives e0200 for j = 0 up to e0208 for
                // j = 4, so each inner list holds five copies of one effect.
                for (int i = 0; i < subNum; ++i)
                {
                    //--- サブ機体のライン用(Lv5以下)
                    GameObject obj_e305_1 = Toolbox.ObjectManager.CreateObject("e020" + (j * 2)) as GameObject;
                    obj_e305_1.transform.parent = gameObject.transform;

                    // Each scaler sits at the same [j][i] position as its effect object, so code
                    // that walks one list can index the other.
                    var particleScale = obj_e305_1.AddComponent<GarbezaParticleScaler>();

                    obj_e305_1.SetActive(false);
                    effectList.Add(obj_e305_1);
                    scaleList.Add(particleScale);
                }
                Container.SubAuraEffectList.Add(effectList);
                Container.SubAuraScalerList.Add(scaleList);
            }
        }

        //===
        // 重力ビーム
        //===
        if (Container.GravityEffect == null)
        {
            // 重力無
            Container.GravityEffect = Toolbox.ObjectManager.CreateObject("e0008") as GameObject;
            // Container.ScreenBattle was set to this object at the start of Init, so these effects
            // share the same parent.
            Container.GravityEffect.transform.parent = Container.ScreenBattle.transform;
            Container.GravityEffect.SetActive(false);
        }
        if (Container.AntiGravityEffect == null)
        {
            // 重力有
            Container.AntiGravityEffect = Toolbox.ObjectManager.CreateObject("e0009") as GameObject;
            Container.AntiGravityEffect.transform.parent = Container.ScreenBattle.transform;
            Container.AntiGravityEffect.SetActive(false);
        }
        if (Container.AntiWarpEffect == null)
        {
            // 空間歪曲
            Container.AntiWarpEffect = Toolbox.ObjectManager.CreateObject("e0009") as GameObject;
            Container.AntiWarpEffect.transform.parent = Container.ScreenBattle.transform;
            Container.AntiWarpEffect.SetActive(false);
        }
        if (Container.DamageWallEffect == null)
        {
            // ダメージ危険域
            Container.DamageWallEffect = Toolbox.ObjectManager.CreateObject("e0302") as GameObject;
            Container.DamageWallEffect.transform.parent = Container.ScreenBattle.transform;
            Container.DamageWallEffect.SetActive(false);
        }
        //===
        // サギョウ白のエフェクト(絆1-3用)
        //===
        if (Container.Bonds1stEffect == null)
        {
            Container.Bonds1stEffect = Toolbox.ObjectManager.CreateObject("e0310") as GameObject;
            Container.Bonds1stEffect.transform.parent = Container.ScreenBattle.transform;
            Container.Bonds1stEffect.SetActive(false);
        }
        if (Container.Bonds2ndEffect == null)
        {
            Container.Bonds2ndEffect = Toolbox.ObjectManager.CreateObject("e0311") as GameObject;
            Container.Bonds2ndEffect.transform.parent = Container.ScreenBattle.transform;
            Container.Bonds2ndEffect.SetActive(false);
        }
        if (Container.Bonds3rdEffect == null)
        {
            Container.Bonds3rdEffect = Toolbox.ObjectManager.CreateObject("e0312") as GameObject;
            Container.Bonds3rdEffect.transform.parent = Container.ScreenBattle.transform;
            Container.Bonds3rdEffect.SetActive(false);
        }
        //===
        // ダミーオブジェクト
        //===
        if (Container.Dummy == null)
        {
            // A plain empty GameObject made here rather than through the object manager, kept
            // inactive under the battle screen.
            Container.Dummy = new GameObject("dummy");
            Container.Dummy.transform.parent = Container.ScreenBattle.transform;
            Container.Dummy.SetActive(false);
        }
        //===
        // 位置ガイドライン
        //===
        if (Container.GuideMainRay == null)
        {
            //--- 一本線
            Container.GuideMainRay = Toolbox.ObjectManager.CreateObject("e0020") as GameObject;
            Container.GuideMainRay.transform.parent = Container.ScreenBattle.transform;
            GameObject lineMesh = GarbezaUIUtility.FindChildRecursively(Container.GuideMainRay.transform, "RadarLineMesh").gameObject;
            // The guide controller goes on the child named RadarLineMesh under the e0020 effect,
            // not on the effect root.
            lineMesh.AddComponent<CharacterGuideController>();
            Container.GuideMainRay.SetActive(false);
        }
        if (Container.GuideReflectRay == null)
        {
            //--- 反射線
            Container.GuideReflectRay = Toolbox.ObjectManager.CreateObject("e0020") as GameObject;
            Container.GuideReflectRay.transform.parent = Container.ScreenBattle.transform;
            GameObject lineMesh = GarbezaUIUtility.FindChildRecursively(Container.GuideReflectRay.transform, "RadarLineMesh").gameObject;
            lineMesh.AddComponent<CharacterGuideController>();
            Container.GuideReflectRay.SetActive(false);
        }

        //===
        // 掛け声画像アニメーター
        //===
        if(Container.DamageAnimationController1 == null)
        {
            // Controllers are assets, so they are neither parented nor deactivated; if the cast
            // yields null, the slot stays empty and the next Init tries again.
            Container.DamageAnimationController1 = Toolbox.ObjectManager.CreateObject("Kakimoji_m30_0001_000") as RuntimeAnimatorController;
        }
        if (Container.DamageAnimationController2 == null)
        {
            Container.DamageAnimationController2 = Toolbox.ObjectManager.CreateObject("Kakimoji_m30_0002_000") as RuntimeAnimatorController;
        }
        if (Container.DamageAnimationController3 == null)
        {
            Container.DamageAnimationController3 = Toolbox.ObjectManager.CreateObject("Kakimoji_m30_0003_000") as RuntimeAnimatorController;
        }
        if (Container.DamageAnimationController4 == null)
        {
            Container.DamageAnimationController4 = Toolbox.ObjectManager.CreateObject("Kakimoji_m30_0004_000") as RuntimeAnimatorController;
        }

        // This is set on every entry, unlike the effect slots above, which are filled only when
        // empty.
        Container.IsMultiPlay = true;

        //曲の設定と再生
        string bgmFileName = DataConverter.GetInstance().GetBgmName();
        //--- サウンドテストがオンならオーバーライド
        if (Toolbox.DebugManager.IsSoundTest)
        {
            // With sound test on, the debug BGM chosen for BattleMain replaces the stage BGM.
            bgmFileName = Toolbox.DebugManager.GetCurrentBgmSet(BgmSetType.BattleMain);
        }

        Toolbox.AudioManager.PlayMusic(bgmFileName);
        BattleAudioManager.Instance.Initialize();

        //--- アイテムを更新
        DropItemManager.GetInstance().Init();

		//--- プレイヤーの番号を初期化
		MultiPlayManager.GetInstance().InitPlayerNumberList();

        //--- Main側はクリア用カメラは描画しない
        CameraManager.GetInstance().SetClearCameraActive(false);
    }
}
